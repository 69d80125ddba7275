// A mob the player can talk to: opens the chat with the web chat bot over the gameplay, as this
// mob (its name, gender, seed and own answers), and keeps what was said for the next talk.
using System.Collections.Generic;
using Common.Managers;
using Menu;
using UnityEngine;

public class Chattable : MonoBehaviour
{
    public string botName = "Buddy";
    public bool isMale = true;
    public int chatBotSeed;
    public bool hideBackground;
    public bool hideTamePanel;
    public ChatBotState.CustomAnswers customAnswers = new ChatBotState.CustomAnswers();

    public List<RememberedChatMessage> rememberedMessages = new List<RememberedChatMessage>();

    public void OnTalkClicked()
    {
        ChatBotStateStartParameter parameter = new ChatBotStateStartParameter();
        parameter.mobGraphic = GetComponentInChildren<PlayerGraphic>();
        parameter.mobChatting = this;
        parameter.pettable = GetComponent<Pettable>();
        parameter.hideBackground = hideBackground;
        parameter.hideTamepanel = hideTamePanel;
        parameter.customAnswers = customAnswers;
        parameter.chatBotSeed = chatBotSeed;
        parameter.botName = botName;
        parameter.isMale = isMale;
        Manager.Get<StateMachineManager>().PushState<ChatBotState>(parameter);
    }
}
