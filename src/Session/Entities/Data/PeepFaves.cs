/*
 * A person's favourite provider per task name (entity ids; 0 or missing means none).
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Data
{
    public class PeepFaves
    {
        /// <summary>
        /// Maps a task name to a provider entity id.
        /// </summary>
        public Dictionary<string, int> ids = new Dictionary<string, int>();

        public int Get(string task)
        {
            int id;
            // A missing task reads as 0, the same value as a stored "none".
            return ids.TryGetValue(task, out id) ? id : 0;
        }

        public void Set(string task, int id) { ids[task] = id; }

        public void Remove(string task) { ids.Remove(task); }

        public void RemoveAll(List<string> tasks)
        {
            for (int i = 0, cnt = tasks.Count; i < cnt; i++) { ids.Remove(tasks[i]); }
        }

        public void CopyTasksInto(List<string> tasks)
        {
            // Appends to the caller's list without clearing it first.
            tasks.AddRange(ids.Keys);
        }

        public void CopyTasksWithId(List<string> tasks, int id)
        {
            // Tasks are gathered into a list because the dictionary can't change while it is being
            // enumerated. The result can then go to RemoveAll.
            foreach (var kvp in ids) { if (kvp.Value == id) { tasks.Add(kvp.Key); } }
        }
    }
}
