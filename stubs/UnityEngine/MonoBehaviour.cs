// Stand-in for the Unity engine: MonoBehaviour, a script component. Its messages (Awake, Start, Update,
// LateUpdate, OnEnable, OnDisable, OnDestroy) are found by name, private ones too; it runs coroutines and Invokes.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;

        internal override void OnCloned() { awoken = false; started = false; enabledCalled = false; }

        internal void DoAwake()
        {
            if (awoken) return;
            awoken = true;
            Messages.Call(this, "Awake");
        }

        internal void DoEnable()
        {
            if (enabledCalled) return;
            enabledCalled = true;
            Messages.Call(this, "OnEnable");
        }

        internal void DoDisable()
        {
            if (!enabledCalled) return;
            enabledCalled = false;
            Messages.Call(this, "OnDisable");
        }

        internal void DoStart()
        {
            if (started) return;
            started = true;
            var r = Messages.Call(this, "Start") as IEnumerator;
            if (r != null) StartCoroutine(r);
        }

        // -- coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null in this stub; Unity throws a NullReferenceException
            // instead.
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Scene.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var r = Messages.CallWithArg(this, methodName, value) as IEnumerator;
            var c = StartCoroutine(r);
            if (c != null) c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Scene.coroutines.ToArray())
                if (c.owner == this && c.routine == routine) c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Scene.coroutines.ToArray())
                if (c.owner == this && c.methodName == methodName) c.Stop();
        }

        // -- invokes

        public void Invoke(string methodName, float time) { Scene.invokes.Add(new Scene.PendingInvoke(this, methodName, Time.time + time)); }

        public void CancelInvoke() { Scene.invokes.RemoveAll(i => i.owner == this); }

        public void CancelInvoke(string methodName) { Scene.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

        public bool IsInvoking() { return Scene.invokes.Any(i => i.owner == this); }

        public bool IsInvoking(string methodName) { return Scene.invokes.Any(i => i.owner == this && i.method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
