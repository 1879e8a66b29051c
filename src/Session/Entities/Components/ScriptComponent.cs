/*
 * The queue of scripts (lists of AI actions) a person runs, one after another, each frame.
 */
using System.Collections.Generic;
using Game.AI;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class ScriptComponent : BaseComponent
    {
        public ScriptConfig config { get { return _baseConfig as ScriptConfig; } }

        public GameScriptQueue queue { get; private set; }

        public bool IsScriptRunning { get { return queue != null && !queue.IsEmpty; } }

        public override void OnAfterCreated(Entity entity, BaseConfig config)
        {
            base.OnAfterCreated(entity, config);
            queue = new GameScriptQueue();
            queue.Initialize(entity);
            queue.OnScriptStopped.Add(OnScriptStopped);
        }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
            queue.OnScriptStopped.Remove(OnScriptStopped);
            if (IsScriptRunning) { queue.StopAllScripts(false, null); }
            base.OnBeforeEntityRemoved(shutdown);
        }

        public override void OnBeforeDestroyed()
        {
            queue.Release();
            queue = null;
            base.OnBeforeDestroyed();
        }

        public void AddScript(GameScript script)
        {
            if (script != null) { queue.Add(script); }
        }

        public void AddScript(List<MideTra.AI.Action> actions)
        {
            AddScript(new GameScript(actions));
        }

        // stops every queued script (success tells the scripts' listeners how they ended)
        public void Abort(bool success)
        {
            if (IsScriptRunning) { queue.StopAllScripts(success, null); }
        }

        // a failed script hands its worker's support task back and runs the failure handler that it named
        // (ActionSetOnFailure); the handler holds until its script ends, an interruption of it aside
        private void OnScriptStopped(GameScript script, bool success, object context)
        {
            var resumed = queue.Head;
            if (resumed != null && resumed.CurrentAction != null && resumed.CurrentAction.IsStarted) { return; }
            string onfail = queue.context.onfail;
            queue.context.onfail = null;
            if (success || script == null) { return; }
            Game.ctx.sim.support.UnassignTask(_entity.id);
            if (onfail != null) { AddScript(ScheduleManager.MakeScriptInstance(onfail, script.task)); }
        }

        public void Update()
        {
            if (_entity == null || !_entity.initialized || queue == null) { return; }
            queue.OnUpdate();
        }
    }
}
