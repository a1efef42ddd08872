// The start: `dotnet run --project host` loads build index 0 and then plays typed commands from standard input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string dir = Environment.GetEnvironmentVariable("HOLEGAME_DATA");
        if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".holegame");
        bool paced = Environment.GetEnvironmentVariable("HOLEGAME_UNPACED") != "1";
        GameHost.Setup(dir);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!GameHost.Execute(line, Console.Out, paced)) break;
        Console.Out.Flush();
        return 0;
    }
}
