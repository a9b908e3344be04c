// Stand-in for Unity's player loop: a console player that plays the scene from typed commands and prints text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity.Entities;
using TMPro;

namespace UnityEngine
{
    /// <summary>
    /// Plays the scene from text commands. Commands queue timed inputs, GUI requests or printouts,
    /// and "frames" calls Frame, which feeds due inputs into Input, sends engine messages, updates
    /// the default ECS World and runs a GUI pass.
    /// </summary>
    public static class ConsolePlayer
    {
        class Timed { public string Kind, Name; public float Value; public int From, To; }

        const float FrameTime = 1f / 60f;
        static readonly List<Timed> inputs = new List<Timed>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        static int frame;
        static bool launched;

        /// <summary>Reads commands until the end of input or Application.Quit.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!Application.quitRequested && (line = input.ReadLine()) != null)
                Command(line, output);
            foreach (var b in Behaviours()) Call(b, "OnApplicationQuit");
        }

        public static void Command(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(parts[0].Length).Trim();
            int next = frame + 1;
            int Int(int i, int fallback = 1) => parts.Length > i ? int.Parse(parts[i], CultureInfo.InvariantCulture) : fallback;
            try
            {
                switch (parts[0])
                {
                    case "frames":
                        for (int i = Int(1); i > 0 && !Application.quitRequested; i--) Frame(output);
                        break;
                    case "key":
                    case "hold":
                        Enum.Parse<KeyCode>(parts[1]);
                        inputs.Add(new Timed { Kind = "key", Name = parts[1], From = next, To = next + (parts[0] == "hold" ? Int(2) : 1) - 1 });
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
                        break;
                    case "lmb":
                        inputs.Add(new Timed { Kind = "lmb", From = next, To = next + Int(1) - 1 });
                        break;
                    case "axis":
                        int n = parts.Length - 1;
                        inputs.Add(new Timed
                        {
                            Kind = "axis", Name = string.Join(" ", parts.Skip(1).Take(n - 2)),
                            Value = float.Parse(parts[n - 1], CultureInfo.InvariantCulture), From = next, To = next + Int(n) - 1,
                        });
                        break;
                    case "click":
                    case "set":
                    case "type":
                        GUIPass.Requests.Add(Request(parts[0], rest));
                        break;
                    case "gui":
                        output.Write(GUIPass.Last);
                        foreach (var t in GameObject.All.SelectMany(g => g.components).OfType<TextMeshProUGUI>())
                            output.WriteLine($"(text) {t.text}");
                        break;
                    case "log":
                        foreach (var l in Debug.Lines) output.WriteLine(l);
                        Debug.Lines.Clear();
                        break;
                    case "entities":
                        foreach (var g in World.DefaultGameObjectInjectionWorld.EntityManager.All
                                     .GroupBy(e => string.Join(", ", e.Item2.Select(t => t.Name).OrderBy(s => s))).OrderByDescending(g => g.Count()))
                            output.WriteLine($"{g.Count()} x {g.Key}");
                        break;
                    case "dump":
                        Dump(parts[1], output);
                        break;
                    default:
                        output.WriteLine($"unknown command: {parts[0]}");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                output.WriteLine($"bad command: {line} ({e.Message})");
            }
        }

        /// <summary>"WINDOW: TEXT" names a window that has been drawn; set's value is its last word; type's \n is a new line.</summary>
        static GUIPass.Request Request(string kind, string rest)
        {
            var r = new GUIPass.Request { Kind = kind };
            int colon = rest.IndexOf(": ", StringComparison.Ordinal);
            if (colon >= 0 && GUIPass.Titles.Contains(rest.Substring(0, colon))) { r.Window = rest.Substring(0, colon); rest = rest.Substring(colon + 2); }
            if (kind == "set")
            {
                int space = rest.LastIndexOf(' ');
                r.Value = rest.Substring(space + 1);
                rest = rest.Substring(0, space);
            }
            if (kind == "type") r.Value = rest.Replace("\\n", "\n");
            else r.Label = rest;
            return r;
        }

        static IEnumerable<MonoBehaviour> Behaviours() => GameObject.All.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        /// <summary>Sends an engine message; an exception is logged, as the engine does, and the frame goes on.</summary>
        static object Call(MonoBehaviour b, string message)
        {
            try { return b.Call(message); }
            catch (TargetInvocationException e) { Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({b.GetType().Name}.{message})"); }
            return null;
        }

        /// <summary>One 1/60 s frame: Start, Update, coroutines, the default World's systems, then a GUI pass.</summary>
        public static void Frame(TextWriter output)
        {
            // Runs every RuntimeInitializeOnLoadMethod at the first frame, whatever its load type.
            // Unity runs each one at its own load phase during startup.
            if (!launched)
            {
                launched = true;
                foreach (var m in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"))
                             .SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                             .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null))
                    m.Invoke(null, null);
            }
            frame++;
            // Each frame is exactly 1/60 s of game time, scaled by timeScale, however long it
            // takes to run. Unity's deltaTime follows real frame time.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            var now = inputs.Where(i => i.From <= frame && frame <= i.To).ToList();
            inputs.RemoveAll(i => i.To < frame);
            Input.down.Clear();
            foreach (var k in now.Where(i => i.Kind == "key" && i.From == frame)) Input.down.Add(Enum.Parse<KeyCode>(k.Name));
            Input.mouseHeld = now.Any(i => i.Kind == "lmb");
            Input.mouseDown = now.Any(i => i.Kind == "lmb" && i.From == frame);
            Input.axes.Clear();
            foreach (var a in now.Where(i => i.Kind == "axis")) Input.axes[a.Name] = a.Value;

            var behaviours = Behaviours();
            var resumed = coroutines.ToList();
            // Only Start, Update, OnGUI and, when Run ends, OnApplicationQuit are sent.
            // FixedUpdate and LateUpdate never run here.
            foreach (var b in behaviours.Where(started.Add))
                if (Call(b, "Start") is IEnumerator routine && routine.MoveNext()) coroutines.Add(routine);
            foreach (var b in behaviours) Call(b, "Update");
            // Every coroutine advances one step per frame whatever it yields. A WaitForSeconds or
            // a nested coroutine therefore waits one frame, not its time or its end.
            foreach (var c in resumed)
                if (!c.MoveNext()) coroutines.Remove(c);
            try { World.DefaultGameObjectInjectionWorld.Update(); }
            catch (Exception e) { Debug.LogError($"{e.GetType().Name}: {e.Message} (systems)"); }

            GUIPass.Begin();
            // OnGUI runs once per frame, unlike Unity, which calls it for each GUI event.
            foreach (var b in behaviours) Call(b, "OnGUI");
            foreach (var r in GUIPass.End())
                output.WriteLine($"{r.Kind}: nothing takes '{r.Label ?? r.Value}'{(r.Window == null ? "" : $" in {r.Window}")}");
        }

        static void Dump(string typeName, TextWriter output)
        {
            var m = World.DefaultGameObjectInjectionWorld.EntityManager;
            foreach (var (e, types) in m.All)
                foreach (var t in types.Where(t => t.Name == typeName))
                    output.WriteLine($"{e} {Format(m.GetValue(e, t))}");
        }

        static string Format(object v)
        {
            var t = v.GetType();
            if (t.GetMethod("ToString", Type.EmptyTypes).DeclaringType == t || t.IsPrimitive) return v.ToString();
            return "{ " + string.Join(", ", t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => $"{f.Name} = {Format(f.GetValue(v) ?? "null")}")) + " }";
        }
    }
}
