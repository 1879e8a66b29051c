/*
 * One step of a Script. The script starts it (OnStarted) and then updates it once per frame
 * (OnUpdate) until the step calls Stop: with success the script moves on to its next step, without
 * it the script fails. A step is active from its start until it stops or its script is stopped.
 */
namespace MideTra.AI
{
    public abstract class Action
    {
        public Script Script { get; internal set; }

        public bool IsStarted { get; private set; }
        public bool IsStopped { get; private set; }
        public bool Succeeded { get; private set; }

        public bool IsActive { get { return IsStarted && !IsStopped; } }

        protected Action() { }

        internal virtual void OnStarted()
        {
        }

        internal virtual void OnUpdate()
        {
        }

        // ends this step; calls after the first one are ignored
        public void Stop(bool success)
        {
            if (!IsActive) { return; }
            IsStopped = true;
            Succeeded = success;
        }

        internal void Start(Script script)
        {
            Script = script;
            IsStarted = true;
            IsStopped = false;
            Succeeded = false;
            OnStarted();
        }

        internal void Update()
        {
            if (IsActive) { OnUpdate(); }
        }

        // the script was stopped while this step ran
        internal void Abort()
        {
            if (IsActive) { IsStopped = true; }
        }
    }
}
