/*
 * The chat with a talking mob, over the gameplay. What the player sends is answered from the mob's
 * own custom answers when one fits, else by the web chat bot; both sides are kept on the mob so the
 * talk goes on next time. The tame panel shows how far the mob is tamed. Closing pops the state and
 * runs OnChatClosed.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace Menu
{
    public class ChatBotState : LowPolyState<ChatBotStateConnector>
    {
        [Serializable]
        public class CustomAnswer
        {
            public string question;
            public string answer;
        }

        [Serializable]
        public class CustomAnswers
        {
            public List<CustomAnswer> answers = new List<CustomAnswer>();

            // The answer of the first entry whose question is in the message, ignoring case; null
            // when none is.
            public string GetAnswer(string message)
            {
                foreach (CustomAnswer custom in answers)
                {
                    if (!string.IsNullOrEmpty(custom.question) && message.IndexOf(custom.question, StringComparison.OrdinalIgnoreCase) >= 0)
                        return custom.answer;
                }
                return null;
            }
        }

        // How many of the last messages the chat shows.
        public int shownMessages = 12;

        private ChatBotStateStartParameter parameter;
        private WebChatBot bot;
        private List<RememberedChatMessage> messages;

        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            parameter = startParameter as ChatBotStateStartParameter;
            bot = new WebChatBot(parameter.chatBotSeed, parameter.botName, parameter.isMale);
            messages = parameter.mobChatting != null ? parameter.mobChatting.rememberedMessages : new List<RememberedChatMessage>();

            connector.Init(OnSend, OnClose);
            connector.botNameText.text = parameter.botName;
            connector.background.SetActive(!parameter.hideBackground);
            connector.tamePanel.SetActive(!parameter.hideTamepanel && parameter.pettable != null);
            if (parameter.pettable != null)
                connector.tameSlider.value = parameter.pettable.petLevel;

            if (messages.Count == 0)
            {
                string greeting = Manager.Get<TranslationsManager>().GetText("chat.greeting", "Hi! I am {0}.");
                AddMessage(false, string.Format(greeting, parameter.botName));
            }
            ShowMessages();
        }

        private void OnSend()
        {
            string message = connector.messageInput.text.Trim();
            if (message.Length == 0)
                return;
            connector.messageInput.text = "";
            AddMessage(true, message);

            string answer = parameter.customAnswers != null ? parameter.customAnswers.GetAnswer(message) : null;
            if (answer != null)
            {
                AddMessage(false, answer);
                ShowMessages();
            }
            else
            {
                bot.Ask(message, reply =>
                {
                    AddMessage(false, reply);
                    ShowMessages();
                });
            }
        }

        private void AddMessage(bool fromPlayer, string text)
        {
            RememberedChatMessage message = new RememberedChatMessage();
            message.player = fromPlayer;
            message.message = text;
            messages.Add(message);
        }

        private void ShowMessages()
        {
            string you = Manager.Get<TranslationsManager>().GetText("chat.you", "You");
            List<string> lines = new List<string>();
            for (int i = Mathf.Max(0, messages.Count - shownMessages); i < messages.Count; i++)
            {
                lines.Add((messages[i].player ? you : parameter.botName) + ": " + messages[i].message);
            }
            connector.messagesText.text = string.Join("\n", lines);
        }

        private void OnClose()
        {
            Manager.Get<StateMachineManager>().PopState();
            if (parameter.OnChatClosed != null)
                parameter.OnChatClosed();
        }
    }
}
