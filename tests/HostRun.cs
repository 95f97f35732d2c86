// Runs the host (the README's start command) in its own process with typed commands, as a
// player would, and returns what it printed. Each run gets a fresh data folder unless one is given.
using System;
using System.Diagnostics;
using System.IO;

public static class HostRun
{
    public static string NewDataFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "shooter-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string commands, string data = null)
    {
        var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" --seed 1 --data \"{data ?? NewDataFolder()}\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(commands.Replace("\r", ""));
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEnd();
        if (!p.WaitForExit(300000)) p.Kill(true);
        return output + err.Result;
    }
}
