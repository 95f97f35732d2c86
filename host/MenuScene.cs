// The menu scene GMenu (build index 1): the managers that the code reaches through Instance,
// FindObjectOfType and Camera.main, the main canvas with the panels that Globals.Init finds by
// name, and the option items of GameOptions (from Data/options.tsv). Labels hold translation keys,
// which GUITranslator turns into the chosen language. SceneFiller then fills the remaining
// references with blank placeholders.
using System;
using System.IO;
using System.Linq;
using BrileVo;
using Enviro;
using Gaia;
using MK.Glow.Legacy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public static partial class Scenes
{
    /// <summary>
    /// Each name becomes an Image object directly under the main canvas. PanelParts, Panel and the
    /// scene partials find these objects by name, so any panel name used there must be listed here.
    /// GameObject.Find sees only active objects, and every panel is created active.
    /// </summary>
    static readonly string[] Panels =
    {
        "PlayerHUDLeft", "PlayerHUDRight", "StartPanel", "GameDataPanel", "TitlePanel", "LogoPanel", "HelpPanel", "ExtrasPanel",
        "TrophiesPanel", "WaitPanel", "SelectPlayerPanel", "SelectPilotPanel", "StartConfigPanel1", "StartConfigPanel2", "BenchmarkPanel",
        "HintWithPausePanel", "ControlDetailsPanel", "OverviewMapPanel", "QuestOfDayPanel", "CreditsPanel", "GDRPPanel", "GDRPTextPanel",
        "LeaderBoardPanel", "WonTrophyPanel", "SelectControlPanel", "ConfigurePanel", "GameOverPanel", "ScoreInfoPanel", "HangarSummaryPanel",
        "PlayerInfoPanel", "ShipSettingsPanel", "AbilitiesPanel", "GameOptionsPanel", "SolvedQuestPanel", "AvailableModulesPanel",
        "MissionCompletedPanel", "ConfigureShipPanel", "ConfigureShipPartsPanel", "ConfigureShipPartDetailsPanel",
        "ConfigureShipPartDetailsEnhancePanel", "ConfigureShipPartSlotsPanel", "RotateShipPartSlotsPanel", "ConfigureColorPanel", "ManualPanel"
    };

    // Components that sit on a panel (the code gets them from the panel).
    static readonly (string panel, Type type)[] PanelParts =
    {
        ("PlayerHUDLeft", typeof(PlayerHUD)), ("PlayerHUDRight", typeof(PlayerHUD)), ("GameDataPanel", typeof(GameDataController)),
        ("HelpPanel", typeof(ResizePanel)), ("HelpPanel", typeof(FlyInFromAbove)), ("TrophiesPanel", typeof(AchievmentsTrophies)),
        ("TrophiesPanel", typeof(SteamAchievementsAndStats)), ("SelectPilotPanel", typeof(SelectPilotController)),
        ("QuestOfDayPanel", typeof(Assets.Scripts.QuestOfThe)), ("PlayerInfoPanel", typeof(PlayerInfoUpdate)), ("ShipSettingsPanel", typeof(AbiliesSettingsGui)),
        ("AbilitiesPanel", typeof(AbilitiesManager)), ("AvailableModulesPanel", typeof(AvailableModules)), ("ConfigureShipPartsPanel", typeof(FlyIn)),
    };

    // Singletons on objects of their own, named after the field that GameManager holds them in.
    static readonly (string name, Type type)[] Managers =
    {
        ("GameManager", typeof(GameManager)), ("GUITranslator", typeof(GUITranslator)), ("PlayerCreator", typeof(PlayerCreator)),
        ("GalaxySpawner", typeof(GalaxySpawner)), ("EnviroManager", typeof(EnviroManager)), ("MusicPlayerManager", typeof(MusicPlayerManager)),
        ("CutsceneParentGO", typeof(CutsceneInGameManager)), ("PWS_WaterSystem", typeof(PWS_WaterSystem)), ("GaiaUnderwaterEffects", typeof(GaiaUnderwaterEffects)),
        ("OverviewMapGO", typeof(Navigator)), ("ShipPartViewer", typeof(ShipPartViewer)), ("SpaceManagerGO", typeof(SpaceManager)),
        ("ItemManager", typeof(ItemManager)), ("ExplosionsManager", typeof(ExplosionsManager)), ("CutsceneOverviewMap", typeof(CutsceneOverviewMap)),
        ("BenchmarkManager", typeof(BenchmarkManager)), ("EnemyCreator", typeof(EnemyCreator)), ("PlayerControlInputManager", typeof(PlayerControlInputManager)),
        ("LeaderBoard", typeof(dreamloLeaderBoard)), ("PlayerManager", typeof(PlayerManager)), ("EventSystem", typeof(EventSystem)),
    };

    /// <summary>
    /// Set by Menu before any helper that parents under it, such as Options, which puts the options
    /// window on it.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// The order matters. The camera, managers, canvas and panels come first, because every later
    /// step finds them by name. Loaded data comes before the prefabs built from it. The panel
    /// helpers come next, SceneFiller.FillScene after all explicit wiring, and hiding ManualPanel
    /// comes last.
    /// </summary>
    static void Menu()
    {
        var cam = Obj("Main Camera", null, typeof(Camera), typeof(SineWave), typeof(ASCII), typeof(FPSCounter),
            typeof(EnviroRenderer), typeof(MKGlow), typeof(PostProcessLayer), typeof(CameraController));
        // The MainCamera tag is what lets Camera.main return this camera.
        cam.tag = "MainCamera";
        cam.GetComponent<ASCII>().enabled = false; // the retro effect is on only when chosen (AscIIRetro)
        // Each manager gets its own root object named as in Managers, and the later
        // GameObject.Find calls rely on those names.
        foreach (var (name, type) in Managers) Obj(name, null, type);
        // The spawner lives in the space scene: off with it on the map, so no level's end check runs there.
        GameObject.Find("GalaxySpawner").transform.SetParent(GameObject.Find("SpaceManagerGO").transform);
        // Because Canvas is among the types, Obj gives this root object a RectTransform, and
        // everything parented below it gets one too.
        var main = Obj("MainCanvas", null, typeof(Canvas));
        canvas = main.transform;
        foreach (var p in Panels) Obj(p, canvas, typeof(Image));
        // GameObject.Find returns the first active object of that name, so panel names must stay
        // unique in the scene.
        foreach (var (panel, type) in PanelParts) GameObject.Find(panel).AddComponent(type);
        var gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        gm.MainCanvas = main.GetComponent<Canvas>();
        // Twenty colours. Red is (i%4)/3, green is ((i/4)%5)/4 in integer steps, and blue falls
        // from 1 as i/20 rises. For example, i=5 gives (1/3, 0.25, 0.75) and i=19 gives (1, 1,
        // 0.05).
        gm.PlayerColors = Enumerable.Range(0, 20).Select(i => new Color(i % 4 / 3f, i / 4 % 5 / 4f, 1 - i / 20f, 1)).ToArray();
        var profile = new PostProcessProfile();
        // This one profile carries depth of field, bloom and colour grading. It is shared by the
        // global volume and handed to Options as its post-processing list.
        profile.AddSettings<DepthOfField>(); profile.AddSettings<Bloom>(); profile.AddSettings<ColorGrading>();
        gm.GlobalsPostProcess = Obj("GlobalsPostProcess", null, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
        gm.GlobalsPostProcess.sharedProfile = profile;

        SceneData.Load(GameObject.Find("TrophiesPanel").GetComponent<AchievmentsTrophies>(), "AchievmentsTrophies");
        // Sixteen trophy images under TrophiesPanel, each with a Name and a Description label.
        GameObject.Find("TrophiesPanel").GetComponent<AchievmentsTrophies>().TrophiesImages = Enumerable.Range(0, 16).Select(i =>
        {
            var img = Obj("Trophy" + i, Panel("TrophiesPanel"), typeof(Image)).GetComponent<Image>();
            Label(img.transform, "Name", ""); Label(img.transform, "Description", "");
            return img;
        }).ToArray();
        SceneData.Load(GameObject.Find("GalaxySpawner").GetComponent<GalaxySpawner>(), "GalaxySpawner");
        // Moves the water system under a new root object named Water.
        GameObject.Find("PWS_WaterSystem").transform.SetParent(Obj("Water", null).transform);
        var player = Obj("EmptyPlayerPrefab", null, typeof(Rigidbody), typeof(EngineManager), typeof(WeaponManager));
        SceneFiller.FillTree(player);
        // Runs after FillTree, so the laser reference stays null whatever the filler put there.
        player.GetComponent<WeaponManager>().LaserGO = null;
        var creator = SceneData.Load(GameObject.Find("PlayerCreator").GetComponent<PlayerCreator>(), "PlayerCreator");
        creator.EmptyPlayerPrefab = Engine.Prefab(player);
        creator.Stilts = Enumerable.Range(0, 6).Select(i => Engine.Prefab(Obj("Stilt" + i, null, typeof(SkinnedMeshRenderer)))).ToList();
        foreach (var v in typeof(PlayerCreator).GetFields().Select(f => f.GetValue(creator)))
            foreach (var part in (v as System.Collections.IEnumerable)?.OfType<Globals.ShipPart>() ?? new[] { v as Globals.ShipPart }.Where(p => p != null))
                part.Part = Engine.Prefab(Obj("Part" + part.ID, null, typeof(MeshFilter), typeof(MeshRenderer)));
        // Must precede SavesScene, which adds listeners to the ContinueButton and LoadGameButton
        // created here.
        StartPanel(gm);
        var subtitles = Obj("SubtitlesPanel", canvas);
        Label(subtitles.transform, "SubtitleNameLeft", "");
        Label(subtitles.transform, "Subtitle", "");
        // The subtitle panel is built with its two labels and then hidden.
        subtitles.SetActive(false);
        // For each name, builds a Box object under the canvas holding a label of that name. It
        // then hides the box, which is the label's parent, not the label.
        foreach (var n in new[] { "TitleMiddle", "HintLeft", "HintRight" }) Label(Obj(n + "Box", canvas).transform, n, "").transform.parent.gameObject.SetActive(false);
        // The cutscene parent holds the in-game cutscene manager (Instance) as its child.
        var cutscenes = GameObject.Find("CutsceneParentGO").GetComponent<CutsceneInGameManager>();
        cutscenes.IsParent = true;
        Obj("CutsceneInGame", cutscenes.transform, typeof(CutsceneInGameManager)).GetComponent<CutsceneInGameManager>().IsInstance = true;
        // StartConfig must run before Options, which reads the LanguagesPanel that StartConfig
        // puts under StartPanel.
        StartConfig(gm);
        InfoPanels(gm);
        Options(gm, profile);
        MessageBoxPrefab(gm);
        SavesScene(gm); MissionsScene(gm); PlayScene(gm); HangarScene(gm); QuestsScene(gm);
        // Runs after all explicit wiring, so only references still left empty get placeholders.
        SceneFiller.FillScene();
        // InfoPanels has already found ManualPanel by name. Hiding it last keeps every
        // GameObject.Find of it above working, since Find skips inactive objects.
        Panel("ManualPanel").gameObject.SetActive(false);
    }

    // What the scene holds for the save, mission, in-level, hangar and quest jobs (MenuScene.*.cs).
    static partial void SavesScene(GameManager gm);
    static partial void MissionsScene(GameManager gm);
    static partial void PlayScene(GameManager gm);
    static partial void HangarScene(GameManager gm);
    static partial void QuestsScene(GameManager gm);

    /// <summary>
    /// A null parent makes a root object. Since &amp;&amp; binds before ||, a RectTransform is
    /// added when the parent has a Canvas above it, or when Canvas is among the types. Obj("Water",
    /// null) keeps a plain Transform.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name);
        if (parent != null && parent.GetComponentInParent<Canvas>() != null || types.Contains(typeof(Canvas))) go.AddComponent<RectTransform>();
        // With worldPositionStays false, the new object keeps its local position, rotation and
        // scale, so it sits at local zero under its parent.
        go.transform.SetParent(parent, false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// If no active object has this name, Find returns null and reading transform throws.
    /// </summary>
    static Transform Panel(string name) => GameObject.Find(name).transform;

    static Text Label(Transform parent, string name, string text)
    {
        var t = Obj(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// images counts the button's own Image: 2 adds Icon1. Labels are named Text0 onward, and only
    /// the last one gets the text. With labels 2, Text0 is blank and Text1 holds the key, and
    /// labels 0 adds none. A null click adds no listener.
    /// </summary>
    static Button Btn(Transform parent, string name, string label, Action click = null, int labels = 1, int images = 1)
    {
        var b = Obj(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        for (int i = 1; i < images; i++) Obj("Icon" + i, b.transform, typeof(Image));
        for (int i = 0; i < labels; i++) Label(b.transform, "Text" + i, i == labels - 1 ? label : "");
        if (click != null) b.onClick.AddListener(() => click());
        return b;
    }

    static void StartPanel(GameManager gm)
    {
        var p = Panel("StartPanel");
        gm.StartLabel = Label(p, "StartLabel", "_StartNewGame");
        gm.NewGameButton = Btn(p, "NewGameButton", "_NewGame");
        gm.NewArcadeButton = Btn(p, "NewArcadeButton", "_NewArcade");
        // Two labels and no handler here. SavesScene adds Continue to this button later.
        gm.ContinueButton = Btn(p, "ContinueButton", "_Continue", null, 2);
        gm.LoadGameButton = Btn(p, "LoadGameButton", "_Load");
        gm.ConfigButton = Btn(p, "ConfigButton", "_Configure", gm.ShowExtras);
        gm.LeaderboardButton = Btn(p, "LeaderboardButton", "_Leaderboards", gm.ShowLeaderboards);
        // images 2 gives the button an Icon1 child.
        gm.ConfigLanguagesButton = Btn(p, "ConfigLanguagesButton", "_Language", gm.ShowLanguages, 1, 2);
        Btn(p, "TrophiesButton", "_Trophies", gm.ShowTrophies);
        Btn(p, "CreditsButton", "_Credits", gm.ShowCredits);
        Btn(p, "HelpButton", "_Help", () => gm.HelpClicked(7));
        Btn(p, "QuitButton", "_Quit", gm.QuitApp);
        // The randomize and retro toggles of the start panel and of the map's gameplay options.
        foreach (var (panel, name, change) in new (string, string, Action)[] { ("StartPanel", "ToggleRandomize", gm.ChangeRandomizes),
            ("StartPanel", "ToggleRetroStart", gm.ClickAscIIRetroFromStart), ("GameOptionsPanel", "ToggleRandomize2", gm.ChangeRandomizes2), ("GameOptionsPanel", "ToggleRetro", gm.ClickAscIIRetro) })
        {
            // Set stores the toggle in the GameManager field of the same name, such as
            // ToggleRetro. The toggle's bool is discarded, and the handler is called on every
            // change.
            var t = Obj(name, Panel(panel), typeof(Toggle)).GetComponent<Toggle>();
            t.onValueChanged.AddListener(_ => change());
            Set(gm, name, t);
        }
        gm.TextVersion = Label(Panel("TitlePanel"), "TextVersion", "");
        var colors = Panel("ConfigureColorPanel");
        // Twenty buttons, the same count as PlayerColors.
        for (int i = 0; i < 20; i++) Btn(colors, "Color" + i, "");
    }

    /// <summary>
    /// Index i ties together names, clicks, flags and ids, so all four arrays must keep the same
    /// language order.
    /// </summary>
    static void StartConfig(GameManager gm)
    {
        var p1 = Panel("StartConfigPanel1");
        Label(p1, "ChooseLanguage", "_ChooseLanguage");
        var names = new[] { "Deutsch", "English", "Español", "Français" };
        var clicks = new Action[] { gm.DeutschClick, gm.EnglishClick, gm.EspanolClick, gm.FrancaisClick };
        var flags = new Sprite[4];
        for (int i = 0; i < 4; i++)
        {
            // Each flag is a blank Sprite that has only a name.
            flags[i] = new Sprite { name = names[i] };
            var t = Obj(names[i] + "Toggle", p1, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            Obj("Background", t.transform, typeof(Image));
            Obj("Flag", t.transform, typeof(Image)).GetComponent<Image>().sprite = flags[i];
            Label(t.transform, "Label", names[i]);
            // Copied into a local so each lambda keeps its own handler. Capturing clicks[i]
            // directly would read the shared loop variable, which equals 4 after the loop.
            var click = clicks[i];
            // Only switching a toggle on calls the language handler. Switching it off does
            // nothing.
            t.onValueChanged.AddListener(on => { if (on) click(); });
        }
        (gm.SpriteDeutsch, gm.SpriteEnglish, gm.SpriteEspanol, gm.SpriteFrancais) = (flags[0], flags[1], flags[2], flags[3]);
        // The language chooser over the start panel, which its Language button opens: GameOptions' form 0 (ShowLanguages shows it).
        var languages = Obj("LanguagesPanel", Panel("StartPanel"), typeof(Image)).transform;
        // The ids are plain spellings for object names, while names keep their accents for the
        // labels: the label Español sits on EspanolButton.
        var ids = new[] { "Deutsch", "English", "Espanol", "Francais" };
        // Btn is given images 2 so that the Icon1 child exists for Find to fill with the flag.
        for (int i = 0; i < 4; i++) Btn(languages, ids[i] + "Button", names[i], clicks[i], 1, 2).transform.Find("Icon1").GetComponent<Image>().sprite = flags[i];
        gm.DeutschButton = languages.Find("DeutschButton").gameObject;
        // Closing also hides GameOptions' forms, the language chooser among them.
        gm.CloseLanguagesButton = Btn(languages, "CloseLanguagesButton", "_CloseLanguage", () => { gm.CloseLanguage(); GameOptions.Instance.HideOptionForms(); }).gameObject;
        var p2 = Panel("StartConfigPanel2");
        Label(p2, "QualityLabel", "_ChooseQuality");
        gm.DropDownQualityCombo = QualityCombo(p2, "QualityCombo");
        Btn(p2, "StartButton", "_LetsDoThis", gm.QuitStartConfig);
    }

    static void InfoPanels(GameManager gm)
    {
        Label(Panel("CreditsPanel"), "CreditsText", "_CreditsText");
        Btn(Panel("CreditsPanel"), "CloseCredits", "_Close", gm.CloseConfig);
        Label(Panel("GDRPPanel"), "GDRPTitle", "_Privacy");
        Btn(Panel("GDRPPanel"), "ShowGDRPText", "_PrivacyText", gm.ShowGDRPText);
        Label(Panel("GDRPTextPanel"), "GDRPText", "_PrivacyPolicy");
        Btn(Panel("GDRPTextPanel"), "CloseGDRP", "_Close", gm.CloseConfig);
        var extras = Panel("ExtrasPanel");
        Btn(extras, "CreditsButton", "_Credits", gm.ShowCredits);
        Btn(extras, "GDRPButton", "_Privacy", gm.ShowGDRP);
        Btn(extras, "ManualButton", "_Manual", gm.ShowManual);
        Btn(extras, "OptionsButton", "_Options", gm.OpenConfig);
        Btn(extras, "CloseExtras", "_Close", gm.ShowExtras);
        Label(Panel("TrophiesPanel"), "TrophiesTitle", "_Trophies");
        Btn(Panel("TrophiesPanel"), "CloseTrophies", "_Close", gm.CloseConfig);
        gm.HelpText = Label(Panel("HelpPanel"), "HelpText", "");
        Obj("Detail", Panel("HelpPanel"), typeof(Image)).SetActive(false);
        gm.ManualText = Label(Panel("ManualPanel"), "ManualText", "");
        foreach (var n in new[] { "FPS", "Score", "CurrentFPS", "SystemInfos", "WaitLabel" }) Label(Panel("BenchmarkPanel"), n, "");
        gm.TextPlayerConfigure = Label(Panel("ConfigurePanel"), "TextPlayerConfigure", "");
        // labels 0 leaves the button without a Text child. It gets one label instead, such as
        // BtnHangar on HangarButton.
        foreach (var n in new[] { "Hangar", "Lab", "Factory", "Landing", "Rocket" }) Label(Btn(Panel("AbilitiesPanel"), n + "Button", "", null, 0).transform, "Btn" + n, "");
    }

    // The options window and its items, one a line of Data/options.tsv:
    // name, section (OptionType), control (toggle/slider/dropdown), handler, default, Low|Normal|High|Ultra, choices or min|max.
    static void Options(GameManager gm, PostProcessProfile profile)
    {
        var win = Obj("OptionsWindow", canvas, typeof(Image));
        var form = Obj("OptionsForm", win.transform, typeof(Image));
        var go = Obj("GameOptions", null, typeof(GameOptions));
        var options = go.GetComponent<GameOptions>();
        options.postProcessing = new System.Collections.Generic.List<PostProcessProfile> { profile };
        // Form 0 is the LanguagesPanel that StartConfig made, so StartConfig must run first.
        options.Forms = new System.Collections.Generic.List<Transform> { Panel("StartPanel").Find("LanguagesPanel") };
        options.optionsList = new System.Collections.Generic.List<OptionItem>();
        Set(options, "optionsWindow", win.transform);
        // Reads the file next to the application, skipping empty lines and lines that start with
        // #.
        foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "options.tsv")).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            // The split columns are: 0 name, 1 section, 2 control, 3 handler, 4 default, 5 quality
            // values, and 6 optional extras.
            var c = line.Split('\t');
            var item = Obj(c[0] + "Option", form.transform, typeof(OptionItem)).GetComponent<OptionItem>();
            item.type1 = Enum.Parse<OptionType>(c[1]);
            item.defaultValue = c[4];
            var q = c[5].Split('|');
            // The assignment inside the condition sets usesQuality: it is true only for exactly
            // four values such as a|b|c|d. A single value leaves it false and the four quality
            // fields untouched.
            if (item.usesQuality = q.Length == 4) (item.LowValue, item.NormalValue, item.HighValue, item.UltraValue) = (q[0], q[1], q[2], q[3]);
            var extra = c.Length > 6 ? c[6].Split('|') : new string[0];
            // Any control other than toggle or slider is treated as a dropdown, with its extras as
            // the choices.
            if (c[2] == "toggle") item.toggle1 = Obj(c[0], item.transform, typeof(Toggle)).GetComponent<Toggle>();
            else if (c[2] == "slider")
            {
                item.slider1 = Obj(c[0], item.transform, typeof(Slider)).GetComponent<Slider>();
                // Parsed with the invariant culture, so 0.5 reads the same whatever the machine's
                // locale. A slider row needs both min and max in column 6.
                item.slider1.minValue = float.Parse(extra[0], System.Globalization.CultureInfo.InvariantCulture);
                item.slider1.maxValue = float.Parse(extra[1], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                item.dropdown1 = Obj(c[0], item.transform, typeof(Dropdown)).GetComponent<Dropdown>();
                item.dropdown1.AddOptions(extra.ToList());
            }
            // An empty handler column leaves the item without a callback.
            if (c[3].Length > 0)
            {
                // Looks up a public GameOptions method taking one OptionItem. The listener invokes
                // it on GameOptions.Instance at change time, not on the object built here.
                var m = typeof(GameOptions).GetMethod(c[3], new[] { typeof(OptionItem) });
                item.callBack.AddListener(i => m.Invoke(GameOptions.Instance, new object[] { i }));
            }
            // The GlobalQuality row must be a dropdown. Its objects are named GlobalQualityOption
            // with a GlobalQuality child, which is the path SavesScene looks up.
            if (c[0] == "GlobalQuality") Set(options, "GlobalQualities", item.dropdown1);
        }
        // QuestsScene later attaches ShowBenchmarkOptions to this button.
        options.BenchmarkButton = Btn(form.transform, "BenchmarkButton", "_Benchmark");
    }

    /// <summary>
    /// Sets a public or private instance field by exact name, and never a property. An unknown name
    /// makes GetField return null, and SetValue then throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

    // The confirmation box: text, close, yes and cancel buttons as MessageBox expects them.
    static void MessageBoxPrefab(GameManager gm)
    {
        // A root object with no canvas above it, so the RectTransform is requested explicitly
        // among the types.
        var box = Obj("MessageBox", null, typeof(RectTransform), typeof(Image), typeof(MessageBox));
        Label(box.transform, "DialogText", "");
        // Each button gets one blank label.
        foreach (var n in new[] { "CloseButton", "YesButton", "CancelButton" }) Btn(box.transform, n, "");
        gm.messageBox = Engine.Prefab(box);
    }
}
