using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The console start: does the engine player's part. It registers one scene builder per level,
    /// loads the first scene, runs the frame loop and reads one command a line from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var player = new Player(Console.Out);
            player.Start();
            string line;
            while (!player.Quit && (line = Console.In.ReadLine()) != null)
            {
                player.Execute(line);
            }
            // The end of the input closes the window: the game quits as the engine's player does.
            if (!player.Quit)
                player.Execute("quit");
            return 0;
        }
    }
}
