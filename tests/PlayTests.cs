using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// In-level play through the host: an arcade level started from the menu, typed input actions.
public class PlayTests
{
    static readonly Lazy<string> Setup = new Lazy<string>(() =>
    {
        var data = HostRun.NewDataFolder();
        HostRun.Run("key F12\nseconds 35\ncall GameManager.EnglishClick\ncall GameManager.QuitStartConfig\nseconds 3\n", data);
        return data;
    });

    // A copy of the set-up data folder, then an arcade level with one player.
    static string Play(string commands, string before = "")
    {
        var data = HostRun.NewDataFolder();
        foreach (var f in Directory.GetFiles(Setup.Value, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(data, Path.GetRelativePath(Setup.Value, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        return HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameArcade\ncall GameManager.ChoosePlayers 1\n" + before +
            "call GameManager.StartGame\nseconds 3\n" + commands.Replace(";", "\n") + "\n", data);
    }

    static void NoException(string output)
    {
        int i = output.IndexOf("EXCEPTION");
        Assert.True(i < 0, i < 0 ? "" : output.Substring(i, Math.Min(600, output.Length - i)));
    }

    static float[] Values(string output, string name) =>
        Regex.Matches(output, Regex.Escape(name) + " = (-?[0-9.E+-]+)").Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    static float[][] Where(string output, string name) =>
        Regex.Matches(output, "  " + Regex.Escape(name) + " (-?[0-9.]+),(-?[0-9.]+),(-?[0-9.]+)")
            .Select(m => Enumerable.Range(1, 3).Select(i => float.Parse(m.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();

    [Fact]
    public void InputFliesTheShipAndABarrelRollCostsEnduranceOnceAtATime()
    {
        var output = Play("where Player1;action PlayerMove 1,0;seconds 1.5;where Player1;action PlayerMove 0,1;seconds 1.5;where Player1;action PlayerMove 0,0;" +
            "get Globals.Players.0.Endurance;action TriggerRight;get Globals.Players.0.Endurance;action TriggerRight;get Globals.Players.0.Endurance;" +
            "seconds 3;action PlayerTriggerLeft;get Globals.Players.0.Endurance");
        var p = Where(output, "Player1");
        Assert.Equal(3, p.Length);
        Assert.True(p[1][0] > p[0][0] + 0.5f, "right moves +x");
        Assert.True(p[2][2] > p[1][2] + 0.3f, "up moves +z");
        var e = Values(output, "Globals.Players.0.Endurance");
        Assert.Equal(e[0] - 1, e[1], 3);
        Assert.Equal(e[1], e[2], 3);   // a second roll while rolling is refused
        Assert.True(e[3] < e[0], "the roll after the first ends costs again");
        NoException(output);
    }

    [Fact]
    public void FiringSpawnsBulletsThatKillEnemiesForScoreAndStatistics()
    {
        var output = Play("get Globals.Players.0.CurrentScore;action PlayerFireHold;seconds 0.3;where Bullet(Clone);action PlayerMove -1,0;seconds 4;action PlayerMove 1,0;seconds 8;" +
            "action PlayerMove -1,0;seconds 8;action PlayerMove 1,0;seconds 8;get Globals.Players.0.CurrentScore;get Globals.Players.0.TempAsteroidsDestroyed;" +
            "get Globals.Players.0.TempEnemiesDestroyed;get Globals.ProgEnemies");
        Assert.True(Where(output, "Bullet(Clone)").Length > 3);
        var score = Values(output, "Globals.Players.0.CurrentScore");
        Assert.True(score[1] > score[0]);
        Assert.True(Values(output, "Globals.Players.0.TempAsteroidsDestroyed")[0] + Values(output, "Globals.Players.0.TempEnemiesDestroyed")[0] >= 1);
        Assert.True(Values(output, "Globals.ProgEnemies")[0] >= 1);
        NoException(output);
    }

    [Fact]
    public void SpecialActionsFireOnceFromTheirSlot()
    {
        var output = Play("seconds 9;where StaticEnemy;get Globals.ProgEnemies;action PlayerSpecialUse;where SuperBomb(Clone);get Globals.Players.0.ActionOne;seconds 4;get Globals.ProgEnemies;" +
            "action PlayerSpecialUse;where SuperBomb(Clone);action PlayerSpecialNext;get Globals.Players.0.ActionTwo;get PlayerControl._shieldOn",
            "call ShipPartViewer.ClickSuperBomb\ncall ShipPartViewer.ClickActionSlot 1\ncall ShipPartViewer.ClickShield\n");
        var parts = output.Split("> action PlayerSpecialUse");
        Assert.NotEmpty(Where(parts[0], "StaticEnemy0(Clone)").Concat(Where(parts[0], "StaticEnemy1(Clone)")).Concat(Where(parts[0], "StaticEnemy2(Clone)")));
        Assert.Single(Where(parts[1], "SuperBomb(Clone)"));
        Assert.Equal(0, Values(output, "Globals.Players.0.ActionOne")[0]);
        var kills = Values(output, "Globals.ProgEnemies");
        Assert.True(kills[1] > kills[0], "the bomb destroys enemies");
        Assert.Empty(Where(parts[2].Split("> action PlayerSpecialNext")[0], "SuperBomb(Clone)"));   // the used slot does nothing
        Assert.Equal(0, Values(output, "Globals.Players.0.ActionTwo")[0]);
        NoException(output);
    }

    [Fact]
    public void AShipPartItemReachedOnThePlayPlaneIsCollected()
    {
        // The arcade's second item, a ship part, drifts down at x 3.5; a short push right brings the ship under it.
        var output = Play("seconds 6;get Globals.ItemsCollected;action PlayerMove 1,0;seconds 0.6;action PlayerMove 0,0;seconds 32;where Player1;where ItemShipPart;get Globals.ItemsCollected");
        var n = Values(output, "Globals.ItemsCollected");
        Assert.Equal(0, n[0]);
        Assert.True(n[1] >= 1);
        Assert.Empty(Where(output, "ItemShipPart(Clone)"));
        NoException(output);
    }

    [Fact]
    public void HitsTakeArmorBeforeEnergyAreIgnoredInABarrelRollAndTheShipsDeathEndsTheArcadeRun()
    {
        var output = Play("get Globals.Players.0.Armor;get Globals.Players.0.Energy;call PlayerControl.Hit 5 Player1;get Globals.Players.0.Armor;get Globals.Players.0.Energy;" +
            "action TriggerRight;call PlayerControl.Hit 5 Player1;get Globals.Players.0.Armor;seconds 3;call PlayerControl.Hit 5 Player1;get Globals.Players.0.Armor;get Globals.Players.0.Energy;" +
            "state;call PlayerControl.Hit 20 Player1;get Globals.Players.0.Energy;seconds 6;state;show");
        var armor = Values(output, "Globals.Players.0.Armor");
        var energy = Values(output, "Globals.Players.0.Energy");
        Assert.Equal(armor[0] - 5, armor[1], 3);
        Assert.Equal(energy[0], energy[1], 3);            // armor takes the hit
        Assert.Equal(armor[1], armor[2], 3);              // no damage while rolling
        Assert.Equal(0, armor[3]);
        Assert.Equal(energy[0] - (5 - armor[2]), energy[2], 3);   // the rest of the hit goes to energy
        Assert.Equal(0, energy[3]);
        Assert.Contains("Player die at Time", output);
        Assert.Equal(new[] { "state Game", "state GameOver" }, Regex.Matches(output, "state \\w+").Select(m => m.Value));
        Assert.Contains("[GameOverPanel] Arcade over", output);
        NoException(output);
    }

    [Fact]
    public void EscapePausesAndResumesAndXWhilePausedAbandonsTheMission()
    {
        var output = Play("action PlayerMove 1,0;key X;state;key Escape;get GameManager.Instance._isPaused;where Player1;seconds 1;where Player1;" +
            "key Escape;get GameManager.Instance._isPaused;seconds 1;where Player1;key Escape;key X;seconds 2;state");
        Assert.Equal("True", Regex.Matches(output, "_isPaused = (\\w+)")[0].Groups[1].Value);
        var p = Where(output, "Player1");
        Assert.Equal(p[0][0], p[1][0]);   // frozen while paused
        Assert.Equal("state Game", Regex.Matches(output, "state \\w+")[0].Value);   // X without pause does nothing
        Assert.Equal("False", Regex.Matches(output, "_isPaused = (\\w+)")[1].Groups[1].Value);
        Assert.True(p[2][0] > p[1][0], "flies on after resuming");
        Assert.Equal("state Menu", Regex.Matches(output, "state \\w+")[1].Value);
        NoException(output);
    }
}
