using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class HangarTests
{
    // A two-player story game in save slot 1, played through its tutorial level onto the mission
    // map: made once through the game's own new-game path and copied for each test.
    static readonly Lazy<string> Story = new(() =>
    {
        var data = HostRun.FirstRunDone();
        var run = HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameStory\ncall GameManager.ChoosePlayers 2\ncall GameManager.ChooseSaveSlot\n" +
            "click Slot1\nseconds 160\nstate\n", data);
        Assert.Contains("state Map", run);
        return data;
    });

    // From the start panel: load slot 1, which opens the map.
    const string Load = "key F12\nseconds 3\nclick LoadGameButton\nclick Slot1\nstate\n";

    // Resources, scores and found specials come only from playing levels; the test writes them
    // into the saved game (the game's own save format) so the hangar jobs run from the map.
    static string SavedGame(Action<PlayerManager.PlayerData> change)
    {
        var data = HostRun.CopyDataFolder(Story.Value);
        HostRun.ChangeSavedPlayer(data, 1, change);
        return data;
    }

    // The run reached the map and no handler failed (the map's own mission list logs apart).
    static void AssertClean(string run)
    {
        Assert.Contains("state Map", run);
        Assert.DoesNotContain("EXCEPTION", run);
        Assert.DoesNotContain("error:", run);
        Assert.DoesNotContain(run.Split('\n'), l => l.StartsWith("ERROR") && !l.Contains("Navigator"));
    }

    static string Panel(string show, string panel) =>
        string.Join("\n", show.Split('\n').Where(l => l.StartsWith("  [" + panel + "]")));

    // The resource counters: metal, plasma, titanium, admantium, iridium.
    static string Stock(string show) => string.Join(" ", Panel(show, "HangarSummaryPanel").Split('\n').Take(5).Select(l => l.Split("] ")[1]));

    [Fact]
    public void PartsAreBrowsedBoughtEquippedEnhancedAndPlacedAndKeptAfterRestart()
    {
        var data = SavedGame(p => { p.Metal = 100; p.Plasma = 60; p.Admantium = 10; p.Titanium = 10; p.Iridium = 10; });
        var run = HostRun.Run(Load + "call GameManager.StartHangarParts\nstate\nclick ButtonBody\nshow\n" +
            "click ButtonNextPart\nclick ButtonNextPart\nclick ButtonBuy\nshow\n" +
            "click ButtonPreviousPart\nclick ButtonBuy\nclick ButtonPreviousPart\nclick ButtonBuy\nclick ButtonNextPart\nshow\nclick ButtonUse\nshow\n" +
            "click ButtonEnhance\nclick ButtonEnhance\nshow\n" +
            "click ButtonWings\nclick ButtonBuy\nclick ButtonLightWeapons\nclick ButtonFrontWeapon\nclick ButtonNextPart\nclick ButtonBuy\nshow\n" +
            "click ButtonLightWeapons\nclick ButtonWingWeaponL1\nclick ButtonRotate15\nclick ButtonBuy\nshow\n" +
            "click ButtonOneWay\nclick ButtonFirstAction\nclick ButtonSuperBomb\nclick ButtonOneWay\nshow\nclick ButtonNextShip\nshow\n", data);
        AssertClean(run);
        Assert.Contains("state Hangar", run);
        var s = HostRun.Shows(run);
        Assert.Contains("[ConfigureShipPartDetailsPanel] Light hull", s[0]);
        Assert.Contains("[CostPanel] Cost:\n", s[0]);
        Assert.Contains("Metal: 6", Panel(s[0], "CostPanel"));
        Assert.Contains("Benefits of the new part: | Armor 3", s[0]);
        // The armored hull needs a repaired hangar: the purchase is refused.
        Assert.Contains("[ConfigureShipPartDetailsPanel] Armored hull", s[1]);
        Assert.Contains("Improve your hangar first!", s[1]);
        Assert.Contains("click refused: ButtonBuy", run);
        Assert.Equal("100 60 10 10 10", Stock(s[1]));
        // Cargo then light hull bought (18 metal, 4 plasma); the cargo hull is fitted again with Use.
        Assert.Equal("82 56 10 10 10", Stock(s[2]));
        Assert.Contains("Cargo hull", s[2]);
        Assert.Contains("It is ready for use", s[2]);
        Assert.Contains("It is equipped", s[3]);
        Assert.Contains("Armor: 12", s[3]);
        // One upgrade for 6 metal and 3 plasma; the next needs the laboratory.
        Assert.Equal("76 53 10 10 10", Stock(s[4]));
        Assert.Contains("Upgrade level: 1/3", s[4]);
        Assert.Contains("Armor: 13", s[4]);
        Assert.Contains("click refused: ButtonEnhance", run);
        // Wings, then a triple blaster bought into the front slot and a rusty blaster into the
        // first left wing slot, turned by 15 degrees.
        Assert.Equal("56 47 10 10 10", Stock(s[5]));
        Assert.Contains("Damage: 1.2 (1*)", s[5]);
        Assert.Equal("48 45 10 10 10", Stock(s[6]));
        Assert.Contains("Damage: 2.2 (2*)", s[6]);
        // The super bomb on F2 costs one admantium and opens the F3 slot.
        Assert.Equal("48 45 10 9 10", Stock(s[7]));
        Assert.Contains("[ConfigureShipPartSlotsPanel] F3", s[7]);
        Assert.Contains("[ConfigureShipPartsPanel] P2 / Falcon Crash", s[8]);

        var after = HostRun.Run(Load + "call GameManager.StartHangarParts\nclick ButtonBody\nshow\nclick ButtonLightWeapons\nclick ButtonFrontWeapon\nshow\n" +
            "get Globals.Players.0.SpaceShips.0.WeaponWingSlots\nget Globals.Players.0.SpaceShips.0.WeaponWingRotation\nget Globals.Players.0.ActionOne\n" +
            // With the hangar repaired, an escort satellite is bought right after the front slot was open.
            "call GameManager.ClickRepairHangar\ncall GameManager.StartHangarParts\nclick ButtonLightWeapons\nclick ButtonFrontWeapon\n" +
            "click ButtonModules\nclick ButtonNextPart\nclick ButtonNextPart\nclick ButtonBuy\nshow\n", data);
        AssertClean(after);
        s = HostRun.Shows(after);
        Assert.Equal("48 45 10 9 10", Stock(s[0]));
        Assert.Contains("Cargo hull", s[0]);
        Assert.Contains("You already own level: 1 | It is equipped", s[0]);
        Assert.Contains("Armor: 14", s[0]);
        Assert.Contains("[ConfigureShipPartDetailsPanel] Triple blaster", s[1]);
        Assert.Contains("WeaponWingSlots = 101,0,0,0,0,0", after);
        Assert.Contains("WeaponWingRotation = -15,0,0,0,0,0", after);
        Assert.Contains("ActionOne = 1", after);
        Assert.Contains("[ConfigureShipPartDetailsPanel] Escort satellite", s[2]);
        Assert.Contains("It is equipped", s[2]);
        Assert.Equal("14 17 7 8 9", Stock(s[2]));
        var third = HostRun.Run(Load + "get Globals.Players.0.SpaceShips.0.WeaponBodySlots\n", data);
        Assert.Contains("WeaponBodySlots = 903,0", third);

        // With the laboratory repaired and improved (8/8/16, 20/20/32 admantium), the hangar (10/20/1)
        // and the factory (16/16/2): a hull upgraded to level 3 (5/2, 10/4, 15/6; the fourth refused),
        // heavy wings and a heavy gun in a heavy wing slot, and all four one-way actions on F2/F3
        // (laser 3 plasma, shield 2 plasma, supporter 3 metal, bomb 1 admantium) win their trophy.
        data = SavedGame(p => { p.Metal = 300; p.Plasma = 300; p.Admantium = 80; p.Titanium = 20; p.Iridium = 20; });
        run = HostRun.Run(Load + "call GameManager.OpenAbilities\nclick BuildFactory\nclick BuildFactory\nclick BuildHangar\nclick BuildLab\nshow\n" +
            "call GameManager.StartHangarParts\nclick ButtonBody\nclick ButtonBuy\nclick ButtonEnhance\nclick ButtonEnhance\nclick ButtonEnhance\nclick ButtonEnhance\nshow\n" +
            "click ButtonWings\nclick ButtonNextPart\nclick ButtonNextPart\nclick ButtonBuy\nclick ButtonHeavyWeapons\nshow\nclick ButtonWingWeaponL1\nclick ButtonRotate0\nclick ButtonBuy\nshow\n" +
            "click ButtonOneWay\nclick ButtonFirstAction\nclick ButtonLaserTime\nclick ButtonOneWay\nclick ButtonSecondAction\nclick ButtonShield\n" +
            "click ButtonOneWay\nclick ButtonFirstAction\nclick ButtonSupporter\nclick ButtonOneWay\nclick ButtonSecondAction\nclick ButtonSuperBomb\nshow\n", data);
        AssertClean(run);
        s = HostRun.Shows(run);
        Assert.Equal("246 236 20 29 20", Stock(s[0]));
        Assert.Contains("[AbilitiesPanel] Improved", s[0]);
        Assert.Equal("210 223 20 29 20", Stock(s[1]));
        Assert.Contains("You already own level: 3 | It is equipped", s[1]);
        Assert.Contains("Upgrade level: 3/3", s[1]);
        Assert.Contains("click refused: ButtonEnhance", run);
        Assert.Equal("184 215 17 29 20", Stock(s[2]));
        Assert.Contains("[ConfigureShipPartSlotsPanel] Select a slot for the heavy weapon", s[2]);
        Assert.Contains("[ConfigureShipPartDetailsPanel] Gauss cannon", s[3]);
        Assert.Equal("160 207 15 29 20", Stock(s[3]));
        Assert.Contains("Damage: 4.0 (2*)", s[3]);
        Assert.Equal("157 202 15 28 20", Stock(s[4]));
        Assert.Contains("[WonTrophyPanel] One Way Each", s[4]);
        after = HostRun.Run(Load + "get Globals.Players.0.ActionOne\nget Globals.Players.0.ActionTwo\nget Globals.Players.0.SpaceShips.0.WeaponWingSlots\n" +
            "get Globals.Players.0.Upgrades.0.Level\nget Globals.PlayerBinary.PlayerTrophy.15\n", data);
        foreach (var v in new[] { "ActionOne = 3", "ActionTwo = 1", "WeaponWingSlots = 151,0,0,0,0,0", "Upgrades.0.Level = 3", "PlayerTrophy.15 = True" })
            Assert.Contains(v, after);
    }

    // Player 1's light hull upgraded once and player 2's fitted new: each ship's stats and rating are
    // its own (the upgrade counted once, for player 1 only) and read the same after a restart.
    [Fact]
    public void AnUpgradeCountsOnceForItsPlayerAndEachPlayersStatsAndRatingStayAfterRestart()
    {
        var data = SavedGame(p => { p.Metal = 100; p.Plasma = 60; });
        const string both = "show\nclick ButtonNextShip\nshow\n";
        var run = HostRun.Run(Load + "call GameManager.StartHangarParts\nclick ButtonBody\nclick ButtonBuy\nclick ButtonUse\nclick ButtonEnhance\n" +
            "click ButtonNextShip\nclick ButtonBuy\nclick ButtonUse\nclick ButtonNextShip\n" + both, data);
        var after = HostRun.Run(Load + "call GameManager.StartHangarParts\nclick ButtonBody\n" + both, data);
        AssertClean(run);
        AssertClean(after);
        var (s, r) = (HostRun.Shows(run), HostRun.Shows(after));
        Assert.Contains("P1 / Excelsior\n  [ConfigureShipPartsPanel] Score: 0\n  [ConfigureShipPartsPanel] Rating: 10.3\n  [ConfigureShipPartsPanel] Armor: 12 | Energy: 12.9+1.4", s[0]);
        Assert.Contains("P2 / Falcon Crash\n  [ConfigureShipPartsPanel] Score: 0\n  [ConfigureShipPartsPanel] Rating: 8.5\n  [ConfigureShipPartsPanel] Armor: 11 | Energy: 12.4+1.4", s[1]);
        Assert.Equal(Panel(s[0], "ConfigureShipPartsPanel"), Panel(r[0], "ConfigureShipPartsPanel"));
        Assert.Equal(Panel(s[1], "ConfigureShipPartsPanel"), Panel(r[1], "ConfigureShipPartsPanel"));
    }

    static int[] Split(string output, int skip) =>
        new[] { "Movement", "LifeEnergy", "ShootSpeed" }.Select(n => System.Text.RegularExpressions.Regex.Matches(output, n + @"Percentage = (\d+)")[skip])
            .Select(m => int.Parse(m.Groups[1].Value)).ToArray();

    [Fact]
    public void ShipSettingsFitModulesInOpenSocketsAndKeepThePowerSplit()
    {
        const string split = "get Globals.Players.0.MovementPercentage\nget Globals.Players.0.LifeEnergyPercentage\nget Globals.Players.0.ShootSpeedPercentage\n";
        var data = SavedGame(p => { p.Planets[0].Hiscore = 6000; p.Planets[0].HasFinished = true; });
        var run = HostRun.Run(Load + "call GameManager.OpenShipSettings\nstate\nshow\nclick ModuleButton2\nclick ModuleButton1\nshow\nclick Module2\n" +
            "set SliderMovement 60\n" + split + "set SliderShoot 40\n" + split + "click Module1\nshow\nclick SwitchPlayersButton\nshow\n", data);
        AssertClean(run);
        Assert.Contains("state ShipSettings", run);
        var s = HostRun.Shows(run);
        // A score of 6000 opens the first socket only; the first mission finished unlocks module 1.
        Assert.Contains("[ShipSettingsPanel] Choose module 1", s[0]);
        Assert.Contains("[ShipSettingsPanel] Score to unlock: 25000", s[0]);
        Assert.Contains("click refused: ModuleButton2", run);
        Assert.Contains("[AvailableModulesPanel] Damage +20", s[1]);
        Assert.Contains("[AvailableModulesPanel] Finish this mission to unlock: 2", s[1]);
        Assert.Contains("click refused: Module2", run);
        foreach (var v in new[] { Split(run, 0), Split(run, 1) })
        {
            Assert.True(v.Sum() <= 100, string.Join("/", v));
            Assert.All(v, x => Assert.True(x >= 10));
        }
        Assert.Contains("[ShipSettingsPanel] Damage +20", s[2]);
        Assert.Contains("[ShipSettingsPanel] Choose module 1", s[3]);

        var after = HostRun.Run(Load + "call GameManager.OpenShipSettings\nshow\nget Globals.Players.0.Modules\nget Globals.Players.1.Modules\n" + split, data);
        AssertClean(after);
        Assert.Contains("[ShipSettingsPanel] Damage +20", HostRun.Shows(after)[0]);
        Assert.Contains("Players.0.Modules = 1,-1,-1,-1,-1", after);
        Assert.Contains("Players.1.Modules = -1,-1,-1,-1,-1", after);
        Assert.Equal(Split(run, 1), Split(after, 0));

        // Arcade: the start is refused while the open first socket is empty.
        var arcade = HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameArcade\ncall GameManager.ChoosePlayers 1\nclick StartArcadeAbilitiesButton\n" +
            "click StartGameArcadeButton\nstate\nclick ModuleButton1\nclick Module1\nclick StartGameArcadeButton\nstate\n", data);
        Assert.Contains("state ShipSettings\n> click ModuleButton1", arcade);
        Assert.Contains("state Game", arcade);
        Assert.DoesNotContain("error:", arcade);
    }

    [Fact]
    public void BaseBuildingsAreRepairedForTheirCostAndTheRocketGrowsWithFoundSpecials()
    {
        var data = SavedGame(p => { p.Metal = 100; p.Plasma = 30; p.Admantium = 3; p.Planets[0].HasCollectedSpecial = true; });
        var run = HostRun.Run(Load + "call GameManager.OpenAbilities\nstate\nshow\nwhere Robot\nclick BuildHangar\nclick BuildHangar\nclick BuildLanding\nclick BuildFactory\n" +
            "click BuildRocket\nclick BuildRocket\nshow\nwhere Robot\n", data);
        AssertClean(run);
        Assert.Contains("state Hangar", run);
        var s = HostRun.Shows(run);
        Assert.Contains("[AbilitiesPanel] Cost: 10 Metal | 20 Plasma | 1 Admantium", s[0]);
        Assert.Contains("[AbilitiesPanel] Repair hangar", s[0]);
        Assert.Contains("[AbilitiesPanel] Repair landing platform", s[0]);
        Assert.Contains("[AbilitiesPanel] Build the escape rocket", s[0]);
        // Hangar repaired (10/20/1), its improvement refused (50 plasma), landing platform repaired
        // (20/5), laboratory refused (16 admantium), one rocket part built for the one special
        // found, a second refused.
        Assert.Equal("70 5 0 2 0", Stock(s[1]));
        Assert.Contains("[AbilitiesPanel] Improve hangar", s[1]);
        Assert.Contains("[AbilitiesPanel] Improve landing platform", s[1]);
        Assert.Contains("[AbilitiesPanel] Repair laboratory", s[1]);
        Assert.Contains("[AbilitiesPanel] Rocket parts built: 1/14", s[1]);
        Assert.Contains("click refused: BuildRocket", run);
        // One station bot for each repaired building: bots switched off before come back on.
        var bots = run.Split("> where Robot").Skip(1).Select(w => Regex.Matches(w, "  Robot\\d ").Count).ToArray();
        Assert.Equal(new[] { 1, 3 }, bots);
        var after = HostRun.Run(Load + "call GameManager.OpenAbilities\nshow\n", data);
        AssertClean(after);
        Assert.Equal(Panel(s[1], "AbilitiesPanel"), Panel(HostRun.Shows(after)[0], "AbilitiesPanel"));
    }

    // Pointing at a station building frames it, pointing away frames the whole station; a shop button's tooltip
    // shows while the pointer is on it.
    [Fact]
    public void HoverFramesStationBuildingsAndShowsTooltips()
    {
        var data = SavedGame(p => { p.Metal = 100; p.Plasma = 60; });
        const string target = "get CameraController.Target.name\n";
        var run = HostRun.Run(Load + "call GameManager.OpenAbilities\nseconds 4\nhover landeplattform\n" + target + "hover basis-modul-plattform (1)\n" + target +
            "hover BuildHangar\n" + target + "call GameManager.StartHangarParts\nclick ButtonBody\nhover ButtonBuy\nshow\nhover ButtonBody\nshow\n", data);
        AssertClean(run);
        Assert.Equal(new[] { "landeplattform", "basis-modul-plattform (1)", "HangarHumanPrefab(Clone)" },
            run.Split('\n').Where(l => l.StartsWith("CameraController.Target.name")).Select(l => l.Split(" = ")[1]));
        var s = HostRun.Shows(run);
        Assert.Contains("[ToolTipPanel] Buy part", s[0]);
        Assert.DoesNotContain("[ToolTipPanel]", s[1]);
    }
}
