using System;
using System.IO;
using Host;

/// <summary>Runs the start with typed commands, as a player would, and returns what it printed.</summary>
public static class Play
{
    /// <summary>Past the splash (3 s) and the release notes of a first run.</summary>
    public static readonly string[] ToMenu = { "wait 4", "click CloseReleaseNotes", "wait 0.5" };

    /// <summary>
    /// From the main menu: a captain named Ahab with a trait and his points, the tutorial
    /// unchecked, Play and the intro, into Nantucket's harbour.
    /// </summary>
    public static readonly string[] NewGame =
    {
        "click NewGame", "wait 0.5", "click CharacterCreation", "type Ahab",
        "click SelectedTrait", "click Trait0", "click AssignTrait", "click SkillHuntingUp", "click SkillSailingUp",
        "click Tutorial", "click Play", "wait 14",
    };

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

    /// <summary>
    /// Runs frames until the game's own state says that its background job is done: the job's
    /// thread runs on the wall clock, not on the host's simulated one, so no `wait N` is sure to
    /// outlast it. Gives up after 30 real seconds; the caller then asserts what the job left.
    /// </summary>
    public static void WaitUntil(Player player, Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 30)
            player.Execute("wait 0.1");
    }

    /// <summary>Runs more commands on a started player and returns only what they printed.</summary>
    public static string Run(Player player, StringWriter output, params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string c in commands)
            player.Execute(c);
        return output.ToString();
    }
}
