using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs the game from typed commands, as the start and the tests do: the engine's frames, the keyboard
/// and mouse, pointer events on the UI, and what an object holds (show) or which objects carry a tag (list).
/// </summary>
public class Driver
{
    static bool registered;

    /// <summary>
    /// Registers the scenes once, resets the engine with the seed and loads the scene.
    /// </summary>
    public static Driver Start(string scene, int seed = 1)
    {
        if (!registered)
        {
            Scenes.RegisterAll();
            EngineHost.SceneLoaded += name => Console.WriteLine("scene: " + name);
            registered = true;
        }
        EngineHost.Reset(seed);
        EngineHost.LoadScene(scene);
        return new Driver();
    }

    /// <summary>
    /// Carries out one command line and returns its answer (empty for the commands that only act).
    /// </summary>
    public string Execute(string commandLine)
    {
        string[] words = commandLine.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "wait": EngineHost.Run(int.Parse(arg)); return "";
                case "hold": EngineHost.Hold(Key(arg)); return "";
                case "release": EngineHost.Release(Key(arg)); return "";
                case "press": EngineHost.Press(Key(arg)); return "";
                case "mouse":
                    string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    EngineHost.SetMouseWorld(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                    return "";
                case "click": return Pointer(arg, EventTriggerType.PointerClick);
                case "hover": return Pointer(arg, EventTriggerType.PointerEnter);
                case "leave": return Pointer(arg, EventTriggerType.PointerExit);
                case "show": return Show(arg);
                case "list": return List(arg);
                default: return "unknown command: " + words[0];
            }
        }
        catch (Exception e)
        {
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    static KeyCode Key(string name) =>
        Enum.TryParse(name, true, out KeyCode key) ? key : throw new ArgumentException("no key " + name);

    /// <summary>
    /// The object at a '/' path from a root object of the loaded scenes, active or not.
    /// </summary>
    static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        foreach (GameObject root in EngineHost.RootObjects().Where(r => r.name == parts[0]))
        {
            Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
            if (t != null) return t.gameObject;
        }
        return null;
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>
    /// A pointer click, enter or exit on the UI object: its Button's click listeners (only when it is
    /// interactable) and its EventTrigger entries for that event.
    /// </summary>
    static string Pointer(string path, EventTriggerType type)
    {
        GameObject go = Find(path);
        if (go == null) return "no object at " + path;
        if (!go.activeInHierarchy) return path + " is not active";
        string answer = null;
        Button button = go.GetComponent<Button>();
        if (type == EventTriggerType.PointerClick && button != null)
        {
            if (button.interactable && button.enabled) { button.onClick.Invoke(); answer = ""; }
            else answer = path + " is not interactable";
        }
        foreach (EventTrigger trigger in go.GetComponents<EventTrigger>())
            foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == type).ToList())
            {
                entry.callback.Invoke(new BaseEventData());
                answer = answer ?? "";
            }
        return answer ?? "nothing is wired to " + type + " on " + path;
    }

    /// <summary>
    /// The object: active or not, position, and each component's public fields and properties and the
    /// results of its public parameterless get.../is... methods. Reading them logs nothing and leaves
    /// Random as it was.
    /// </summary>
    static string Show(string path)
    {
        GameObject go = Find(path);
        if (go == null) return "no object at " + path;
        var sb = new StringBuilder();
        sb.Append(path).Append(": ").Append(go.activeInHierarchy ? "active" : "inactive")
          .Append(go.activeSelf ? "" : " (self inactive)").Append(", position ").Append(go.transform.position)
          .Append(", tag ").Append(go.tag).Append(", layer ").Append(go.layer).Append(", children ").Append(go.transform.childCount);
        TextWriter output = Console.Out;
        UnityEngine.Random.State state = UnityEngine.Random.state;
        Console.SetOut(TextWriter.Null);
        try
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                sb.Append('\n').Append(c.GetType().Name);
                foreach (MemberInfo m in Members(c.GetType()))
                    sb.Append("\n  ").Append(m is MethodInfo ? m.Name + "()" : m.Name).Append(" = ").Append(Read(c, m));
            }
        }
        finally
        {
            Console.SetOut(output);
            UnityEngine.Random.state = state;
        }
        return sb.ToString();
    }

    static readonly Type[] hidden = { typeof(object), typeof(UnityEngine.Object), typeof(Component), typeof(MonoBehaviour) };

    static IEnumerable<MemberInfo> Members(Type type)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
        IEnumerable<MemberInfo> fields = type.GetFields(flags);
        IEnumerable<MemberInfo> properties = type.GetProperties(flags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        IEnumerable<MemberInfo> methods = type.GetMethods(flags).Where(m => !m.IsSpecialName && !m.IsGenericMethodDefinition
            && m.GetParameters().Length == 0 && m.ReturnType != typeof(void) && (m.Name.StartsWith("get") || m.Name.StartsWith("is")));
        return fields.Concat(properties).Concat(methods).Where(m => !hidden.Contains(m.DeclaringType));
    }

    static string Read(object target, MemberInfo m)
    {
        try
        {
            object value = m is FieldInfo f ? f.GetValue(target) : m is PropertyInfo p ? p.GetValue(target) : ((MethodInfo)m).Invoke(target, null);
            return Format(value);
        }
        catch (Exception e)
        {
            return "<" + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e).GetType().Name + ">";
        }
    }

    static string Format(object value)
    {
        switch (value)
        {
            case null: return "null";
            case UnityEngine.Object o: return o ? o.name : "null";
            case string s: return s.Replace("\n", "\\n");
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            case double d: return d.ToString("0.###", CultureInfo.InvariantCulture);
            case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            default: return (value.ToString() ?? "").Replace("\n", "\\n");
        }
    }

    /// <summary>
    /// Each active object with the tag, by path from its root, with its position.
    /// </summary>
    static string List(string tag)
    {
        var lines = new List<string>();
        void Walk(Transform t)
        {
            if (!t.gameObject.activeSelf) return;
            if (t.CompareTag(tag)) lines.Add(PathOf(t) + " " + t.position);
            foreach (Transform child in t) Walk(child);
        }
        foreach (GameObject root in EngineHost.RootObjects()) Walk(root.transform);
        return lines.Count > 0 ? string.Join("\n", lines) : "no active object tagged " + tag;
    }
}
