/*
 * Quests (contracts): the player signs up to a capped number of them, each pays its start cash,
 * registers its goals with the goal tracker and completes (paying end cash and grants) once all
 * goals are done. Mandatory quests cannot be abandoned; abandoning repays part of the start cash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Sim;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session.HUD;
using Game.UI.Session.Quests;
using MideTra.Util;

namespace Game.Session.Quests
{
    /// <summary>
    /// Quest state is kept in _data as active and completed records keyed by quest id, while the
    /// goal instances live in the goal tracker and each active record refers to them only by goal
    /// id. Automatic completion is not decided inside a goal event: goal progress and quest starts
    /// only queue the quest id, and Update later checks every goal of the quest and completes it.
    /// </summary>
    public class QuestManager : BaseManager, ISaveLoadProvider
    {
        public Listeners<QuestActiveRecord> onQuestStart { get; private set; }
        public Listeners<QuestActiveRecord> onQuestProgress { get; private set; }
        public Listeners<QuestActiveRecord> onQuestCancel { get; private set; }
        public Listeners<QuestCompletedRecord> onQuestComplete { get; private set; }

        public QuestSettings settings { get { return Game.serv.globals.settings.quests; } }

        /// <summary>
        /// Evaluated again on every read and truncated to int, so an evaluated 2.9 allows 2 active
        /// quests.
        /// </summary>
        public int activeQuestsMax { get { return (int)settings.maxactive.Evaluate(); } }
        /// <summary>
        /// Counts active records only; StartQuest with checkreqs false skips this test, so the
        /// active count can go above the cap.
        /// </summary>
        public bool isAtActiveQuestCap { get { return _data.active.Count >= activeQuestsMax; } }

        private QuestData _data;
        /// <summary>
        /// Quest ids waiting for a completion check on the next Update; QueueCheck keeps each id in
        /// the list at most once.
        /// </summary>
        private List<string> _tocheck = new List<string>();

        public override List<Type> GetManagerDependencies()
        {
            // GoalTracker is needed because starting, abandoning and completing quests clone and
            // unregister goals through Game.ctx.goal.
            return new List<Type> { typeof(EventBus), typeof(SimManager), typeof(GoalTracker) };
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);
            _data = new QuestData();
            onQuestStart = new Listeners<QuestActiveRecord>();
            onQuestProgress = new Listeners<QuestActiveRecord>();
            onQuestCancel = new Listeners<QuestActiveRecord>();
            onQuestComplete = new Listeners<QuestCompletedRecord>();
            Game.ctx.events.AddListener(GameEventType.GoalProgress, OnGoalProgress);
            Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnNewGame);
            Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnLoadedGame);
        }

        public override void Release()
        {
            Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnLoadedGame);
            Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnNewGame);
            Game.ctx.events.RemoveListener(GameEventType.GoalProgress, OnGoalProgress);
            onQuestStart.Clear();
            onQuestProgress.Clear();
            onQuestCancel.Clear();
            onQuestComplete.Clear();
            // Pending checks are dropped together with the data they refer to.
            _tocheck.Clear();
            _data = null;
            base.Release();
        }

        // queries .....................................

        public QuestData GetQuestDataUnsafe() { return _data; }

        /// <summary>
        /// Hands out the live record, so changes made by callers change the saved quest state.
        /// </summary>
        public QuestActiveRecord FindActiveQuestUnsafe(string id)
        {
            QuestActiveRecord rec;
            return id != null && _data.active.TryGetValue(id, out rec) ? rec : null;
        }

        public bool IsQuestActive(string id) { return id != null && _data.active.ContainsKey(id); }
        public bool IsQuestCompleted(string id) { return id != null && _data.completed.ContainsKey(id); }

        public bool IsQuestEntryVisible(QuestDefinition def)
        {
            // A quest with no visibility requirements is always visible.
            return def.visreqs == null || def.visreqs.AllSatisfied();
        }

        public bool IsQuestEntryAvailable(QuestDefinition def)
        {
            return def.reqs == null || def.reqs.AllSatisfied();
        }

        public bool CanAbandonQuest(string id)
        {
            var def = settings.FindItem(id);
            // Completed quests count as not active, so they cannot be abandoned.
            return def != null && !def.mandatory && IsQuestActive(id);
        }

        // Average progress of the quest's goals, 0..1
        public float ProduceActiveQuestProgress(string id)
        {
            var rec = FindActiveQuestUnsafe(id);
            // With no record or no goals, the result comes from the completed list alone: 1 for a
            // completed quest and 0 otherwise.
            if (rec == null || rec.goalids.Count == 0)
                return IsQuestCompleted(id) ? 1f : 0f;
            float sum = 0f;
            foreach (var goalid in rec.goalids)
            {
                var goal = Game.ctx.goal.FindGoalOrNull(goalid);
                if (goal != null)
                    sum += goal.GetProgress();
            }
            return sum / rec.goalids.Count;
        }

        // Mandatory first, then by id
        public static int SortQuests(QuestDefinition a, QuestDefinition b)
        {
            if (a.mandatory != b.mandatory)
                return a.mandatory ? -1 : 1;
            // Ordinal comparison orders ids by character code, so "q10" sorts before "q2".
            return string.CompareOrdinal(a.id, b.id);
        }

        // actions .....................................

        // checkreqs false forces the start past the entry requirements and the active quest cap
        public bool StartQuest(string id, bool checkreqs = true)
        {
            var def = settings.FindItem(id);
            if (def == null)
            {
                Logger.Warning("Unknown quest: " + id);
                return false;
            }
            // Completed records are kept for good, so a quest can run at most once, whether it
            // ended in success or failure.
            if (IsQuestActive(id) || IsQuestCompleted(id))
                return false;
            if (checkreqs && (!IsQuestEntryAvailable(def) || isAtActiveQuestCap))
                return false;

            var rec = new QuestActiveRecord(id, Game.ctx.clock.elapsedSimSeconds);
            // The record goes in before the goals are cloned. A GoalProgress event sent while a
            // goal's OnAdded runs arrives before that goal's id is added to goalids, so it does
            // not reach this quest; the check queued at the end covers that case.
            _data.active[id] = rec;
            foreach (var goal in def.goals)
            {
                // Goal ids are tracker keys, so a goal already registered under the same id is
                // unregistered and replaced by this fresh copy.
                var instance = Game.ctx.goal.CloneAndRegisterGoal(goal);
                rec.goalids.Add(instance.id);
            }

            if (def.startcash != 0)
                Game.ctx.sim.player.DoAdd((Money)def.startcash, Reason.OtherOneTimeRevenue);
            if (def.startactions != null && def.startactions.Count > 0)
                Game.serv.tutorial.RunActions(def.startactions);

            AddTicker(def);
            onQuestStart.Invoke(rec);
            // Queued so that a quest whose goals are already satisfied when it starts still
            // completes on the next Update.
            QueueCheck(id);
            return true;
        }

        // Asks first; abandoning gives back the start cash times the cancel multiplier
        public void AbandonQuest(string id, QuestPopup popup)
        {
            if (!CanAbandonQuest(id))
                return;
            var def = settings.FindItem(id);
            Money penalty = GetAbandonCost(def);
            // GetAbandonCost is negative for a positive startcash, so it is negated for display: a
            // startcash of 1000 with a multiplier of 0.5 gives -500, shown as 500.
            string message = Loc.Get("ui.quests.cancelconfirm", "amt", Loc.Money(-penalty));
            OkCancelPopup.Show(message, () =>
            {
                // The confirmation runs later, and by then the quest may already have been
                // completed or abandoned.
                if (!IsQuestActive(id))
                    return;
                DoAbandonQuest(id);
                if (popup != null)
                    popup.RefreshContents();
            });
        }

        public Money GetAbandonCost(QuestDefinition def)
        {
            // Without a multiplier the whole start cash is repaid.
            float mult = settings.questcancelmultiplier != null ? settings.questcancelmultiplier.Evaluate() : 1f;
            // The float product goes through the explicit Money conversion, which rounds: a
            // startcash of 333 with a multiplier of 0.5 gives -166.5, which rounds to even as
            // -166.
            return (Money)(-def.startcash * mult);
        }

        private void DoAbandonQuest(string id)
        {
            var def = settings.FindItem(id);
            var rec = FindActiveQuestUnsafe(id);
            // The record is removed before its goals, so events a goal sends while it is being
            // removed find no matching active quest.
            _data.active.Remove(id);
            foreach (var goalid in rec.goalids)
                Game.ctx.goal.UnregisterClonedGoal(goalid);

            Money cost = GetAbandonCost(def);
            // A positive startcash makes the cost negative, so adding it takes money from the
            // player.
            if (cost != 0)
                Game.ctx.sim.player.DoAdd(cost, Reason.OtherOneTimeExpense);
            onQuestCancel.Invoke(rec);
        }

        public void CompleteQuest(string id, bool successful)
        {
            var rec = FindActiveQuestUnsafe(id);
            if (rec == null)
            {
                Logger.Warning("Completing a quest that is not active: " + id);
                return;
            }
            var def = settings.FindItem(id);
            // The active record and its goals are removed whether or not the quest succeeded.
            _data.active.Remove(id);
            foreach (var goalid in rec.goalids)
                Game.ctx.goal.UnregisterClonedGoal(goalid);

            var completed = new QuestCompletedRecord(rec, Game.ctx.clock.elapsedSimSeconds, successful);
            _data.completed[id] = completed;

            // Rewards are paid only for success with a known definition; the completed record is
            // kept in every case.
            if (successful && def != null)
            {
                if (def.endcash != 0)
                    Game.ctx.sim.player.DoAdd((Money)def.endcash, Reason.OtherOneTimeRevenue);
                if (def.endgrants != null)
                    def.endgrants.Perform();
                if (def.endactions != null && def.endactions.Count > 0)
                    Game.serv.tutorial.RunActions(def.endactions);
            }
            onQuestComplete.Invoke(completed);
        }

        // tracking ....................................

        public override void Update()
        {
            base.Update();
            if (_tocheck.Count == 0)
                return;
            // Works on a copy and empties the queue first, because CompleteQuest runs listeners,
            // grants and actions that can queue new checks; those checks land in the emptied list
            // and run on the next Update.
            var list = new List<string>(_tocheck);
            _tocheck.Clear();
            foreach (var id in list)
            {
                var rec = FindActiveQuestUnsafe(id);
                // Ids whose quest has since been abandoned or completed find no record and are
                // skipped.
                if (rec != null && AreAllGoalsCompleted(rec))
                    CompleteQuest(id, true);
            }
        }

        private bool AreAllGoalsCompleted(QuestActiveRecord rec)
        {
            foreach (var goalid in rec.goalids)
            {
                var goal = Game.ctx.goal.FindGoalOrNull(goalid);
                // A goal missing from the tracker counts as not done. A quest with no goals passes
                // this test and completes on the first Update after it starts.
                if (goal == null || !goal.state.completed)
                    return false;
            }
            return true;
        }

        private void QueueCheck(string id)
        {
            if (!_tocheck.Contains(id))
                _tocheck.Add(id);
        }

        private void OnGoalProgress(GameEvent gev)
        {
            foreach (var rec in _data.active.Values)
            {
                // The event's context is the goal id sent by RegisterProgress, and every active
                // quest that lists that goal id is notified.
                if (rec.goalids.Contains(gev.context))
                {
                    onQuestProgress.Invoke(rec);
                    QueueCheck(rec.id);
                }
            }
        }

        private void OnNewGame(GameEvent gev)
        {
            if (settings == null || settings.items == null)
                return;
            foreach (var def in settings.items)
            {
                // Starter quests skip the active quest cap but must still meet their entry
                // requirements.
                if (def.starter && IsQuestEntryAvailable(def))
                    StartQuest(def.id, false);
            }
        }

        private void OnLoadedGame(GameEvent gev)
        {
            // Loaded quests get their HUD ticker back, and each one gets a check because the
            // restored goal state may already meet every goal.
            foreach (var rec in _data.active.Values)
            {
                var def = settings.FindItem(rec.id);
                if (def != null)
                    AddTicker(def);
                QueueCheck(rec.id);
            }
        }

        private void AddTicker(QuestDefinition def)
        {
            // No ticker is added while the HUD or its quest panel is missing.
            if (Game.ctx.hud != null && Game.ctx.hud.questpanel != null)
                Game.ctx.hud.questpanel.Add(new TickerEntryQuest(def));
        }

        // save / load .................................

        public Hashtable Save()
        {
            // Only _data is saved; listeners and pending checks are not, and OnLoadedGame queues
            // the checks again.
            return new Hashtable { { "data", Game.serv.serializer.Serialize(_data, false) } };
        }

        public void Load(Hashtable data)
        {
            SaveLoadUtils.DeserializeSingleKey<QuestData>(data, "data", d => { _data = d; });
        }
    }
}
