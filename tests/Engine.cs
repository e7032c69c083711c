using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine for each test: no objects, the clock at zero, an empty data folder.</summary>
static class Engine
{
    public static void Fresh()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>Runs the action and returns what it printed to standard output.</summary>
    public static string Output(Action action)
    {
        TextWriter old = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { action(); }
        finally { Console.SetOut(old); }
        return captured.ToString();
    }
}
