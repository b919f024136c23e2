using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands. A path joins object names from a root with '/'; #N is the N-th child.
/// </summary>
public static class Commands
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }

        try
        {
            Execute(words, line.Trim());
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
        {
            Console.WriteLine("Command error: " + e.Message);
        }

        Host.Step();
    }

    private static void Execute(string[] words, string line)
    {
        string Rest(int from) => string.Join(" ", words.Skip(from));
        switch (words[0])
        {
            case "click":
                Host.Click(Find(words[1]));
                break;
            case "rclick":
                Host.Click(Find(words[1]), PointerEventData.InputButton.Right);
                break;
            case "enter":
                Host.Enter(Find(words[1]));
                break;
            case "drag":
                Host.Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                break;
            case "hold":
                Host.Hold(Key(words[1]));
                break;
            case "release":
                Host.Release(Key(words[1]));
                break;
            case "key":
                Host.KeyDown(Key(words[1]));
                break;
            case "touch":
                Host.Touches(Touch(words, 1), Touch(words, 5));
                break;
            case "type":
                var field = Find(words[1]).GetComponent<InputField>() ?? throw new InvalidOperationException("No input field at " + words[1]);
                field.text = Rest(2);
                field.onEndEdit.Invoke(field.text);
                break;
            case "call":
                Call(Find(words[1]), words[2], words.Skip(3).ToArray());
                break;
            case "menu":
                Menu(Find(words[1]), Rest(2));
                break;
            case "wait":
                Host.Wait(Number(words[1]));
                break;
            case "scene":
                SceneManager.LoadScene(words[1]);
                break;
            case "show":
                Show(words.Length > 1 ? Find(words[1]) : null);
                break;
            default:
                throw new ArgumentException("Unknown command: " + line);
        }
    }

    private static float Number(string text) => float.Parse(text, Invariant);

    private static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    private static Touch Touch(string[] words, int at) => new Touch
    {
        position = new Vector2(Number(words[at]), Number(words[at + 1])),
        deltaPosition = new Vector2(Number(words[at + 2]), Number(words[at + 3]))
    };

    /// <summary>
    /// Finds an object by path, inactive ones included.
    /// </summary>
    public static GameObject Find(string path)
    {
        IEnumerable<Transform> candidates = Host.SceneRoots.Select(r => r.transform).ToArray();
        Transform found = null;
        foreach (var segment in path.Split('/'))
        {
            var list = candidates.ToList();
            found = segment.StartsWith("#") && int.TryParse(segment.Substring(1), out var index) && index < list.Count
                ? list[index]
                : list.FirstOrDefault(t => t.name == segment);
            if (found == null)
            {
                throw new ArgumentException("No object at " + path);
            }

            candidates = found.Cast<Transform>();
        }

        return found.gameObject;
    }

    /// <summary>
    /// Calls a public method of a component by name, as a scene's UnityEvent would.
    /// </summary>
    private static void Call(GameObject target, string componentMethod, string[] args)
    {
        var parts = componentMethod.Split('.');
        var component = target.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0])
            ?? throw new ArgumentException($"No {parts[0]} on {target.name}");
        var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == args.Length)
            ?? throw new ArgumentException($"No {componentMethod} taking {args.Length} arguments");
        var values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
            ? Enum.Parse(p.ParameterType, args[i])
            : Convert.ChangeType(args[i], p.ParameterType, Invariant)).ToArray();
        Invoke(method, component, values);
    }

    /// <summary>
    /// Runs a component's context-menu item, as the editor would.
    /// </summary>
    private static void Menu(GameObject target, string item)
    {
        foreach (var component in target.GetComponents<Component>())
        {
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<UnityEngine.ContextMenu>()?.menuItem == item);
            if (method != null)
            {
                Invoke(method, component, null);
                return;
            }
        }

        throw new ArgumentException($"No menu item '{item}' on {target.name}");
    }

    private static void Invoke(MethodInfo method, object target, object[] args) => Host.Dispatch(() => method.Invoke(target, args));

    /// <summary>
    /// Each active object, one a line, with a path the commands take, and what it shows.
    /// </summary>
    public static void Show(GameObject from)
    {
        if (from == null)
        {
            var roots = Host.SceneRoots.Select(r => r.transform).ToList();
            foreach (var root in roots)
            {
                Show(root.gameObject, Segment(root, roots));
            }
        }
        else
        {
            Show(from, PathOf(from.transform));
        }
    }

    private static void Show(GameObject go, string path)
    {
        if (!go.activeInHierarchy)
        {
            return;
        }

        Console.WriteLine(path + Describe(go));
        var children = go.transform.Cast<Transform>().ToList();
        foreach (var child in children)
        {
            Show(child.gameObject, path + "/" + Segment(child, children));
        }
    }

    private static string PathOf(Transform t) => t.parent == null
        ? Segment(t, Host.SceneRoots.Select(r => r.transform).ToList())
        : PathOf(t.parent) + "/" + Segment(t, t.parent.Cast<Transform>().ToList());

    private static string Segment(Transform t, List<Transform> siblings) =>
        t.name.Contains(' ') || t.name.Contains('/') || t.name.StartsWith("#") || siblings.Count(s => s.name == t.name) > 1
            ? "#" + siblings.IndexOf(t)
            : t.name;

    private static string Describe(GameObject go)
    {
        var parts = new List<string>();
        if (go.name.Contains(' '))
        {
            parts.Add($"name=\"{go.name}\"");
        }

        foreach (var image in go.GetComponents<Image>())
        {
            parts.Add("sprite=" + (image.sprite == null ? "none" : image.sprite.name));
            parts.Add(string.Format(Invariant, "color={0:0.##},{1:0.##},{2:0.##},{3:0.##}", image.color.r, image.color.g, image.color.b, image.color.a));
            if (image.material != null)
            {
                parts.Add("material=" + image.material.name);
            }
        }

        foreach (var text in go.GetComponents<Text>())
        {
            parts.Add($"text=\"{text.text.Replace("\r\n", "\\n")}\"");
        }

        foreach (var input in go.GetComponents<InputField>())
        {
            parts.Add($"input=\"{input.text}\"");
        }

        if (go.GetComponents<Button>().Any(b => !b.interactable))
        {
            parts.Add("not-interactable");
        }

        foreach (var appearance in go.GetComponents<UIAppearance>())
        {
            parts.Add("shown=" + appearance.IsShown);
        }

        return parts.Count == 0 ? string.Empty : " " + string.Join(" ", parts);
    }
}
