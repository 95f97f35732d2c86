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


    [Fact]
    public void OptionsAreAppliedSavedCancelledResetAndReboundAndSurviveARestart()
    {
        var data = HostRun.FirstRunDone();
        var ini = Path.Combine(data, "options.ini");
        var output = HostRun.Run(Start + "call GameManager.OpenConfig\nset MusicVolume -20\nset ShowFPS true\nclick CancelButton\n" +
            "call GameManager.OpenConfig\nset MusicVolume -30\nset GlobalQuality High\nclick KeySpecial1\nshow\nkey F3\nshow\nkey B\nshow\nclick ApplyButton\n", data);
        var shows = HostRun.Shows(output);
        Assert.Contains("Waiting for key: Special action 1 key", shows[0]);
        Assert.Contains("Key already used.", shows[1]);
        Assert.Contains("] F2", shows[1]);
        Assert.Contains("] B\n", shows[2]);
        Assert.DoesNotContain("Waiting for key", shows[2]);
        var saved = File.ReadAllText(ini);
        Assert.Contains("MusicVolume-Bar=-30.0000", saved);
        Assert.Contains("ShowFPS-Check=False", saved); // the cancelled change
        Assert.Contains("GlobalQuality-Dropdown=High", saved);
        Assert.Contains("ManyLights-Check=True", saved); // the High preset
        Assert.Contains("KeySpecial1-InputKey=B", saved);
        Assert.Contains("KeySpecial2-InputKey=F3", saved);
        Assert.DoesNotContain("EXCEPTION", output);

        output = HostRun.Run(Start + "call GameManager.OpenConfig\nshow\nclick ResetButton\nshow\nclick CancelButton\ncall GameManager.OpenConfig\nshow\n", data);
        shows = HostRun.Shows(output);
        Assert.Contains("] B\n", shows[0]);
        Assert.Contains("] F2", shows[1]);
        Assert.DoesNotContain("] B\n", shows[1]);
        Assert.Contains("] B\n", shows[2]);
        Assert.Equal(saved, File.ReadAllText(ini));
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
