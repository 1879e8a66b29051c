/*
 * Scripts waiting to run, the head one running. OnUpdate advances the head script by a frame;
 * scripts added with Add wait behind the others, PushHead interrupts the head (which resumes when
 * the interrupting script ends).
 */
namespace MideTra.AI
{
    using System.Collections.Generic;

    public class ScriptQueue
    {
        private readonly List<Script> _scripts = new List<Script>();

        public ScriptQueue() { }

        public Script Head { get { return _scripts.Count > 0 ? _scripts[0] : null; } }

        public bool IsEmpty { get { return _scripts.Count == 0; } }

        public int Count { get { return _scripts.Count; } }

        public void Add(Script script)
        {
            script.Queue = this;
            _scripts.Add(script);
        }

        public void PushHead(Script script)
        {
            script.Queue = this;
            _scripts.Insert(0, script);
        }

        public void OnUpdate()
        {
            var head = Head;
            if (head != null) { head.Update(); }
        }

        // ends the head script (context is passed on to whoever listens for it)
        public virtual void StopCurrentScript(bool success, object context)
        {
            var head = Head;
            if (head == null) { return; }
            head.Abort();
            _scripts.RemoveAt(0);
            head.Queue = null;
        }

        public virtual void StopAllScripts(bool success, object context)
        {
            var all = _scripts.ToArray();
            _scripts.Clear();
            foreach (var script in all)
            {
                script.Abort();
                script.Queue = null;
            }
        }
    }
}
