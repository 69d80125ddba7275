/*
 * Options passed when opening the chat state: the other side's graphic and chat and pet
 * components, panels to hide, custom answers, a seed, a name, a gender flag and a close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Common.Managers.States;
using Common.Managers;
using Common.Extensions.Windowy;
using Common;
using Common.GameUI;
using Gameplay;

namespace Menu
{
    public class ChatBotStateStartParameter : StartParameter
    { 
        public PlayerGraphic mobGraphic;
        public Chattable mobChatting;
        public Pettable pettable;
        public bool hideBackground;
        public bool hideTamepanel;
        public ChatBotState.CustomAnswers customAnswers;
        public int chatBotSeed;
        public string botName;
        /// <summary>
        /// Defaults to true unless the caller clears it.
        /// </summary>
        public bool isMale = true;
        public System.Action OnChatClosed;
    }
}
