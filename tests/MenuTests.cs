/*
 * These tests drive the game host through HostRun.Run with newline-separated command scripts
 * against a data folder, then check the text it prints. show dumps the visible panel texts and
 * state prints the game state. Runs that share one folder check what a first run saved.
 */
using System.IO;
using System.Linq;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstRunSetupThenLaterStartGoesStraightToMenuInSavedLanguage()
    {
        // A fresh folder, so the run goes through the language and quality setup before the menu.
        var data = HostRun.NewDataFolder();
        var first = HostRun.Run("key F12\nseconds 35\nshow\ncall GameManager.DeutschClick\nshow\nset QualityCombo High\nget Globals.QualityLevel\n" +
            "call GameManager.QuitStartConfig\nseconds 3\nstate\nshow\n", data);
        Assert.Contains("Wähle deine Sprache", first);
        Assert.Contains("Wähle die Grafikqualität", first);
        Assert.Contains("Globals.QualityLevel = 2", first); // panel 2's quality choice
        // The setup writes options.ini into the data folder, with its bar values in four decimals.
        var options = File.ReadAllText(Path.Combine(data, "options.ini"));
        Assert.Contains("Gamma-Bar=0.5000", options);
        Assert.Contains("EffectStrength-Bar=0.6000", options);
        Assert.Contains("state Menu", first);
        Assert.Contains("[StartPanel] Neues Spiel", first);
        Assert.DoesNotContain("EXCEPTION", first);
        // The same folder without the setup steps: German labels after only 3 s show that the
        // language chosen in the first run was saved.
        var second = HostRun.Run("key F12\nseconds 3\nstate\nshow\n", data);
        Assert.Contains("state Menu", second);
        Assert.Contains("[StartPanel] Neues Spiel", second);
        Assert.DoesNotContain("EXCEPTION", second);
    }

    // The Language button shows the four flags; after closing, and after closing any other panel, the flag matches the language.
    [Fact]
    public void LanguageSwitchFromMenuRelabelsStartPanelAndIsKeptAcrossRestart()
    {
        // A folder with setup already done; shows[0] proves English is its language.
        var data = HostRun.FirstRunDone();
        var first = HostRun.Run("key F12\nseconds 3\nshow\nclick ConfigLanguagesButton\nshow\nclick FrancaisButton\nclick CloseLanguagesButton\nshow\n" +
            "get GameManager.LanguageImage.sprite.name\nclick CreditsButton\nclick CloseCredits\nget GameManager.LanguageImage.sprite.name\n", data);
        // One entry for each show command, in script order.
        var shows = HostRun.Shows(first);
        Assert.Contains("[StartPanel] New game", shows[0]);
        Assert.DoesNotContain("[LanguagesPanel]", shows[0]);
        foreach (var flag in new[] { "Deutsch", "English", "Español", "Français", "Close here" }) Assert.Contains("[LanguagesPanel] " + flag, shows[1]);
        Assert.Contains("[StartPanel] Nouvelle partie", shows[2]);
        Assert.DoesNotContain("[LanguagesPanel]", shows[2]);
        // Splitting on a text and subtracting one counts its occurrences, here one for each of the
        // two get commands, before and after the credits panel.
        Assert.Equal(2, first.Split("LanguageImage.sprite.name = Français").Length - 1);
        Assert.DoesNotContain("error:", first);
        Assert.DoesNotContain("EXCEPTION", first);
        // A new run on the same folder shows that French was saved.
        var second = HostRun.Run("key F12\nseconds 3\nstate\nshow\n", data);
        Assert.Contains("state Menu", second);
        Assert.Contains("[StartPanel] Nouvelle partie", second);
    }

    [Fact]
    public void MenuScreensOpenAndClose()
    {
        // Commas separate the commands; show entries are counted from 0 to 12 as they appear.
        var script = "ShowCredits,show,CloseConfig,show,ShowGDRP,ShowGDRPText,show,CloseConfig,show,ShowTrophies,show,CloseConfig,show," +
            "ShowExtras,show,ShowManual,show,ShowManual,ShowCredits,CloseConfig,show,HelpClicked 7,seconds 2,HelpClicked 7,show," +
            "BackToStart,show,MessageBox.OnCancelBtnPressed,frames 2,BackToStartClick,state,show," +
            "QuitApp,MessageBox.OnCancelBtnPressed,frames 2,state,QuitApp,show,MessageBox.OnYesBtnPressed,state";
        // show, state, frames and seconds pass through unchanged, and the rest become calls. A
        // name without a dot gets GameManager in front, so "HelpClicked 7" becomes "call
        // GameManager.HelpClicked 7" while "MessageBox.OnCancelBtnPressed" keeps its own class.
        var output = HostRun.Run("key F12\nseconds 3\n" + string.Concat(script.Split(',').Select(c =>
            (c == "show" || c == "state" || c.StartsWith("frames") || c.StartsWith("seconds") ? c : "call " + (c.Contains('.') ? c : "GameManager." + c)) + "\n")), HostRun.FirstRunDone());
        var shows = HostRun.Shows(output);
        Assert.Contains("[CreditsPanel] Game, code and art", shows[0]);
        Assert.Contains("[StartPanel] New game", shows[1]);
        Assert.Contains("[GDRPTextPanel] Close", shows[2]);
        Assert.Contains("[StartPanel] New game", shows[3]);
        Assert.Contains("[TrophiesPanel] Handyman", shows[4]);
        Assert.Contains("[StartPanel] New game", shows[5]);
        Assert.Contains("[ExtrasPanel] Manual", shows[6]);
        Assert.Contains("[ManualPanel] MANUAL", shows[7]);
        // After ShowManual twice, then ShowCredits and CloseConfig, no manual text remains.
        Assert.DoesNotContain("[ManualPanel]", shows[8]);
        Assert.Contains("[StartPanel] New game", shows[8]);
        Assert.Contains("[HelpPanel] Start a new game, load", shows[9]);
        Assert.Contains("Back to the start menu?", shows[10]);
        // This state line comes after the cancel and BackToStartClick that follow show 10, so this
        // check relies on each entry reaching the next show.
        Assert.Contains("state Menu", shows[10]);
        Assert.DoesNotContain("start menu?", shows[11]);
        Assert.Contains("[StartPanel] New game", shows[11]);
        Assert.Contains("state Menu", shows[11]);
        Assert.Contains("Do you really want to quit", shows[12]);
        // The final quit confirmed with Yes prints after show 12, in the last entry.
        Assert.Contains("application quit", shows[12]);
        Assert.DoesNotContain("error:", output);
        Assert.DoesNotContain("EXCEPTION", output);
    }
}
