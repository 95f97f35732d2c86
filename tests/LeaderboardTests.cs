using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LeaderboardTests
{
    // A finished arcade run's score goes through FillStaticsString → AddHighScore → the leaderboard
    // client to the replacement service, and the arcade board reads it back through "/pipe".
    [Fact]
    public void ArcadeScoreIsSentAndReadBackFromTheService()
    {
        Application.persistentDataPath = HostRun.NewDataFolder();
        Scenes.Register();
        Engine.Boot(1);
        for (int f = 0; f < 4000 && GameManager.Instance.State != GameManager.States.Menu; f++)
        {
            Engine.Frame();
            if (GameObject.Find("StartConfigPanel1") != null) { GameManager.Instance.EnglishClick(); GameManager.Instance.QuitStartConfig(); }
        }
        Assert.Equal(GameManager.States.Menu, GameManager.Instance.State);

        var gm = GameManager.Instance;
        GameOptions.Instance.SetOptionValueByName("AllowOnlineHigh", "true");
        gm.NewGameArcade();
        gm.ChoosePlayers(1);
        string pilot = "Pilot" + Guid.NewGuid().ToString("N").Substring(0, 8); // fresh name: no earlier run's row can match
        Globals.Players[0].PilotName = pilot;
        Globals.Players[0].CurrentScore = 4321;
        gm.FillStaticsString();

        // The board's scroll views need their Viewport/Content (child 0 of child 0); the menu scene's
        // placeholders have none yet.
        foreach (var view in new[] { gm.ScrollViewLeaderboardLocal, gm.ScrollViewLeaderboardOnline })
            if (view.transform.childCount == 0)
            {
                var viewport = new GameObject("Viewport", typeof(RectTransform)).transform;
                viewport.SetParent(view.transform, false);
                new GameObject("Content", typeof(RectTransform)).transform.SetParent(viewport, false);
            }
        gm.ShowLeaderboards(); // board 0: story overall
        gm.HiscoreNextPlanet(); // board 1: arcade
        for (int f = 0; f < 600 && !gm.HiscoresNameText.text.Contains(pilot); f++) Engine.Frame();
        int row = Array.IndexOf(gm.HiscoresNameText.text.Split('\n'), pilot);
        Assert.True(row >= 0, "the pilot is on the online arcade board");
        Assert.Equal("4321", gm.HiscoresScoreText.text.Split('\n')[row]);
    }

    // With online high scores turned on in the options window, the end of an arcade run (the ship
    // destroyed) reads the service's boards back: the score panel shows the pilot's place on the
    // arcade board and that board's top score; the overall board's higher score is not counted.
    [Fact]
    public void ArcadeRunShowsItsOnlinePlaceAndTopScoreOnTheScorePanel()
    {
        var data = HostRun.FirstRunDone();
        File.WriteAllText(Path.Combine(data, "leaderboard.txt"), "Rival#AR|9000|5|Hawk|2024-01-01 00:00:00|0\nChamp#OA|99999|5|Hawk|2024-01-01 00:00:00|0\n");
        var output = HostRun.Run("key F12\nseconds 3\ncall GameManager.OpenConfig\nset AllowOnlineHigh true\nclick ApplyButton\ncall GameManager.NewGameArcade\n" +
            "call GameManager.ChoosePlayers 1\ncall GameManager.StartGame\nseconds 3\ncall PlayerControl.Hit 50 Player1\nseconds 6\nshow\n", data);
        Assert.Contains("[ScoreInfoPanel] Online arcade place: 2\n  [ScoreInfoPanel] Online arcade top score: 9000\n", output);
        Assert.DoesNotContain("EXCEPTION", output);
    }
}
