using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// In-level play through the host: an arcade level started from the menu, typed input actions.
public class PlayTests
{
    // A copy of the set-up data folder, then an arcade level with one player.
    static string Play(string commands, string before = "")
    {
        var data = HostRun.FirstRunDone();
        return HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameArcade\ncall GameManager.ChoosePlayers 1\n" + before +
            "call GameManager.StartGame\nseconds 3\n" + commands.Replace(";", "\n") + "\n", data);
    }

    internal static string PlayRun(string commands, string before = "") => Play(commands, before);
    internal static float[] ValuesOf(string output, string name) => Values(output, name);
    internal static float[][] WhereOf(string output, string name) => Where(output, name);
    internal static void NoExceptionIn(string output) => NoException(output);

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
        // The guns' intervals run on the wall clock: the firing part runs in real time, at the first enemy ships (arcade ~30 s).
        var output = Play("seconds 26;get Globals.Players.0.CurrentScore;realtime on;action PlayerFireHold;seconds 0.3;where Bullet(Clone);seconds 10;realtime off;" +
            "get Globals.Players.0.CurrentScore;get Globals.Players.0.TempAsteroidsDestroyed;get Globals.Players.0.TempEnemiesDestroyed;get Globals.ProgEnemies");
        Assert.NotEmpty(Where(output, "Bullet(Clone)"));
        var score = Values(output, "Globals.Players.0.CurrentScore");
        Assert.True(score[1] > score[0]);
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
            "key Escape;get GameManager.Instance._isPaused;seconds 1;where Player1;key Escape;key X;seconds 2;state;" +
            // Back to the start panel from a pause, then the next level is paused and resumed.
            "call GameManager.NewGameArcade;call GameManager.ChoosePlayers 1;call GameManager.StartGame;seconds 3;key Escape;call GameManager.BackToStartClick;state;" +
            "call GameManager.NewGameArcade;call GameManager.ChoosePlayers 1;call GameManager.StartGame;seconds 3;key Escape;key Escape;seconds 1;" +
            "action PlayerMove 1,0;where Player1;seconds 1;where Player1");
        Assert.Equal("True", Regex.Matches(output, "_isPaused = (\\w+)")[0].Groups[1].Value);
        var p = Where(output, "Player1");
        Assert.Equal(p[0][0], p[1][0]);   // frozen while paused
        Assert.Equal("state Game", Regex.Matches(output, "state \\w+")[0].Value);   // X without pause does nothing
        Assert.Equal("False", Regex.Matches(output, "_isPaused = (\\w+)")[1].Groups[1].Value);
        Assert.True(p[2][0] > p[1][0], "flies on after resuming");
        Assert.Equal("state Menu", Regex.Matches(output, "state \\w+")[1].Value);
        Assert.Equal("state Menu", Regex.Matches(output, "state \\w+")[2].Value);
        Assert.True(p[4][0] > p[3][0], "the next level flies on after its pause");
        NoException(output);
    }

    // A name typed in the setup stays when the controls and the difficulty are chosen next; with a gamepad chosen and
    // none present the level stands paused and says so, and X still abandons it (the rest of the frame runs).
    [Fact]
    public void ATypedNameIsKeptAndAMissingGamepadPausesTheLevelWithItsLabels()
    {
        var output = Play("get GameManager.Instance._isPaused;show;key X;seconds 2;state", "set InputPilotName Zed\nclick Controls2\nset ToggleDiffHard true\n");
        Assert.Contains("_isPaused = True", output);
        foreach (var text in new[] { "] Zed | (Excelsior)", "] Paused", "] ESC to continue", "] No joystick found" }) Assert.Contains(text, output);
        Assert.Contains("state Menu", output);
        NoException(output);
    }

    // The boss's name shows with its bar and goes with it.
    [Fact]
    public void TheBossNameHidesWithItsBar()
    {
        var shows = HostRun.Shows(Play("call GameManager.ShowBossBar 10 20 Queen Player1 false;show;call GameManager.ShowBossBar 0 20 Queen Player1 false;show"));
        Assert.Contains("] Queen", shows[0]);
        Assert.DoesNotContain("Queen", shows[1]);
    }
}

