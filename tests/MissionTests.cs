using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public class MissionTests
{
    const string Start = "key F12\nseconds 3\n";
    // Story setup on Easy, colour 2 and the second pilot; the start button asks for a save slot.
    const string NewStory = "call GameManager.NewGameStory\ncall GameManager.ChoosePlayers 1\nset ToggleDiffEasy true\ncall GameManager.ShowColorPanel\nclick Color2\n" +
        "call GameManager.SelectPilot\ncall GameManager.ChoosePilot 1\nset InputPilotName Ace\nclick StartGameButton\nshow\nclick Slot1\n";

    // A saved game keeps no difficulty: Easy is chosen on the setup panel, then the saved game is continued.
    const string Easy = "call GameManager.NewGameStory\ncall GameManager.ChoosePlayers 1\nset ToggleDiffEasy true\n";

    // Mission 1 played by stick and fire only, in real time (the guns keep the wall clock), from 1 s to 105 s of the
    // level: the ship fires from the middle, flies right out of the scouts' V (12 s) and back, right of the line of
    // ships (32 s) and back before the next ships (46 s), braking each move with the opposite stick; Space closes the
    // jam hint when it shows. Each second it looks for the enemies' objects and a laser.
    static string Fight()
    {
        var plan = new List<(float at, string command)> { (4.5f, "action PlayerFireHold") };
        foreach (var (at, dir, push, brake) in new[] { (16.5f, 1, 3.6f, 1.5f), (25f, -1, 3.35f, 1.47f), (35f, 1, 2.25f, 1.22f), (47f, -1, 2.25f, 1.22f) })
            plan.AddRange(new[] { (at, "action PlayerFireHold"), (at, $"action PlayerMove {dir},0"), (at + push, $"action PlayerMove {-dir},0"),
                (at + push + brake, "action PlayerMove 0,0"), (at + push + brake, "action PlayerFireHold") });
        var s = new StringBuilder("realtime on\n");
        for (int f = 61, i = 0; f < 105 * 60;)   // f: the level's frames
        {
            for (; i < plan.Count && plan[i].at * 60 <= f; i++, f++) s.Append(plan[i].command + "\n");
            int next = Math.Min(i < plan.Count ? (int)Math.Ceiling(plan[i].at * 60) : int.MaxValue, f / 60 * 60 + 60);
            s.Append($"frames {next - f}\nkey Space\nwhere Enemy\nwhere LaserPrefab\n");
            f = next + 1;
        }
        return s + "realtime off\nget Globals.Players.0.Energy\n";
    }

    // A new story game played from the start panel through the intro and the training (as its script
    // asks: a steer, guns on, a fly through the dropped crate) onto the map, made once: its output and its
    // data folder (a saved story game on the map).
    static readonly Lazy<(string output, string data)> Story = new Lazy<(string, string)>(() =>
    {
        var data = HostRun.FirstRunDone();
        var output = HostRun.Run(Start + NewStory + "state\nseconds 3\nshow\nseconds 10\nshow\nstate\nseconds 11\nshow\n" +
            "action PlayerMove 1,0\nframes 30\naction PlayerMove -1,0\nframes 60\naction PlayerMove 1,0\nframes 30\naction PlayerMove 0,0\n" +
            "seconds 43.5\naction PlayerFireHold\nshow\nseconds 11\nshow\nwhere ItemGoodMetal\nseconds 10\naction PlayerMove -1,0\nframes 60\naction PlayerMove 0,0\n" +
            "get Globals.Players.0.TemporaryGoodMetal\nseconds 14\nshow\nstate\nget Globals.Players.0.IsDead\nseconds 5\nshow\nstate\nseconds 9\nshow\nstate\n", data);
        return (output, data);
    });

    [Fact]
    public void ArcadeSetupStartsALevelAtOnceAndGameOverReturnsToTheStartPanel()
    {
        const string music = "get MusicPlayerManager.MusixSource.clip.name\n";
        var output = HostRun.Run(Start + "call GameManager.NewGameArcade\nshow\ncall GameManager.ChoosePlayers 1\nset ToggleDiffHard true\n" +
            "call GameManager.SelectPilot\ncall GameManager.ChoosePilot 1\nset InputPilotName Ace\nshow\n" + music + "call GameManager.StartGame\nseconds 2\nshow\nstate\n" + music +
            "call GameManager.FillGameOverPanel\nshow\nstate\nget MusicPlayerManager.MusixSource2.clip.name\ncall GameManager.MissionFailed\nshow\nstate\n" + music, HostRun.FirstRunDone());
        var shows = HostRun.Shows(output);
        Assert.Contains("[SelectPlayerPanel] One player", shows[0]);
        Assert.Contains("[SelectControlPanel] Player 1: Configure", shows[1]);
        Assert.Contains("[SelectControlPanel] Hard", shows[1]);
        Assert.Contains("Ace | (Excelsior)", shows[2]);
        Assert.Contains("Survive at all costs!", shows[2]);
        Assert.Contains("state Game", shows[2]);
        Assert.Contains("[GameOverPanel] Arcade over", shows[3]);
        Assert.Contains("state GameOver", shows[3]);
        Assert.Contains("clip.name = MusicConfigure", shows[1]);
        Assert.Contains("clip.name = LevelMusic0", shows[2]);
        Assert.Contains("MusixSource2.clip.name = FanfareGameOver", shows[3]);
        Assert.Contains("clip.name = MusicMenu", shows[4]);
        Assert.Contains("[StartPanel] New game", shows[4]);
        Assert.Contains("state Menu", shows[4]);
        Assert.DoesNotContain("Ace", shows[4]);
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.DoesNotContain("error:", output);
    }

    [Fact]
    public void StoryNewGamePlaysTheIntroThenTheTutorialThenShowsTheMapAndSaves()
    {
        var (output, data) = Story.Value;
        var shows = HostRun.Shows(output);
        Assert.Contains("[GameDataPanel] Choose a slot to save\n  [GameDataPanel] 1 Empty slot", shows[0]);
        Assert.Contains("state CutScene", shows[0]);
        shows = shows.Skip(1).ToArray();
        Assert.Contains("The colonies have been silent for weeks.", shows[0]);
        Assert.Contains("[SubtitlesPanel] Everything is rusty, but it flies.", shows[0]);
        // The training's script (level 0's dialogue): its key names filled in for the cursor keys,
        // the crate of metal that entry 17 drops at the top and the ship flies through, entry 22's
        // end with every player dead, then the story goes on to the map.
        Assert.Contains("[SubtitlesPanel] This is the training course. Follow my instructions.", shows[1]);
        Assert.Contains("state Game", shows[1]);
        Assert.Contains("[SubtitlesPanel] Steering check: Cursor keys. She answers well.", shows[2]);
        Assert.Contains("[SubtitlesPanel] Guns on and off: Left Ctrl.", shows[3]);
        Assert.Contains("[SubtitlesPanel] I am dropping a crate of metal ahead of you.", shows[4]);
        Assert.Contains("ItemGoodMetal(Clone) 0.0,0.0,20.", shows[4]);
        Assert.Contains("TemporaryGoodMetal = 1", shows[4]);
        Assert.Contains("[SubtitlesPanel] Not quite. Every training ends with a bang. End of simulation!", shows[5]);
        Assert.Contains("state Game\n> get Globals.Players.0.IsDead\nGlobals.Players.0.IsDead = True", shows[5]);
        Assert.Contains("Training is over. Choose your first target on the star map.", shows[6]);
        Assert.Contains("state CutScene", shows[6]);
        Assert.Contains("[OverviewMapPanel] Kepler Gate\n  [OverviewMapPanel] New", shows[7]);
        Assert.Contains("state Map", shows[7]);
        Assert.Contains("[OverviewMapPanel] Start mission", shows[7]);
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.DoesNotContain("Error in FillScoreInfo", output); // the training's end reads the high-score tables
        var player = HostRun.SavedPlayers(data, 1)[0]; // slot 1's save
        Assert.True(player.Planets[0].IsFreeToPlay);
        Assert.False(player.Planets[1].IsFreeToPlay);
        Assert.Equal(("Ace", 1), (player.PilotName, player.PilotIndex));
        Assert.Equal(new[] { 2 / 3f, 0, 0.9f, 1 }, player.Color);
    }

    [Fact]
    public void MapStartsOnlyFreeMissionsAndACompletedMissionIsSavedAndUnlocksTheNext()
    {
        var data = HostRun.CopyDataFolder(Story.Value.data);
        // Online high scores on, the service holding a higher overall score and a lower mission score.
        File.WriteAllText(Path.Combine(data, "leaderboard.txt"), "Rival#OA|1000000|5|Hawk|2024-01-01 00:00:00|0\nRival#1|1|5|Hawk|2024-01-01 00:00:00|0\nChamp#2|2000000|5|Hawk|2024-01-01 00:00:00|0\n");
        var output = HostRun.Run(Start + "call GameManager.OpenConfig\nset AllowOnlineHigh true\nclick ApplyButton\n" + Easy + "call GameManager.Continue\nstate\ncall Navigator.ClickMissionButton 2\ncall Navigator.ClickMissionButton 2\nstate\n" +
            "call Navigator.ClickMissionButton 0\ncall Navigator.ClickMissionButton 0\nseconds 1\nshow\nstate\nget MusicPlayerManager.MusixSource.clip.name\nget Globals.DifficultyFactor\n" + Fight() + "seconds 1\nshow\nget MusicPlayerManager.MusixSource.clip.name\nget MusicPlayerManager.MusixSource2.clip.name\n" +
            "call GameManager.EndLevel\nseconds 1\nshow\nstate\nkey Escape\nseconds 1\nshow\nstate\ncall Navigator.ClickMissionButton 0\nshow\n" +
            "call GameManager.ShowLeaderboards\nclick HiscoreNext\nclick HiscoreNext\nshow\nclick CloseLeaderboard\n" +
            "call Navigator.ClickMissionButton 1\ncall Navigator.ClickMissionButton 1\nseconds 8\nstate\nget GameManager.Instance.Completed\nwhere EnemyShip\n", data);
        var shows = HostRun.Shows(output);
        Assert.Matches("state Map\n(.|\n)*ClickMissionButton 2\n(.|\n)*state Map\n(.|\n)*ClickMissionButton 0", output);
        Assert.Contains("state Game", shows[0]);
        Assert.Contains("Asteroids and pirate scouts. Shoot everything that comes too close.", shows[0]);
        Assert.Contains("[SubtitlesPanel] Pirate scouts ahead. Stay sharp.", shows[0]);
        Assert.Contains("clip.name = LevelMusic1", shows[0]);
        Assert.Contains("Globals.DifficultyFactor = 0.5", shows[0]);
        // The fight: ships come and fire, but neither rockets nor a laser; the ship is alive at the end.
        var fight = shows[0].Substring(shows[0].IndexOf("realtime on"));
        Assert.Contains("EnemyShip(Clone)", fight);
        Assert.DoesNotContain("EnemyRocket(Clone)", fight);
        Assert.DoesNotContain("LaserPrefab(Clone)", fight);
        Assert.True(float.Parse(fight.Split("Globals.Players.0.Energy = ")[1].Split('\n')[0], System.Globalization.CultureInfo.InvariantCulture) > 0);
        Assert.Contains("[MissionCompletedPanel] Continue", shows[1]);
        Assert.Contains("[ScoreInfoPanel] Mission score:", shows[1]);
        Assert.Contains("MusixSource.clip.name = MusicMenu", shows[1]); // MissionCompleted ends with the menu music
        Assert.Matches("MusixSource2.clip.name = Fanfare(MissionCompleted|Combo)", shows[1]);   // a streak's fanfare less than 16 s before drops the mission's
        Assert.Contains("The scouts were only the beginning.", shows[2]);
        Assert.Contains("state CutScene", shows[2]);
        Assert.Contains("state Map", shows[3]);
        Assert.Contains("[OverviewMapPanel] Kepler Gate\n  [OverviewMapPanel] Ash Belt\n  [OverviewMapPanel] New\n  [OverviewMapPanel] Hive Reach\n  [OverviewMapPanel] New", shows[3]);
        Assert.Contains("[OverviewMapPanel] Estimated difficulty: *", shows[4]); // a finished mission's details
        Assert.Contains("[OverviewMapPanel] Loot factor (100 = normal) 95", shows[4]);
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.DoesNotContain("AudioClip not found", output);
        // The mission's score enters its local table (slot 2: mission 1) beside the three seeds.
        var planets = HostRun.SavedPlayers(data, 1)[0].Planets;
        Assert.Contains("[LeaderBoardPanel] High scores for mission 1: Asteroids and pirate scouts. Shoot everything that comes too close.\n", shows[5]);
        var rows = shows[5].Split('\n').Where(l => l.StartsWith("  [LeaderBoardPanel] ")).Select(l => l.Substring(21).Split(" | ")).ToList();
        var names = rows.First(r => r.Contains("Magic Storm 1"));
        Assert.Equal(planets[0].Hiscore.ToString(), rows[rows.IndexOf(names) + 1][Array.IndexOf(names, "Ace")]);
        // The score panel's online lines: the overall board's place and top score, the mission board's.
        Assert.Contains("[ScoreInfoPanel] Online overall place: 2\n  [ScoreInfoPanel] Online overall top score: 1000000\n" +
            "  [ScoreInfoPanel] Online mission place: 1\n  [ScoreInfoPanel] Online mission top score: " + planets[0].Hiscore + "\n", shows[1]);
        Assert.True(planets[0].HasFinished);
        Assert.True(planets[1].IsFreeToPlay && planets[2].IsFreeToPlay);
        Assert.False(planets[3].IsFreeToPlay);
        // The next mission starts and plays: its first ships are out and it is not over.
        var next = output.Substring(output.LastIndexOf("ClickMissionButton 1"));
        Assert.Contains("state Game", next);
        Assert.Contains("GameManager.Instance.Completed = False", next);
        Assert.Contains("EnemyShip(Clone)", next);
    }

    [Fact]
    public void FailedStoryMissionReturnsToTheMapWithTheMissionStillOpen()
    {
        var data = HostRun.CopyDataFolder(Story.Value.data);
        var output = HostRun.Run(Start + "call GameManager.ShowLanguages\ncall GameManager.DeutschClick\ncall GameManager.CloseLanguage\n" +
            "call GameManager.Continue\ncall Navigator.ClickMissionButton 0\ncall Navigator.ClickMissionButton 0\nseconds 3\nshow\n" +
            "call GameManager.FillGameOverPanel\nshow\nstate\ncall GameManager.MissionFailed\nshow\nstate\n", data);
        var shows = HostRun.Shows(output);
        Assert.Contains("[SubtitlesPanel] Piratenspäher voraus. Bleib wachsam.", shows[0]); // the level's dialogue in the chosen language
        Assert.Contains("state GameOver", shows[1]);
        Assert.Contains("[GameOverPanel] Mission gescheitert", shows[1]);
        Assert.Contains("state Map", shows[2]);
        Assert.Contains("[OverviewMapPanel] Kepler Gate\n  [OverviewMapPanel] Neu", shows[2]);
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.False(HostRun.SavedPlayers(data, 1)[0].Planets[0].HasFinished);
    }

    // A training abandoned with Escape and X saves no ship; Continue then builds the whole starter ship for mission 1.
    [Fact]
    public void ContinueAfterAnAbandonedTrainingPlaysMissionOne()
    {
        var data = HostRun.FirstRunDone();
        Assert.Contains("state Map", HostRun.Run(Start + NewStory + "seconds 20\nkey Escape\nkey X\nseconds 25\nstate\n", data));
        var output = HostRun.Run(Start + "call GameManager.Continue\ncall Navigator.ClickMissionButton 0\ncall Navigator.ClickMissionButton 0\nseconds 3\nstate\nwhere Player1\n", data);
        Assert.Contains("state Game", output);
        Assert.Contains("  Player1 ", output);
        Assert.DoesNotContain("Null in AddCollider", output);
        Assert.DoesNotContain("Error in StartLevel", output);
        Assert.DoesNotContain("EXCEPTION", output);
    }

    [Fact]
    public void AMissionWithAStartCutscenePlaysItFirstThenStartsTheLevel()
    {
        var data = HostRun.CopyDataFolder(Story.Value.data);
        HostRun.ChangeSavedPlayer(data, 1, p => { for (int i = 0; i < 7; i++) p.Planets[i].IsFreeToPlay = true; });
        var output = HostRun.Run(Start + "call GameManager.Continue\ncall Navigator.ClickMissionButton 6\ncall Navigator.ClickMissionButton 6\nseconds 2\nshow\n" +
            "seconds 8\nshow\nstate\n", data);
        var shows = HostRun.Shows(output);
        Assert.Contains("A new enemy on the long-range scanners.", shows[0]);
        Assert.DoesNotContain("[OverviewMapPanel]", shows[0]);
        Assert.Contains("A new race attacks. Learn their attack patterns.", shows[1]);
        Assert.Contains("state Game", shows[1]);
        Assert.DoesNotContain("EXCEPTION", output);
    }
}
