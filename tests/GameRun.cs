// Runs the game through the host's own scenes on a fresh save folder, with the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public sealed class GameRun
{
    public readonly string saveDir = Path.Combine(Path.GetTempPath(), "osumou-test-" + Guid.NewGuid().ToString("N"));
    int seen;

    public GameRun()
    {
        EngineHost.logSink = null;
    }

    /// <summary>Starts (or restarts) the game on this run's save folder and waits until the field is up.</summary>
    public GameRun start(float seconds = 5f)
    {
        Game.start(saveDir);
        seen = 0;
        EngineHost.runSeconds(seconds);
        return this;
    }

    public GameRun run(params string[] commands)
    {
        foreach (string c in commands) Game.command(c);
        return this;
    }

    /// <summary>Reads the story on the board to its last page and closes it, as a player does.</summary>
    public GameRun closeStory()
    {
        for (int i = 0; i < 20 && !EngineHost.findPath("Canvas/storyBord/backBtnObj").activeInHierarchy; i++) run("tap Canvas/storyBord/nextBtn");
        return run("tap Canvas/storyBord/backBtnObj/backBtn");
    }

    /// <summary>The log lines since the last call.</summary>
    public List<string> log()
    {
        List<string> lines = EngineHost.logLines.Skip(seen).ToList();
        seen = EngineHost.logLines.Count;
        return lines;
    }

    public static int count<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Length;
    }
}
