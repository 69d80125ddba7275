// Stand-in for the web chat bot service that answers what the player writes to a talking mob.
// There is no network here: the bot answers at once by echoing the message.
using System;

public class WebChatBot
{
    public readonly int seed;
    public readonly string botName;
    public readonly bool isMale;

    public WebChatBot(int seed, string botName, bool isMale)
    {
        this.seed = seed;
        this.botName = botName;
        this.isMale = isMale;
    }

    public void Ask(string message, Action<string> onAnswer)
    {
        onAnswer(message);
    }
}
