/*
 * The chat view: the bot's name, the shown messages, the typed message with its send button, the
 * close button, the background and the tame panel with its slider.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class ChatBotStateConnector : UIConnector
    {
        public Text botNameText;
        public Text messagesText;
        public InputField messageInput;
        public Button sendButton;
        public Button closeButton;
        public GameObject background;
        public GameObject tamePanel;
        public Slider tameSlider;

        public void Init(System.Action onSend, System.Action onClose)
        {
            sendButton.onClick.AddListener(() => onSend());
            closeButton.onClick.AddListener(() => onClose());
        }
    }
}
