// Stand-in for the Unity engine: Coroutine and the yield instructions (WaitForSeconds, WaitForSecondsRealtime,
// WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction). Stepped by EngineLoop.Frame.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get { return 1f; } }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed { add { value(this); } remove { } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;

        // what it waits for: the frame to resume at, a game time, the end of the frame, another coroutine, a custom instruction
        int resumeFrame;
        float resumeTime = float.MinValue;
        bool endOfFrame;
        Coroutine inner;
        CustomYieldInstruction custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop() { done = true; }

        internal bool Ready(bool endOfFramePhase)
        {
            if (endOfFrame) return endOfFramePhase;
            if (endOfFramePhase) return false;
            if (inner != null) return inner.done;
            if (Time.frameCount < resumeFrame) return false;
            if (Time.time < resumeTime) return false;
            if (custom != null) return !custom.keepWaiting;
            return true;
        }

        internal void Advance()
        {
            inner = null; custom = null; endOfFrame = false; resumeTime = float.MinValue;
            resumeFrame = Time.frameCount + 1;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); done = true; return; }
            if (!more) { done = true; return; }
            object y = routine.Current;
            if (y is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)y).seconds;
            else if (y is WaitForEndOfFrame) endOfFrame = true;
            else if (y is Coroutine) inner = (Coroutine)y;
            else if (y is CustomYieldInstruction) custom = (CustomYieldInstruction)y;
            else if (y is IEnumerator)
            {
                inner = owner.StartCoroutine((IEnumerator)y);
            }
        }
    }
}
