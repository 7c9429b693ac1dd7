/*
 * Play.Start runs a player on a text writer; after show and quit, the output must name MainMenu
 * and Quit must be set.
 */
using System.IO;
using Xunit;

public class HostStartTests
{
    [Fact]
    public void StartBuildsFirstSceneAndQuitEnds()
    {
        var output = new StringWriter();
        var player = Play.Start(output);
        player.Execute("show");
        player.Execute("quit");

        Assert.Contains("level: MainMenu", output.ToString());
        Assert.True(player.Quit);
    }
}
