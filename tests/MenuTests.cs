using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstRunSetupThenLaterStartGoesStraightToMenuInSavedLanguage()
    {
        var data = HostRun.NewDataFolder();
        var first = HostRun.Run("key F12\nseconds 35\nshow\ncall GameManager.DeutschClick\nshow\ncall GameManager.QuitStartConfig\nseconds 3\nstate\nshow\n", data);
        Assert.Contains("Wähle deine Sprache", first);
        Assert.Contains("Wähle die Grafikqualität", first);
        Assert.Contains("state Menu", first);
        Assert.Contains("[StartPanel] Neues Spiel", first);
        Assert.DoesNotContain("EXCEPTION", first);
        var second = HostRun.Run("key F12\nseconds 3\nstate\nshow\n", data);
        Assert.Contains("state Menu", second);
        Assert.Contains("[StartPanel] Neues Spiel", second);
        Assert.DoesNotContain("EXCEPTION", second);
    }
}
