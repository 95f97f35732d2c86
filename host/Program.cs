// The host: does the Unity player's part for the game in src/. It registers the scenes (built in
// code, see Scenes.cs), loads build index 0, runs frames and reads typed commands for what a
// player's keys and mouse do. Usage: Host [--data DIR] [COMMAND-FILE]   (commands from stdin when
// no file is given; one command a line, '#' starts a comment).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "spaceshooter-data"), file = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else file = args[i];
        }
        Directory.CreateDirectory(data);
        Application.persistentDataPath = Path.GetFullPath(data);
        // 'realtime on': each frame waits for the wall clock (the game times its fire intervals with DateTime.Now).
        Engine.FrameStarted += () => { if (pace == null) return; paced += Time.unscaledDeltaTime; int ms = (int)((paced - pace.Elapsed.TotalSeconds) * 1000); if (ms > 0) System.Threading.Thread.Sleep(ms); };
        Scenes.Register();
        Engine.Boot(0);
        Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var input = file == null ? Console.In : new StreamReader(file);
        string line;
        while ((line = input.ReadLine()) != null && !Engine.QuitRequested)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { if (!Run(line)) break; }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        if (Engine.QuitRequested) Console.WriteLine("application quit");
        return 0;
    }

    static System.Diagnostics.Stopwatch pace;
    static double paced;

    static bool Run(string line)
    {
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1] : null;
        switch (parts[0])
        {
            case "frames": Engine.RunFrames(int.Parse(arg)); break;
            case "seconds": Engine.RunFrames((int)Math.Ceiling(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / Time.fixedDeltaTime)); break;
            case "key": Keyboard.current.Tap(Key(arg)); Engine.Frame(); break;
            case "press": Keyboard.current.Press(Key(arg)); break;
            case "release": Keyboard.current.Release(Key(arg)); break;
            case "action": PlayerInput.Send(arg, parts.Length > 2 ? Value(parts[2]) : null); Engine.Frame(); break;
            case "call": Call(arg, parts.Length > 2 ? parts[2] : null); Engine.Frame(); break;
            case "click": Click(Control<UnityEngine.UI.Button>(arg)); Engine.Frame(); break;
            case "set": Set(arg, parts.Length > 2 ? parts[2] : ""); Engine.Frame(); break;
            case "hover": Hover(string.Join(" ", parts.Skip(1))); Engine.Frame(); break;
            case "show": Show(); break;
            case "scene": Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); break;
            case "state": Console.WriteLine("state " + GameManager.Instance?.State); break;
            case "where":
                foreach (var g in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(arg)))
                    Console.WriteLine("  " + g.name + " " + g.position.x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "," + g.position.y.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "," + g.position.z.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "get": Console.WriteLine(arg + " = " + Get(arg)); break;
            case "realtime": pace = arg == "on" ? System.Diagnostics.Stopwatch.StartNew() : null; paced = 0; break;
            case "quit": return false;
            default: Console.WriteLine("unknown command " + parts[0]); break;
        }
        return true;
    }

    static Key Key(string name) => (Key)Enum.Parse(typeof(Key), name, true);

    static object Value(string text)
    {
        if (text == "true" || text == "false") return text == "true";
        var v = text.Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return v.Length == 2 ? new Vector2(v[0], v[1]) : (object)v[0];
    }

    // "call Type.Method [arg]": invokes a public method on a live component of that type, as a
    // scene's button or event would.
    // "get Type.a.b.0.c": a member of the type (of its live component if it is one), then fields/properties, a number indexing a list.
    static object Get(string path)
    {
        var parts = path.Split('.');
        int n = Enumerable.Range(1, parts.Length).First(i => FindType(string.Join(".", parts.Take(i))) != null || i == parts.Length);
        object v = null;
        var t = FindType(string.Join(".", parts.Take(n))) ?? throw new Exception("no type in " + path);
        if (typeof(Component).IsAssignableFrom(t)) v = UnityEngine.Object.FindObjectsOfType(t).FirstOrDefault();
        foreach (var p in parts.Skip(n))
        {
            if (int.TryParse(p, out int i)) v = ((System.Collections.IList)v)[i];
            else
            {
                var f = (MemberInfo)t.GetField(p, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                    ?? t.GetProperty(p, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance) ?? throw new Exception("no member " + p);
                v = f is FieldInfo fi ? fi.GetValue(v) : ((PropertyInfo)f).GetValue(v);
            }
            t = v?.GetType();
            if (t == null) return "null";
        }
        return v is System.Collections.IList l && !(v is string) ? string.Join(",", l.Cast<object>()) : v;
    }
    static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

    static void Call(string target, string arg)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
            ?? throw new Exception("no type " + typeName);
        // One argument takes the whole text; a method with no such form gets it split on spaces.
        var args = arg == null ? new string[0] : new[] { arg };
        var ms = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(x => x.Name == method).ToList();
        if (arg != null && !ms.Any(x => x.GetParameters().Length == 1)) args = arg.Split(' ');
        var m = ms.FirstOrDefault(x => x.GetParameters().Length == args.Length) ?? throw new Exception("no method " + target);
        var all = typeof(Component).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectsOfType(type, true).Cast<Component>().ToList() : new();
        var comp = all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault()
            ?? (m.IsStatic ? null : throw new Exception("no live " + typeName));
        object[] a = args.Select((x, i) => Convert(x, m.GetParameters()[i].ParameterType)).ToArray();
        var r = m.Invoke(m.IsStatic ? null : comp, a);
        if (r is System.Collections.IEnumerator co && comp is MonoBehaviour mb) mb.StartCoroutine(co);
    }

    // "click NAME" / "set NAME VALUE": a player's click on the scene's button, or change of its
    // toggle, slider, dropdown or input field, found by the GameObject's name (active ones first).
    static T Control<T>(string name) where T : Component
    {
        var all = UnityEngine.Object.FindObjectsOfType<T>(true).Where(c => c.name == name).ToList();
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault() ?? throw new Exception("no " + typeof(T).Name + " " + name);
    }

    // A disabled, hidden or non-interactable button takes no click, as in the player.
    static void Click(UnityEngine.UI.Button b)
    {
        if (b.isActiveAndEnabled && b.interactable) b.onClick.Invoke();
        else Console.WriteLine("click refused: " + b.name + " is disabled");
    }

    // "hover NAME": the pointer moves onto that object (pointer enter on its components) and off the one before (pointer exit).
    static GameObject hovered;
    static void Hover(string name)
    {
        var e = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        if (hovered != null) foreach (var h in hovered.GetComponents<UnityEngine.EventSystems.IPointerExitHandler>()) h.OnPointerExit(e);
        hovered = Control<Transform>(name).gameObject;
        foreach (var h in hovered.GetComponents<UnityEngine.EventSystems.IPointerEnterHandler>()) h.OnPointerEnter(e);
    }

    static void Set(string name, string value)
    {
        var go = Control<Transform>(name).gameObject;
        if (go.GetComponent<UnityEngine.UI.Toggle>() is var t && t != null) t.isOn = value == "true";
        else if (go.GetComponent<UnityEngine.UI.Slider>() is var s && s != null) s.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        else if (go.GetComponent<UnityEngine.UI.Dropdown>() is var d && d != null) d.value = int.TryParse(value, out int i) ? i : d.options.FindIndex(o => o.text == value);
        else if (go.GetComponent<UnityEngine.UI.InputField>() is var f && f != null) { f.text = value; f.onEndEdit?.Invoke(value); }
        else throw new Exception(name + " is no control");
    }

    static object Convert(string arg, Type t)
    {
        if (t.IsEnum) return Enum.Parse(t, arg, true);
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            return t == typeof(GameObject) ? GameObject.Find(arg) : (object)GameObject.Find(arg)?.GetComponent(t);
        return System.Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    // Prints the texts that a player sees: every active, enabled Text or TMP text, grouped by the
    // active panel (root child) that holds it.
    static void Show()
    {
        foreach (var root in Engine.Roots.Where(r => r != null && r.activeInHierarchy).ToList())
            foreach (var t in root.GetComponentsInChildren<Component>(false))
            {
                string s = t is UnityEngine.UI.Text ut && ut.enabled ? ut.text : t is TMPro.TMP_Text tt && tt.enabled ? tt.text : null;
                if (!string.IsNullOrWhiteSpace(s)) Console.WriteLine("  [" + Panel(t.transform) + "] " + s.Replace("\n", " | "));
            }
    }

    static string Panel(Transform t)
    {
        var p = t;
        while (p.parent != null && !p.name.Contains("Panel")) p = p.parent;
        return p.name;
    }
}
