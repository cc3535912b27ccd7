using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The example host: does Unity's part for the game. It loads the "Start" scene, runs the frames
/// and reads typed commands (click, type, key, wait, show) from standard input.
/// </summary>
public static class Host
{
    /// <summary>Seconds a frame lasts.</summary>
    private const float Step = 0.1f;

    public static void Main()
    {
        PlayerPrefs.UseFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "StockGame", "PlayerPrefs.json"));
        Start();
        Console.WriteLine(Run("help"));
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                string answer = Run(line);
                if (answer.Length > 0) Console.WriteLine(answer);
            }
            catch (Exception e)
            {
                Console.WriteLine(e is ArgumentException ? e.Message : e.ToString());
            }
            PlayerPrefs.Save();
        }
    }

    /// <summary>Loads the "Start" scene and runs its first frame.</summary>
    public static void Start()
    {
        SceneManager.scenes["Start"] = Scene.Build;
        SceneManager.LoadScene("Start");
        Engine.Frame(Step);
    }

    /// <summary>Carries out one typed command, then runs a frame; returns what it has to say.</summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        string answer = string.Empty;
        switch (words[0])
        {
            case "click":
                answer = Click(words[1]);
                break;
            case "type":
                InputField field = Find(words[1]).GetComponent<InputField>();
                field.text = words.Length > 2 ? words[2] : string.Empty;
                field.onEndEdit.Invoke(field.text);
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "wait":
                int frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / Step);
                for (int i = 1; i < frames && !Application.quit; i++)
                {
                    Engine.Frame(Step);
                }
                break;
            case "show":
                return Show(words.Length > 1 ? words[1] : string.Empty);
            default:
                return "commands: click PATH | type PATH TEXT | key Space|Q|Escape | wait SECONDS | show [PATH]\n" +
                    "PATH is under Canvas, e.g. Start/Re or Stock/Node/StockNode(Clone)#2/sell_buy/Buy (NAME#N: the N-th shown of that name)";
        }
        Engine.Frame(Step);
        return answer;
    }

    /// <summary>The object at a path under Canvas, where a part NAME#N is the N-th shown child of that name.</summary>
    public static Transform Find(string path)
    {
        Transform t = GameObject.Find("Canvas").transform;
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] nameAndNumber = part.Split('#');
            t = nameAndNumber.Length == 1 ? t?.Find(part) : Shown(t, nameAndNumber[0]).ElementAtOrDefault(int.Parse(nameAndNumber[1]) - 1);
        }
        return t ?? throw new ArgumentException("nothing at " + path);
    }

    private static IEnumerable<Transform> Shown(Transform parent, string name)
    {
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(c => c.gameObject.activeSelf && c.gameObject.name == name);
    }

    private static string Click(string path)
    {
        Transform t = Find(path);
        Button button = t.GetComponent<Button>();
        if (!t.gameObject.activeInHierarchy) return path + " is hidden";
        if (!button.interactable) return path + " is not interactable";
        button.onClick.Invoke();
        return string.Empty;
    }

    /// <summary>
    /// Each shown Text's text, Image's sprite and Button that is not interactable under a path, what a
    /// shown chart draws and each shown mark (an object with no component and no children); without a
    /// path, last, the clip each AudioSource root last started.
    /// </summary>
    private static string Show(string path)
    {
        List<string> lines = new List<string>();
        Transform root = Find(path);
        if (root.gameObject.activeInHierarchy) Describe(root, path, lines);
        if (path.Length == 0)
        {
            foreach (GameObject g in SceneManager.roots)
            {
                AudioSource source = g.GetComponent<AudioSource>();
                if (source?.playing != null) lines.Add(g.name + ": [" + source.playing.name + "]" + (source.mute ? " (muted)" : string.Empty));
            }
        }
        return string.Join("\n", lines);
    }

    private static void Describe(Transform t, string path, List<string> lines)
    {
        string text = t.GetComponent<Text>()?.text;
        if (!string.IsNullOrEmpty(text)) lines.Add(path + ": " + text);
        Sprite sprite = t.GetComponent<Image>()?.sprite;
        if (sprite != null) lines.Add(path + ": [" + sprite.name + "]");
        if (t.GetComponent<Button>()?.interactable == false) lines.Add(path + ": (not interactable)");
        WMG_Axis_Graph graph = t.GetComponent<WMG_Axis_Graph>();
        if (graph != null)
        {
            lines.Add(path + ": labels " + string.Join(",", graph.xAxisLabels));
            lines.Add(path + ": y " + graph.yAxisMinValue + ".." + graph.yAxisMaxValue);
            lines.Add(path + ": points " + string.Join(",", t.GetComponent<WMG_Series>().pointValues.Select(p => p.y)));
        }
        if (t.gameObject.components.Count == 0 && t.childCount == 0) lines.Add(path + ": (shown)");
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            string name = child.gameObject.name;
            List<Transform> same = Shown(t, name).ToList();
            Describe(child, (path.Length > 0 ? path + "/" : string.Empty) + (same.Count > 1 ? name + "#" + (same.IndexOf(child) + 1) : name), lines);
        }
    }
}
