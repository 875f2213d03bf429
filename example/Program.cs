/*
 * Drives the game from a text console: Main builds the first scenes, then reads standard input
 * line by line until it ends and hands each line to Run. Run parses a command and then presses a
 * button, replays a pointer path or prints the visible state. Every command advances the engine by
 * at least one fixed 1/30 s frame through Frame, so the next command sees the result of the one
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: builds the Start scene, then Intro, and turns typed commands (one a line) into a
/// user's touches.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each simulated frame lasts one thirtieth of a second, and Wait divides by it, so 0.5 s
    /// becomes 15 frames.
    /// </summary>
    const float FrameTime = 1f / 30;
    const string Usage = "commands: load SCENE [PARAM] | click PATH | link r,c r,c ... | drag x,y x,y ... | wait SECONDS | show";

    /// <summary>
    /// Set by the activeSceneChanged handler in Launch, which reads it to see whether Start is
    /// still the active scene.
    /// </summary>
    static string sSceneName = string.Empty;

    public static void Main()
    {
        Launch();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
        Engine.Quit();
    }

    /// <summary>
    /// Start scene; once its managers have started (and nothing else was loaded), Intro.
    /// </summary>
    public static void Launch()
    {
        Scenes.Register();
        // Subscribed before the first load so that the change to Start is recorded too.
        SceneManager.activeSceneChanged += (from, to) => sSceneName = to.name;
        SceneManager.LoadScene("Start");
        // Fifteen frames give the Start managers time to run. If one of them loaded another scene
        // meanwhile, sSceneName no longer reads Start and Intro is skipped.
        Wait(0.5f);
        if (sSceneName == "Start")
        {
            SceneManager.LoadScene("Intro");
        }
        Frame();
    }

    public static void Run(string line)
    {
        // A null separator array splits on any whitespace, and dropping empty entries makes a run
        // of spaces count as one.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The rest of the line after the command word, e.g. "wait 1.5" gives "1.5"; click uses it
        // whole, so a path may contain spaces.
        string arg = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "load":
                // A missing scene or parameter word is passed as an empty string.
                SceneLoader.LoadScene(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "");
                Frame();
                break;
            case "click":
                Click(arg);
                Frame();
                break;
            case "link":
                Board board = GameObject.Find("Board")?.GetComponent<Board>();
                if (board == null)
                {
                    Console.WriteLine("no board in this scene");
                    Frame();
                    break;
                }
                // Each r,c pair becomes the screen point of that cell's centre, e.g. "link 0,0 0,1
                // 1,1" drags over three cells, starting in the bottom row.
                Drag(words.Skip(1).Select(cell => Camera.main.WorldToScreenPoint(board.GetFlowerPos((int)Num(cell, 0), (int)Num(cell, 1)))).ToList());
                break;
            case "drag":
                Drag(words.Skip(1).Select(p => new Vector3(Num(p, 0), Num(p, 1), 0)).ToList());
                break;
            case "wait":
                // float.Parse throws on text that is not a number, and the invariant culture makes
                // a dot the decimal point.
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                Frame();
                break;
            default:
                Console.WriteLine(Usage);
                Frame();
                break;
        }
    }

    static float Num(string pair, int index)
    {
        // For "3,4", index 0 gives 3 and index 1 gives 4; a pair without a comma throws for index
        // 1.
        return float.Parse(pair.Split(',')[index], CultureInfo.InvariantCulture);
    }

    static void Frame()
    {
        Engine.RunFrame(FrameTime);
    }

    static void Wait(float seconds)
    {
        // Gives at least one frame even for 0 seconds, so a wait always advances time.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    /// <summary>
    /// A tap: an inactive or non-interactable button takes no click.
    /// </summary>
    static void Click(string path)
    {
        // GameObject.Find returns only active objects; PATH may be a slash-separated hierarchy
        // path as printed by show.
        GameObject obj = GameObject.Find(path);
        Button button = obj == null ? null : obj.GetComponent<Button>();
        if (button == null)
        {
            Console.WriteLine("no active button at " + path);
        }
        else if (!obj.activeInHierarchy)
        {
            Console.WriteLine(path + " is not active");
        }
        else if (!button.interactable)
        {
            Console.WriteLine(path + " is not interactable");
        }
        else
        {
            // Invoke calls the listeners directly, so a panel lying over the button does not stop
            // the click.
            button.onClick.Invoke();
        }
    }

    /// <summary>
    /// One finger: press on the first point, a frame on each of the others, release on the last.
    /// </summary>
    static void Drag(List<Vector3> points)
    {
        if (points.Count == 0)
        {
            Console.WriteLine(Usage);
            Frame();
            return;
        }
        // A path of n points takes n + 1 frames: one for the press, one for each later point and
        // one for the release at the last point.
        Input.SetMouse(points[0], true);
        Frame();
        foreach (Vector3 point in points.Skip(1))
        {
            Input.SetMouse(point, true);
            Frame();
        }
        Input.SetMouse(points[points.Count - 1], false);
        Frame();
    }

    static void Show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (text.gameObject.activeInHierarchy)
            {
                Console.WriteLine(PathOf(text.transform) + ": " + text.text);
            }
        }
        // a flower's number is printed with the board
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
        {
            if (text.GetComponent<Flower>() == null)
            {
                Console.WriteLine(PathOf(text.transform) + ": " + text.text);
            }
        }
        foreach (SpriteRenderer sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
        {
            Console.WriteLine(PathOf(sprite.transform) + ": sprite " + (sprite.sprite == null ? "none" : sprite.sprite.name));
        }

        Board board = GameObject.Find("Board")?.GetComponent<Board>();
        if (board == null)
        {
            return;
        }
        // Reads the bottle through GameLogic.mInstance, which must be set whenever a Board exists.
        MagicBottle bottle = GameLogic.mInstance.m_MagicBottle;
        Console.WriteLine("bottle: " + bottle.CurPetals + " / " + bottle.NeedPetals + " petals");
        // Row 0 is at the bottom, so the top row is printed first.
        Console.WriteLine("board (row: col 0..), top row first:");
        List<List<Flower>> rows = board.FlowerList;
        for (int r = rows.Count - 1; r >= 0; r--)
        {
            Console.WriteLine(r + ": " + string.Join(" ", rows[r].Select(Cell)));
        }
    }

    // colour initial and number, with the type when not a normal flower, e.g. "R2" or "B1:Bubble"
    static string Cell(Flower flower)
    {
        if (flower == null)
        {
            return "--";
        }
        string cell = flower.mColorType.ToString().Substring(0, 1) + flower.mNumber;
        if (flower.mMainType != EFlowerType.Normal)
        {
            cell += ":" + flower.mMainType.ToString().Replace("Flower", "");
        }
        return cell;
    }

    static string PathOf(Transform t)
    {
        // Walks up to the root, so the score text in the Game scene prints as
        // Canvas/UpPanel/Score.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
