using System;

/// <summary>
/// The start: loads the title, as a build opens its first scene, and reads the player's commands
/// from standard input, one a line. The game only advances while a command runs.
/// </summary>
public static class Program
{
    public static int Main(string[] _args)
    {
        // The player sees what the sign-in, achievement and ad services report (the game hides it by default).
        BDebugCallback.HideSDKLogs = false;
        GameHost host = GameHost.Boot();
        Console.Write(host.BootText);
        string line;
        while (!host.Done && (line = Console.ReadLine()) != null)
        {
            Console.Write(host.Do(line));
        }
        return 0;
    }
}
