/*
 * Drives the main-menu flow: it swaps the animated menu background between a hangar scene and
 * space scenes, gathers player count, names, colours and difficulty before a new game, switches
 * the language and records high scores. SwitchBackground keeps the MenuSwitch field as the record
 * of which background is up (0 hangar, 3 space scene built from its arguments, 2 a random
 * overview-map planet). It picks the next background from that value, from State and from a random
 * roll. ChoosePlayers, ConfigureNextPlayer and SwitchPlayer step Globals.ConfigurePlayerIndex
 * through Globals.Players, while SetPlayerData writes the typed names to the player at that index,
 * so it has to run before the index moves. AddHighScore posts online entries only when allowed,
 * then fills local tables and saves.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using BrileVo;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Enviro;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Chooses among three paths. With changeMenuBackground set, in a menu state, while a space
    /// scene is showing (MenuSwitch 3), it loads one of the first ten overview-map planets as a
    /// preview and sets MenuSwitch to 2. Otherwise, in a menu state with MenuSwitch above 1, it
    /// returns to the hangar when the space manager is active or a one-in-three roll hits, and sets
    /// MenuSwitch to 0. Failing that, in game or in a menu not already at 3, it builds the space
    /// scene from the arguments and sets MenuSwitch to 3.
    /// </summary>
    void SwitchBackground(Mesh planetMesh, Material planetMat, bool isAsterfield, GameObject landscape = null, bool toBigPlanet = false, bool toPlanet = false, bool inNebula = false, bool isUnderWater = false, int waterLevel = 0, GameObject basis = null, bool changeMenuBackground = false)
    {
        // Timestamp of this switch; the preview path below overwrites it with a time 20 seconds
        // ahead.
        _dateLastBackground = DateTime.Now;
        // Cleared on every call; only the space-scene path at the end sets it again, from
        // isUnderWater.
        Globals.UnderWater = false;
        EnviroManager.instance.Reflections.Settings.globalReflectionsIntensity = 1.2f;
        if (OverviewMapGO != null)
        {
            OverviewMapGO.SetActive(false);
        }
        if (changeMenuBackground == true && (State == States.Menu || State == States.MenuGame) && MenuSwitch == 3 && UnityEngine.Random.Range(0, 1) == 0)
        {
            _dateLastBackground = DateTime.Now.AddSeconds(20);
            DeactivateMenuBackgrounds();
            // Integer Range excludes its upper bound, so this is a coin flip between 0 and 1.
            Globals.IsSideScroller = UnityEngine.Random.Range(0, 2) == 0;
            Globals.SetDepthOfField(20, 2, 40);
            // maxint is a child index 0..9 of the overview map, and LevelIndex is set one higher,
            // so child 4 gives LevelIndex 5.
            int maxint = UnityEngine.Random.Range(0, 10);
            Globals.LevelIndex = maxint + 1;
            // Objects left by the galaxy spawner from the previous scene are destroyed before the
            // new scene starts; each of the three paths does this.
            foreach (Transform item in GalaxySpawner.Instance.transform)
            {
                Destroy(item.gameObject);
            }
            SpaceManagerGO.SetActive(true);
            // Scene flags come from the chosen planet, but the mesh and material passed to Init
            // are still the ones given to this method.
            var newPlanet = OverviewMapGO.transform.GetChild(maxint).GetComponent<PlanetInfo>();
            CameraManager.SetActionCam(newPlanet.Landscape != null, newPlanet.IsUnderwater, true);
            SpaceManager.instance.Init(planetMesh, planetMat, newPlanet.IsAsterfield, newPlanet.Landscape, newPlanet.ToBigPlanet, newPlanet.ToPlanet, newPlanet.InNebula, newPlanet.IsUnderwater, newPlanet.WaterLevel, newPlanet.Basis);
            OverviewMapGO.GetComponent<Navigator>().StartNewLevel(newPlanet, OverviewMapGO.transform.GetChild(maxint).transform, true, false);
            // MenuSwitch 2 marks a preview planet; the next call finds SpaceManagerGO active and,
            // since 2 is above 1, takes the hangar path.
            MenuSwitch = 2;
            // Restarts the spawner's elapsed-time counter for the new scene.
            GalaxySpawner.Instance._elapsedTime = 0;
            SpaceManagerGO.SetActive(true);
        }
        else
        {
            // Taken whenever a space scene is showing; from the hangar it is taken only when the
            // roll gives 0 out of 0, 1, 2. The inner menu check still has to pass, otherwise
            // control falls through to the block below.
            if (SpaceManagerGO.activeInHierarchy || UnityEngine.Random.Range(0, 3) == 0)
            {
                // MenuSwitch above 1 means a space scene (2 or 3) is up; at 0 or 1 control falls
                // through to the space-scene block.
                if ((State == States.Menu || State == States.MenuGame) && MenuSwitch > 1)
                {
                    SineWave.enabled = false;
                    SpaceManager.instance.SetWater(false, false, 0);
                    SpaceManagerGO.SetActive(false);
                    DeactivateMenuBackgrounds();
                    // InstantiateBase runs after DeactivateMenuBackgrounds has destroyed the
                    // previous hangar ships, so the fields now point at two fresh copies.
                    InstantiateBase();
                    // ResetHangarBots logs its own errors, so a faulty bot cannot stop the hangar
                    // from being shown below.
                    ResetHangarBots();
                    if (HangarMenuGO != null)
                    {
                        HangarMenuGO?.SetActive(true);
                    }
                    RefreshHumanBase();
                    PlanetGO?.SetActive(false);
                    CameraManager.SetMenuCam();
                    foreach (Transform item in GalaxySpawner.Instance.transform)
                    {
                        Destroy(item.gameObject);
                    }
                    Globals.SetDepthOfField(18, 2, 40);

                    // The return keeps the space-scene block below from running in the same call.
                    MenuSwitch = 0;
                    return;
                }

            }
            // In game this block always runs, because the earlier paths need a menu state; in a
            // menu it runs unless a space scene from the arguments is already up (MenuSwitch 3).
            if (State == States.Game || ((State == States.MenuGame || State == States.Menu) && MenuSwitch != 3))
            {
                // Environment is reset to a clear summer sky before the space scene is built.
                Instance.SetEnviro(true, EnviroClearSky, EnviroEnvironment.Seasons.Summer, 8, 0.2f, 0.2f, 0.1f);

                foreach (Transform item in GalaxySpawner.Instance.transform)
                {
                    Destroy(item.gameObject);
                }
                Globals.UnderWater = isUnderWater;
                DeactivateMenuBackgrounds();
                SpaceManagerGO.SetActive(true);
                // Unlike the preview path, every scene flag here comes from this method's
                // arguments.
                SpaceManagerGO.GetComponent<SpaceManager>().Init(planetMesh, planetMat, isAsterfield, landscape, toBigPlanet, toPlanet, inNebula, isUnderWater, waterLevel, basis);
                CameraManager.SetActionCam();
                PlanetGO?.SetActive(false);
                Globals.SetDepthOfField(20, 5, 40);
                MenuSwitch = 3;
            }
        }
    }

    /// <summary>
    /// Hides the hangar and the space-scene pieces, so the next background starts with nothing
    /// showing. The two hangar ships are destroyed, while HangarMenuGO is only hidden and is reused
    /// by InstantiateBase.
    /// </summary>
    public void DeactivateMenuBackgrounds()
    {
        if (HangarHumanShip != null)
        {
            HangarHumanShip.SetActive(false);
        }
        if (HangarHumanShip2 != null)
        {
            HangarHumanShip2.SetActive(false);
        }
        if (HangarMenuGO != null)
        {
            HangarMenuGO.SetActive(false);
        }
        if (HangarHumanShip != null)
        {
            // Unity destroys objects at the end of the frame; after that, the fields compare equal
            // to null through Unity's overloaded == operator.
            Destroy(HangarHumanShip);
        }
        if (HangarHumanShip2 != null)
        {
            Destroy(HangarHumanShip2);
        }
        if (CurrentLandscapeGO != null)
        {
            CurrentLandscapeGO.SetActive(false);
        }
        // Water is turned off on every call, whichever background was up.
        SpaceManager.instance.SetWater(false, false, 0);

        if (Instance.CurrentBasisGO != null)
        {
            Instance.CurrentBasisGO.SetActive(false);
        }

    }

    /// <summary>
    /// Builds the hangar scene: the hangar prefab once, then two copies of the ship of the player
    /// being configured, placed 60 units apart along x at height 7.
    /// </summary>
    void InstantiateBase()
    {
        // Created only once; later calls reuse it, because DeactivateMenuBackgrounds only hides
        // it.
        if (HangarMenuGO == null)
        {
            HangarMenuGO = Instantiate(HangarHumanPrefab, Vector3.zero, Quaternion.identity);
        }

        HangarHumanShip = PlayerCreator.instance.InitPlayerShip(Globals.ConfigurePlayerIndex, true, false, true, false, false);
        HangarHumanShip.transform.position = new Vector3(0, 7, 0);
        HangarHumanShip.SetActive(true);
        HangarHumanShip.name = "HangarHumanShip";
        // Freezing every position and rotation axis keeps physics from moving the display ship.
        HangarHumanShip.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        HangarHumanShip2 = PlayerCreator.instance.InitPlayerShip(Globals.ConfigurePlayerIndex, true, false, true, false, false);
        HangarHumanShip2.transform.position = new Vector3(60, 7, 0);
        HangarHumanShip2?.SetActive(true);
        HangarHumanShip2.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        HangarHumanShip2.name = "HangarHumanShip2";
    }

    /// <summary>
    /// Calls Init on each direct child of the hangar tagged HangarBot, so the flying bots restart.
    /// Any exception, such as a tagged child without RandomFlying or a null hangar, is logged and
    /// ends the loop early, but the caller carries on.
    /// </summary>
    void ResetHangarBots()
    {
        try
        {
            foreach (Transform tr in HangarMenuGO.transform)
            {
                if (tr.CompareTag("HangarBot"))
                {
                    tr.GetComponent<RandomFlying>().Init();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error in ResetHangarBots: " + e);
        }
    }

    /// <summary>
    /// Keeps the stored arcade high score as the larger of itself and the current score; only
    /// Players[0] is compared, and only in arcade mode.
    /// </summary>
    internal void SetArcadeHiscore()
    {
        if (Globals.GameMode == GameModes.Arcade && Globals.Players[0].CurrentScore > Globals.PlayerBinary.ArcadeHiscore)
        {
            Globals.PlayerBinary.ArcadeHiscore = Globals.Players[0].CurrentScore;
        }
    }

    /// <summary>
    /// Cuts or right-pads input with spaces to exactly length characters: ("Ace", 5) gives "Ace  "
    /// and ("Commander", 5) gives "Comma". A null input throws on input.Length.
    /// </summary>
    private string fixedLength(string input, int length)
    {
        if (input.Length > length)
            return input.Substring(0, length);
        else
            return input.PadRight(length, ' ');
    }

    /// <summary>
    /// Joins three fixed-width cells into one row, so rows built with the same widths line up in a
    /// monospace font; widths 4, 6 and 3 with "1", "Ace" and "900" give "1   Ace   900".
    /// </summary>
    string FormatTableText(int col1width, string col1, int col2width, string col2, int col3width, string col3)
    {
        return fixedLength(col1, col1width) + fixedLength(col2, col2width) + fixedLength(col3, col3width);
    }

    /// <summary>
    /// Rebuilds Globals.Players from scratch for playercount human players and opens the
    /// control-selection panel. Only indices 0 and 1 get preset names, colours, ship names and
    /// gimmicks; any further player keeps the PlayerData defaults.
    /// </summary>
    public void ChoosePlayers(int playercount)
    {
        PlaySFX(SFXClick);
        Globals.Players.Clear();
        Globals.HumanplayerCount = playercount;
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicConfigure, false);
        for (int i = 0; i < playercount; i++)
        {
            PlayerManager.PlayerData pd = new PlayerManager.PlayerData();
            if (i == 0)
            {
                pd.PilotName = "P1";
                pd.Color = Globals.ColorToFloat(PlayerColors[0]);
                pd.InitShipName = "Excelsior";
                pd.PilotGimmickIndex = 0;
            }
            else if (i == 1)
            {
                pd.PilotName = "P2";
                pd.Color = Globals.ColorToFloat(PlayerColors[1]);
                pd.InitShipName = "Falcon Crash";
                pd.PilotGimmickIndex = 1;
            }
            // Set on every pass, so after the loop it holds the last player's ship name, until
            // FillPlayerControls at the end replaces it with the configured player's.
            InputInitialShipName.text = pd.InitShipName;
            // Count is read before Add, and the list was cleared above, so Index is 1-based (i +
            // 1) while InputIndex and PilotIndex equal i.
            pd.Index = Globals.Players.Count + 1;
            pd.InputIndex = i;
            pd.PilotIndex = i;
            Globals.Players.Add(pd);
        }

        // With two players the input slots are swapped: player one reads input 1 and player two
        // reads input 0.
        if (Globals.Players.Count == 2)
        {
            Globals.Players[0].InputIndex = 1;
            Globals.Players[1].InputIndex = 0;
        }

        // Runs on the first call, and afterwards only while the configured index lies inside the
        // new player list.
        if (!_controlsSet || Globals.ConfigurePlayerIndex < Globals.Players.Count)
        {
            // In arcade the abilities button stands in for Start and shows only when the last
            // player is being configured; with one player that is index 0.
            StartArcadeAbilitiesButton.gameObject.SetActive(Globals.GameMode == GameModes.Arcade && Globals.ConfigurePlayerIndex == Globals.Players.Count - 1);
            Globals.SetGUI(Globals.SelectControlPanel);
            _controlsSet = true;
        }
        // Outside arcade, Start is offered once the configured index reaches the last human
        // player, for example index 1 of 2 players, or index 0 when playing alone.
        StartGameButton.gameObject.SetActive(Globals.GameMode != GameModes.Arcade && Globals.ConfigurePlayerIndex >= Globals.HumanplayerCount - 1);
        ButtonConfigureNextPlayer.gameObject.SetActive(Globals.HumanplayerCount > 1);
        // FillPlayerControls indexes Players with ConfigurePlayerIndex, so the index must be below
        // playercount here; NewGameArcade and NewGameStory reset it to 0.
        FillPlayerControls();
    }

    /// <summary>
    /// Loads the configured player's names, colour and heading into the setup panel, and mirrors
    /// Globals.Difficulty on three toggles: -1 easy, 0 normal, 1 hard.
    /// </summary>
    private void FillPlayerControls()
    {
        InputInitialShipName.text = Globals.Players[Globals.ConfigurePlayerIndex].InitShipName;
        InputPilotName.text = Globals.Players[Globals.ConfigurePlayerIndex].PilotName;
        Player1Headline.text = GUITranslator.Instance.GetLocalisedText("_Player") + " " + (Globals.ConfigurePlayerIndex + 1) + ": " + GUITranslator.Instance.GetLocalisedText("_Configure");
        Player1Panel.color = Globals.ColorFromFloat(Globals.Players[Globals.ConfigurePlayerIndex].Color);
        ToggleDiffEasy.isOn = Globals.Difficulty == -1f;
        ToggleDiffNormal.isOn = Globals.Difficulty == 0f;
        ToggleDiffHard.isOn = Globals.Difficulty == 1f;
        // Any other difficulty value, such as 0.5, leaves all three toggles off, so it is forced
        // back to normal.
        if (!ToggleDiffEasy.isOn && !ToggleDiffNormal.isOn && !ToggleDiffHard.isOn)
        {
            ToggleDiffNormal.isOn = true;
            Globals.Difficulty = 0f;
        }
    }

    /// <summary>
    /// Clears the progress counters, then starts story mode through opening cutscene 0, or any
    /// other mode straight through StartNewGame; PlayStartTime is stamped after either start.
    /// </summary>
    public void StartGame()
    {
        PlaySFX(SFXClick);
        Globals.ProgDistance = 0;
        Globals.ProgEnemies = 0;
        Globals.ProgBosses = 0;
        if (Globals.GameMode == GameModes.Story)
        {
            CutsceneInGameManager.Instance.StartCutScene(0);
            CutsceneInGameManager.Instance.Init(0, true, true, false, null);
        }
        else
        {
            Instance.StartNewGame();
        }
        Globals.PlayStartTime = DateTime.Now;
    }
    
    public void StartNewGame()
    {
        // Saves the typed names into the player being configured before the index is reset to 0
        // below; run afterwards, they would land on player one.
        SetPlayerData();
        BossHUD.SetActive(false);
        Globals.ShipSettingsPanel.SetActive(false);
        Globals.ConfigurePlayerIndex = 0;
        if (Globals.GameMode == GameModes.Arcade)
        {
            // Arcade resets its spawner state and shows the player HUD; story skips both.
            GalaxySpawner.Instance.ResetArcade();
            SetPlayerHUD(true);
        }
        Globals.LevelIndex = 0;
        StartLevel(null, null, true, null, false, false, false, false, 0, null, Globals.GameMode == GameModes.Story, false);
    }

    /// <summary>
    /// Returns the first of the first 20 PlayerColors that matches the colour of none of the first
    /// eight players; with no players, or none that has a colour, that is PlayerColors[0].
    /// </summary>
    private float[] GetKIColor()
    {
        int index = 0;
        for (int i = 0; i < 20; i++)
        {
            bool skip = false;
            for (int j = 0; j < 8 && j < Globals.Players.Count; j++)
            {
                if (Globals.Players[j] != null)
                {
                    if (Globals.Players[j].Color != null)
                    {
                        if (Globals.ColorFromFloat(Globals.Players[j].Color) == PlayerColors[i])
                        {
                            skip = true;
                        }
                        else
                        {
                            index = i;
                        }
                    }
                }
            }
            if (skip == false)
            {
                return Globals.ColorToFloat(PlayerColors[index]);
            }
        }
        return Globals.ColorToFloat(PlayerColors[index]);
    }

    /// <summary>
    /// Copies both input fields into the configured player when at least one of them has text; both
    /// are copied even if only one has text.
    /// </summary>
    private void SetPlayerData()
    {
        if (!string.IsNullOrEmpty(InputPilotName.text) || !string.IsNullOrEmpty(InputInitialShipName.text))
        {
            Globals.Players[Globals.ConfigurePlayerIndex].PilotName = InputPilotName.text;
            Globals.Players[Globals.ConfigurePlayerIndex].InitShipName = InputInitialShipName.text;
        }
    }

    public void CloseInstructions()
    {
        PlaySFX(SFXClick);
        StartGame();
    }

    /// <summary>
    /// Saves the current player's fields, then moves to the other of the two setup slots: the index
    /// goes from 0 to 1 and from 1 back to 0.
    /// </summary>
    public void ConfigureNextPlayer()
    {
        PlaySFX(SFXClick);
        SetPlayerData();
        Globals.ConfigurePlayerIndex++;
        if (Globals.ConfigurePlayerIndex > 1)
        {
            Globals.ConfigurePlayerIndex = 0;
        }
        if (!_controlsSet || Globals.ConfigurePlayerIndex < Globals.Players.Count)
        {
            StartGameButton.gameObject.SetActive(Globals.GameMode != GameModes.Arcade);
            StartArcadeAbilitiesButton.gameObject.SetActive(Globals.GameMode == GameModes.Arcade);
            Globals.SetGUI(Globals.SelectControlPanel);
            _controlsSet = true;
        }
        // Recomputed after the block above, so Start stays hidden until the last human player is
        // reached, whatever the block set.
        StartGameButton.gameObject.SetActive(Globals.GameMode != GameModes.Arcade && Globals.ConfigurePlayerIndex >= Globals.HumanplayerCount - 1);

        FillPlayerControls();
        TranslateGui(true);
    }

    /// <summary>
    /// Cycles ConfigurePlayerIndex through all players (with three players: 0, 1, 2, 0) and
    /// refreshes whichever ship screen is open for the new player. Unlike ConfigureNextPlayer, it
    /// does not save the input fields first.
    /// </summary>
    public void SwitchPlayer()
    {
        PlaySFX(SFXClick);
        Globals.ConfigurePlayerIndex++;
        if (Globals.ConfigurePlayerIndex > Globals.Players.Count - 1)
        {
            Globals.ConfigurePlayerIndex = 0;
        }

        if (State == States.ShipParts)
        {
            ShipPartViewer.instance.RefreshView(true);
            ShipPartViewer.instance.RefreshInfo();
        }

        if (State == States.ShipSettings)
        {
            OpenShipSettings();
        }
        else if (State == States.Hangar)
        {
            StartHangarParts();
        }
        Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
    }

    /// <summary>
    /// Loads the last save and opens the map at the last planet marked free to play, capped at
    /// LevelMax - 1; with 12 levels and planets 0 to 4 free, LevelIndex becomes 4.
    /// </summary>
    public void Continue()
    {
        PlaySFX(SFXClick);
        Globals.LoadGame(Globals.PlayerBinary.LastSaveGame, false);
        Globals.LevelIndex = Math.Min(Globals.LevelMax - 1, Globals.Players[0].Planets.FindLastIndex(x => x.IsFreeToPlay));
        ShowMap(true);
    }

    /// <summary>
    /// Arcade setup clears temporary items and the spawner's arcade state before showing the
    /// player-count panel; story setup below skips both.
    /// </summary>
    public void NewGameArcade()
    {
        Globals.GameMode = GameModes.Arcade;
        Globals.ConfigurePlayerIndex = 0;
        PlaySFX(SFXClick);
        ResetTempItems();
        GalaxySpawner.Instance.ResetArcade();
        Globals.SetGUI(Globals.SelectPlayerPanel);
    }

    public void NewGameStory()
    {
        Globals.GameMode = GameModes.Story;
        Globals.ConfigurePlayerIndex = 0;
        PlaySFX(SFXClick);
        Globals.SetGUI(Globals.SelectPlayerPanel);
    }

    /// <summary>
    /// Toggles the options window. Closing it returns to the panel recorded in Globals.LastPanel,
    /// when there is one; opening it calls SetGUI with no panel.
    /// </summary>
    public void OpenConfig()
    {
        PlaySFX(SFXClick);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicConfigure, false);
        if (OptionsWindow.activeInHierarchy)
        {
            GameOptions.Instance.HideOptionsWindow();
            if (Globals.LastPanel != null)
            {
                Globals.SetGUI(Globals.LastPanel);
            }
        }
        else
        {
            GameOptions.Instance.ShowOptionsWindow();
            Globals.SetGUI(null);
        }
    }

    /// <summary>
    /// Shows the flag sprite for the saved language code on the config button and on the language
    /// image; any code other than DE, EN, ES or FR leaves both as they were.
    /// </summary>
    private void SetLanguageButton()
    {
        string optionVal = Globals.PlayerBinary.Language;
        if (optionVal == "DE")
        {
            ConfigLanguagesButton.GetComponentsInChildren<Image>()[1].sprite = SpriteDeutsch;
            LanguageImage.sprite = SpriteDeutsch;
        }
        else if (optionVal == "EN")
        {
            ConfigLanguagesButton.GetComponentsInChildren<Image>()[1].sprite = SpriteEnglish;
            LanguageImage.sprite = SpriteEnglish;
        }
        else if (optionVal == "ES")
        {
            ConfigLanguagesButton.GetComponentsInChildren<Image>()[1].sprite = SpriteEspanol;
            LanguageImage.sprite = SpriteEspanol;
        }
        else if (optionVal == "FR")
        {
            ConfigLanguagesButton.GetComponentsInChildren<Image>()[1].sprite = SpriteFrancais;
            LanguageImage.sprite = SpriteFrancais;
        }
    }

    public void QuitApp()
    {
        StartCoroutine(ShowConfirmationDialogQuit(_textQuestionQuit, _textYes, _textNo, ""));
    }

    /// <summary>
    /// Closes the options. A paused cutscene is resumed, with depth of field cleared and its parent
    /// shown again; a paused game gets its pause label back; outside the game, the previous panel
    /// returns.
    /// </summary>
    public void CloseConfig()
    {
        PlaySFX(SFXClick);
        if (State == States.CutScene && _isPaused)
        {
            _isPaused = false;
            Globals.SetDepthOfField(0, 0,0);
            CutsceneInGameManager.ParentInstance.gameObject.SetActive(true);
        }
        if (_isPaused)
        {
            LabelPaused.SetActive(true);
            LabelPausedNoJoystick.SetActive(false);
        }
        SetLanguageButton();
        if (State != States.Game)
        {
            Globals.SetGUI(Globals.LastPanel);
        }
        else
        {
            Globals.ExtrasPanel.SetActive(false);
        }
        // Clearing the selection leaves no button highlighted after the window closes.
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Children are gathered first and destroyed afterwards, so the transform is not enumerated
    /// while its children are being removed.
    /// </summary>
    public void ClearChilds(GameObject GOClear)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform child in GOClear.transform)
        {
            list.Add(child.gameObject);
        }
        list.ForEach(child => Destroy(child));
    }

    /// <summary>
    /// Builds a fan mesh in which every triangle shares vertex 0 and walks the other points from
    /// the end, so five points give (0,4,3), (0,3,2), (0,2,1). It needs at least three points for a
    /// triangle; two give an empty triangle list, and fewer make the array size negative, which
    /// throws.
    /// </summary>
    public static Mesh CreateMesh(Vector3[] nodePositions)
    {
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[nodePositions.Length + 0];
        for (int i = 0; i < nodePositions.Length; i++)
        {
            vertices[i] = nodePositions[i];
        }

        // UVs alternate between (0,0) on even and (1,1) on odd vertices.
        Vector2[] uv = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            if (i % 2 == 0)
            {
                uv[i] = new Vector2(0f, 0f);
            }
            else
            {
                uv[i] = new Vector2(1f, 1f);
            }
        }

        // create triangles from nodes
        int[] tris = new int[3 * (vertices.Length - 2)];    // 3 verts per triangle * num triangles
        int v0 = 0; int v1 = vertices.Length - 1; int v2 = vertices.Length - 2;
        for (int i = 0; i < tris.Length; i += 3)
        {
            tris[i] = v0;
            tris[i + 1] = v1;
            tris[i + 2] = v2;
            v1--;
            v2--;
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = tris;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        mesh.name = "MyMesh";
        return mesh;
    }

    /// <summary>
    /// Makes the language toggles act as a group when the German toggle, the first in the panel, is
    /// on: every toggle whose third Image found under it does not show the German sprite is
    /// switched off. Then the choice is saved, the GUI is retranslated, and on the first start
    /// panel the setup moves on to the second.
    /// </summary>
    public void DeutschClick()
    {
        if (Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>()[0].isOn)
        {
            foreach (Toggle toggle in Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>())
            {
                if (toggle.GetComponentsInChildren<Image>()[2].sprite != SpriteDeutsch)
                {
                    toggle.isOn = false;
                }
            }
        }
        PlaySFX(SFXClick);
        StartCoroutine(ShowHintFinger(CloseLanguagesButton, _textCloseLanguage));
        Globals.PlayerBinary.Language = "DE";
        Globals.SaveBinary();
        GUITranslator.Instance.UpdateGUI("DE");
        if (LanguageImage != null)
        {
            LanguageImage.sprite = SpriteDeutsch;
        }
        if (Globals.StartConfigPanel1.activeInHierarchy)
        {
            Globals.SetGUI(Globals.StartConfigPanel2);
        }
    }

    /// <summary>
    /// Same steps as DeutschClick for English, using the second toggle and the code EN.
    /// </summary>
    public void EnglishClick()
    {
        if (Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>()[1].isOn)
        {
            foreach (Toggle toggle in Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>())
            {
                if (toggle.GetComponentsInChildren<Image>()[2].sprite != SpriteEnglish)
                {
                    toggle.isOn = false;
                }
            }
        }
        PlaySFX(SFXClick);
        StartCoroutine(ShowHintFinger(CloseLanguagesButton, _textCloseLanguage));
        Globals.PlayerBinary.Language = "EN";
        Globals.SaveBinary();
        GUITranslator.Instance.UpdateGUI("EN");
        if (LanguageImage != null)
        {
            LanguageImage.sprite = SpriteEnglish;
        }
        if (Globals.StartConfigPanel1.activeInHierarchy)
        {
            Globals.SetGUI(Globals.StartConfigPanel2);
        }
    }

    /// <summary>
    /// Same steps as DeutschClick for Spanish, using the third toggle and the code ES.
    /// </summary>
    public void EspanolClick()
    {
        if (Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>()[2].isOn)
        {
            foreach (Toggle toggle in Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>())
            {
                if (toggle.GetComponentsInChildren<Image>()[2].sprite != SpriteEspanol)
                {
                    toggle.isOn = false;
                }
            }
        }
        PlaySFX(SFXClick);
        StartCoroutine(ShowHintFinger(CloseLanguagesButton, _textCloseLanguage));
        Globals.PlayerBinary.Language = "ES";
        Globals.SaveBinary();
        GUITranslator.Instance.UpdateGUI("ES");
        if (LanguageImage != null)
        {
            LanguageImage.sprite = SpriteEspanol;
        }
        if (Globals.StartConfigPanel1.activeInHierarchy)
        {
            Globals.SetGUI(Globals.StartConfigPanel2);
        }
    }

    /// <summary>
    /// Same steps as DeutschClick for French, using the fourth toggle and the code FR.
    /// </summary>
    public void FrancaisClick()
    {
        if (Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>()[3].isOn)
        {
            foreach (Toggle toggle in Globals.StartConfigPanel1.GetComponentsInChildren<Toggle>())
            {
                if (toggle.GetComponentsInChildren<Image>()[2].sprite != SpriteFrancais)
                {
                    toggle.isOn = false;
                }
            }
        }
        PlaySFX(SFXClick);
        StartCoroutine(ShowHintFinger(CloseLanguagesButton, _textCloseLanguage));
        Globals.PlayerBinary.Language = "FR";
        Globals.SaveBinary();
        GUITranslator.Instance.UpdateGUI("FR");
        if (LanguageImage != null)
        {
            LanguageImage.sprite = SpriteFrancais;
        }
        if (Globals.StartConfigPanel1.activeInHierarchy)
        {
            Globals.SetGUI(Globals.StartConfigPanel2);
        }
    }

    /// <summary>
    /// Only the click sound and the menu music change here; no panel is switched.
    /// </summary>
    public void CloseStatistic()
    {
        PlaySFX(SFXClick);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu, false);
    }

    /// <summary>
    /// Copies each direct child of source as a new child of target; the source children stay in
    /// place.
    /// </summary>
    public void AddChilds(GameObject target, GameObject source)
    {
        foreach (Transform child in source.transform)
        {
            Instantiate(child.gameObject, child.transform.localPosition, child.transform.localRotation, target.transform);
        }
    }

    /// <summary>
    /// Records one result on the online boards (when the AllowOnlineHigh option reads true in any
    /// letter case), on Steam and in the local tables, then saves. Arcade posts score under AR;
    /// story posts player one's OverallScore under OA and score under the level number. A second
    /// player, when present, is entered with the same score.
    /// </summary>
    private void AddHighScore(int currentLevelIndex, string pilotName, string shipName, bool twoPlayers, int score, int rating)
    {
        if (GameOptions.Instance.GetOptionValueByName("AllowOnlineHigh").ToLower() == "true")
        {
            if (Globals.GameMode == GameModes.Arcade)
            {
                // The board is carried in the name after '#', for example "Ace#AR"; difficulty -1,
                // 0 or 1 is cast to the same int.
                LeaderBoard.AddScore(pilotName + "#AR", score, (int)Globals.Difficulty, rating, shipName);
                if (Globals.HumanplayerCount > 1 && Globals.Players.Count > 1 && Globals.Players[1] != null)
                {
                    LeaderBoard.AddScore(Globals.Players[1].PilotName + "#AR", score, (int)Globals.Difficulty, (int)Globals.Players[1].Rating, Globals.Players[1].InitShipName);
                }
                // Steam receives the difficulty, the rating, today's year, month and day, and the
                // human player count as extra details.
                SteamLeaderboard.SubmitScoreArcade(score, new int[] { (int)Globals.Difficulty, rating, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Globals.HumanplayerCount });
            }
            else
            {
                LeaderBoard.AddScore(pilotName + "#OA", Globals.Players[0].OverallScore, (int)Globals.Difficulty, rating, shipName);
                if (Globals.HumanplayerCount > 1 && Globals.Players.Count > 1 && Globals.Players[1] != null)
                {
                    LeaderBoard.AddScore(Globals.Players[1].PilotName + "#OA", score, (int)Globals.Difficulty, (int)Globals.Players[1].Rating, Globals.Players[1].InitShipName);
                }
                SteamLeaderboard.SubmitScore(Globals.Players[0].OverallScore, new int[] { (int)Globals.Difficulty, rating, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Globals.HumanplayerCount });
                // Per-level board: with currentLevelIndex 3 the name becomes "Ace#3".
                LeaderBoard.AddScore(pilotName + "#" + currentLevelIndex, score, (int)Globals.Difficulty, rating, shipName);
                if (Globals.HumanplayerCount > 1 && Globals.Players.Count > 1 && Globals.Players[1] != null)
                {
                    LeaderBoard.AddScore(Globals.Players[1].PilotName + "#" + currentLevelIndex, score, (int)Globals.Difficulty, (int)Globals.Players[1].Rating, Globals.Players[1].InitShipName);
                }
            }
            // Fetches the boards just written back: AR in arcade, or OA and the level number in
            // story.
            StartCoroutine(FillScoreOnline(Globals.GameMode == GameModes.Arcade ? new[] { "AR" } : new[] { "OA", currentLevelIndex.ToString() }, pilotName));
        }

        // Local tables are checked or created before any local entry is added.
        CheckOrAddHighscoreTables();

        if (Globals.GameMode == GameModes.Arcade)
        {
            // Local table 1 holds arcade scores and table 0 overall story scores, while level n
            // goes to table n + 1, so level index 3 is stored in table 4.
            AddLocalHighScore(1, pilotName, score, (int)Globals.Difficulty, (int)Globals.Players[0].Rating, shipName, Globals.Players.Count > 1, false);
            if (Globals.HumanplayerCount > 1 && Globals.Players.Count > 1 && Globals.Players[1] != null)
            {
                AddLocalHighScore(1, Globals.Players[1].PilotName, score, (int)Globals.Difficulty, (int)Globals.Players[1].Rating, Globals.Players[1].InitShipName, Globals.Players.Count > 1, false);
            }
        }
        else
        {
            AddLocalHighScore(0, pilotName, Globals.Players[0].OverallScore, (int)Globals.Difficulty, (int)Globals.Players[0].Rating, shipName, Globals.Players.Count > 1, true);
            if (Globals.HumanplayerCount > 1 && Globals.Players.Count > 1 && Globals.Players[1] != null)
            {
                AddLocalHighScore(0, Globals.Players[1].PilotName, score, (int)Globals.Difficulty, (int)Globals.Players[1].Rating, Globals.Players[1].InitShipName, Globals.Players.Count > 1, false);
            }
            AddLocalHighScore(currentLevelIndex + 1, pilotName, score, (int)Globals.Difficulty, (int)Globals.Players[0].Rating, shipName, Globals.Players.Count > 1, false);
            if (Globals.HumanplayerCount > 1 && Globals.Players.Count > 1 && Globals.Players[1] != null)
            {
                AddLocalHighScore(currentLevelIndex + 1, Globals.Players[1].PilotName, score, (int)Globals.Difficulty, (int)Globals.Players[1].Rating, Globals.Players[1].InitShipName, Globals.Players.Count > 1, false);
            }

        }
        // Both saves come last, so every table change above is written.
        Globals.SaveBinary();
        Globals.SaveGame();
    }
}
