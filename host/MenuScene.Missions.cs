// What the new-game setup, the mission map, level start and end and the cutscenes need in the
// menu scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Data/Missions.json: the story header cutscenes (timeline texts and dialogue), which levels
    // open with one of them, the dialogue lines of the levels and the missions of the star map
    // (map mission i leads to level i + 1).
    class MissionData
    {
        /// <summary>
        /// Each planet's fields are copied one-to-one onto its PlanetInfo on the star map.
        /// </summary>
        public class Planet { public string Name, Difficulty; public bool IsAsterfield, ToPlanet, InNebula, IsUnderwater; public int WaterLevel; }
        public Planet[] Planets;
        /// <summary>
        /// A header's EndTime and Story go to its timeline camera. Its Lines become the dialogue of
        /// its single cutscene.
        /// </summary>
        public class Header { public float EndTime; public TimeLineCamera.StoryWithTime[] Story; public CutsceneInGameManager.SpeechAndSubtitles[] Lines; }
        public Header[] Headers;
        /// <summary>
        /// Maps a level index to a header index. Levels missing from the map get no start cutscene.
        /// </summary>
        public Dictionary<int, int> LevelStartCutScenes;
        /// <summary>
        /// The level cutscenes that the in-game manager holds.
        /// </summary>
        public CutsceneInGameManager.CutSceneInLevel[] CutScenes;
    }

    /// <summary>
    /// Builds the new-game setup, the cutscene UI, the header cutscene prefabs, the star map, the
    /// level-end panels, the warp tunnel, the satellite prefab and the HUD weapon slots. It fills
    /// fields on gm and on components found by object name. The header prefabs must exist before
    /// the levels' start cutscenes are assigned from them.
    /// </summary>
    static partial void MissionsScene(GameManager gm)
    {
        // New game: players, pilot, colour, controls, difficulty and view of the first player(s).
        var players = Panel("SelectPlayerPanel");
        Label(players, "ChoosePlayers", "_ChoosePlayers");
        Btn(players, "OnePlayerButton", "_OnePlayer", () => gm.ChoosePlayers(1));
        Btn(players, "TwoPlayersButton", "_TwoPlayers", () => gm.ChoosePlayers(2));
        var setup = Panel("SelectControlPanel");
        // The player panel colour is the setup panel's own Image.
        gm.Player1Panel = setup.GetComponent<Image>();
        gm.Player1Headline = Label(setup, "Player1Headline", "");
        gm.InputPilotName = Obj("InputPilotName", setup, typeof(InputField)).GetComponent<InputField>();
        gm.InputInitialShipName = Obj("InputInitialShipName", setup, typeof(InputField)).GetComponent<InputField>();
        gm.Player1Color = Btn(setup, "Player1Color", "_Color", gm.ShowColorPanel);
        Btn(setup, "PilotButton", "_Pilot", gm.SelectPilot);
        // The copy c gives each of the four control buttons its own scheme index, 0 to 3.
        for (int i = 0; i < 4; i++) { int c = i; Btn(setup, "Controls" + i, "_Controls" + i, () => gm.ChooseControls(c)); }
        // The listener ignores the toggle's new value, so the handler runs both when the toggle
        // turns on and when it turns off.
        Toggle Tog(string name, string label, System.Action click)
        {
            var t = Obj(name, setup, typeof(Toggle)).GetComponent<Toggle>();
            Label(t.transform, "Label", label);
            t.onValueChanged.AddListener(_ => click());
            return t;
        }
        gm.ToggleDiffEasy = Tog("ToggleDiffEasy", "_Easy", gm.ClickDifficultyEasy);
        gm.ToggleDiffNormal = Tog("ToggleDiffNormal", "_Normal", gm.ClickDifficultyNormal);
        gm.ToggleDiffHard = Tog("ToggleDiffHard", "_Hard", gm.ClickDifficultyHard);
        gm.ToggleTopDown = Tog("ToggleTopDown", "_TopDown", gm.SetTopDown);
        gm.ToggleSidescroller = Tog("ToggleSidescroller", "_Sidescroller", gm.SetSidescroller);
        gm.ButtonConfigureNextPlayer = Btn(setup, "ButtonConfigureNextPlayer", "_NextPlayer", gm.ConfigureNextPlayer);
        gm.StartGameButton = Btn(setup, "StartGameButton", "_StartGame", gm.ChooseSaveSlot);
        gm.StartArcadeAbilitiesButton = Btn(setup, "StartArcadeAbilitiesButton", "_Abilities", gm.OpenShipSettings);
        var pilots = Panel("SelectPilotPanel");
        // The two pilot buttons pass indexes 0 and 1.
        for (int i = 0; i < 2; i++) { int p = i; Btn(pilots, "Pilot" + i, "_Pilot" + i, () => gm.ChoosePilot(p)); }
        gm.Pilot1Base = Obj("Pilot1Base", pilots, typeof(RawImage)).GetComponent<RawImage>();
        gm.Pilot2Base = Obj("Pilot2Base", pilots, typeof(RawImage)).GetComponent<RawImage>();
        // These are four named Sprites with no texture.
        gm.PilotGimmicks = Enumerable.Range(0, 4).Select(i => new Sprite { name = "Gimmick" + i }).ToArray();
        // Passing true includes inactive buttons. Only buttons already under the colour panel at
        // this point get a listener, and each passes itself to ClickButtonColor.
        foreach (var b in Panel("ConfigureColorPanel").GetComponentsInChildren<Button>(true)) { var color = b; b.onClick.AddListener(() => gm.ClickButtonColor(color)); }

        // The cutscene portraits (each picture with its shut-eyes child) and the speakers' name boxes.
        foreach (var side in new[] { "Left", "Right" })
        {
            // The left portrait holds two pictures, a male and a female one; the right portrait
            // holds one.
            var portrait = Obj("Portrait" + side, canvas);
            foreach (var n in side == "Left" ? new[] { "LeftImage", "LeftImageFemale" } : new[] { "RightImage" })
            {
                // Each picture gets an EyesShut child. Its addon and gimmick siblings are named by
                // replacing "Image": "LeftImageFemale" gives "LeftAddonImageFemale" and
                // "LeftGimmickImageFemale".
                Obj("EyesShut", Obj(n, portrait.transform, typeof(RawImage)).transform, typeof(Image));
                Obj(n.Replace("Image", "AddonImage"), portrait.transform, typeof(Image));
                Obj(n.Replace("Image", "GimmickImage"), portrait.transform, typeof(Image));
            }
            // Portraits start hidden.
            portrait.SetActive(false);
        }
        // The subtitle line shows and hides itself; each speaker's name has a box of its own.
        var subtitles = canvas.Find("SubtitlesPanel");
        // The subtitles panel stays active, but its subtitle line starts hidden.
        subtitles.gameObject.SetActive(true);
        subtitles.Find("Subtitle").gameObject.SetActive(false);
        // The left name leaves the subtitles panel for a new box of its own on the canvas. Passing
        // false keeps its local layout values.
        subtitles.Find("SubtitleNameLeft").SetParent(Obj("SubtitleNameLeftBox", canvas).transform, false);
        // The box made on the line above is found by name and hidden, so this line must come after
        // it.
        canvas.Find("SubtitleNameLeftBox").gameObject.SetActive(false);
        Label(Obj("SubtitleNameRightBox", canvas).transform, "SubtitleNameRight", "").transform.parent.gameObject.SetActive(false);
        // One RawImage portrait is made for each EnemyTypes name, in the order Enum.GetNames
        // returns them, and that order is the array's index order.
        var enemyBox = Obj("SubtitleNameEnemyBox", canvas, typeof(EnemyActivation));
        Label(enemyBox.transform, "SubtitleNameEnemy", "");
        enemyBox.GetComponent<EnemyActivation>().EnemyPortraits = System.Enum.GetNames(typeof(CutsceneInGameManager.EnemyTypes)).Select(n => Obj("Portrait" + n, enemyBox.transform, typeof(RawImage))).ToArray();
        enemyBox.SetActive(false);

        // Header cutscenes: a prefab each, its own manager with the dialogue and a timeline camera
        // with three 3D texts; the in-game manager holds the level dialogues.
        var data = SceneData.Load(new MissionData(), "Missions");
        // The parent manager is found by object name. The in-game manager is its child named
        // CutsceneInGame.
        var cutscenes = GameObject.Find("CutsceneParentGO").GetComponent<CutsceneInGameManager>();
        var instance = cutscenes.transform.Find("CutsceneInGame").GetComponent<CutsceneInGameManager>();
        instance.CutScenes = data.CutScenes;
        // The pause hint's picture and text sit on its panel, so that they go with it.
        var hint = Panel("HintWithPausePanel");
        (instance.HintWithPauseImage, instance.HintWithPauseText) = (Obj("HintWithPauseImage", hint, typeof(RawImage)).GetComponent<RawImage>(), Label(hint, "HintWithPauseText", ""));
        // The pilots' radio lines in a level: a blank clip for each happening.
        foreach (var f in new[] { "SpeechPlayer1InGame", "SpeechPlayer1FemaleInGame", "SpeechPlayer2InGame" })
            typeof(CutsceneInGameManager).GetField(f).SetValue(instance, System.Enum.GetValues(typeof(CutsceneInGameManager.Happenings)).Cast<CutsceneInGameManager.Happenings>()
                .Select(h => new CutsceneInGameManager.HappeningAudios { Happening = h, Clip = new AudioClip { name = f + h } }).ToArray());
        // Header i becomes prefab CutSceneHeader i, and its timeline camera gets CutSceneIndex i.
        // The parent and the in-game manager both receive the same array.
        cutscenes.CutSceneHeader = instance.CutSceneHeader = data.Headers.Select((h, i) =>
        {
            var header = Obj("CutSceneHeader" + i, null, typeof(CutsceneInGameManager));
            // A header with no Lines gets an empty array, so it always has exactly one cutscene
            // with zero or more lines.
            header.GetComponent<CutsceneInGameManager>().CutScenes = new[] { new CutsceneInGameManager.CutSceneInLevel { SpeechAndSubtitle = h.Lines ?? new CutsceneInGameManager.SpeechAndSubtitles[0] } };
            var tl = Obj("TimeLineCamera", header.transform, typeof(TimeLineCamera)).GetComponent<TimeLineCamera>();
            (tl.EndTime, tl.StorySequence, tl.CutSceneIndex) = (h.EndTime, h.Story, i);
            // There is one camera position, at (0, 10, -30), with NoLerping set.
            tl.CameraPositions = new[] { new TimeLineCamera.VectorWithTime { Position = new Vector3(0, 10, -30), NoLerping = true } };
            (tl.TextGO, tl.TextGO2, tl.TextGO3) = (Obj("StoryText", header.transform, typeof(TMPro.TextMeshPro)), Obj("StoryText2", header.transform, typeof(TMPro.TextMeshPro)), Obj("StoryText3", header.transform, typeof(TMPro.TextMeshPro)));
            // FillTree runs on the finished header, before it is turned into a prefab.
            SceneFiller.FillTree(header);
            return Engine.Prefab(header);
        }).ToArray();
        var levels = GameObject.Find("GalaxySpawner").GetComponent<GalaxySpawner>().LevelDatas;
        for (int i = 0; i < levels.Count; i++)
        {
            // Passing true to Activator allows a non-public parameterless constructor. Each clip
            // is named by its level: LevelMusic0, LevelMusic1, and so on.
            levels[i].LevelMusic = (AudioClip)System.Activator.CreateInstance(typeof(AudioClip), true);
            levels[i].LevelMusic.name = "LevelMusic" + i;
            // This reads the header prefabs built above. For example, an entry mapping 0 to 1
            // gives level 0 CutSceneHeader[1]. A level without an entry has its StartCutScene
            // listed in KeepEmpty.
            if (data.LevelStartCutScenes.TryGetValue(i, out int h)) levels[i].StartCutScene = cutscenes.CutSceneHeader[h];
            else SceneFiller.KeepEmpty.Add((levels[i], "StartCutScene"));
        }

        // The star map: a planet for each mission and four more children that are no missions, the
        // marker prefab, the mission button prefab, and the info panel of the selected mission.
        var nav = GameObject.Find("OverviewMapGO").GetComponent<Navigator>();
        nav.MapGO = Obj("Map", nav.transform);
        // These three Navigator fields are listed in KeepEmpty.
        foreach (var f in new[] { "CurrentGO", "LastCurrentGO", "ClickedCurrentGO" }) SceneFiller.KeepEmpty.Add((nav, f));
        // The main camera is found by name and set to menu mode.
        GameObject.Find("Main Camera").GetComponent<CameraController>().CameraMode = CameraController.CameraModes.Menu;
        foreach (var (p, i) in data.Planets.Select((p, i) => (p, i)))
        {
            var info = Obj(p.Name, nav.MapGO.transform, typeof(PlanetInfo)).GetComponent<PlanetInfo>();
            // Planets are laid out four to a row, 30 units apart. For example, i = 5 sits at x =
            // 30, z = 30.
            info.transform.position = new Vector3(i % 4 * 30, 0, i / 4 * 30);
            (info.Name, info.Difficulty, info.IsAsterfield, info.ToPlanet, info.InNebula, info.IsUnderwater, info.WaterLevel, info.CamDist) =
                (p.Name, p.Difficulty, p.IsAsterfield, p.ToPlanet, p.InNebula, p.IsUnderwater, p.WaterLevel, 40);
            Obj("Planet", info.transform, typeof(MeshFilter), typeof(MeshRenderer));
        }
        // The four extra children are added after the planets, so the mission planets come first
        // under Map, in data order.
        foreach (var n in new[] { "Sun", "Nebula", "Belt", "Lights" }) Obj(n, nav.MapGO.transform);
        var marker = Obj("PlaneQuotation", null, typeof(GalaxyMarker));
        var gmk = marker.GetComponent<GalaxyMarker>();
        (gmk.CubeEmpty, gmk.CubeFokus, gmk.CubeHasFinished, gmk.CubeHasCollectedKey, gmk.CubeHasCollectedSpecial, gmk.CubeHasLastMission) =
            ((GameObject, GameObject, GameObject, GameObject, GameObject, GameObject))(Cube("CubeEmpty"), Cube("CubeFokus"), Cube("CubeHasFinished"), Cube("CubeHasCollectedKey"), Cube("CubeHasCollectedSpecial"), Cube("CubeHasLastMission"));
        // A local function may be called before its declaration. It captures marker, which is
        // assigned before the call.
        GameObject Cube(string n) => Obj(n, marker.transform, typeof(MeshRenderer), typeof(BoxCollider));
        nav.PlaneQuotation = Engine.Prefab(marker);
        var map = Panel("OverviewMapPanel");
        // The button is built on the canvas and then detached, so the prefab made from it is a
        // root object.
        var button = Btn(canvas, "MenuButton", "", null, 2, 7);
        button.transform.SetParent(null, false);
        // Its Text1 child reads "_New".
        button.transform.Find("Text1").GetComponent<Text>().text = "_New";
        nav.MenuButton = Engine.Prefab(button.gameObject);
        nav.PlaneInfo = Obj("PlaneInfo", map);
        nav.PlaneUnknown = Obj("PlaneUnknown", map);
        Label(nav.PlaneUnknown.transform, "Unknown", "_Unknown");
        // Each label name is also a public Navigator field. GetField finds only public instance
        // fields, and SetValue would throw on the null it returns for any other name.
        foreach (var f in new[] { "CurrentName", "CurrentDifficulty", "Description", "TextHiScore", "LastMission", "Difficulty", "LootFactor" })
            typeof(Navigator).GetField(f).SetValue(nav, Label(nav.PlaneInfo.transform, f, ""));
        foreach (var f in new[] { "HasFinished", "HasCollectedKey", "HasCollectedSpecial", "ToggleHasLastMission" })
            typeof(Navigator).GetField(f).SetValue(nav, Obj(f, nav.PlaneInfo.transform, typeof(Toggle)).GetComponent<Toggle>());
        // Passing true to StartNextMission.
        gm.ButtonPlayMission = Btn(map, "ButtonPlayMission", "_PlayMission", () => gm.StartNextMission(true));
        gm.ButtonFactory = Btn(map, "ButtonFactory", "", gm.StartHangarParts);
        gm.ButtonAbilities = Btn(map, "ButtonAbilities", "", gm.OpenAbilities);
        gm.SwitchPlayerButton = Btn(map, "SwitchPlayerButton", "_SwitchPlayer", gm.SwitchPlayer);
        // Three of the four map buttons blink; the switch-player button does not.
        foreach (var b in new[] { gm.ButtonPlayMission, gm.ButtonFactory, gm.ButtonAbilities }) b.gameObject.AddComponent<BlinkUI>();
        gm.OverviewMapGO = nav.gameObject;

        // Level end: the mission completed panel (statistics, bonuses, quests), the score info and the
        // game over panel, each with its button to go on.
        var done = Panel("MissionCompletedPanel");
        // Five rows of two make ten TextMeshPro fields. For example, "Boss" gives MissionBossLabel
        // and MissionBossNo, each stored in the GameManager field of the same name.
        foreach (var n in new[] { "Asteroids", "Enemies", "Boss", "Structures", "Damage" })
            foreach (var part in new[] { "Label", "No" })
            {
                var t = Obj("Mission" + n + part, done, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
                typeof(GameManager).GetField("Mission" + n + part).SetValue(gm, t);
            }
        // Each of the four bonuses gets an image and a text, named Bonus plus the bonus plus Image
        // or Text.
        foreach (var n in new[] { "Completed", "Special", "Keys", "Mission" })
        {
            typeof(GameManager).GetField("Bonus" + n + "Image").SetValue(gm, Obj("Bonus" + n + "Image", done, typeof(Image)).GetComponent<Image>());
            typeof(GameManager).GetField("Bonus" + n + "Text").SetValue(gm, Label(done, "Bonus" + n + "Text", ""));
        }
        foreach (var n in new[] { "ToggleFinished", "ToggleKeyCollected", "ToggleSpecialSelected", "ToggleHasLastMission" })
            typeof(GameManager).GetField(n).SetValue(gm, Obj(n, done, typeof(Toggle)).GetComponent<Toggle>());
        // Each reward image gets a Count label child, and the image itself is stored in gm.
        foreach (var n in new[] { "SuccessSecretKeyImage", "SuccessResourceImage1", "SuccessResourceImage2", "SuccessResourceImage3" })
        {
            var img = Obj(n, done, typeof(Image));
            Label(img.transform, "Count", "");
            typeof(GameManager).GetField(n).SetValue(gm, img.GetComponent<Image>());
        }
        Btn(done, "EndLevelButton", "_Continue", gm.EndLevel);
        var scoreInfo = Panel("ScoreInfoPanel");
        // Eleven score labels are stored in the GameManager fields of the same names.
        foreach (var n in new[] { "TextYourScore", "TextYourScoreOverall", "TextYourScoreInfo", "TextLocalOaPlace", "TextLocalOaHi", "TextLocalMiPlace", "TextLocalMiHi", "TextOnlineOaPlace", "TextOnlineOaHi", "TextOnlineMiPlace", "TextOnlineMiHi" })
            typeof(GameManager).GetField(n).SetValue(gm, Label(scoreInfo, n, ""));
        var over = Panel("GameOverPanel");
        gm.GamoverTitle = Label(over, "GamoverTitle", "");
        gm.TextFailedReason = Label(over, "TextFailedReason", "");
        Btn(over, "MissionFailedButton", "_Continue", gm.MissionFailed);

        // The warp tunnel a level starts in (LevelData.WarpTunnel 1).
        var warp = Obj("WarpTunnel1", null, typeof(MeshRenderer));
        // The tunnel starts inactive and is the only entry in WarpTunnels.
        warp.SetActive(false);
        GameObject.Find("GalaxySpawner").GetComponent<GalaxySpawner>().WarpTunnels = new[] { warp };

        // The orbital satellites of the fully equipped story ship (parts 903-905) in the first level.
        var creator = GameObject.Find("PlayerCreator").GetComponent<PlayerCreator>();
        var sat = Obj("SateliteOrbitalPlayerPrefab", null, typeof(MeshRenderer), typeof(WeaponManager), typeof(SateliteController));
        // The satellite's controller uses the WeaponManager on its own object.
        sat.GetComponent<SateliteController>().SatWeaponManager = sat.GetComponent<WeaponManager>();
        SceneFiller.FillTree(sat);
        // FillTree runs before LaserGO is cleared, so whatever it put there is set back to null.
        sat.GetComponent<WeaponManager>().LaserGO = null;
        creator.SateliteOrbitalPlayerPrefab = Engine.Prefab(sat);

        // The players' HUDs: weapon slots (two one-way actions first) that PlayerHUD.Init fills.
        foreach (var (hud, index) in new[] { ("PlayerHUDLeft", 0), ("PlayerHUDRight", 1) })
        {
            var h = Panel(hud).GetComponent<PlayerHUD>();
            // The left HUD belongs to player 0 and the right HUD to player 1.
            h.PlayerIndex = index;
            // Six weapon images are made, each with a Text child. Label returns the Text, so its
            // parent gives the slot's Image.
            h.WeaponImages = Enumerable.Range(0, 6).Select(i => Label(Obj("Weapon" + i, h.transform, typeof(Image)).transform, "Text", "").transform.parent.GetComponent<Image>()).ToArray();
            h.WeaponSubImages = Enumerable.Range(0, 2).Select(i => Obj("WeaponSub" + i, h.transform, typeof(Image)).GetComponent<Image>()).ToArray();
            // These are five named Sprites with no texture.
            h.WeaponSprite = Enumerable.Range(0, 5).Select(i => new Sprite { name = "Weapon" + i }).ToArray();
        }
    }
}
