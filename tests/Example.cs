using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the example, the host's part, in its own process, as the README's start command does.
static class Example
{
    public static string Run(params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        return process.StandardOutput.ReadToEnd();
    }

    // What was shown after each action of the run, the screen as it opened first.
    public static string[] Steps(params string[] args) => ("\n" + Run(args)).Split("\n> ");

    public static void Shows(string shown, params string[] expected)
    {
        foreach (var line in expected) Assert.Contains(line, shown);
    }
}