// More of play: enemies shoot back, the arcade's waves, combos, the other specials, the two HUDs.
public class EnemyAndSpecialPlayTests
{
    static float Dist(float[] a, float[] b) => (float)Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[2] - b[2]) * (a[2] - b[2]));

    [Fact]
    public void EnemyShipsShootAtThePlayerAndTheArcadeSpawnsEveryEnemyOfAWave()
    {
        // Level 0's first wave holds five asteroids: the second wave starts after the fifth spawn. The ships' guns keep
        // the wall clock: their part runs in real time.
        var output = PlayTests.PlayRun("get Globals.Players.0.DamageTaken;" + string.Concat(Enumerable.Repeat("seconds 1;get GalaxySpawner.Instance._waveIndex;get GalaxySpawner.Instance._arcadeEnemyIndex;", 20)) +
            "realtime on;" + string.Concat(Enumerable.Repeat("frames 3;where EnemyBullet;where Player1;", 600)) + "realtime off;get Globals.Players.0.DamageTaken");
        var waves = PlayTests.ValuesOf(output, "GalaxySpawner.Instance._waveIndex");
        var spawned = PlayTests.ValuesOf(output, "GalaxySpawner.Instance._arcadeEnemyIndex");
        int first = Array.FindIndex(waves, w => w == 1);
        Assert.True(first > 0, "the second wave starts");
        Assert.Equal(5, spawned[first]);
        var steps = output.Split("> frames 3").Skip(1).ToArray();
        var near = steps.Where(s => PlayTests.WhereOf(s, "Player1").Length == 1 && PlayTests.WhereOf(s, "EnemyBullet(Clone)").Any(b => Dist(b, PlayTests.WhereOf(s, "Player1")[0]) < 2)).Count();
        Assert.True(near > 0, "enemy bullets reach the player");
        var damage = PlayTests.ValuesOf(output, "Globals.Players.0.DamageTaken");
        Assert.True(damage[1] > damage[0]);
        PlayTests.NoExceptionIn(output);
    }

    [Fact]
    public void TheLaserBeamKillsForTenSecondsAndTheSidekickFliesFiresAndLeaves()
    {
        // Laser in F2, sidekick in F3, bought in the hangar; the player never fires, the beam sweeps left and right.
        var output = PlayTests.PlayRun("seconds 9;get Globals.Players.0.TempAsteroidsDestroyed;action PlayerSpecialUse;frames 2;where LaserPrefab;get Globals.Players.0.ActionOne;" +
            "action PlayerMove -1,0;seconds 3;action PlayerMove 1,0;seconds 6;action PlayerMove 0,0;seconds 1.5;where LaserPrefab;get Globals.Players.0.TempAsteroidsDestroyed;action PlayerSpecialNext;get Globals.Players.0.ActionTwo;seconds 2;where PlayerSidekick;" +
            string.Concat(Enumerable.Repeat("seconds 1;where Bullet(Clone);", 6)) + "seconds 20;where PlayerSidekick;get Globals.PlayerSidekick;action PlayerSpecialNext;seconds 2;where PlayerSidekick",
            "call ShipPartViewer.ClickLaserTime\ncall ShipPartViewer.ClickActionSlot 1\ncall ShipPartViewer.ClickSupporter\n");
        var parts = output.Split("> action PlayerSpecial");
        Assert.Single(PlayTests.WhereOf(parts[1], "LaserPrefab(Clone)"));   // the beam ahead of the ship
        Assert.Equal(0, PlayTests.ValuesOf(output, "Globals.Players.0.ActionOne")[0]);
        var killed = PlayTests.ValuesOf(output, "Globals.Players.0.TempAsteroidsDestroyed");
        Assert.True(killed[1] > killed[0], "the beam destroys what crosses it");
        Assert.Empty(PlayTests.WhereOf(parts[1].Split("seconds 1.5")[1], "LaserPrefab(Clone)"));   // gone after 10 s
        Assert.Equal(0, PlayTests.ValuesOf(output, "Globals.Players.0.ActionTwo")[0]);
        var sidekick = parts[2].Split("> seconds 20");
        var at = PlayTests.WhereOf(sidekick[0], "PlayerSidekick");
        Assert.NotEmpty(at);
        Assert.NotEmpty(PlayTests.WhereOf(sidekick[0], "Bullet(Clone)"));   // its shots (the player holds fire)
        Assert.Empty(PlayTests.WhereOf(sidekick[1], "PlayerSidekick"));     // it flew off the top and was removed
        Assert.Contains("Globals.PlayerSidekick = null", sidekick[1]);
        Assert.Empty(PlayTests.WhereOf(parts[3], "PlayerSidekick"));        // the used slot calls no second one
        PlayTests.NoExceptionIn(output);
    }
}

