/*
 * Tutorial page connector that forwards its left and right button clicks to delegate fields. The
 * delegates are read on each click, so they must be set before the player taps.
 */
using Common.Managers.States.UI;
using UnityEngine.UI;

namespace Menu
{
    public class MultiPageTutorialStateConnector : UIConnector
    {
        public delegate void OnClick();

        public Image image;
        public Text text;
        public Button leftButton;
        public Button rightButton;
        public OnClick onLeftButtonClicked;
        public OnClick onRightButtonClicked;

        void Awake()
        {
            leftButton.onClick.AddListener(() => onLeftButtonClicked());
            rightButton.onClick.AddListener(() => onRightButtonClicked());
        }
    }
}
