// Stand-in for the external configurator program (config.exe) that the converter starts from
// ..\config\config.exe in Submit, Check and Preview mode. It takes its four arguments
// ("-HSVersion" Hs3File QuadPath SettingsPath), changes nothing and exits 0.
using System;

internal static class Program
{
    private static int Main(string[] args)
    {
        Console.WriteLine("config stand-in: " + string.Join(" ", args));
        return 0;
    }
}
