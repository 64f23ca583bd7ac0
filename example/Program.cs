// The host: plays the Unity player's part. It registers the scene builders, starts the game's
// cloud function stand-in, loads the first scene, runs the frames and reads commands from
// standard input (see README.md).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

public static class Game
{
    // Registers the scenes, points the cloud function's origin at the local stand-in and loads
    // the first scene.
    public static void Boot()
    {
        Scenes.RegisterAll();
        // Requests sent to the cloud function's origin go to the address that
        // CloudFunctionServer.Start returns. The mapping is set before Host.Start, so the first
        // scene's requests already find it.
        UnityWebRequest.origins["https://functions.example"] = CloudFunction.CloudFunctionServer.Start();
        RegisterFacebookAccounts();
        Host.Start(Scenes.First);
    }

    // The Facebook accounts the device can pick (`facebook ID`): three friends.
    public static void RegisterFacebookAccounts()
    {
        // Each account lists the other two IDs after its email. The facebook command picks one of
        // them by ID.
        Facebook.Unity.FB.RegisterAccount("1001", "Ann", "Lee", "ann@example.com", "1002", "1003");
        Facebook.Unity.FB.RegisterAccount("1002", "Ben", "Ray", "ben@example.com", "1001", "1003");
        Facebook.Unity.FB.RegisterAccount("1003", "Cat", "Kim", "cat@example.com", "1001", "1002");
    }
}

public static class Program
{
    public static int Main()
    {
        Game.Boot();
        var lines = new BlockingCollection<string>();
        // Standard input is read on a background thread, so the frame loop below keeps running
        // between commands. CompleteAdding at the end of input lets the loop finish once every
        // queued line has been taken.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (true)
        {
            // A frame runs on every pass, with or without a command, and TryTake never waits, so
            // scenes keep advancing while input is idle.
            Host.Frame();
            if (!lines.TryTake(out var line))
            {
                // The program exits with 0 only after input has ended and the queue is empty.
                if (lines.IsCompleted) return 0;
                continue;
            }
            // Runs of spaces count as one separator, and a blank line is skipped without an echo.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") return 0;
            Console.WriteLine(Commands.Run(words));
        }
    }
}

public static class Commands
{
    public static string Run(string[] w)
    {
        string arg = w.Length > 1 ? w[1] : null;
        switch (w[0])
        {
            case "wait":
                // With no number, wait defaults to 1. The invariant culture makes 0.5 parse with a
                // dot on any locale.
                Host.Run(double.Parse(arg ?? "1", CultureInfo.InvariantCulture));
                return "";
            case "show":
                return $"scene: {Host.ActiveScene}\n" + string.Join("\n", Host.Texts().Where(t => t != "").Select(t => "  " + t));
            case "click":
                // The optional third word is a count, and a missing or non-numeric one gives 1.
                // For example, click Next 3 passes 3.
                return Host.Click(arg, w.Length > 2 && int.TryParse(w[2], out var n) ? n : 1) ? "" : $"no button or toggle named {arg} on screen";
            case "tap":
                if (!(Screen(arg) is Vector2 at)) return $"no object named {arg}";
                // Press and release land in separate frames, so the scene sees the pointer go down
                // and then up.
                Host.Pointer(at, true);
                Host.Frame();
                Host.Pointer(at, false);
                Host.Frame();
                return "";
            case "drag":
                if (!(Screen(arg) is Vector2 from) || !(Screen(w.Length > 2 ? w[2] : null) is Vector2 to)) return "drag NAME TARGET: unknown name or point";
                Drag(arg, from, to);
                return "";
            case "key":
                // Case is ignored, so key space and key Space both give KeyCode.Space.
                var key = Enum.Parse<KeyCode>(arg, true);
                Host.Key(key, true);
                Host.Frame();
                Host.Key(key, false);
                Host.Frame();
                return "";
            case "offline":
                Application.internetReachability = NetworkReachability.NotReachable;
                return "";
            case "online":
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                return "";
            case "facebook":
                try { Facebook.Unity.FB.SetDeviceAccount(arg); return ""; }
                catch (ArgumentException e) { return e.Message; }
            case "screen": case "scene": case "audio": case "where":
                return Scenes.Command(w); // ScenesDecor.cs
            default:
                return $"unknown command {w[0]}";
        }
    }

    // The screen point of a world object, a UI element, or a world point "x,y".
    static Vector2? Screen(string target)
    {
        // A name is looked up as an object first and only then parsed as x,y.
        if (target == null) return null;
        var go = GameObject.Find(target);
        // A UI element's position is taken as the screen point as it stands, while a world
        // object's position goes through the main camera.
        if (go != null) return go.transform is RectTransform ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);
        var xy = target.Split(',');
        if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ||
            !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return null;
        // For example, 2,-1.5 becomes the screen point of world (2, -1.5, 0).
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
    }

    // A UI drag (the element's EventTrigger) or a pointer drag over the world, in small moves.
    public static void Drag(string name, Vector2 from, Vector2 to)
    {
        // This is true only when the named object exists and has an EventTrigger; only then does
        // the drag also fire its Begin, Drag and End events.
        bool ui = GameObject.Find(name)?.GetComponent<UnityEngine.EventSystems.EventTrigger>() != null;
        Host.Pointer(from, true);
        if (ui) Host.Trigger(name, UnityEngine.EventSystems.EventTriggerType.BeginDrag, from);
        Host.Frame();
        // Ten steps of i/10 end exactly on the target. For example, a drag from (0,0) to (100,0)
        // moves through 10, 20 … 100, one frame each.
        for (int i = 1; i <= 10; i++)
        {
            var p = Vector2.Lerp(from, to, i / 10f);
            Host.Pointer(p, true);
            if (ui) Host.Trigger(name, UnityEngine.EventSystems.EventTriggerType.Drag, p);
            Host.Frame();
        }
        Host.Pointer(to, false);
        if (ui) Host.Trigger(name, UnityEngine.EventSystems.EventTriggerType.EndDrag, to);
        Host.Frame();
    }
}
