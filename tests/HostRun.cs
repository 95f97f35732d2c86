// Runs the host (the README's start command) in its own process with typed commands, as a
// player would, and returns what it printed. Each run gets a fresh data folder unless one is given.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

// One test at a time: the game times its guns by the wall clock, so runs side by side would change
// what a run sees.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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

    // What each `show` of a run printed, in order.
    public static string[] Shows(string output) => output.Split("> show").Skip(1).ToArray();

    // A copy of a data folder; the profile names the last save by its full path, as the game wrote it.
    public static string CopyDataFolder(string from)
    {
        var data = NewDataFolder();
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        var profile = Path.Combine(data, "PlayerData.save");
        if (File.Exists(profile)) File.WriteAllText(profile, File.ReadAllText(profile).Replace(from, data));
        return data;
    }

    // A data folder past the first-run setup (English): made once, a fresh copy for each caller.
    static readonly Lazy<string> firstRun = new(() =>
    {
        var data = NewDataFolder();
        Assert.Contains("state Menu", Run("key F12\nseconds 35\ncall GameManager.EnglishClick\ncall GameManager.QuitStartConfig\nseconds 3\nstate\n", data));
        return data;
    });
    public static string FirstRunDone() => CopyDataFolder(firstRun.Value);

    // The players of a saved story game (save slot N: PlayersN.sav) in the game's own save format.
#pragma warning disable SYSLIB0011
    public static List<PlayerManager.PlayerData> SavedPlayers(string data, int slot)
    {
        using var f = File.OpenRead(Path.Combine(data, $"Players{slot}.sav"));
        return (List<PlayerManager.PlayerData>)new BinaryFormatter().Deserialize(f);
    }

    // Writes a change of the first player into that save.
    public static void ChangeSavedPlayer(string data, int slot, Action<PlayerManager.PlayerData> change)
    {
        var players = SavedPlayers(data, slot);
        change(players[0]);
        using var f = File.Create(Path.Combine(data, $"Players{slot}.sav"));
        new BinaryFormatter().Serialize(f, players);
    }
#pragma warning restore SYSLIB0011
}