// Story levels reached from the map: a saved story game whose save marks the first three missions free to play.
public class StoryLevelPlayTests
{
    static readonly Lazy<string> Saved = new Lazy<string>(() =>
    {
        var data = HostRun.FirstRunDone();
        HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameStory\n" +
            "call GameManager.ChoosePlayers 1\nset ToggleDiffEasy true\ncall GameManager.StartGame\nkey Escape\nseconds 5\ncall Globals.SaveGame\n", data);
        HostRun.ChangeSavedPlayer(data, 0, p => { for (int i = 0; i < 3; i++) p.Planets[i].IsFreeToPlay = true; });
        return data;
    });

    // Mission button i starts story level i + 1.
    static string Mission(int button, string commands, string before = "") => HostRun.Run($"key F12\nseconds 3\ncall GameManager.Continue\n{before}call Navigator.ClickMissionButton {button}\n" +
        $"call Navigator.ClickMissionButton {button}\n" + commands.Replace(";", "\n") + "\n", Saved.Value);

    // Level 2's first bugs (wave 2, 12 s) steer at the ship; the player holds fire from 10 s on, in real time
    // (the gun's pace runs on the wall clock), after the first wave of ships has passed.
    [Fact]
    public void BugsFlyAtTheShipDropBombsAndDieByItsShots()
    {
        const string each = "seconds 1;where StaticEnemy15;where BugBomb;get Globals.Players.0.BugsDestroyed;";
        var output = Mission(1, "seconds 10;get Globals.Players.0.CurrentScore;realtime on;action PlayerFireHold;" + string.Concat(Enumerable.Repeat(each, 14)) +
            "realtime off;get Globals.Players.0.CurrentScore;get Globals.Players.0.Energy");
        var steps = output.Split("> seconds 1\n").Skip(1).ToArray();
        var bugs = steps.Select(s => PlayTests.WhereOf(s, "StaticEnemy15(Clone)")).Where(b => b.Length > 0).ToArray();
        Assert.True(bugs.Length > 3, "bugs spawn");
        Assert.True(bugs.First().Max(b => b[2]) - bugs.SelectMany(b => b).Min(b => b[2]) > 10, "bugs fly down the play area");
        Assert.NotEmpty(PlayTests.WhereOf(output, "BugBomb(Clone)"));
        Assert.True(PlayTests.ValuesOf(output, "Globals.Players.0.BugsDestroyed").Last() >= 1, "the player's shots kill bugs");
        var score = PlayTests.ValuesOf(output, "Globals.Players.0.CurrentScore");
        Assert.True(score[1] > score[0]);
        Assert.True(PlayTests.ValuesOf(output, "Globals.Players.0.Energy")[0] > 0, "the ship survives");
        PlayTests.NoExceptionIn(output);
    }

    // Level 3's first timed item, metal at x -5 (16 s): the ship moves under it and the HUD counts it.
    [Fact]
    public void ALevelsItemIsAResourceThatTheHudCountsWhenCollected()
    {
        var output = Mission(2, "seconds 14;show;action PlayerMove -1,0;frames 18;action PlayerMove 0,0;seconds 13;get Globals.Players.0.TemporaryCrapMetal;show");
        var shows = HostRun.Shows(output);
        Assert.DoesNotContain("[MainCanvas] 1\n", shows[0]);
        Assert.Equal(1, PlayTests.ValuesOf(output, "Globals.Players.0.TemporaryCrapMetal")[0]);
        Assert.Contains("[MainCanvas] 1\n", shows[1]);
        PlayTests.NoExceptionIn(output);
    }

    // Level 3 from 7 s on in real time: four mines (8 s) that the ship shoots at from the middle for 6 s, then
    // with its guns off a gatling and a rocket tower (14 s) and the worm (20 s); one run for the two tests below.
    const string Sample = "frames 10;where StaticEnemy2;where SpacewormPart;where EnemyBullet;where EnemyRocket;get Globals.ComboDestroyP1;";
    static readonly Lazy<string> Level3 = new Lazy<string>(() => Mission(2, "seconds 7;realtime on;action PlayerFireHold;" + string.Concat(Enumerable.Repeat(Sample, 36)) +
        "action PlayerFireHold;" + string.Concat(Enumerable.Repeat(Sample, 80)) + "realtime off;where ExplosionMine;get Globals.LevelStructures;get Globals.Players.0.MaxComboDestroy"));
    static string[] Steps => Level3.Value.Split("> frames 10\n").Skip(1).ToArray();
    static float[] Z(string name) => Steps.SelectMany(s => PlayTests.WhereOf(s, name)).Select(p => p[2]).ToArray();

    [Fact]
    public void MinesTowersAndTheWormFlyDownAndShootBackAndMinesDieByTheShipsShots()
    {
        var output = Level3.Value;
        Assert.True(Z("StaticEnemy21(Clone)").Max() - Z("StaticEnemy21(Clone)").Min() > 20, "mines fly down");
        Assert.True(PlayTests.WhereOf(output, "ExplosionMine(Clone)").Any(p => p[2] > 5), "mines are shot far from the ship (at it they go off)");
        Assert.Equal(2, PlayTests.ValuesOf(output, "Globals.LevelStructures")[0]);
        Assert.True(Z("StaticEnemy23(Clone)").Max() - Z("StaticEnemy23(Clone)").Min() > 10, "the gatling tower scrolls down");
        Assert.True(PlayTests.WhereOf(output, "EnemyRocket(Clone)").Length > 0, "the rocket tower fires");
        Assert.True(PlayTests.WhereOf(output, "EnemyBullet(Clone)").Length > 0, "the worm and the gatling tower fire");
        var worm = Steps.Where(s => PlayTests.WhereOf(s, "StaticEnemy22(Clone)").Length == 1).ToArray();
        Assert.Equal(7, PlayTests.WhereOf(worm[0], "SpacewormPart(Clone)").Length);
        Assert.True(Z("StaticEnemy22(Clone)").Max() - Z("StaticEnemy22(Clone)").Min() > 3, "the worm moves");
        PlayTests.NoExceptionIn(output);

        // Held fire: the mines in range home on the ship, and the first goes off at it (3 armour) before any blows itself up.
        var unshot = Mission(2, "seconds 17;get Globals.Players.0.Armor;get Globals.EnemyDestroyed");
        Assert.Equal(22f, PlayTests.ValuesOf(unshot, "Globals.Players.0.Armor")[0]);
        Assert.Equal(0f, PlayTests.ValuesOf(unshot, "Globals.EnemyDestroyed")[0]);
    }

    // The kills in a row are kept as the player's record; an enemy let through starts the count again.
    [Fact]
    public void AKillStreakIsKeptAsTheRecordAndAnEnemyLetThroughEndsIt()
    {
        var combo = PlayTests.ValuesOf(Level3.Value, "Globals.ComboDestroyP1");
        int best = Array.IndexOf(combo, combo.Max());
        Assert.True(combo[best] >= 1, "kills in a row");
        Assert.Contains(0f, combo.Skip(best));
        Assert.True(PlayTests.ValuesOf(Level3.Value, "Globals.Players.0.MaxComboDestroy")[0] >= combo[best]);
    }
}
