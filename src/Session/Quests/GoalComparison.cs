/*
 * Comparison operator a goal applies, numbered 0 to 3 in the listed order.
 */
using System;

namespace Game.Session.Quests
{
    [Serializable]
    public enum GoalComparison
    {
        AtLeast,     // >=
        AtMost,      // <=
        LessThan,    // <
        MoreThan,    // >
    }
}
