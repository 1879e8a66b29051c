/*
 * Base of the quest/medal/hotel goals: an id, a target value with its comparison, and the tracked
 * state. Subclasses watch the game in OnAdded/OnRemoved and report values through
 * RegisterProgress; each change is announced with a GoalProgress event carrying the goal id.
 * Completion is kept once reached.
 */
using System.Text;
using Game.Services;
using Game.Systems.Events;

namespace Game.Session.Quests
{
    public abstract class BaseGoal
    {
        public string id;
        public string locname;          // description, given "goal" and "current"
        public int goal;                // target value
        public GoalComparison comparison = GoalComparison.AtLeast;
        public GoalState state;

        public virtual void OnAdded() { }
        public virtual void OnRemoved() { }

        // A fresh copy of this definition, with no progress yet
        public BaseGoal Clone()
        {
            var copy = (BaseGoal)MemberwiseClone();
            copy.state = new GoalState();
            return copy;
        }

        public bool IsSatisfiedBy(int value)
        {
            switch (comparison)
            {
                case GoalComparison.AtMost: return value <= goal;
                case GoalComparison.LessThan: return value < goal;
                case GoalComparison.MoreThan: return value > goal;
                case GoalComparison.AtLeast:
                default: return value >= goal;
            }
        }

        // 0..1; for "at least" goals the share of the target reached so far
        public float GetProgress()
        {
            if (state.completed)
                return 1f;
            if ((comparison == GoalComparison.AtLeast || comparison == GoalComparison.MoreThan) && goal > 0)
                return System.Math.Max(0f, System.Math.Min(1f, (float)state.current / goal));
            return 0f;
        }

        protected void RegisterProgress(int value, bool startup)
        {
            bool wasCompleted = state.completed;
            int previous = state.current;
            state.current = value;
            if (!wasCompleted && IsSatisfiedBy(value))
                state.completed = true;

            bool changed = previous != value || wasCompleted != state.completed;
            if (changed || (startup && state.completed))
                Game.ctx.events.Send(GameEventType.GoalProgress, 0, null, id);
        }

        public void Describe(StringBuilder sb)
        {
            string text = locname != null
                ? Loc.Get(locname, "goal", goal, "current", state.current)
                : id + ": " + state.current + " / " + goal;
            sb.AppendLine(global::Game.UI.Session.FeedbackUtil.MakeIconFeedbackString(state.completed, text));
        }
    }
}
