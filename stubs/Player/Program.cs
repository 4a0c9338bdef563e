// Stands in for the Unity player: the settings, the scene table (what scenes 0 and 2 hold), the frame loop and the console that is its screen, mouse and keyboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>The console's `midi` command: (device, note, velocity). The devices' stand-ins set it; by default there is no device.</summary>
    public static Action<int, int, int> MidiHit = (device, note, velocity) => Console.WriteLine("!! midi: no device");

    const string Usage = "flags: --platform WindowsPlayer|Android --data DIR --persistent DIR --version X --screen WxH --script FILE --devices NAME,NAME\n"
        + "commands: show [PATH] | click PATH | type PATH TEXT | key KEY | midi NOTE VELOCITY [DEVICE] | drag PATH [VALUE] | wait SECONDS | until TEXT [SECONDS] | quit";

    const float Settle = 0.5f;   // simulated seconds a click or typing takes, so its effects (tweens, windows) show

    static bool s_Failed;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Console.InputEncoding = new UTF8Encoding(false);
        string run = typeof(Player).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "PlayerRun").Value;
        Dictionary<string, string> flags = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i += 2)
        {
            if (!args[i].StartsWith("--") || i + 1 >= args.Length)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            flags[args[i].Substring(2)] = args[i + 1];
        }
        string Flag(string name, string otherwise) => flags.TryGetValue(name, out string v) ? v : otherwise;

        Application.platform = Enum.Parse<RuntimePlatform>(Flag("platform", "WindowsPlayer"));
        bool android = Application.platform == RuntimePlatform.Android;
        // On Android the game cuts persistentDataPath back to the storage root before "Android".
        Application.dataPath = Folder(Flag("data", run + "/Data"));
        Application.persistentDataPath = Folder(Flag("persistent", android ? run + "/storage/Android/data/com.lantarex.cn/files" : run + "/Persistent"));
        Application.version = Flag("version", Application.version);
        string[] screen = Flag("screen", "1920x1080").Split('x');
        Screen.width = int.Parse(screen[0]);
        Screen.height = int.Parse(screen[1]);
        // The game's Resources: the data folder's if it has one, else those shipped in src/Resources.
        Resources.Folder = Directory.Exists(Application.dataPath + "/Resources") ? Application.dataPath + "/Resources"
            : typeof(Player).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "GameResources").Value;
        TextReader input = flags.TryGetValue("script", out string script) ? new StreamReader(script) : Console.In;
        bool echo = script != null || Console.IsInputRedirected;   // a typed command is on the screen already

        // The drum kits plugged in (winmm MIDI-in on Windows, the Java plug-in on Android).
        DeviceStandIns.Install(Flag("devices", "").Split(',', StringSplitOptions.RemoveEmptyEntries));
        MidiHit = (device, note, velocity) => DeviceStandIns.Hit(note, velocity, device);

        Engine.LoadSceneByIndex = LoadScene;
        LoadScene(0);
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (echo) Console.WriteLine("> " + line);
            try { Command(Split(line)); }
            catch (Exception e) { Debug.LogException(e); }
        }
        Engine.Quit();
        Console.Out.Flush();
        Environment.Exit(s_Failed ? 1 : 0);   // foreground threads of the game (sockets) do not keep it alive
        return 0;
    }

    static string Folder(string path)
    {
        Directory.CreateDirectory(path);
        return Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/');
    }

    // ---- the scene table ----

    static void LoadScene(int index)
    {
        Engine.DestroyNonPersistentRoots();
        Engine.ActiveSceneIndex = index;
        if (index == 0)
        {
            // A root GameStart holding the tagged canvas with the UI's layers; GameStart's Awake runs last, as a scene's Awakes follow its objects.
            GameObject root = new GameObject("GameStart");
            GameObject canvas = Child(root, "Canvas");
            canvas.tag = "_TagCanvas";
            canvas.AddComponent<CanvasScaler>();
            foreach (string layer in new[] { "Normal", "Fixed", "PopUp", "ScriptManager" }) Child(canvas, layer);
            Child(canvas.transform.Find("Fixed").gameObject, "Text").AddComponent<Text>();
            root.AddComponent<GetWindowsDevice>();   // scene-placed: no code of the game creates it
            root.AddComponent<GameStart>();
        }
        else if (index == 2)
        {
            // The game scene: GameSceneFuction with its scene-wired fields, and the lanes it finds by name ("0".."8", "9" the bar lines).
            GameObject game = new GameObject("GameSceneFuction");
            game.SetActive(false);
            GameObject canvas = new GameObject("GameCanvas");
            Child(canvas, "bg").AddComponent<Image>();
            GameSceneFuction f = game.AddComponent<GameSceneFuction>();
            f.canvas_root = canvas.transform;
            f.ClassDrumPar = Child(canvas, "ClassDrumPar").transform;
            foreach (string lanes in new[] { "TasteStartPos", "PromotionStartPos" })
            {
                GameObject parent = new GameObject(lanes);
                for (int i = 0; i <= 9; i++) Child(parent, i.ToString());
            }
            game.SetActive(true);
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // ---- the frame loop ----

    /// <summary>One frame, after the real I/O in flight has ended (bounded), so runs do not depend on the machine's speed.</summary>
    static void Frame()
    {
        DateTime limit = DateTime.UtcNow.AddSeconds(10);
        while (DateTime.UtcNow < limit && (Engine.IOPending(TimeSpan.FromSeconds(10)) || WorkerRunning())) Thread.Sleep(1);
        Engine.Tick();
    }

    static void Run(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
        for (int i = 0; i < frames && !Engine.QuitRequested; i++) Frame();
    }

    static readonly Dictionary<string, DateTime> s_Workers = new Dictionary<string, DateTime>();

    /// <summary>
    /// The game's own worker threads (OSS downloads feeding RunWithUnity's queue) are unnamed, so on Linux they
    /// carry the main thread's name; each is waited for up to 3 s from when it is first seen (longer ones are
    /// listeners, e.g. a socket's).
    /// </summary>
    static bool WorkerRunning()
    {
        if (!OperatingSystem.IsLinux()) return false;
        string main = File.ReadAllText("/proc/self/comm"), pid = Environment.ProcessId.ToString();
        foreach (string task in Directory.GetDirectories("/proc/self/task"))
        {
            string tid = Path.GetFileName(task), comm;
            try { comm = File.ReadAllText(task + "/comm"); }
            catch (IOException) { continue; }   // it has just ended
            if (tid == pid || comm != main) continue;
            if (!s_Workers.TryGetValue(tid, out DateTime seen)) s_Workers[tid] = seen = DateTime.UtcNow;
            if (DateTime.UtcNow - seen < TimeSpan.FromSeconds(3)) return true;
        }
        return false;
    }

    // ---- the console ----

    static void Command(List<string> a)
    {
        switch (a[0])
        {
            case "show":
                GameObject top = a.Count > 1 ? Resolve(a[1]) : GameObject.FindGameObjectWithTag("_TagCanvas");
                if (top != null || a.Count == 1) Console.Write(Show(top));
                break;
            case "click":
                if (Need(a, 2) && Resolve(a[1]) is GameObject clicked)
                {
                    Click(clicked);
                    Settled();
                }
                break;
            case "type":
                if (Need(a, 2) && Resolve(a[1]) is GameObject go)
                {
                    InputField field = go.GetComponents<InputField>().FirstOrDefault();
                    if (field == null) Fail("type: " + a[1] + " is no InputField");
                    else
                    {
                        // As a user: press the field (it takes the focus), clear it, enter the text a character at a time.
                        Click(go);
                        string text = string.Join(" ", a.Skip(2));
                        field.text = "";
                        for (int i = 1; i <= text.Length; i++) field.text = text.Substring(0, i);
                        Settled();
                    }
                }
                break;
            case "key":
                if (Need(a, 2) && Enum.TryParse(a[1], true, out KeyCode key))
                {
                    Input.PressKey(key);
                    Frame();
                }
                else if (a.Count > 1) Fail("key: no key " + a[1]);
                break;
            case "midi":
                if (Need(a, 3))
                {
                    float fixedTime = Time.fixedTime;
                    MidiHit(a.Count > 3 ? int.Parse(a[3]) : 0, int.Parse(a[1]), int.Parse(a[2]));
                    Frame();
                    if (Time.fixedTime == fixedTime) Frame();   // the game takes a hit in FixedUpdate, which not every frame has
                }
                break;
            case "drag":
                if (Need(a, 2) && Resolve(a[1]) is GameObject dragged)
                {
                    Drag(dragged, a.Count > 2 ? float.Parse(a[2]) : 0f);
                    Settled();
                }
                break;
            case "wait":
                if (Need(a, 2)) Run(float.Parse(a[1]));
                break;
            case "until":
                if (Need(a, 2))
                {
                    bool timed = a.Count > 2 && float.TryParse(a[a.Count - 1], out float s);
                    float seconds = timed ? float.Parse(a[a.Count - 1]) : 30f;
                    string text = string.Join(" ", a.Skip(1).Take(a.Count - (timed ? 2 : 1)));
                    int frames = (int)Math.Round(seconds / Engine.FrameStep);
                    for (int i = 0; !Shown(text); i++)
                    {
                        if (i >= frames || Engine.QuitRequested)
                        {
                            Fail("until: \"" + text + "\" not shown after " + seconds + " s");
                            break;
                        }
                        Frame();
                    }
                    Frame();   // a user sees a window after its first frame, when its Start has run
                }
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Fail("unknown command " + a[0] + "\n" + Usage);
                break;
        }
    }

    /// <summary>
    /// After an input: what it destroyed goes first, as at the end of the frame the input came in (so no reply to
    /// what it sent is handled before), then the input's settle.
    /// </summary>
    static void Settled()
    {
        Engine.RunDestroys();
        Run(Settle);
    }

    static void Fail(string message)
    {
        Console.WriteLine("!! " + message);
        s_Failed = true;
    }

    static bool Need(List<string> a, int count)
    {
        if (a.Count >= count) return true;
        Fail(a[0] + ": too few arguments\n" + Usage);
        return false;
    }

    static bool Shown(string text) => Show(GameObject.FindGameObjectWithTag("_TagCanvas")).Contains(text);

    /// <summary>Words split at spaces; "a quoted part" is one word.</summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        for (int i = 0; i < line.Length;)
        {
            if (line[i] == ' ') { i++; continue; }
            int end = line[i] == '"' ? line.IndexOf('"', i + 1) : line.IndexOf(' ', i);
            if (end < 0) end = line.Length;
            words.Add(line[i] == '"' ? line.Substring(i + 1, end - i - 1) : line.Substring(i, end - i));
            i = end + 1;
        }
        return words;
    }

    // Everything below reads the hierarchy through childCount/GetChild in range and GetComponents, which make nothing.

    static IEnumerable<Transform> Children(Transform t)
    {
        for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
    }

    static IEnumerable<Transform> ActiveTree(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) yield break;
        yield return t;
        foreach (Transform c in Children(t))
            foreach (Transform d in ActiveTree(c)) yield return d;
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The one active object whose path is PATH or ends with "/PATH" (a leading '/' asks for a root's path);
    /// a part #N names the N-th (from 0) active child, as a user picks a row whose name (a token) is not shown.</summary>
    static GameObject Resolve(string path)
    {
        List<Transform> hits = Engine.Roots.ToArray().SelectMany(r => ActiveTree(r.transform))
            .Where(t => path.Contains('#') ? Indexed(t, path)
                : path.StartsWith("/") ? "/" + PathOf(t) == path : PathOf(t) == path || PathOf(t).EndsWith("/" + path)).ToList();
        if (hits.Count == 1) return hits[0].gameObject;
        Fail(hits.Count == 0 ? "no active object " + path
            : path + " names " + hits.Count + " objects: " + string.Join(", ", hits.Take(5).Select(PathOf)));
        return null;
    }

    static bool Indexed(Transform t, string path)
    {
        string[] parts = path.TrimStart('/').Split('/');
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null) return false;
            if (parts[i].StartsWith("#") && int.TryParse(parts[i].Substring(1), out int n)
                ? t.parent == null || Children(t.parent).Where(c => c.gameObject.activeInHierarchy).ElementAtOrDefault(n) != t
                : t.name != parts[i]) return false;
        }
        return !path.StartsWith("/") || t == null;
    }

    /// <summary>The active objects under top (every root when null), one a line, indented, with their Text, InputField text and Toggle state.</summary>
    static string Show(GameObject top)
    {
        StringBuilder sb = new StringBuilder();
        foreach (Transform t in top != null ? new[] { top.transform } : Engine.Roots.ToArray().Select(r => r.transform))
            Show(t, 0, sb);
        return sb.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (Text text in t.GetComponents<Text>())
            if (text.text.Length > 0) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        foreach (InputField f in t.GetComponents<InputField>()) sb.Append(" [input \"").Append(f.text).Append("\"]");
        foreach (Toggle g in t.GetComponents<Toggle>()) sb.Append(g.isOn ? " [on]" : " [off]");
        sb.Append('\n');
        foreach (Transform c in Children(t)) Show(c, depth + 1, sb);
    }

    /// <summary>
    /// A press, release and click on go, as Unity's input module sends them: each to the nearest object from go
    /// upwards with an active handler, every handler component there; pressing outside the selected object
    /// deselects it first (an InputField then ends its edit).
    /// </summary>
    static void Click(GameObject go)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        if (EventSystem.current.currentSelectedGameObject != Handler<ISelectHandler>(go)) EventSystem.current.SetSelectedGameObject(null);
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
    }

    /// <summary>
    /// A finger's drag on go: a Slider or Scrollbar there moves to value (a Slider fires onValueChanged); else
    /// it is a scrolled list pulled past its end: its scrollbar (the nearest one from go upwards) goes to 0
    /// and its ScrollRect's y below 0, firing onValueChanged, and after the release springs back to 0.
    /// </summary>
    static void Drag(GameObject go, float value)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        ScrollRect list = go.GetComponents<ScrollRect>().FirstOrDefault();
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
        Slider slider = go.GetComponents<Slider>().FirstOrDefault();
        Scrollbar scrollbar = go.GetComponents<Scrollbar>().FirstOrDefault();
        if (slider != null) slider.value = value;
        else if (scrollbar != null) scrollbar.value = value;
        else
        {
            // The lists load a page at most every 2 whole seconds of the wall clock (DateTime.Now), which simulated
            // time does not move: the pull takes them in real time, so a script pages the same on every machine.
            Thread.Sleep(2000);
            for (Transform t = go.transform; t != null && scrollbar == null; t = t.parent)
                scrollbar = ActiveTree(t).SelectMany(d => d.GetComponents<Scrollbar>()).FirstOrDefault();
            if (scrollbar != null) scrollbar.value = 0;
            if (list != null) list.normalizedPosition = new Vector2(list.normalizedPosition.x, -0.1f);
        }
        Send<IDragHandler>(go, h => h.OnDrag(data));
        Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        if (list != null && list.normalizedPosition.y < 0) list.normalizedPosition = new Vector2(list.normalizedPosition.x, 0);
    }

    static T[] Handlers<T>(Transform t) => t.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToArray();

    static GameObject Handler<T>(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (Handlers<T>(t).Length > 0) return t.gameObject;
        return null;
    }

    static void Send<T>(GameObject go, Action<T> call)
    {
        GameObject target = Handler<T>(go);
        if (target == null) return;
        foreach (T h in Handlers<T>(target.transform))
        {
            try { call(h); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
