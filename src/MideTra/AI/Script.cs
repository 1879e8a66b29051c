/*
 * A named list of actions run one after another by a ScriptQueue. When the last action succeeds
 * the script ends with success; when one fails the script ends with failure. Either way the queue
 * removes it (ScriptQueue.StopCurrentScript).
 */
namespace MideTra.AI
{
    using System.Collections.Generic;

    public class Script
    {
        public string Name { get; private set; }
        public ScriptQueue Queue { get; internal set; }

        private readonly List<Action> _actions;
        private int _index;

        public Script(string name, List<Action> actions)
        {
            Name = name;
            _actions = actions ?? new List<Action>();
            _index = 0;
        }

        public Action CurrentAction { get { return _index < _actions.Count ? _actions[_index] : null; } }

        // runs the current action, and the following ones in the same frame as long as they stop
        // at once
        internal void Update()
        {
            while (_index < _actions.Count)
            {
                var action = _actions[_index];
                if (!action.IsStarted)
                {
                    action.Start(this);
                }
                else
                {
                    action.Update();
                }
                if (Queue == null || Queue.Head != this || action.IsActive) { return; }
                if (!action.Succeeded)
                {
                    Queue.StopCurrentScript(false, null);
                    return;
                }
                _index++;
            }
            if (Queue != null && Queue.Head == this)
            {
                Queue.StopCurrentScript(true, null);
            }
        }

        internal void Abort()
        {
            var action = CurrentAction;
            if (action != null) { action.Abort(); }
        }
    }
}
