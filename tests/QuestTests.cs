using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public class QuestTests
{
    // A one-player story game from the game's own new-game path, saved during its tutorial level
    // (save slot 0): Continue loads it (by its full path) onto the mission map.
    static string Story()
    {
        var data = HostRun.FirstRunDone();
        Assert.Contains("state Game", HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameStory\ncall GameManager.ChoosePlayers 1\ncall GameManager.StartGame\n" +
            "key Escape\nseconds 5\nstate\ncall Globals.SaveGame\n", data));
        Assert.True(File.Exists(Path.Combine(data, "Players0.sav")));
        return data;
    }

    static string Value(string output, string name) => output.Split('\n').First(l => l.StartsWith(name + " = ")).Split(" = ")[1].Trim();
    const string Continue = "key F12\nseconds 3\ncall GameManager.Continue\nstate\n";

    // The map's quest panel shows today's two quests and the week's with the time left. With no
    // goal met the claim button is off and a claim gives nothing. With every goal met that needs no
    // finished level (counters and the four keys) each click pays one quest (day 5/5/2/2/2, week
    // 10/10/5/5/5), saves, and the tenth day and third week quest unlock the "Quest Hunter" trophy
    // once (alert once, kept in the profile); a second start reads the claimed quests, the
    // resources and the trophy back.
    [Fact]
    public void QuestsOfTheDayOnTheMapPayMetQuestsOnceAndUnlockTheQuestTrophy()
    {
        var data = Story();
        var unmet = HostRun.Run(Continue + "show\nget Globals.Players.0.Metal\nclick ButtonQuest\ncall Assets.Scripts.QuestOfThe.ResolveQuestOfTheDay\nshow\n" +
            "get Globals.Players.0.Metal\nget Globals.Players.0.QuestsDaySolved\n", data);
        Assert.Contains("state Map", unmet);
        var s = HostRun.Shows(unmet);
        Assert.Matches(@"\[QuestOfDayPanel\] Remaining: Hours: \d+, Minutes: \d+", s[0]);
        Assert.Matches(@"\[QuestOfDayPanel\] Remaining: (Days|Hours): \d+, (Hours|Minutes): \d+", s[0]);
        Assert.Contains("[QuestOfDayPanel] Let's do this!", s[0]);
        Assert.Contains("click refused: ButtonQuest", unmet);
        Assert.DoesNotContain("You get", s[1]);
        Assert.Equal(2, unmet.Split("Players.0.Metal = " + Value(unmet, "Globals.Players.0.Metal")).Length - 1);
        Assert.Contains("Globals.Players.0.QuestsDaySolved = 0", unmet);

        var metal = int.Parse(Value(unmet, "Globals.Players.0.Metal"));
        var week = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(DateTime.Now, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule,
            CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
        // Today's day quests, as the game picks them by the day of the year: on a day when both need a
        // finished level, none can be paid on the map, and the tenth day quest is taken as paid before.
        int dayOfYear = DateTime.Now.DayOfYear, daySolved = new[] { dayOfYear % 19, (dayOfYear + 17) % 19 }.All(new[] { 6, 9, 10, 11, 16, 17, 18 }.Contains) ? 10 : 9;
        // The day's and week's counters come only from playing levels; the test writes them into the
        // saved game (save slot 0), dated today so loading keeps them.
        HostRun.ChangeSavedPlayer(data, 0, p =>
        {
            (p.DayDone1Date, p.DayDone2Date, p.WeekIndexDone) = (DateTime.Today, DateTime.Today, week);
            p.DayAsteroidsDestroyed = p.DayInsectoidsDestroyed = p.DayBugsDestroyed = p.DayPiratesDestroyed = 42;
            p.DaySealifeDestroyed = p.DayCollectedEnergyItems = 16;
            (p.DayBossesDestroyed, p.DayPassedAsteroids, p.DayPassedEnemyMines, p.MaxDayComboBullets, p.MaxDayComboDestroy) = (2, 250, 8, 32, 16);
            p.WeekBossDestroyed1 = p.WeekBossDestroyed2 = p.WeekBossDestroyed3 = 1;
            (p.WeekCollectedMetal, p.WeekAsteroidsDestroyed, p.WeekBoughtShipparts) = (64, 666, 8);
            (p.QuestsDaySolved, p.QuestsWeekSolved, p.TemporaryKeys) = (daySolved, 2, 4);
        });
        var met = HostRun.Run(Continue + "show\nclick ButtonQuest\nshow\nclick ButtonQuest\nclick ButtonQuest\nshow\nget Globals.Players.0.QuestsDaySolved\n" +
            "get Globals.Players.0.QuestsWeekSolved\nget Globals.Players.0.Metal\nget Globals.PlayerBinary.PlayerTrophy.5\nseconds 9\n" +
            "call Assets.Scripts.QuestOfThe.ResolveQuestOfTheDay\nshow\n", data);
        s = HostRun.Shows(met);
        Assert.Contains("[QuestOfDayPanel] Collect your reward", s[0]);
        Assert.Contains("[SolvedQuestPanel] You get: | Metal: ", s[1]);
        int day = int.Parse(Value(met, "Globals.Players.0.QuestsDaySolved")) - daySolved;
        Assert.Equal("3", Value(met, "Globals.Players.0.QuestsWeekSolved"));
        Assert.Equal((metal + 5 * day + 10).ToString(), Value(met, "Globals.Players.0.Metal"));
        Assert.Contains("[WonTrophyPanel] Quest Hunter", s[2]);
        Assert.Contains("Globals.PlayerBinary.PlayerTrophy.5 = True", met);
        Assert.DoesNotContain("[WonTrophyPanel]", s[3]);
        Assert.DoesNotContain("You get", s[3]);

        var again = HostRun.Run(Continue + "get Globals.Players.0.QuestsWeekSolved\nget Globals.Players.0.WeekDone\nget Globals.Players.0.Metal\n" +
            "click ButtonQuest\ncall GameManager.ShowTrophies\nget AchievmentsTrophies.TrophiesImages.5.material.name\nget AchievmentsTrophies.TrophiesImages.6.material.name\n", data);
        Assert.Contains("Globals.Players.0.QuestsWeekSolved = 3", again);
        Assert.Contains("Globals.Players.0.WeekDone = True", again);
        Assert.Equal(Value(met, "Globals.Players.0.Metal"), Value(again, "Globals.Players.0.Metal"));
        Assert.Contains("click refused: ButtonQuest", again);
        Assert.Contains("TrophiesImages.5.material.name = TrophyEnabled", again);
        Assert.Contains("TrophiesImages.6.material.name = TrophyDisabled", again);
        foreach (var o in new[] { unmet, met, again })
            foreach (var bad in new[] { "EXCEPTION", "Error sending achievement", "Error in Checkunlock", "GetQuestOfTheDay" }) Assert.DoesNotContain(bad, o);
    }

    // An arcade run ends when the ship is destroyed (no input: after 80 s or more): the game-over panel
    // tells the new arcade high score, which enters the local arcade table (in its place among the
    // three seeds) shown by the leaderboard. A second start reads the score back, and in its next run
    // CheckQuestsForInfo alerts once the score comes within 100 of that high score (or beats it).
    [Fact]
    public void ArcadeRunEntersTheHighScoreTablesAndTheNextRunAlertsNearIt()
    {
        var data = HostRun.FirstRunDone();
        const string arcade = "call GameManager.NewGameArcade\ncall GameManager.ChoosePlayers 1\ncall GameManager.StartGame\n";
        const string board = "call GameManager.ShowLeaderboards\nclick HiscoreNext\nshow\n";
        var first = HostRun.Run("key F12\nseconds 3\n" + arcade + "seconds 200\nstate\nshow\nget Globals.PlayerBinary.ArcadeHiscore\n" +
            "click MissionFailedButton\nstate\n" + board, data);
        var hiscore = Value(first, "Globals.PlayerBinary.ArcadeHiscore");
        var s = HostRun.Shows(first);
        Assert.Contains("state GameOver", first);
        Assert.Contains("[GameOverPanel] Congratulations! | Your arcade score is | New arcade high score!: " + hiscore, s[0]);
        Assert.Contains("[ScoreInfoPanel] Local arcade top score: " + hiscore, s[0]);
        var seeds = new[] { "2500", "1000", "500" };
        int place = seeds.Count(seed => int.Parse(seed) >= int.Parse(hiscore));
        Assert.Contains("[LeaderBoardPanel] " + string.Join(" | ", Enumerable.Repeat("Magic Storm", place).Append("P1").Concat(Enumerable.Repeat("Magic Storm", 3 - place))) + " | - |", s[1]);
        var scores = "[LeaderBoardPanel] " + string.Join(" | ", seeds.Take(place).Append(hiscore).Concat(seeds.Skip(place))) + " | ";
        Assert.Contains(scores, s[1]);

        var second = HostRun.Run("key F12\nseconds 3\nget Globals.PlayerBinary.ArcadeHiscore\n" + board + "click CloseLeaderboard\n" + arcade +
            string.Concat(Enumerable.Repeat("seconds 10\nget AchievmentsTrophies.Instance.WonTrophyText.text\n", 20)), data);
        Assert.Contains("Globals.PlayerBinary.ArcadeHiscore = " + hiscore, second);
        Assert.Contains(scores, HostRun.Shows(second)[0]);
        Assert.Matches("WonTrophyText.text = (New high score!|You got a new high score!)", second);
        foreach (var o in new[] { first, second }) { Assert.DoesNotContain("EXCEPTION", o); Assert.DoesNotContain("\nerror:", o); }
    }

    // The start panel's leaderboard: local overall board, paging forward to arcade and backward
    // past board 0 to the last mission, the Steam boards (empty without a client) and back.
    [Fact]
    public void LeaderboardsPageThroughLocalBoardsAndSteam()
    {
        var output = HostRun.Run("key F12\nseconds 3\ncall GameManager.ShowLeaderboards\nseconds 1\nshow\nclick HiscoreNext\nshow\n" +
            "click HiscorePrevious\nclick HiscorePrevious\nshow\nclick HiscoreSteam\nseconds 1\nshow\nclick HiscoreOwn\nshow\n", HostRun.FirstRunDone());
        var shows = HostRun.Shows(output);
        Assert.Contains("[LeaderBoardPanel] Overall high scores", shows[0]);
        Assert.Contains("[LeaderBoardPanel] 5000 | 2500 | 1000", shows[0]);
        Assert.Contains("[LeaderBoardPanel] Arcade high scores", shows[1]);
        Assert.Contains("[LeaderBoardPanel] 2500 | 1000 | 500", shows[1]);
        Assert.Contains("[LeaderBoardPanel] High scores for mission 15", shows[2]);
        Assert.Contains("[LeaderBoardPanel] Steam: Arcade high scores", shows[3]);
        Assert.Contains("[LeaderBoardPanel] High scores for mission 15", shows[4]);
        Assert.DoesNotContain("error:", output);
        Assert.DoesNotContain("EXCEPTION", output);
    }

    // The options window's benchmark: a run at the quality chosen on its panel shows its score when it ends (frames'
    // FPS summed over the seconds: 60 FPS gives 3600) under that level, and keeps it; Escape returns to the options
    // window. A run of all levels measures each level on its own (equal scores at a steady rate), shows them when it
    // ends, keeps them, and saves the level it ends on (Ultra: target frame rate 120), which a second start reads back.
    [Fact]
    public void BenchmarkRunsShowTheirScoresKeepThemAndSaveTheQuality()
    {
        var data = HostRun.FirstRunDone();
        const string fps = "get UnityEngine.Application.targetFrameRate\n", scores = "get BenchmarkManager.Instance.scoreNormal\nget BenchmarkManager.Instance.scoreHigh\n";
        var output = HostRun.Run("key F12\nseconds 3\n" + fps + "call GameManager.OpenConfig\nclick BenchmarkButton\nstate\nshow\n" +
            "set BenchmarkQualityCombo High\nclick ButtonStartCurrent\nseconds 16\nshow\n" + scores + "seconds 2\n" + scores + "key Escape\nshow\n" +
            "click BenchmarkButton\nclick ButtonStartAll\nseconds 62\nshow\nget BenchmarkManager.Instance.scoreUltra\nseconds 2\nget BenchmarkManager.Instance.scoreUltra\n", data);
        var second = HostRun.Run("key F12\nseconds 3\n" + fps, data);
        var shows = HostRun.Shows(output);
        Assert.Contains("state Benchmark", output);
        Assert.Contains("[BenchmarkPanel] Current FPS: 60", shows[0]);
        Assert.Contains("[BenchmarkPanel] Score: 3600", shows[1]);
        Assert.Equal(new[] { 0f, 0f }, PlayTests.ValuesOf(output, "BenchmarkManager.Instance.scoreNormal"));
        Assert.Equal(new[] { 3600f, 3600f }, PlayTests.ValuesOf(output, "BenchmarkManager.Instance.scoreHigh"));
        Assert.DoesNotContain("[BenchmarkPanel]", shows[2]);
        Assert.Contains("Benchmark", shows[2]);
        Assert.Contains("[BenchmarkPanel] Score: | Low 3600 | Normal 3600 | High 3600 |  Ultra 3600", shows[3]);
        Assert.Contains("[BenchmarkPanel] FPS: | Low 60 | Normal 60 | High 60 |  Ultra 60", shows[3]);
        Assert.Equal(new[] { 3600f, 3600f }, PlayTests.ValuesOf(output, "BenchmarkManager.Instance.scoreUltra"));
        Assert.Contains("targetFrameRate = 60", output);
        var saved = File.ReadAllText(Path.Combine(data, "options.ini"));
        Assert.Contains("GlobalQuality-Dropdown=Ultra", saved);
        Assert.Contains("TargetFPS-Bar=120", saved);
        Assert.Contains("targetFrameRate = 120", second);
        Assert.DoesNotContain("EXCEPTION", output + second);
    }
}
