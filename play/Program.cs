using System;

/// <summary>
/// The start: `play` runs the game, `play basics` and `play sequences` the tween samples. One
/// command a line on standard input; after each, one status line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var scene = args.Length > 0 ? args[0] : "game";
        if (scene != "game" && scene != "basics" && scene != "sequences")
        {
            Console.Error.WriteLine("usage: play [basics|sequences]");
            return 2;
        }
        var host = new Host(scene);
        Console.WriteLine(scene == "game" ? $"commands: {Host.Commands}" : $"commands: {Host.SampleCommands}");
        Console.WriteLine(host.Status());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0) Console.WriteLine(host.Run(line));
        }
        return 0;
    }
}
