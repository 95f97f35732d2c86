using System.Linq;
using Xunit;

public class QuestTests
{
    static string Menu()
    {
        var data = HostRun.NewDataFolder();
        Assert.Contains("state Menu", HostRun.Run("key F12\nseconds 35\ncall GameManager.EnglishClick\ncall GameManager.QuitStartConfig\nseconds 3\nstate\n", data));
        return data;
    }

    // The start panel's leaderboard: local overall board, paging forward to arcade and backward
    // past board 0 to the last mission, the Steam boards (empty without a client) and back.
    [Fact]
    public void LeaderboardsPageThroughLocalBoardsAndSteam()
    {
        var output = HostRun.Run("key F12\nseconds 3\ncall GameManager.ShowLeaderboards\nseconds 1\nshow\nclick HiscoreNext\nshow\n" +
            "click HiscorePrevious\nclick HiscorePrevious\nshow\nclick HiscoreSteam\nseconds 1\nshow\nclick HiscoreOwn\nshow\n", Menu());
        var shows = output.Split("> show").Skip(1).ToArray();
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

    // The options window's benchmark: a run at the current quality, then a quality change shows
    // that run's score (frames' FPS summed over the seconds: 60 FPS gives 3600), not a division by
    // a zeroed time; Escape returns to the options window.
    [Fact]
    public void BenchmarkFromOptionsShowsScoreOfTheRunAndEscapeQuits()
    {
        var output = HostRun.Run("key F12\nseconds 3\ncall GameManager.OpenConfig\nclick BenchmarkButton\nstate\nshow\nclick ButtonStartCurrent\n" +
            "seconds 16\nset BenchmarkQualityCombo 2\nshow\nkey Escape\nshow\n", Menu());
        var shows = output.Split("> show").Skip(1).ToArray();
        Assert.Contains("state Benchmark", output);
        Assert.Contains("[BenchmarkPanel] Current FPS: 60", shows[0]);
        Assert.Contains("[BenchmarkPanel] Score: 3600", shows[1]);
        Assert.DoesNotContain("[BenchmarkPanel]", shows[2]);
        Assert.Contains("Benchmark", shows[2]);
        Assert.DoesNotContain("EXCEPTION", output);
    }

    // A quest claimed while none of today's or this week's goals is met gives nothing: the award
    // panel opens without a quest or an award (no "You get"), and no exception on the way.
    [Fact]
    public void UnmetQuestClaimGivesNothing()
    {
        var output = HostRun.Run("key F12\nseconds 3\ncall GameManager.NewGameArcade\ncall GameManager.ChoosePlayers 1\ncall GameManager.StartGame\n" +
            "seconds 1\ncall Assets.Scripts.QuestOfThe.FillQuests\ncall Assets.Scripts.QuestOfThe.GetQuestOfTheDay\ncall Assets.Scripts.QuestOfThe.ResolveQuestOfTheDay\nshow\n", Menu());
        var shown = output.Split("> show")[1];
        Assert.Contains("[SolvedQuestPanel] Close", shown);
        Assert.DoesNotContain("You get", shown);
        Assert.DoesNotContain("ERROR", output);
        Assert.DoesNotContain("EXCEPTION", output);
    }
}
