/*
 * Session sound cues for what happens in the tower: construction finishing, tenants moving out,
 * quests signed and completed. Plays them through the audio service, at most one of a kind a frame.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Music;
using Game.Session.Quests;
using Game.Systems.Events;

namespace Game.Session
{
    /// <summary>
    /// Quest sounds come through QuestManager's listener lists, while construction and move-out
    /// sounds come through the event bus.
    /// </summary>
    public class SfxManager : BaseManager
    {
        private HashSet<UIEffectType> _playedThisFrame = new HashSet<UIEffectType>();

        public override List<Type> GetManagerDependencies()
        {
            // QuestManager is a dependency because Initialize adds handlers to its listener lists,
            // which it creates in its own Initialize.
            return new List<Type> { typeof(EventBus), typeof(QuestManager) };
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);
            Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
            Game.ctx.events.AddListener(GameEventType.ApartmentMoveOut, OnMoveOut);
            Game.ctx.quest.onQuestStart.Add(OnQuestStart);
            Game.ctx.quest.onQuestComplete.Add(OnQuestComplete);
        }

        public override void Release()
        {
            // Unsubscribes in the reverse order of Initialize.
            Game.ctx.quest.onQuestComplete.Remove(OnQuestComplete);
            Game.ctx.quest.onQuestStart.Remove(OnQuestStart);
            Game.ctx.events.RemoveListener(GameEventType.ApartmentMoveOut, OnMoveOut);
            Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
            _playedThisFrame.Clear();
            base.Release();
        }

        public override void Update()
        {
            base.Update();
            // Emptying the set here starts a new round, so each kind of cue can play once more.
            _playedThisFrame.Clear();
        }

        public void Play(UIEffectType fx)
        {
            // HashSet.Add returns false for a kind that is already in the set, so three move-outs
            // in one frame play a single MoveOut cue.
            if (_playedThisFrame.Add(fx))
                Game.serv.audio.PlayUISFX(fx);
        }

        private void OnConstructionFinish(GameEvent gev)
        {
            // When no entity matches the event's id, no sound plays.
            var e = Game.ctx.entityman.Find(gev.eid);
            // floors finish in bulk; only units get the cue
            if (e != null && e.components.unit != null)
                Play(UIEffectType.ConstructionEnd);
        }

        private void OnMoveOut(GameEvent gev)
        {
            Play(UIEffectType.MoveOut);
        }

        private void OnQuestStart(QuestActiveRecord rec)
        {
            Play(UIEffectType.ContractSigned);
        }

        private void OnQuestComplete(QuestCompletedRecord rec)
        {
            Play(UIEffectType.ContractComplete);
        }
    }
}
