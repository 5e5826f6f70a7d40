/*
 * Logged returns everything written to Console while the action runs, and puts the original writer
 * back even if the action throws. Tests run one at a time because they share Console and static
 * engine state.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    public static string Logged(Action pAction)
    {
        StringWriter lOut = new StringWriter();
        TextWriter lConsole = Console.Out;
        Console.SetOut(lOut);
        try
        {
            pAction();
        }
        finally
        {
            Console.SetOut(lConsole);
        }
        return lOut.ToString();
    }
}
