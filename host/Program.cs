// Plays the engine's part for the game: starts the launcher as the boot scene would, runs the
// frame loop, and between frames takes one command a line from standard input:
//   show                 each active object of the loaded scenes, with its text and what takes input
//   click PATH           a pointer click on that object
//   type PATH TEXT       sets the input field's text as typing would
//   press PATH, release PATH, enter PATH, exit PATH
//                        the pointer pressed on, let go over, moved onto, moved off that object
//   drag PATH DX DY      a drag begun on that object and moved by DX, DY (a scroll view scrolls)
//   drop PATH            that drag let go
//   wait SECONDS         runs frames for that long
//   quit
// A PATH is "SceneName/Canvas/child/..." as show prints it.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Debug.Sink = message => Console.Error.WriteLine(message);
        Player.Boot();
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        while (!Application.quitRequested)
        {
            Engine.Frame();
            if (lines.TryTake(out var command, 15))
            {
                if (!Player.Run(command, Console.Out)) break;
            }
            else if (lines.IsCompleted)
            {
                break;
            }
        }
        return 0;
    }
}

/// <summary>The player's input and what the screen shows.</summary>
public static class Player
{
    /// <summary>Starts the game as the boot scene does: its object with the launcher on it.</summary>
    public static GameLauncher Boot()
    {
        Engine.ObjectMade = GameLauncher.JoinView;
        var boot = new GameObject("GameLauncher");
        return boot.AddComponent<GameLauncher>();
    }

    /// <summary>Runs one command; false once it is quit.</summary>
    public static bool Run(string command, System.IO.TextWriter output)
    {
        command = command.Trim();
        var space = command.IndexOf(' ');
        var verb = space < 0 ? command : command.Substring(0, space);
        var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
        try
        {
            switch (verb)
            {
                case "show":
                    output.Write(Show());
                    break;
                case "click":
                    Click(rest);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "press":
                    ExecuteEvents.Press(Get(rest));
                    break;
                case "release":
                    ExecuteEvents.Release(Get(rest));
                    break;
                case "enter":
                    ExecuteEvents.Enter(Get(rest));
                    break;
                case "exit":
                    ExecuteEvents.Exit(Get(rest));
                    break;
                case "drag":
                    var words = rest.Split(' ');
                    ExecuteEvents.Drag(Get(words[0]), new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                    break;
                case "drop":
                    ExecuteEvents.Drop(Get(rest));
                    break;
                case "wait":
                    Engine.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "quit":
                    return false;
                case "":
                    break;
                default:
                    output.WriteLine("unknown command: " + verb);
                    break;
            }
        }
        catch (ArgumentException e)
        {
            output.WriteLine(e.Message);
        }
        catch (Exception e)
        {
            // As in the engine, a handler's exception is logged and the game goes on.
            Debug.LogException(e);
        }
        output.Flush();
        return true;
    }

    /// <summary>Each active object of the loaded scenes, one a line: its path, its text and its marks.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var scene in SceneManager.Loaded)
        {
            foreach (var root in scene.GetRootGameObjects()) Write(sb, scene.name + "/", root.transform, false);
        }
        // What stays across scenes shows where it is something to see, such as the link notice.
        foreach (var root in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            if (root.transform.parent == null && root.activeInHierarchy && root.scene.name == "DontDestroyOnLoad")
                Write(sb, "DontDestroyOnLoad/", root.transform, true);
        }
        return sb.ToString();
    }

    static void Write(StringBuilder sb, string prefix, Transform t, bool onlyVisible)
    {
        if (!t.gameObject.activeInHierarchy) return;
        if (onlyVisible && t.GetComponentsInChildren<UIBehaviour>().Length == 0) return;
        var path = prefix + t.name;
        sb.Append(path);
        var go = t.gameObject;
        var text = go.TryGetComponent<InputField>(out var input) ? input.text
            : go.TryGetComponent<Text>(out var label) ? label.text
            : go.TryGetComponent<TMP_Text>(out var tmp) ? tmp.text : null;
        if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
        if (input != null) sb.Append(" [input]");
        else if (go.GetComponents<IPointerClickHandler>().Length > 0) sb.Append(" [click]");
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++) Write(sb, path + "/", t.GetChild(i), false);
    }

    /// <summary>The active object at the path, looked up without making any.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Split('/');
        foreach (var root in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            if (root.transform.parent != null || root.name != parts[1] || root.scene.name != parts[0]) continue;
            var t = root.transform;
            for (int i = 2; i < parts.Length && t != null; i++)
            {
                Transform next = null;
                for (int c = 0; c < t.childCount; c++)
                {
                    if (t.GetChild(c).name == parts[i]) next = t.GetChild(c);
                }
                t = next;
            }
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }

    public static void Click(string path) => ExecuteEvents.Click(Get(path));

    /// <summary>The active object at the path; an error where there is none.</summary>
    public static GameObject Get(string path) => Find(path) ?? throw new ArgumentException("nothing active at " + path);

    /// <summary>
    /// "PATH TEXT": the path is the longest start of it that names an object; where none does, the
    /// part before the first space, looked up in its scene as the scene would hold it.
    /// </summary>
    public static void Type(string pathAndText)
    {
        for (int i = pathAndText.Length; i > 0; i--)
        {
            if (i < pathAndText.Length && pathAndText[i] != ' ') continue;
            var go = Find(pathAndText.Substring(0, i));
            // An object of the scene that a screen reads as typed text is its input field.
            var input = go?.GetComponent<InputField>();
            if (input != null)
            {
                input.Type(i < pathAndText.Length ? pathAndText.Substring(i + 1) : "");
                return;
            }
        }
        var space = pathAndText.IndexOf(' ');
        var path = (space < 0 ? pathAndText : pathAndText.Substring(0, space)).Split('/', 3);
        var root = path.Length == 3 ? Find(path[0] + "/" + path[1]) : null;
        if (root == null) throw new ArgumentException("no input field at " + pathAndText);
        root.transform.Find(path[2]).GetComponent<InputField>().Type(space < 0 ? "" : pathAndText.Substring(space + 1));
    }
}
