using System;
using System.IO;
using System.Linq;
using Xunit;

public class SaveTests
{
    const string Start = "key F12\nseconds 3\n";
    const string StoryInSlot2 = "call GameManager.NewGameStory\ncall GameManager.ChoosePlayers 1\ncall GameManager.ChooseSaveSlot\nshow\nclick Slot2\n";

    [Fact]
    public void StoryGameIsSavedInItsSlotUnderTheDataFolderAndArcadeSavesNothing()
    {
        var data = HostRun.FirstRunDone();
        var output = HostRun.Run(Start + StoryInSlot2 + "key Escape\nseconds 2\ncall Globals.SaveGame\n" +
            "call GameManager.NewGameArcade\ncall GameManager.ChoosePlayers 1\ncall GameManager.StartGame\ncall Globals.SaveGame\n", data);
        Assert.Contains("[GameDataPanel] Choose a slot to save", output);
        Assert.Contains("[GameDataPanel] 2 Empty slot", output);
        Assert.True(File.Exists(Path.Combine(data, "Players2.sav")));
        Assert.True(File.Exists(Path.Combine(data, "Players2.backup")));
        Assert.Contains(Path.Combine(data, "Players2.sav"), File.ReadAllText(Path.Combine(data, "PlayerData.save")));
        Assert.False(File.Exists(Path.Combine(data, "Players0.sav"))); // the arcade run
        Assert.Single(Directory.GetFiles(data, "*.sav"));
    }

    // A data folder holding a one-player story game saved in slot 2 (made once, copied for each test).
    static readonly Lazy<string> Saved = new Lazy<string>(() =>
    {
        var data = HostRun.FirstRunDone();
        HostRun.Run(Start + StoryInSlot2 + "key Escape\nseconds 2\ncall Globals.SaveGame\n", data);
        return data;
    });

    [Fact]
    public void SlotsShowTheirGamesAnEmptySlotLoadsNothingAndASavedSlotOpensTheMap()
    {
        var data = HostRun.CopyDataFolder(Saved.Value);
        var output = HostRun.Run(Start + "call GameManager.NewGameStory\ncall GameManager.ChoosePlayers 1\ncall GameManager.ChooseSaveSlot\nshow\n" +
            "call GameManager.BackToStartClick\nclick LoadGameButton\nshow\nclick Slot1\nshow\nclick Slot2\nstate\nshow\n", data);
        var shows = HostRun.Shows(output);
        Assert.Contains("[GameDataPanel] 2 Overwrite |  | 1Player,  | P1", shows[0]);
        Assert.Contains("[GameDataPanel] 1 Empty slot", shows[0]);
        Assert.Contains("[GameDataPanel] Choose a slot to load", shows[1]);
        Assert.Contains("[GameDataPanel] 2 Load |  | 1Player,  | P1", shows[1]);
        Assert.Contains("[GameDataPanel] Choose a slot to load", shows[2]); // the empty slot loaded nothing
        Assert.Contains("Load Game Successful", output);
        Assert.Contains("state Map", output);
        Assert.DoesNotContain("EXCEPTION", output);

        // A save that cannot be read: the start reaches the menu, and its slot shows and loads its backup.
        File.WriteAllText(Path.Combine(data, "Players2.sav"), "broken");
        output = HostRun.Run(Start + "state\nclick LoadGameButton\nshow\nclick Slot2\nstate\n", data);
        Assert.Contains("state Menu", output);
        Assert.Contains("[GameDataPanel] 2 Load |  | 1Player,  | P1", HostRun.Shows(output)[0]);
        Assert.Contains("state Map", output);
    }

