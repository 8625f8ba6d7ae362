// Starts the game and reads the player's commands, one a line, from standard input or a script file.
// Options: --save <folder> (else OSUMOU_SAVE_DIR, else ./save), --script <file>, --time <seconds> (how long
// a run without input goes on).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string save = Environment.GetEnvironmentVariable("OSUMOU_SAVE_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
        string script = null;
        float idle = 10f;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--save") save = args[i + 1];
            else if (args[i] == "--script") script = args[i + 1];
            else if (args[i] == "--time") idle = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
        }
        Game.start(save);
        IEnumerable<string> lines = script != null ? File.ReadLines(script) : readInput();
        bool any = false;
        foreach (string line in lines)
        {
            any = true;
            EngineHost.log("> " + line);
            if (!Game.command(line)) return 0;
        }
        if (!any) EngineHost.runSeconds(idle);
        return 0;
    }

    static IEnumerable<string> readInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null) yield return line;
    }
}
