// What a quest asks for. Gather and Collect are one goal under two names: items the player must
// own (QuestRandomizer and QuestTracker say Gather, QuestManager says Collect). Action asks for an
// action reported by name ("built.<name>", "upgrade.<name>", "bought.land").
public enum GoalType
{
    Collect = 0,
    Gather = Collect,
    Action = 2
}
