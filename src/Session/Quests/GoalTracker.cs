/*
 * Keeps the goals registered for this session (cloned from quest, medal and hotel goal
 * definitions) by id, starts and stops their tracking, describes them, and saves their progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game.Services;
using Game.Session.Sim;
using Game.Systems.Events;

namespace Game.Session.Quests
{
    public class GoalTracker : BaseManager, ISaveLoadProvider, ISaveLoadObserver
    {
        private GoalData _data;

        public override List<Type> GetManagerDependencies()
        {
            return new List<Type> { typeof(EventBus), typeof(SimManager) };
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);
            _data = new GoalData();
        }

        public override void Release()
        {
            foreach (var goal in _data.goals.Values)
                goal.OnRemoved();
            _data.goals.Clear();
            _data = null;
            base.Release();
        }

        public BaseGoal FindGoalOrNull(string id)
        {
            BaseGoal goal;
            return id != null && _data.goals.TryGetValue(id, out goal) ? goal : null;
        }

        public bool HasRegisteredGoal(string id)
        {
            return id != null && _data.goals.ContainsKey(id);
        }

        // Registers a fresh copy of the definition under the definition's id and starts tracking it
        public BaseGoal CloneAndRegisterGoal(BaseGoal def)
        {
            if (HasRegisteredGoal(def.id))
                UnregisterClonedGoal(def.id);
            var instance = def.Clone();
            _data.goals[instance.id] = instance;
            instance.OnAdded();
            return instance;
        }

        public void UnregisterClonedGoal(string id)
        {
            var goal = FindGoalOrNull(id);
            if (goal == null)
                return;
            _data.goals.Remove(id);
            goal.OnRemoved();
        }

        public void ProduceGoalDescription(string id, StringBuilder sb)
        {
            var goal = FindGoalOrNull(id);
            if (goal != null)
                goal.Describe(sb);
        }

        public Hashtable Save()
        {
            return new Hashtable { { "goals", _data.Save() } };
        }

        public void Load(Hashtable data)
        {
            var goals = data["goals"] as Hashtable;
            if (goals != null)
                _data.Populate(goals);
        }

        public void OnBeforeSave()
        {
        }

        // Loaded goals start tracking once the rest of the session is back
        public void OnAfterLoad()
        {
            foreach (var goal in new List<BaseGoal>(_data.goals.Values))
                goal.OnAdded();
        }
    }
}
