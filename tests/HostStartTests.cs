using System.IO;
using Host;
using Xunit;

public class HostStartTests
{
    [Fact]
    public void StartBuildsFirstSceneAndQuitEnds()
    {
        var output = new StringWriter();
        var player = new Player(output);
        player.Start(Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N")));
        player.Execute("show");
        player.Execute("quit");

        Assert.Contains("level: Start", output.ToString());
        Assert.True(player.Quit);
    }
}