    // The save is from two days ago: loading it resets the daily quest counters (a day's best combo here).
    [Fact]
    public void ContinueLoadsTheLastSavedGameResetsAnEarlierDaysQuestsAndOpensTheMap()
    {
        var data = HostRun.CopyDataFolder(Saved.Value);
        var sav = Path.Combine(data, "Players2.sav");
        HostRun.ChangeSavedPlayer(data, 2, p => p.MaxDayComboBullets = 7);
        File.SetLastWriteTime(sav, DateTime.Now.AddDays(-2));
        var output = HostRun.Run(Start + "show\nclick ContinueButton\nstate\ncall Globals.SaveGame\n", data);
        Assert.Contains("[StartPanel] Continue:  | 1Player,  | P1", HostRun.Shows(output)[0]);
        Assert.Contains("Load Game Successful. Players : 1/1 in: " + data, output);
        Assert.Contains("state Map", output);
        Assert.Equal(0, HostRun.SavedPlayers(data, 2)[0].MaxDayComboBullets);
        Assert.DoesNotContain("EXCEPTION", output);
    }


    // Retro from the start panel with no game loaded switches the camera effect on and off. Cleared name fields keep
    // the new player's names. On the map the gameplay options show their help; the retro and randomize toggles there
    // and the start panel's randomize set the loaded game; after a restart, loading the game turns retro on again.
    [Fact]
    public void RetroAndRandomizeTogglesSetTheGameAndLoadingItTurnsRetroOn()
    {
        var data = HostRun.CopyDataFolder(Saved.Value);
        const string retro = "seconds 1\nget ASCII.enabled\n", load = "click LoadGameButton\nclick Slot2\nstate\nseconds 2\n";
        var output = HostRun.Run(Start + "get ASCII.enabled\nget Globals.Players.Count\nset ToggleRetroStart true\n" + retro + "set ToggleRetroStart false\n" + retro +
            "call GameManager.NewGameStory\ncall GameManager.ChoosePlayers 1\nset InputPilotName\nset InputInitialShipName\ncall GameManager.ShowColorPanel\n" +
            "get Globals.Players.0.PilotName\nget Globals.Players.0.InitShipName\ncall GameManager.BackToStartClick\n" + load + "get ASCII.enabled\n" +
            "call GameManager.ShowGameplayOptions\nseconds 1\nshow\nset ToggleRetro true\nset ToggleRandomize2 true\n" + retro + "get Globals.Players.0.RandomGameplay\n" +
            "call GameManager.BackToStartClick\nset ToggleRandomize true\nset ToggleRandomize false\nget Globals.Players.0.RandomGameplay\n", data);
        Assert.Equal(new[] { "False", "True", "False", "False", "True" }, output.Split('\n').Where(l => l.StartsWith("ASCII.enabled")).Select(l => l.Split(" = ")[1]));
        Assert.Contains("Globals.Players.Count = 0", output);
        Assert.Contains("PilotName = P1", output);
        Assert.Contains("InitShipName = Excelsior", output);
        Assert.Contains("state Map", output);
        Assert.Contains("[HelpPanel] Set controls, difficulty and the way you play here.", HostRun.Shows(output)[0]);
        Assert.Equal(new[] { "True", "False" }, output.Split('\n').Where(l => l.StartsWith("Globals.Players.0.RandomGameplay")).Select(l => l.Split(" = ")[1]));
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.DoesNotContain("error:", output);
        output = HostRun.Run(Start + "get ASCII.enabled\n" + load + "get ASCII.enabled\nget Globals.Players.0.RandomGameplay\n", data);
        Assert.Contains("ASCII.enabled = False\n> click LoadGameButton", output);
        Assert.Contains("ASCII.enabled = True\n", output);
        Assert.Contains("RandomGameplay = True", output);
    }

