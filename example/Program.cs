using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: opens scene 0 as Unity would and runs the frame loop, printing what the game logs.
/// An optional input file gives what the device would, one line each: `wait SECONDS`.
/// </summary>
static class Program
{
    const float FrameTime = 1f / 60f;

    static int Main(string[] args)
    {
        string[] input = args.Length > 0 ? File.ReadAllLines(args[0]) : new[] { "wait 4" };
        Scenes.Register();
        SceneManager.sceneLoaded += (scene, mode) =>
            Console.WriteLine("[{0:0.00}s] scene {1} '{2}' loaded", Time.time, scene.buildIndex, scene.name);
        EngineLoop.LoadSceneNow(Scenes.Logo);
        foreach (string raw in input)
        {
            string[] words = raw.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            switch (words[0])
            {
                case "wait":
                    EngineLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
                    break;
                default:
                    Console.Error.WriteLine("unknown input line: " + raw);
                    return 2;
            }
        }
        EngineLoop.Quit();
        return 0;
    }
}
