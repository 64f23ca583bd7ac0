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
        UnityWebRequest.origins["https://functions.example"] = CloudFunction.CloudFunctionServer.Start();
        Host.Start(Scenes.First);
    }
}

public static class Program
{
    public static int Main()
    {
        Game.Boot();
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (true)
        {
            Host.Frame();
            if (!lines.TryTake(out var line))
            {
                if (lines.IsCompleted) return 0;
                continue;
            }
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
                Host.Run(double.Parse(arg ?? "1", CultureInfo.InvariantCulture));
                return "";
            case "show":
                return $"scene: {Host.ActiveScene}\n" + string.Join("\n", Host.Texts().Where(t => t != "").Select(t => "  " + t));
            case "click":
                return Host.Click(arg) ? "" : $"no button or toggle named {arg}";
            case "key":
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
            default:
                return $"unknown command {w[0]}";
        }
    }
}
