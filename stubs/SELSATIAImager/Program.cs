// Stand-in for the symbol renderer (SELSATIAImager.exe) that the add-on manager runs from its
// working folder while it installs a symbol package. Rendering is not rebuilt: it exits 0.
using System;

internal static class Program
{
    private static int Main(string[] args)
    {
        Console.WriteLine("SELSATIAImager stand-in: " + string.Join(" ", args));
        return 0;
    }
}
