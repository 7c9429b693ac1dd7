using System;
using System.IO;
using Host;

/// <summary>Runs the start with typed commands, as a player would, and returns what it printed.</summary>
public static class Play
{
    public static Player Start(StringWriter output)
    {
        var player = new Player(output);
        player.Start(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        return player;
    }

    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        Player player = Start(output);
        foreach (string c in commands)
            player.Execute(c);
        return output.ToString();
    }
}
