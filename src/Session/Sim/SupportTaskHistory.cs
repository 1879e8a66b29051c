/*
 * Per-day counts of support tasks by kind and status: added, completed, timed out.
 */
using System.Collections.Generic;

namespace Game.Session.Sim
{
    public class SupportTaskHistory
    {
        public enum TaskStatus
        {
            Added,
            Completed,
            TimedOut,
        }

        // indexed by status * TOTAL_TYPES + type
        public List<int> counts = new List<int>();

        public int GetCount(TaskStatus status, SupportTaskType type)
        {
            int index = Index(status, type);
            // The list grows only when counts are added, so any index past its end reads as 0.
            return index < counts.Count ? counts[index] : 0;
        }

        public void Increment(TaskStatus status, SupportTaskType type)
        {
            int index = Index(status, type);
            while (counts.Count <= index)
                counts.Add(0);
            counts[index]++;
        }

        public void Clear()
        {
            // After Clear, every GetCount returns 0, and Increment refills the list with zeros up
            // to the index it needs.
            counts.Clear();
        }

        private static int Index(TaskStatus status, SupportTaskType type)
        {
            return (int)status * (int)SupportTaskType.TOTAL_TYPES + (int)type;
        }
    }
}
