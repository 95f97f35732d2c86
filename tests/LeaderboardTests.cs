using System;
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
}
