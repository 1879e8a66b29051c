/*
 * Progress of one goal: its current count and whether it has completed.
 */
namespace Game.Session.Quests
{
    public struct GoalState
    {
        public int current;
        public bool completed;
    }
}
