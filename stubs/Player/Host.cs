// Stand-in for the Unity player: makes the scene objects that the game looks up by name,
// adds the game's entry component, runs frames and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Host
    {
        public readonly TextWriter Out;
        public bool Quit { get { return EngineLoop.QuitRequested; } }

        public Host(string persistentDataPath, TextWriter output)
        {
            Out = output;
            Directory.CreateDirectory(persistentDataPath);
            ResetStatics(typeof(global::Game.Game).Assembly);
            EngineLoop.Reset();
            EngineLoop.Output = output;
            Application.persistentDataPath = persistentDataPath;
        }

        static Dictionary<System.Reflection.FieldInfo, object> firstValues;

        /// A fresh start of the program, as the engine's domain reload gives: each static field of the game's
        /// code back to its first value (no session, services or trackers' state of an earlier game). A first
        /// value that is an object can't be made again: a list or builder is cleared, another kind made anew.
        static void ResetStatics(System.Reflection.Assembly game)
        {
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            // Readonly statics are left out of the reset, so unlike a real domain reload, a static
            // readonly list or dictionary keeps its contents from one game to the next.
            var fields = game.GetTypes().Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(all))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToList();
            if (firstValues == null) {
                foreach (var f in fields) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(f.DeclaringType.TypeHandle);
                firstValues = fields.ToDictionary(f => f, f => f.GetValue(null));
                return;
            }
            foreach (var f in fields) {
                object first = firstValues[f], now = f.GetValue(null);
                if (first == null || first is string || first.GetType().IsValueType || now == null) { f.SetValue(null, first); continue; }
                // A field holding an object with neither a parameterless Clear nor a parameterless
                // constructor keeps its current object, which a domain reload would have built
                // again.
                var clear = now.GetType().GetMethod("Clear", System.Type.EmptyTypes);
                if (clear != null) clear.Invoke(now, null);
                else if (now.GetType().GetConstructor(System.Type.EmptyTypes) != null) f.SetValue(null, Activator.CreateInstance(now.GetType()));
            }
        }

        /// Ends a running game as a player does: the session's popups closed, the HUD's quit, the main menu's quit.
        public void End()
        {
            var serv = global::Game.Game.serv;
            if (global::Game.Game.ctx != null) {
                while (serv.dialogs.PopupCount > 0) serv.dialogs.RemoveTopPopup();
                global::Game.Game.ctx.QuitGame();
            }
            if (global::Game.Game.serv != null) global::Game.Game.instance.Stop();
        }

        /// Makes the scene as the game's scene holds it, then adds the game.
        public void Boot()
        {
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographic = true;
            camera.AddComponent<global::Game.CameraUtil.CameraCallback>();
            new GameObject("Screenshot Camera").AddComponent<Camera>().gameObject.AddComponent<global::Game.Util.FullsizeScreenshot>();
            var music = new GameObject("MusicPlayer");
            new GameObject("Track 1").AddComponent<AudioSource>().transform.SetParent(music.transform);
            music.AddComponent<global::Game.Services.MusicPlayer>();
            MakeSoundChannels();
            new GameObject("Canvas").AddComponent<Canvas>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            new GameObject("Game").AddComponent<global::Game.Game>();
            Frames(1);
        }

        /// The sound channels of the scene: each is an audio source with its clip table (no clips: no art).
        void MakeSoundChannels()
        {
            var all = new GameObject("UI FX All");
            var mixer = all.AddComponent<Assets.Code.Music.UIEffectsMixer>();
            AudioSource Channel(string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(all.transform);
                go.AddComponent<Assets.Code.Music.UIEffects>().Clips = new List<Assets.Code.Music.UIEffectClip>();
                return go.AddComponent<AudioSource>();
            }
            mixer.ClickFX = Channel("ClickFX");
            mixer.EventFX = Channel("EventFX");
            mixer.BuildFX = Channel("BuildFX");
            mixer.UIFX = Channel("UIFX");
            mixer.CharacterFX = Channel("CharacterFX");
            var voices = mixer.CharacterFX.gameObject.AddComponent<Assets.Code.Music.CharacterEffects>();
            voices.ChildClick = new List<AudioClip>(); voices.ChildUnhappy = new List<AudioClip>();
            voices.FemaleClick = new List<AudioClip>(); voices.FemaleUnhappy = new List<AudioClip>();
            voices.MaleClick = new List<AudioClip>(); voices.MaleUnhappy = new List<AudioClip>();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
                EngineLoop.Frame();
        }

        /// Runs one command; false once the host should stop.
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(p[0].Length).Trim();
            switch (p[0]) {
                case "frames": Frames(int.Parse(p[1])); break;
                case "click": Click(rest); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true)); Frames(2); break;
                case "tap": Tap(F(p[1]), F(p[2]), 0); break;
                case "rtap": Tap(F(p[1]), F(p[2]), 1); break;
                case "drag": Drag(F(p[1]), F(p[2]), F(p[3]), F(p[4])); break;
                // The scroll amount lasts exactly one frame and is then set back to zero, rather
                // than following a real wheel's motion.
                case "wheel": Input.SetScroll(F(p[1])); Frames(1); Input.SetScroll(0); Frames(1); break;
                case "type": {
                    // the path may hold spaces: the longest leading words that name an input field
                    int cut = rest.Length;
                    while (cut > 0 && Find<InputField>(rest.Substring(0, cut)) == null) cut = rest.LastIndexOf(' ', cut - 1);
                    if (cut <= 0) cut = rest.IndexOf(' ') < 0 ? rest.Length : rest.IndexOf(' ');
                    Type(rest.Substring(0, cut), cut < rest.Length ? rest.Substring(cut + 1) : "");
                    break;
                }
                case "link": Link(Head(rest), int.Parse(p[p.Length - 1])); break;
                case "toggle": Widget<Toggle>(rest, t => t.isOn = !t.isOn); break;
                case "slider": Widget<Slider>(Head(rest), s => s.value = F(p[p.Length - 1])); break;
                case "dropdown": DropdownAt(Head(rest), int.Parse(p[p.Length - 1])); break;
                case "dump": Out.Write(Dump()); break;
                case "quit": return false;
                default: Out.WriteLine("unknown command: " + p[0]); break;
            }
            return !Quit;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        static string Head(string rest) { int cut = rest.LastIndexOf(' '); return rest.Substring(0, cut); }

        static bool PathEndsWith(GameObject go, string path)
        {
            string full = go.transform.GetPath();
            return full == path || full.EndsWith("/" + path);
        }

        /// The newest active object with a T whose path ends with the given path; with "#N" after the
        /// path, the N-th of them (from 1) in the order they were made.
        public T Find<T>(string path) where T : Component
        {
            int n = 0, hash = path.LastIndexOf(" #");
            if (hash > 0 && int.TryParse(path.Substring(hash + 2), out n)) path = path.Substring(0, hash);
            var all = EngineLoop.AllGameObjects.Where(go => go != null && go.activeInHierarchy && PathEndsWith(go, path))
                .Select(go => go.GetExistingComponent<T>()).Where(c => c != null).ToList();
            return n > 0 ? all.ElementAtOrDefault(n - 1) : all.LastOrDefault();
        }

        bool Missing(object found, string path)
        {
            if (found != null) return false;
            Out.WriteLine("not found: " + path);
            return true;
        }

        public void Click(string path)
        {
            var button = Find<Button>(path);
            if (Missing(button, path)) return;
            if (!button.interactable) { Out.WriteLine("not interactable: " + path); return; }
            // The listeners are invoked directly, without pointer events or raycasts, so a button
            // lying under another UI object is still clicked, unlike in the player.
            button.onClick.Invoke();
            Frames(1);
        }

        void Widget<T>(string path, Action<T> act) where T : Component
        {
            var w = Find<T>(path);
            if (Missing(w, path)) return;
            act(w);
            Frames(1);
        }

        void Type(string path, string text)
        {
            Widget<InputField>(path, f => { f.ActivateInputField(); f.text = text; f.DeactivateInputField(); });
        }

        void DropdownAt(string path, int index)
        {
            Widget<Dropdown>(path, d => d.value = index);
        }

        /// A click on the N-th link (from 1) of the text at the path: the mouse over the middle of the link's
        /// first character, then a pointer click on the text.
        void Link(string path, int n)
        {
            var text = Find<TMPro.TMP_Text>(path);
            if (Missing(text, path)) return;
            if (n < 1 || n > text.textInfo.linkCount) { Out.WriteLine("no link " + n + ": " + path); return; }
            string[] lines = text.GetParsedText().Split('\n');
            int index = text.textInfo.linkInfo[n - 1].linkTextfirstCharacterIndex, row = 0;
            // The character index counts the newlines, so each earlier line uses up its length
            // plus one: with lines of 10 and 8 characters, index 14 becomes row 1, column 3.
            while (index > lines[row].Length) { index -= lines[row].Length + 1; row++; }
            float longest = Math.Max(1, lines.Max(l => l.Length));
            var c = new Vector3[4];
            text.rectTransform.GetWorldCorners(c);
            // Unlike TextMeshPro's glyph layout, the point assumes equal-width characters and
            // equal-height lines that fill the rect: with a rect 200 wide, a longest line of 20
            // characters and the link at column 4, x is the left edge plus 200 × 4.5 / 20 = 45.
            var at = new Vector3(c[0].x + (c[2].x - c[0].x) * (index + 0.5f) / longest, c[2].y - (c[2].y - c[0].y) * (row + 0.5f) / lines.Length, 0);
            Input.SetMousePosition(at);
            var click = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = at };
            UnityEngine.EventSystems.ExecuteEvents.Execute(text.gameObject, click, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
            Frames(1);
        }

        void Tap(float x, float y, int button)
        {
            Input.SetMousePosition(new Vector3(x, y, 0));
            Input.SetMouseButton(button, true);
            Frames(1);
            Input.SetMouseButton(button, false);
            Frames(1);
        }

        void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            Input.SetMousePosition(new Vector3(x1, y1, 0));
            Input.SetMouseButton(0, true);
            Frames(1);
            // The drag is ten evenly spaced moves, one per frame, rather than the continuous path
            // a real mouse gives.
            for (int i = 1; i <= steps; i++) {
                Input.SetMousePosition(new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0));
                Frames(1);
            }
            Input.SetMouseButton(0, false);
            Frames(1);
        }

        /// Each active object that shows a text or takes input, with its path.
        public string Dump()
        {
            var sb = new StringBuilder();
            foreach (var go in EngineLoop.AllGameObjects.ToList()) {
                if (go == null || !go.activeInHierarchy) continue;
                var parts = new List<string>();
                var text = go.GetExistingComponent<Text>();
                if (text != null && text.enabled) parts.Add("\"" + text.text + "\"");
                var tmp = go.GetExistingComponent<TMPro.TMP_Text>();
                if (tmp != null && tmp.enabled) parts.Add("\"" + tmp.text + "\"");
                var button = go.GetExistingComponent<Button>();
                if (button != null) parts.Add(button.interactable ? "[button]" : "[button, locked]");
                var toggle = go.GetExistingComponent<Toggle>();
                if (toggle != null) parts.Add("[toggle " + (toggle.isOn ? "on" : "off") + "]");
                var slider = go.GetExistingComponent<Slider>();
                if (slider != null) parts.Add("[slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]");
                var field = go.GetExistingComponent<InputField>();
                if (field != null) parts.Add("[input \"" + field.text + "\"]");
                var dd = go.GetExistingComponent<Dropdown>();
                if (dd != null) parts.Add("[dropdown " + dd.value + "]");
                if (parts.Count > 0)
                    sb.Append(go.transform.GetPath()).Append(' ').AppendLine(string.Join(" ", parts));
            }
            return sb.ToString();
        }
    }
}
