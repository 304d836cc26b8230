using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the game as the start does, with its own PlayerPrefs file, and plays typed lines; what the
/// game prints is kept in output.
/// </summary>
public class Game
{
    public readonly StringWriter output = new StringWriter();

    public Game(string crossPromotionServer = "http://127.0.0.1:9/", bool keepProgress = false)
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "arena-tests-playerprefs.json");
        if (!keepProgress)
        {
            PlayerPrefs.DeleteAll();
        }
        Console.SetOut(output);
        UnityEngine.Random.InitState(7);
        ArenaScene.Build(crossPromotionServer);
        EngineHost.LoadScene();
    }

    public GameManager gm { get { return GameManager.Instance; } }
    public Knight player { get { return gm.player; } }

    public Knight knight(int index) { return gm.knights[index].GetComponent<Knight>(); }

    public Game Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line);
        }
        return this;
    }

    /// <summary>A game started past the first play's tutorial.</summary>
    public Game Play()
    {
        PlayerPrefs.SetInt("TutorialSeen", 1);
        return Run("call GameManager startGame", "wait 0.1");
    }

    /// <summary>
    /// At the spot farthest from other knights and pieces, puts the killer's spear, pointing -x, through
    /// the victim, who faces +y, and runs a frame.
    /// </summary>
    public Game Pierce(Knight victim, Knight killer)
    {
        Transform[] others = gm.knights.Select(k => k.transform).Concat(PoolManager.Instance.activeList).Where(t => t != victim.transform && t != killer.transform).ToArray();
        victim.transform.position = Enumerable.Range(0, 100).Select(i => new Vector3(-40f + 8f * (i % 10), -40f + 8f * (i / 10), 0f))
            .OrderByDescending(p => others.Min(t => Vector2.Distance(p, t.position))).First();
        victim.body.rotation = Quaternion.Euler(0f, 0f, -90f);
        killer.body.rotation = Quaternion.identity;
        killer.transform.position = victim.transform.position + new Vector3(1f, 0f, 0f);
        return Run("wait 0.02");
    }

    /// <summary>The player is piked by a live knight and the dead screen comes.</summary>
    public Game Die()
    {
        return Pierce(player, gm.knights.Select(k => k.GetComponent<Knight>()).First(k => !k.isDead)).Run("wait 4");
    }

    public bool Printed(string text) { return output.ToString().Contains(text); }

    public string Screens()
    {
        Transform canvas = gm.mainScene.transform.parent;
        return string.Join(",", Enumerable.Range(0, canvas.childCount).Select(canvas.GetChild).Where(s => s.gameObject.activeSelf).Select(s => s.name));
    }
}
