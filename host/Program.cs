// The host: it does the engine's part. It starts the game on an empty scene with the start
// (GameStart), runs the player loop, and reads commands from standard input, one a line; after
// each it prints what changed: the game's log, the level, what a tap hit, and the draw list's
// changes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Lines the game logs between two reports, printed and cleared by Report; the lock is needed
    /// because the game's own threads may log while the main loop prints.
    /// </summary>
    static readonly List<string> log = new List<string>();

    static void Main()
    {
        // Every Debug.Log line from the game ends up here instead of the console, so it can be
        // printed indented with the other changes of the same command.
        Debug.logHandler = line => { lock (log) log.Add(line); };
        new GameObject("GameStart").AddComponent<GameStart>();
        // One frame lets GameStart run its start, so a first screen exists before any command is
        // read.
        EngineLoop.Frame();
        // Diffing against an empty list prints every drawn element of the first screen as added.
        Report(new List<GUIDraw>(), string.Empty);
        string line;
        // The loop ends when the game asks to quit, when input runs out, or when Run returns false
        // for "quit".
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with '#' are skipped without echo or report, so a
            // command script can carry notes.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            string arg = words.Length > 1 ? words[1] : string.Empty;
            Console.WriteLine("> " + line.Trim());
            // The draw list and level are taken before the command, so Report prints only what
            // this command changed.
            List<GUIDraw> before = GUI.lastFrame;
            string level = Application.loadedLevelName;
            try
            {
                if (!Run(words[0], arg, before)) break;
            }
            catch (Exception e)
            {
                // A failing command, such as a bad number or an unknown object, prints its message
                // and still gets its report.
                Console.WriteLine("error: " + e.Message);
            }
            Report(before, level);
        }
        Console.WriteLine("game ended");
    }

    static bool Run(string command, string arg, List<GUIDraw> before)
    {
        string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "screen":
                foreach (GUIDraw d in GUI.lastFrame) Console.WriteLine("  " + d);
                if (GUIPopupStateHandler.Instance != null && GUIPopupStateHandler.Instance.hasPopup()) Console.WriteLine("  (a popup is open)");
                break;
            case "click":
                // The first frame delivers the tap and sets lastTapTaken; the second frame draws
                // what the tap caused.
                GUI.Tap(float.Parse(args[0]), float.Parse(args[1]));
                EngineLoop.Frame();
                Console.WriteLine(GUI.lastTapTaken == null ? "  the tap hit nothing" : "  tap: " + GUI.lastTapTaken);
                EngineLoop.Frame();
                break;
            case "drag":
                GUI.Drag(float.Parse(args[0]), float.Parse(args[1]), float.Parse(args[2]), float.Parse(args[3]));
                EngineLoop.Frame();
                EngineLoop.Frame();
                break;
            case "type":
                GUI.Type(arg);
                // Running two frame times gives typed text a frame to arrive and a frame to show.
                EngineLoop.Run(2 * EngineLoop.FrameTime);
                break;
            case "wait":
                // A little real time each frame lets the game's own threads (the microphone's decoder) keep up.
                for (float t = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture); t > 1e-4f; t -= EngineLoop.FrameTime)
                {
                    EngineLoop.Frame();
                    System.Threading.Thread.Sleep(10);
                }
                break;
            case "open":
                Open(args[0], args.Length > 1 ? args[1] : null);
                EngineLoop.Frame();
                break;
            case "twist":
                // The controller is found by its object name; when it is missing the call throws,
                // and Main prints the error.
                GameObject.Find("FingerGesturesTwistController").GetComponent<TwistController>().Twist(int.Parse(args[0]), float.Parse(args[1]));
                EngineLoop.Frame();
                break;
            case "mic":
                // Hearing a file runs no frame; a following wait lets the game process it.
                Microphone.Hear(arg);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("  unknown command; commands: screen, click X Y, drag X Y DX DY, type TEXT, wait SECONDS, open HANDLER [PARAM], twist MATCH DEGREES, mic FILE.wav, quit");
                break;
        }
        return true;
    }

    /// <summary>Switches the current scene's event handler to a state handler of that class.</summary>
    static void Open(string handlerName, string param)
    {
        // The name must be a full type name in the game's assembly, and the type must derive from
        // GUIStateHandler.
        Type type = typeof(GameStart).Assembly.GetType(handlerName);
        if (type == null || !typeof(GUIStateHandler).IsAssignableFrom(type)) throw new ArgumentException("no state handler " + handlerName);
        GUIStateHandler scene = GUIMain.Instance._sceneHandler;
        // A handler already on the scene object is reused; a new one is added and initialised only
        // once.
        GUIStateHandler handler = (GUIStateHandler)scene.GetComponent(type);
        if (handler == null)
        {
            handler = (GUIStateHandler)scene.gameObject.AddComponent(type);
            handler.init();
        }
        GUIStateHandler.EnterStateStringParam enterParam = null;
        if (param != null) enterParam = new GUIStateHandler.EnterStateStringParam { _stringParam = param };
        scene.updateState(handler, enterParam);
    }

    static void Report(List<GUIDraw> before, string level)
    {
        lock (log)
        {
            foreach (string line in log) Console.WriteLine("  " + line);
            log.Clear();
        }
        if (Application.loadedLevelName != level) Console.WriteLine("  level loaded: " + Application.loadedLevelName);
        // Elements are compared by their text as sets, so identical entries count once and a
        // change of order alone prints nothing.
        HashSet<string> was = new HashSet<string>(before.Select(d => d.ToString()));
        HashSet<string> now = new HashSet<string>(GUI.lastFrame.Select(d => d.ToString()));
        foreach (string d in now.Where(d => !was.Contains(d))) Console.WriteLine("  + " + d);
        foreach (string d in was.Where(d => !now.Contains(d))) Console.WriteLine("  - " + d);
    }
}
