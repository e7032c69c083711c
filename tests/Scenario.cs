using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Scenarios written as indented text: two spaces a level, a trailing "@Name" attaches the object of that name.</summary>
static class Scenario
{
    public static ScenarioEntry Parse(string text, params Object[] objects)
    {
        var root = new ScenarioEntry();
        var open = new List<ScenarioEntry> { root };
        foreach (string raw in text.Split('\n').Where(l => l.Trim().Length > 0))
        {
            int level = (raw.Length - raw.TrimStart().Length) / 2 + 1;
            string line = raw.Trim();
            var entry = new ScenarioEntry { val_data = line };
            int at = line.LastIndexOf(" @");
            if (line.StartsWith("@") || at >= 0)
            {
                string name = line.Substring(line.StartsWith("@") ? 1 : at + 2);
                entry.val_data = line.StartsWith("@") ? "" : line.Substring(0, at);
                entry.obj_data = objects.First(o => o.name == name);
            }
            open.RemoveRange(level, open.Count - level);
            open[level - 1].subentries.Add(entry);
            open.Add(entry);
        }
        return root;
    }

    /// <summary>A player of the scenario on a new object, started with the next frame.</summary>
    public static ScenarioPlayer Play(string text, params Object[] objects)
    {
        var player = new GameObject("Player").AddComponent<ScenarioPlayer>();
        player.scenario = Parse(text, objects);
        return player;
    }

    public static string Var(string name)
    {
        string v;
        return ScenarioPlayer.global_vars.TryGetValue(name, out v) ? v : null;
    }
}
