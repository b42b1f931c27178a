// The start: does the host's part in place of the Unity editor's scene. It builds the level, then reads
// commands, one a line: press KEY, release KEY, run SECONDS (frames of 0.02 s, then a status line).
using System;
using System.Globalization;
using UnityEngine;

var level = Level.Load();
string line;
while (!Application.quitCalled && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 2 && (words[0] == "press" || words[0] == "release"))
    {
        if (!Enum.TryParse(words[1], out KeyCode key) || !Enum.IsDefined(key))
        {
            Console.WriteLine("no such key: " + words[1] + " (keys: " + string.Join(" ", Enum.GetNames<KeyCode>()) + ")");
        }
        else if (words[0] == "press")
        {
            Input.Press(key);
        }
        else
        {
            Input.Release(key);
        }
    }
    else if (words.Length == 2 && words[0] == "run" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
    {
        for (int frame = 0; frame < Math.Round(seconds / 0.02f) && !Application.quitCalled; frame++)
        {
            PlayerLoop.RunFrame(0.02f);
        }
        Console.WriteLine(level.Status());
    }
    else
    {
        Console.WriteLine("unknown command: " + line + " (commands: press KEY, release KEY, run SECONDS)");
    }
}
