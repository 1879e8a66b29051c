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
        }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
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

        public void Update()
        {
            if (_entity == null || !_entity.initialized || queue == null) { return; }
            queue.OnUpdate();
        }
    }
}
