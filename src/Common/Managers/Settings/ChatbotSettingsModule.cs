// Whether mobs that can talk offer the chat with the web chat bot.
using System;

namespace Common.Managers
{
    [Serializable]
    public class ChatbotSettingsModule
    {
        public bool webChatBotEnabled = true;

        public bool IsWebChatBotEnabled()
        {
            return webChatBotEnabled;
        }
    }
}
