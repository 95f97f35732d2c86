// What the quest, trophy, leaderboard and benchmark jobs need in the menu scene: the quest panel
// and its award panel, the won-trophy alert, the leaderboard's two scroll views (Viewport/Content
// as HiscoreSetScrollLocation expects) with their columns, and the benchmark panel's controls.
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// Must run after Menu has built the panels, the managers and the options window. Each Panel
    /// call finds its panel by name, and the benchmark hookup at the end reads the button that
    /// Options creates.
    /// </summary>
    static partial void QuestsScene(GameManager gm)
    {
        // Menu's PanelParts loop added QuestOfThe to this panel, so GetComponent finds it here.
        var q = Panel("QuestOfDayPanel").GetComponent<QuestOfThe>();
        (q.QuestOfDay1, q.QuestOfDay2, q.RemainDay1, q.QuestOfWeek, q.RemainWeek) = (Label(q.transform, "QuestOfDay1", ""),
            Label(q.transform, "QuestOfDay2", ""), Label(q.transform, "RemainDay1", ""), Label(q.transform, "QuestOfWeek", ""), Label(q.transform, "RemainWeek", ""));
        q.ButtonQuest = Btn(q.transform, "ButtonQuest", "", q.ResolveQuestOfTheDay);
        // Points the button's image property at the Image that Btn put on the same object.
        q.ButtonQuest.image = q.ButtonQuest.GetComponent<Image>();
        q.ButtonQuest.gameObject.AddComponent<BlinkUI>();
        var solved = Panel("SolvedQuestPanel");
        (q.SolvedQuest, q.SolvedAward) = (Label(solved, "SolvedQuest", ""), Label(solved, "SolvedAward", ""));
        // The award panel closes through GameManager, not through QuestOfThe.
        Btn(solved, "CloseSolvedQuest", "_Close", gm.CloseSolvedQuestAward);

        var trophies = Panel("TrophiesPanel").GetComponent<AchievmentsTrophies>();
        // Both children of the trophy alert go under the same WonTrophyPanel, which is found by
        // name twice.
        trophies.WonTrophyText = Label(Panel("WonTrophyPanel"), "WonTrophyText", "");
        trophies.WonTrophyImage = Obj("WonTrophyImage", Panel("WonTrophyPanel"), typeof(Image)).GetComponent<Image>();

        var board = Panel("LeaderBoardPanel");
        gm.LeaderBoardIndexText = Label(board, "LeaderBoardIndexText", "");
        gm.LeaderBoardWarning = Label(board, "LeaderBoardWarning", "");
        gm.WaitIndicator = Obj("WaitIndicator", board, typeof(Image));
        // Builds name (ScrollRect) > Viewport (Image) > Content and returns Content, so the
        // columns sit two levels below the scroll view object.
        Transform Content(string name) =>
            Obj("Content", Obj("Viewport", Obj(name, board, typeof(ScrollRect)).transform, typeof(Image)).transform).transform;
        var local = Content("ScrollViewLeaderboardLocal");
        var online = Content("ScrollViewLeaderboardOnline");
        // Each column gives two labels, stored by reflection into GameManager fields of the same
        // names. For Place that is HiscoresLocalPlaceText under the local view and
        // HiscoresPlaceText under the online one.
        foreach (var col in new[] { "Place", "Name", "Score", "Ship", "Date", "Difficulty", "Rating" })
        {
            Set(gm, "HiscoresLocal" + col + "Text", Label(local, "HiscoresLocal" + col + "Text", ""));
            Set(gm, "Hiscores" + col + "Text", Label(online, "Hiscores" + col + "Text", ""));
        }
        // Content's parent is Viewport, and Viewport's parent is the scroll view object.
        gm.ScrollViewLeaderboardLocal = local.parent.parent.gameObject;
        gm.ScrollViewLeaderboardOnline = online.parent.parent.gameObject;
        Btn(board, "HiscorePrevious", "<", gm.HiscorePreviousPlanet);
        Btn(board, "HiscoreNext", ">", gm.HiscoreNextPlanet);
        Btn(board, "HiscoreOwn", "_Leaderboards", gm.HiscoreSetOwn);
        Btn(board, "HiscoreSteam", "Steam", gm.HiscoreSetSteam);
        Btn(board, "CloseLeaderboard", "_Close", gm.CloseConfig);

        // The true argument includes inactive objects. Index 0 needs the BenchmarkManager that
        // Menu's Managers loop created, or it throws.
        var bench = Object.FindObjectsOfType<BenchmarkManager>(true)[0];
        var panel = Panel("BenchmarkPanel");
        bench.ButtonStartAll = Btn(panel, "ButtonStartAll", "_BenchmarkAll", () => bench.StartBenchmark(true)).gameObject;
        bench.ButtonStartCurrent = Btn(panel, "ButtonStartCurrent", "_BenchmarkCurrent", () => bench.StartBenchmark(false)).gameObject;
        bench.ButtonQuit = Btn(panel, "ButtonQuit", "_Close", bench.QuitBenchmarks).gameObject;
        bench.DropDownQualityCombo = QualityCombo(panel, "BenchmarkQualityCombo");
        // BenchmarkButton is set in Options, which Menu calls before QuestsScene.
        Object.FindObjectsOfType<GameOptions>(true)[0].BenchmarkButton.onClick.AddListener(bench.ShowBenchmarkOptions);
    }

    // A quality combo (Low, Normal, High, Ultra; Normal at first, as the options' default) that applies the chosen
    // preset, as the first-run configuration's and the benchmark panel's do.
    static Dropdown QualityCombo(Transform parent, string name)
    {
        var quality = Obj(name, parent, typeof(Dropdown)).GetComponent<Dropdown>();
        quality.AddOptions(new[] { "Low", "Normal", "High", "Ultra" }.ToList());
        quality.SetValueWithoutNotify(1);
        // The value index is ignored: the handler gets the whole dropdown, and
        // GameOptions.Instance is read only when the value changes, not when the combo is built.
        quality.onValueChanged.AddListener(_ => GameOptions.Instance.SetQualityDropDownFromStartConfig(quality));
        return quality;
    }
}
