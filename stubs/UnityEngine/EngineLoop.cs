// Stand-in for the Unity engine: the frame loop the host drives. Frame() advances the clock by one fixed
// step and runs Start/Update, coroutines, invokes, LateUpdate, end-of-frame coroutines and pending destroys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // raised when the game calls Application.Quit
        public static event Action Quit;

        public static bool QuitRequested { get; internal set; }

        // where Debug messages and OpenURL lines are written (standard output unless the host sets another)
        public static System.IO.TextWriter Output { get; set; } = Console.Out;

        // the live GameObjects of the scene (roots and children), in creation order
        public static IEnumerable<GameObject> AllGameObjects { get { return Scene.Live().ToList(); } }

        public static void Frame()
        {
            Scene.ProcessDestroys(); // what the host's input destroyed goes at the end of that input's frame, before this one
            Time.Advance();
            Input.BeginFrame();
            var list = Scene.behaviours.ToArray();
            Array.Reverse(list); // the newest behaviours first, as the engine calls them
            foreach (var mb in list)
            {
                if (mb.destroyed || !mb.isActiveAndEnabled) continue;
                if (!mb.started) mb.DoStart();
                if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            }
            Scene.StepCoroutines(false);
            Scene.StepInvokes();
            foreach (var mb in list)
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
            Render();
            foreach (var mb in list)
                if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "OnGUI");
            Scene.StepCoroutines(true);
            Scene.ProcessDestroys();
            Input.EndFrame();
        }

        // drops every object, coroutine, invoke and the PlayerPrefs in memory; resets Time, Input, Random and the quit flag
        public static void Reset()
        {
            Scene.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            QualitySettings.Reset();
            RenderSettings.Reset();
            Random.InitState(0);
            Camera.ResetStatics();
            Application.ResetStatics();
            QuitRequested = false;
        }

        // what rendering calls on each enabled camera, by depth: the pre-cull, pre-render and post-render
        // callbacks and messages (to the scripts on the camera's object); nothing is drawn
        static void Render()
        {
            foreach (var cam in Camera.allCameras.OrderBy(c => c.depth).ToList())
            {
                if (cam.destroyed || !cam.isActiveAndEnabled) continue;
                var scripts = cam.gameObject.components.OfType<MonoBehaviour>().ToList();
                Safe(Camera.onPreCull, cam);
                Send(scripts, "OnPreCull");
                Safe(Camera.onPreRender, cam);
                Send(scripts, "OnPreRender");
                Send(scripts, "OnPostRender");
                Safe(Camera.onPostRender, cam);
            }
        }

        static void Safe(Camera.CameraCallback callback, Camera cam)
        {
            if (callback == null) return;
            try { callback(cam); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Send(List<MonoBehaviour> scripts, string message)
        {
            foreach (var mb in scripts)
                if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, message);
        }

        internal static void RaiseQuit()
        {
            QuitRequested = true;
            Quit?.Invoke();
        }
    }
}