    // The options window is opened by the start panel's Configure button and the Extras panel's Options button (the
    // Configure button takes one click a second of the wall clock, so the second opening is a call).
    [Fact]
    public void OptionsAreAppliedSavedCancelledResetAndSurviveARestart()
    {
        var data = HostRun.FirstRunDone();
        var ini = Path.Combine(data, "options.ini");
        const string Open = "click ConfigButton\nclick OptionsButton\n";
        var output = HostRun.Run(Start + Open + "set MusicVolume -20\nset ShowFPS true\nclick CancelButton\ncall GameManager.OpenConfig\n" +
            "set MusicVolume -30\nset GlobalQuality High\nset ResolutionsList 1280x720\nset WindowedToggle true\nclick ApplyButton\n" +
            "get UnityEngine.Screen.width\nget UnityEngine.Screen.fullScreen\n", data);
        Assert.Contains("Screen.width = 1280", output);
        Assert.Contains("Screen.fullScreen = False", output);
        var saved = File.ReadAllText(ini);
        Assert.Contains("MusicVolume-Bar=-30.0000", saved);
        Assert.Contains("ShowFPS-Check=False", saved); // the cancelled change
        Assert.Contains("GlobalQuality-Dropdown=High", saved);
        Assert.Contains("ManyLights-Check=True", saved); // the High preset
        Assert.Contains("ResolutionsList-Dropdown=1280x720", saved);
        Assert.Contains("MonitorList-Dropdown=0", saved);
        Assert.Contains("WindowedToggle-Check=True", saved);
        Assert.DoesNotContain("Couldnt Change Monitor", output);
        Assert.DoesNotContain("EXCEPTION", output);

        // After a restart the saved window is applied; Reset goes back to the monitor's full screen, Cancel to the saved one.
        output = HostRun.Run(Start + "get UnityEngine.Screen.width\nget UnityEngine.Screen.fullScreen\nget Globals.QualityLevel\n" + Open +
            "click ResetButton\nseconds 1\nget UnityEngine.Screen.width\nget UnityEngine.Screen.fullScreen\nclick CancelButton\nseconds 1\nget UnityEngine.Screen.width\n", data);
        var widths = output.Split('\n').Where(l => l.StartsWith("UnityEngine.Screen.")).ToArray();
        Assert.Equal(new[] { "UnityEngine.Screen.width = 1280", "UnityEngine.Screen.fullScreen = False", "UnityEngine.Screen.width = 1920",
            "UnityEngine.Screen.fullScreen = True", "UnityEngine.Screen.width = 1280" }, widths);
        Assert.Contains("Globals.QualityLevel = 2", output);
        Assert.Equal(saved, File.ReadAllText(ini));
        Assert.DoesNotContain("Couldnt Change Monitor", output);
        Assert.DoesNotContain("EXCEPTION", output);
    }
}

// In-process: the audio mixer has no face the host could show.
[Collection("Engine")]
public class SaveEngineTests
{
    // On start the saved volumes reach the audio mixer's parameters; a changed slider reaches it when applied.
    [Fact]
    public void SavedVolumesReachTheMixerOnStartAndWhenApplied()
    {
        var data = HostRun.FirstRunDone();
        File.WriteAllText(Path.Combine(data, "options.ini"), "[Audio]\nMasterVolume-Bar=-12.0000\nMusicVolume-Bar=-30.0000\n");
        UnityEngine.Application.persistentDataPath = data;
        Scenes.Register();
        UnityEngine.Engine.Boot(1);
        for (int f = 0; f < 600 && GameManager.Instance.State != GameManager.States.Menu; f++) UnityEngine.Engine.Frame();
        UnityEngine.Engine.Frame();
        var mixer = GameOptions.Instance.mainMixer;
        Assert.True(mixer.GetFloat("masterVol", out float master) && master == -12);
        Assert.True(mixer.GetFloat("musicVol", out float music) && music == -30);
        GameOptions.Instance.ShowOptionsWindow();
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Slider>(true).First(s => s.name == "SFXVolume").value = -7;
        GameOptions.Instance.ApplySaveAndHideWinow();
        UnityEngine.Engine.Frame(); UnityEngine.Engine.Frame();
        Assert.True(mixer.GetFloat("sfxVol", out float sfx) && sfx == -7);
        Assert.Contains("SFXVolume-Bar=-7.0000", File.ReadAllText(Path.Combine(data, "options.ini")));
    }
}
