// Stand-in for Unity's player: boots the game, loads a scene and drives it with commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const string Usage = "usage: UnityPlayer <scene> [--persistent <dir>] [--seed <n>]";
    static InputField _input;
    static Dropdown _dropdown;

    static int Main(string[] args)
    {
        if (args.Length == 0 || args.Length % 2 == 0) { Console.Error.WriteLine(Usage); return 2; }
        string persistent = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer");
        int seed = 0;
        for (int i = 1; i < args.Length; i += 2)
            if (args[i] == "--persistent") persistent = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
            else { Console.Error.WriteLine(Usage); return 2; }
        // Unity's Application.persistentDataPath is read-only and set by the engine for each
        // platform. Here it is assigned from --persistent, or else a UnityPlayer folder under the
        // local application data folder, and dataPath becomes the program's own directory.
        Application.persistentDataPath = persistent;
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        // Unity starts UnityEngine.Random from a different seed on each run. Here the seed is
        // fixed, 0 unless --seed gives another, so runs repeat.
        UnityEngine.Random.InitState(seed);
        try
        {
            Engine.Boot(Assembly.Load("Game"));
            SceneManager.LoadScene(args[0]);
            Engine.Step(1);
        }
        catch (Exception e) { Console.Error.WriteLine("error: " + Inner(e).Message); return 1; }
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            if (cmd == "quit") break;
            if (cmd.Length == 0 || cmd.StartsWith("#")) continue;
            try { Run(cmd, rest); }
            catch (Exception e) { Console.WriteLine("error: " + cmd + ": " + Inner(e).Message); }
        }
        return 0;
    }

    static Exception Inner(Exception e) { return e is TargetInvocationException && e.InnerException != null ? e.InnerException : e; }

    static void Run(string cmd, string rest)
    {
        switch (cmd)
        {
            case "click": Click(Find(rest), 1); break;
            case "longclick": Click(Find(rest), 12); break;
            case "drag": Drag(rest); break;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Engine.Step(2); break;
            case "type": Type(rest); break;
            case "choose": Choose(rest); break;
            case "tap": Tap(rest, 1); break;
            case "longtap": Tap(rest, 12); break;
            case "mapdrag": MapDrag(rest); break;
            case "slide": Slide(rest); break;
            case "step": Engine.Step(rest.Length == 0 ? 1 : int.Parse(rest)); break;
            case "screen": foreach (GameObject root in Roots()) Print(root, 0); break;
            default: Console.WriteLine("error: unknown command '" + cmd + "' (click, longclick, drag, key, type, choose, tap, longtap, mapdrag, slide, step, screen, quit)"); break;
        }
    }

    static GameObject[] Roots() { return SceneManager.GetActiveScene().GetRootGameObjects(); }

    // A path names objects from a scene root, '/'-separated. Among same-named siblings the active ones come first,
    // in sibling order; a step "name[n]" takes the n-th of them (from 1), a plain name the first.
    static GameObject Lookup(string path)
    {
        Transform t = null;
        foreach (string step in path.Split('/'))
        {
            int open = step.EndsWith("]") ? step.LastIndexOf('[') : -1, n = 1;
            if (open > 0 && !int.TryParse(step.Substring(open + 1, step.Length - open - 2), out n)) open = -1;
            string name = open > 0 ? step.Substring(0, open) : step;
            IEnumerable<Transform> among = t == null ? Roots().Select(r => r.transform) : t.Cast<Transform>();
            List<Transform> named = among.Where(c => c.name == name).OrderBy(c => !c.gameObject.activeInHierarchy).ToList();
            if (n < 1 || n > named.Count) return null;
            t = named[n - 1];
        }
        return t != null ? t.gameObject : null;
    }

    static GameObject Find(string path)
    {
        GameObject go = Lookup(path);
        if (go == null) throw new Exception("no object at '" + path + "'");
        if (!go.activeInHierarchy) throw new Exception("'" + path + "' is inactive");
        return go;
    }

    static PointerEventData Pointer(Vector2 at)
    {
        // Input.mousePosition is read-only in Unity. Here it is written, so scripts that read it
        // see the simulated pointer.
        Input.mousePosition = new Vector3(at.x, at.y, 0f);
        return new PointerEventData { pointerId = -1, position = at, pressPosition = at };
    }

    static Vector2 At(GameObject go) { Vector3 p = go.transform.position; return new Vector2(p.x, p.y); }

    static void Click(GameObject go, int frames)
    {
        InputField field = go.GetComponentInParent<InputField>();
        if (field) _input = field;
        Dropdown dropdown = go.GetComponentInParent<Dropdown>();
        if (dropdown) _dropdown = dropdown;
        Press(go, Pointer(At(go)), frames);
    }

    static void Press(GameObject go, PointerEventData data, int frames)
    {
        // Unlike Unity's EventSystem, no raycast picks the target. The events go straight to the
        // named object and up its parents, and the click is sent even when no handler took the
        // press.
        GameObject down = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        Engine.Step(frames);
        ExecuteEvents.ExecuteHierarchy(down ? down : go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        Engine.Step(1);
    }

    // The two objects or points are split at the first space after which both are valid (names may hold spaces).
    static bool Split(string rest, Func<string, bool> valid, out string a, out string b)
    {
        for (int sp = rest.IndexOf(' '); sp > 0; sp = rest.IndexOf(' ', sp + 1))
        {
            a = rest.Substring(0, sp).Trim();
            b = rest.Substring(sp + 1).Trim();
            if (valid(a) && valid(b)) return true;
        }
        a = b = null;
        return false;
    }

    static void Drag(string rest)
    {
        if (!Split(rest, p => Lookup(p) != null || Numbers(p, out _, out _), out string a, out string b))
            throw new Exception("usage: drag <path> <toPath> (or <toX> <toY>, a screen point), the objects existing");
        GameObject from = Find(a);
        DragAlong(from, At(from), Numbers(b, out float x, out float y) ? new Vector2(x, y) : At(Find(b)));
    }

    // Pointer down, begin drag, drag in 4 frames with the pointer moving from a to b, pointer up and end drag.
    static void DragAlong(GameObject go, Vector2 a, Vector2 b)
    {
        PointerEventData data = Pointer(a);
        GameObject down = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        Engine.Step(1);
        data.dragging = true;
        GameObject got = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.beginDragHandler);
        if (!got) got = go;
        for (int i = 1; i <= 4; i++)
        {
            Vector2 at = a + (b - a) * (i / 4f);
            data.position = at;
            Input.mousePosition = new Vector3(at.x, at.y, 0f);
            ExecuteEvents.ExecuteHierarchy(got, data, ExecuteEvents.dragHandler);
            Engine.Step(1);
        }
        ExecuteEvents.ExecuteHierarchy(down ? down : go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(got, data, ExecuteEvents.endDragHandler);
        Engine.Step(1);
    }

    // Sets a slider's value as dragging its handle there would (onValueChanged fires).
    static void Slide(string rest)
    {
        int sp = rest.LastIndexOf(' ');
        Slider slider = sp < 0 ? null : Find(rest.Substring(0, sp)).GetComponentInParent<Slider>();
        if (!slider) throw new Exception("usage: slide <path of a Slider> <value>");
        if (!slider.IsInteractable()) throw new Exception("the slider is not interactable");
        slider.value = float.Parse(rest.Substring(sp + 1), CultureInfo.InvariantCulture);
        Engine.Step(1);
    }

    static void Type(string text)
    {
        InputField field = _input && _input.gameObject.activeInHierarchy ? _input : null;
        foreach (GameObject root in Roots()) if (field == null) field = root.GetComponentInChildren<InputField>();
        if (field == null) throw new Exception("no active InputField");
        field.text = text;
        field.onEndEdit.Invoke(text);
        Engine.Step(1);
    }

    static void Choose(string rest)
    {
        int sp = rest.LastIndexOf(' ');
        Dropdown dropdown = sp < 0 ? _dropdown : Find(rest.Substring(0, sp)).GetComponentInParent<Dropdown>();
        if (!dropdown) throw new Exception("no Dropdown " + (sp < 0 ? "was clicked" : "at that path"));
        _dropdown = dropdown;
        dropdown.value = int.Parse(rest.Substring(sp + 1));
        Engine.Step(1);
    }

    // A map point is a world point "x z" or the path of an object on the map; it is given as its screen point.
    static bool Numbers(string point, out float x, out float z)
    {
        string[] xz = point.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        x = z = 0f;
        return xz.Length == 2 && float.TryParse(xz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(xz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
    }

    static Vector2 MapPoint(string point)
    {
        if (!Camera.main) throw new Exception("no camera");
        Vector3 world = Numbers(point, out float x, out float z) ? new Vector3(x, 0f, z) : Find(point).transform.position;
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return new Vector2(s.x, s.y);
    }

    static GameObject Receiver()
    {
        GameObject target = null;
        foreach (GameObject root in Roots()) Receiver(root, ref target);
        if (target == null) throw new Exception("no full-screen input receiver is active");
        return target;
    }

    static void Tap(string rest, int frames) { Press(Receiver(), Pointer(MapPoint(rest)), frames); }

    static void MapDrag(string rest)
    {
        if (!Split(rest, p => Numbers(p, out _, out _) || Lookup(p) != null, out string a, out string b))
            throw new Exception("usage: mapdrag <x> <z> <toX> <toZ> (or two object paths)");
        DragAlong(Receiver(), MapPoint(a), MapPoint(b));
    }

    // The topmost (last drawn) active stretched RectTransform with an enabled pointer handler.
    static void Receiver(GameObject go, ref GameObject found)
    {
        if (!go.activeInHierarchy) return;
        if (go.transform is RectTransform rt && rt.anchorMin == Vector2.zero && rt.anchorMax == new Vector2(1f, 1f)
            && Array.Exists(go.GetComponents<Component>(), c => (c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler) && (!(c is Behaviour b) || b.enabled)))
            found = go;
        for (int i = 0; i < go.transform.childCount; i++) Receiver(go.transform.GetChild(i).gameObject, ref found);
    }

    static void Print(GameObject go, int depth)
    {
        if (!go.activeInHierarchy) return;
        string line = new string(' ', depth * 2) + go.name;
        Text text = go.GetComponent<Text>();
        if (text && text.enabled) line += " \"" + (text.text ?? "").Replace("\n", "\\n") + "\"";
        Button button = go.GetComponent<Button>();
        if (button) line += button.interactable ? " [button]" : " [button] [disabled]";
        InputField field = go.GetComponent<InputField>();
        if (field) line += " [input \"" + field.text + "\"]";
        Dropdown dropdown = go.GetComponent<Dropdown>();
        if (dropdown) line += " [dropdown \"" + (dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "") + "\"]";
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle) line += toggle.isOn ? " [toggle on]" : " [toggle off]";
        AudioSource source = go.GetComponent<AudioSource>();
        if (source && source.clip) line += " [sound " + source.clip.name + (source.clip.file != null ? " from " + source.clip.file : "") + "]";
        Slider slider = go.GetComponent<Slider>();
        if (slider) line += " [slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]";
        Animator animator = go.GetComponent<Animator>();
        if (animator && animator.runtimeAnimatorController != null && go.transform is RectTransform)
            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(clip.name)) line += " [" + clip.name + "]";
        Console.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1);
    }
}
