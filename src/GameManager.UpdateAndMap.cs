/*
 * Handles the game manager's work each frame and builds the overview map screen. Update runs its
 * steps in a fixed order: joystick menu control, a forced pause when a joystick-driven player has
 * no joystick, a delayed GUI rearrange after the window width changes, blink colours, the
 * step-by-step mission statistics count-up, timed menu background switching, and keyboard handling
 * in which X, Space and Escape change the pause and panel state. ShowMap removes the objects from
 * the previous scene (hangar models, player ships, space scene) and sets State to Map. It then
 * calls FillOverviewMapPanel to label the map buttons and decides which buttons blink and which
 * spoken hint plays. SetEnviro and SetPlayerHUD are shared helpers called from these paths.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Assets.Scripts;
using Enviro;
using static Enviro.EnviroEnvironment;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Unity calls this once per frame. Several branches return early (X on an uninitialised first
    /// level, and Escape on a handled panel), so everything after them is skipped for that frame;
    /// new work that must run every frame belongs above those returns.
    /// </summary>
    void Update()
    {
        if (_doPublish)
        {
            // Joystick menu control only runs outside gameplay or while the hint/pause panel is
            // visible; the joystick name is logged once, because _joystickLogged is never cleared
            // here.
            if (Globals.UseJoystickLikeMouse && Joystick.current != null)
            {
                if (State != States.Game || Globals.HintWithPausePanel.activeInHierarchy)
                {
                    if (!_joystickLogged)
                    {
                        _joystickLogged = true;
                        Debug.LogError("Current Joystick found, name: " + Joystick.current.displayName);
                    }
                    ControlJoyStickMenu(false);
                }
            }
        }
        if (State == States.Game)
        {
            // With no joystick connected, a player whose InputIndex is above 1 forces a pause.
            // This check runs again every frame, so the pause, timeScale 0 and the no-joystick
            // label are reapplied until a joystick appears or State leaves Game, for example
            // through X.
            if (Joystick.current == null)
            {
                if ((Globals.Player != null && Globals.Players[0].InputIndex > 1)
                || (Globals.Players.Count == 2 && Globals.Player2 != null && Globals.Players[1].InputIndex > 1))
                {
                    _isPaused = true;
                    ConfigButton.gameObject.SetActive(true);
                    LabelPaused.gameObject.SetActive(true);
                    LabelPausedNoJoystick.SetActive(true);
                    // Index 1 picks the second Text component under LabelPaused, so that label
                    // needs at least two Text children.
                    LabelPaused.GetComponentsInChildren<Text>()[1].text = GUITranslator.Instance.GetLocalisedText("_ESCContinue");
                    LabelPausedNoJoystick.GetComponent<Text>().text = GUITranslator.Instance.GetLocalisedText("_NoJoystick");
                    Time.timeScale = 0;
                }
            }
        }

        if (Globals.ShowFPS)
            FPSText.text = "FPS: " + (Instance.FPSCounter.m_CurrentFps).ToString();

        // Only a width change starts the resize wait; a change in height alone does not lead to a
        // rearrange.
        if (Screen.width != _screenWidth)
        {
            _updateCounter = 0;
            _screenStartedResizing = true;
            _screenWidth = Screen.width;
        }

        // Each width change resets the counter, so RearrangeGui runs only after the width has
        // stayed the same for _numberOfUpdatesToRunXFunction updates. For example, with a value of
        // 5, dragging a window edge for 30 frames gives one rearrange, 5 frames after the drag
        // stops.
        if (_screenStartedResizing) _updateCounter++;
        if (_updateCounter >= _numberOfUpdatesToRunXFunction && _screenStartedResizing)
        {
            _screenStartedResizing = false;
            _updateCounter = 0;
            // RearrangeGui receives the previous size; _oldWidth and _oldHeight are updated only
            // afterwards, so the call sees both the old size and the current Screen size.
            RearrangeGui(_oldWidth, _oldHeight);
            Debug.LogError(string.Format("Resize GUI from {0}x{1} to {2}x{3}", _oldWidth, _oldHeight, Screen.width, Screen.height));
            _oldWidth = Screen.width;
            _oldHeight = Screen.height;
        }

        // Animations, blinking
        var a = Mathf.Abs(Mathf.Cos(Time.realtimeSinceStartup));
        BlinkRed = new Color(a, 0, 0);
        BlinkYellow = new Color(a, a, 0);
        // Time.deltaTime is scaled time, so this accumulator stops growing while timeScale is 0,
        // and the statistics count-up below stops with it.
        _dateUpdated += Time.deltaTime;

        if (Globals.LevelIndex > 0)
        {
            if (Completed)
            {
                // Mission-complete count-up: at most one counter advances per 0.1 s, checked in
                // the order asteroids, enemies, structures, boss, with a beep for each step. With
                // TempAsteroidsDestroyed = 3 and the label at "0", three ticks show 1, 2 and 3
                // before enemies start. Once no counter is behind, _updateStatics is cleared and
                // the count-up ends. Labels are parsed with Convert.ToInt16, so their values must
                // fit in a short.
                if (_updateStatics && _dateUpdated > 0.1f)
                {
                    _dateUpdated = 0;
                    if (Globals.Players[0].TempAsteroidsDestroyed > 0
                        && Globals.Players[0].TempAsteroidsDestroyed > Convert.ToInt16(MissionAsteroidsNo.text ?? "0"))
                    {
                        PlaySFX(SFXCounterBeep);
                        MissionAsteroidsNo.text = (Convert.ToInt16(MissionAsteroidsNo.text) + 1).ToString();
                    }
                    else if (Globals.Players[0].TempEnemiesDestroyed > 0
                        && Globals.Players[0].TempEnemiesDestroyed > Convert.ToInt16(MissionEnemiesNo.text ?? "0"))
                    {
                        PlaySFX(SFXCounterBeep);
                        MissionEnemiesNo.text = (Convert.ToInt16(MissionEnemiesNo.text) + 1).ToString();
                    }
                    else if (Globals.Players[0].TempStructDestroyed > 0
                        && Globals.Players[0].TempStructDestroyed > Convert.ToInt16(MissionStructuresNo.text ?? "0"))
                    {
                        PlaySFX(SFXCounterBeep);
                        MissionStructuresNo.text = (Convert.ToInt16(MissionStructuresNo.text) + 1).ToString();
                    }
                    else if (Globals.Players[0].TempBossDestroyed > 0
                        && Globals.Players[0].TempBossDestroyed > Convert.ToInt16(MissionBossNo.text ?? "0"))
                    {
                        PlaySFX(SFXCounterBeep);
                        MissionBossNo.text = (Convert.ToInt16(MissionBossNo.text) + 1).ToString();
                    }
                    else
                    {
                        _updateStatics = false;
                    }
                }
            }
        }

        if ((State == States.Menu || State == States.MenuGame))
        {
            // In MenuGame the camera measurement is retried every frame until Measure returns
            // true; _measured then stops further attempts.
            if (State == States.MenuGame && !_measured)
            {
                if (CameraController.Instance.Measure(false))
                {
                    _measured = true;
                }
            }

            // The wall clock (DateTime.Now) is used, so the 16-second background rotation keeps
            // running when timeScale is 0. SwitchMenuScene resets the timestamp.
            if (DateTime.Now - _dateLastBackground > TimeSpan.FromSeconds(16))
            {
                SwitchMenuScene();
            }
        }

        // X while paused abandons the mission. It clears the pause UI and energy alerts, sets
        // State to Menu, calls MissionFailed, and restores OriginalTimeScale before choosing where
        // to go next.
        if (Keyboard.current[Key.X].wasPressedThisFrame && _isPaused)
        {
            _isPaused = false;
            Globals.SetDepthOfField(0, 0, 0);
            Globals.PlayerHUDLeft.StopEnergyAlert();
            Globals.PlayerHUDRight.StopEnergyAlert();
            Globals.HintWithPausePanel.SetActive(false);
            Globals.SetDepthOfField(20, 2, 40);
            Cursor.visible = false;
            CameraController.Instance.StopFlyIn();
            LabelPaused.SetActive(false);
            LabelPausedNoJoystick.SetActive(false);
            State = States.Menu;
            MissionFailed();
            Time.timeScale = OriginalTimeScale;
            Globals.SlowTicks = 0;
            // Arcade goes back to the start with a new menu background. Other modes either restart
            // the opening cutscene of the first level or return to the map.
            if (Globals.GameMode == GameModes.Arcade)
            {
                ClearPlayerStuff();
                BackToStart();
                SwitchMenuScene();
            }
            else
            {
                // On LevelIndex 0 with an uninitialised first player, the game is saved, both
                // player objects are dropped, and the cutscene for level 1 (LevelIndex + 1)
                // starts. The return ends this frame's Update here.
                if (Globals.LevelIndex == 0 && !Globals.Players[0].Initialized)
                {
                    ClearPlayerStuff();
                    Globals.SaveGame();
                    Globals.Player = null;
                    Globals.Player2 = null;
                    CutsceneInGameManager.Instance.StartCutScene(Globals.LevelIndex + 1);
                    CutsceneInGameManager.Instance.Init(Globals.LevelIndex + 1, true, true, false, null);
                    return;
                }
                else
                {
                    if (Globals.GameMode != GameModes.Arcade)
                    {
                        CutsceneInGameManager.Instance.BlendOut(false, false, true);
                        ShowMap(false);
                    }
                }
            }
        }

        // Space resumes only from the in-game pause. The HUD comes back only if it was visible
        // when the pause began, as recorded in _isLeftHudVsisble.
        if (Keyboard.current[Key.Space].wasPressedThisFrame && _isPaused && State == States.Game)
        {
            Cursor.visible = false;
            ConfigButton.gameObject.SetActive(false);
            SetPause(false);
            Globals.HintWithPausePanel.SetActive(false);
            Cursor.visible = false;
            if (_isLeftHudVsisble)
            {
                SetPlayerHUD(true);
            }
            TranslateGui(true);
            // This reads _isPaused after SetPause(false), so the label follows whatever state
            // SetPause leaves.
            LabelPaused.SetActive(_isPaused);
            LabelPausedNoJoystick.SetActive(false);
        }
        // Escape checks the panels in this priority order, closes the first one that is open and
        // returns. Only when none of them is open does it toggle the pause during gameplay.
        if (Keyboard.current[Key.Escape].wasPressedThisFrame)
        {
            if (Globals.MissionCompletedPanel.activeInHierarchy)
            {
                CutsceneInGameManager.Instance.BlendOut(false, false, false);
                EndLevel();
                return;
            }
            if (Globals.OverviewMapPanel.activeInHierarchy)
            {
                Globals.OverviewMapPanel.SetActive(false);
                Globals.QuestOfDayPanel.SetActive(false);
                CloseHelp();
                Globals.ExtrasPanel.SetActive(true);
                TranslateGui(true);
                return;
            }
            if (Globals.GameOverPanel.activeInHierarchy)
            {
                CutsceneInGameManager.Instance.BlendOut(false, false, false);
                MissionFailed();
                return;
            }
            // When paused, closing options restores no panel; when not paused, the last panel
            // recorded in Globals is shown again.
            if (OptionsWindow.activeInHierarchy)
            {
                GameOptions.Instance.HideOptionsWindow();
                if (!_isPaused)
                {
                    Globals.SetGUI(Globals.LastPanel);
                }
                return;
            }
            if (Globals.ExtrasPanel.activeInHierarchy)
            {
                CloseConfig();
                RefreshPauseLabel();
                return;
            }
            if (State == States.Game)
            {
                // Pausing records whether the left HUD was visible before hiding the HUDs, so
                // unpausing brings them back only in that case.
                _isPaused = !_isPaused;
                if (_isPaused)
                {
                    Cursor.visible = true;
                    Globals.SetDepthOfField(5, 2, 40);
                    ConfigButton.gameObject.SetActive(true);
                    _isLeftHudVsisble = Globals.PlayerHUDLeftPanel.activeInHierarchy;
                    SetPlayerHUD(false);
                    CutsceneInGameManager.Instance.SubtitleNameLeft.transform.parent.gameObject.SetActive(false);
                    Time.timeScale = 0;
                }
                else
                {
                    Cursor.visible = false;
                    Globals.SetDepthOfField(0, 0, 0);
                    Globals.HintWithPausePanel.SetActive(false);
                    Cursor.visible = false;
                    ConfigButton.gameObject.SetActive(false);
                    // Unpausing restores OriginalTimeScale rather than 1 and resets SlowTicks.
                    Time.timeScale = OriginalTimeScale;
                    Globals.SlowTicks = 0;
                    if (_isLeftHudVsisble)
                    {
                        SetPlayerHUD(true);
                    }
                }
                TranslateGui(true);
                LabelPaused.SetActive(_isPaused);
                LabelPausedNoJoystick.SetActive(false);
            }
        }
        else
        {
            // The U and T keys are only read on frames where Escape was not pressed. U toggles the
            // whole main canvas when canScreenshot is set.
            if (Keyboard.current[Key.U].wasPressedThisFrame && canScreenshot)
            {
                MainCanvas.enabled = !MainCanvas.enabled;
                return;
            }
            // The unbraced if contains the Story check. With canCheat set, T during Story gameplay
            // spawns enemy 42 with a TreasureShip pattern and two of enemy 43 with TreasureGuard
            // patterns.
            if (canCheat && Keyboard.current[Key.T].wasPressedThisFrame && State == States.Game)
                if (Globals.GameMode == GameModes.Story)
                {
                    // Side-scroller positions use ZMax on the y axis, one unit inside each edge.
                    // Top-down positions use XMax on the x axis, two units inside, so the spawn
                    // points follow the playfield bounds in Globals.
                    if (Globals.IsSideScroller)
                    {
                        GalaxySpawner.Instance.InstantiateStaticEnemy(42, new Vector3(0, -Globals.ZMax+1, 3), new Vector3(0, 180, 0), new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.TreasureShip } });
                        GalaxySpawner.Instance.InstantiateStaticEnemy(43, new Vector3(0, -Globals.ZMax + 1, -4), new Vector3(0, 180, 0), new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.TreasureGuard } });
                        GalaxySpawner.Instance.InstantiateStaticEnemy(43, new Vector3(0, Globals.ZMax - 1, -4), new Vector3(0, 180, 0), new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.TreasureGuard } });
                    }
                    else
                    {
                        GalaxySpawner.Instance.InstantiateStaticEnemy(42, new Vector3(-Globals.XMax + 2, 0, 5.5f), new Vector3(0, 180, 0), new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.TreasureShip } });
                        GalaxySpawner.Instance.InstantiateStaticEnemy(43, new Vector3(-Globals.XMax + 2, 0, -2.5f), new Vector3(0, 180, 0), new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.TreasureGuard } });
                        GalaxySpawner.Instance.InstantiateStaticEnemy(43, new Vector3(Globals.XMax - 2, 0, -2.5f), new Vector3(0, 180, 0), new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.TreasureGuard } });
                    }
                        
                }
        }
    }
    /// <summary>
    /// The 16-second timer is reset before SwitchBackground picks a new menu scene, so calls made
    /// from elsewhere also delay the next automatic switch.
    /// </summary>
    private void SwitchMenuScene()
    {
        _dateLastBackground = DateTime.Now;
        SwitchBackground(null, null, true, null, false, false, false, false, 0, null, true);

    }
    /// <summary>
    /// The left HUD panel toggles for player one. The right panel toggles only when there is more
    /// than one player and Player2 exists. ShowWeaponsAndMaterials(true) is called even when
    /// hiding.
    /// </summary>
    public void SetPlayerHUD(bool activate)
    {
        Globals.PlayerHUDLeftPanel.SetActive(activate);
        Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(true);
        if (Globals.Players.Count > 1 && Globals.Player2 != null)
        {
            Globals.PlayerHUDRightPanel.SetActive(activate);
            Globals.PlayerHUDRight.ShowWeaponsAndMaterials(true);
        }
    }
    /// <summary>
    /// Switches to the overview map. playWelcome only permits a random greeting when no hint speech
    /// was chosen. Exceptions are logged and not rethrown, so the steps after the call that threw
    /// do not run.
    /// </summary>
    public void ShowMap(bool playWelcome)
    {
        try
        {
            Globals.SetDepthOfField(20, 0.75f, 40);
            // Environment effects are turned off; with enable false, SetEnviro ignores the weather
            // and season arguments.
            SetEnviro(false, EnviroClearSky, Seasons.Summer, 2, 0, 0, 0);
            SpaceManager.instance.SetWater(false, false);

            ButtonPlayMission.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);

            Globals.TitlePanel.SetActive(false);
            Globals.LogoPanel.SetActive(false);

            Instance.SineWave.enabled = false;

            if (GlobalsPostProcess != null)
            {
                GlobalsPostProcess.enabled = true;
            }

            ConfigButton.gameObject.SetActive(false);

            ShipPartViewer.instance.RefreshView(false);

            if ((BossHUD != null)) BossHUD.SetActive(false);

            State = States.Map;
            CutsceneInGameManager.Instance.HintLeft.transform.parent.gameObject.SetActive(false);
            CutsceneInGameManager.Instance.HintRight.transform.parent.gameObject.SetActive(false);


            // The null checks let ShowMap run when any hangar model or player ship was never
            // created or is already gone.
            if (HangarMenuGO != null) Destroy(HangarMenuGO);
            if (HangarHumanShip != null) Destroy(HangarHumanShip);
            if (HangarHumanShip2 != null) Destroy(HangarHumanShip2);

            CutsceneInGameManager.Instance.gameObject?.SetActive(false);

            OverviewMapGO?.SetActive(true);
            OverviewMapGO?.GetComponent<Navigator>().Init();
            SpaceManager.instance.HideBackgrounds();

            CameraManager.SetMapCam();
            Cursor.visible = true;
            if (Globals.Player != null)
                Destroy(Globals.Player);
            if (Globals.Player2 != null)
                Destroy(Globals.Player2);
            // Reset runs while SpaceManagerGO is still active; the object is deactivated further
            // down.
            SpaceManagerGO.GetComponent<SpaceManager>().Reset();

            Globals.PlayerInfoPanel.SetActive(false);

            // The switch-player button appears only when there are at least two players.
            SwitchPlayerButton.gameObject.SetActive(Globals.Players != null && Globals.Players.Count > 1);

            Globals.SetGUI(Globals.OverviewMapPanel);

            // This runs after SetGUI has selected the map panel and fills in that panel's button
            // labels.
            FillOverviewMapPanel();

            Globals.PlayerHUDLeftPanel.SetActive(false);
            Globals.PlayerHUDRightPanel.SetActive(false);

            CutsceneInGameManager.Instance.QuitEndStop();

            SpaceManagerGO.SetActive(false);
            if (PlanetGO != null)
                PlanetGO.SetActive(false);

            OverviewMapGO?.GetComponent<Navigator>().RefreshAll();
            // The music restarts only when the menu clip is not already loaded, so returning to
            // the map does not start it from the beginning again.
            if (MusicPlayerManager.instance.MusixSource.clip != MusicPlayerManager.instance.MusicMenu) 
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu);
            // The map toggles copy player one's stored choices; ToggleSidescroller2 and
            // ToggleTopDown2 are always set to opposite values.
            if (Globals.Players != null && Globals.Players.Count > 0)
            {
                ToggleSidescroller2.isOn = Globals.Players[0].SideScroller;
                ToggleTopDown2.isOn = !Globals.Players[0].SideScroller;
                ToggleRandomize2.isOn = Globals.Players[0].RandomGameplay;
                ToggleRetro.isOn = Globals.Players[0].AscIIRetro;
                ToggleRetroStart.isOn = Globals.Players[0].AscIIRetro;
            }
            // upgradedship lets at most one ship-related speech play per visit: the first matching
            // condition among upgrade, modify and collect resources takes it. The station speech
            // below neither checks nor sets it.
            bool upgradedship = false;
            // Upgrade hint: one clause is enough. It can be part 601 or 101 still at level 0 with
            // enough metal and plasma, or a missing body, wings or engine whose first catalogue
            // entry is affordable. Resources are read from player one, while parts are read from
            // ConfigurePlayerIndex.
            if ((Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(601)
                    && Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, 601) == 0
                    && Globals.Players[0].Metal >= 4
                    && Globals.Players[0].Plasma >= 4)
                    || ((Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(101))
                    && Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, 101) == 0
                    && Globals.Players[0].Metal >= 8
                    && Globals.Players[0].Plasma >= 2)
                    || (!PlayerCreator.instance.ContainsBody(Globals.ConfigurePlayerIndex)
                    && Globals.Players[0].Metal >= PlayerCreator.instance.Bodies[0].CostMetal
                    && Globals.Players[0].Plasma >= PlayerCreator.instance.Bodies[0].CostPlasma)
                    || (!PlayerCreator.instance.ContainsWings(Globals.ConfigurePlayerIndex, false)
                    && Globals.Players[0].Metal >= PlayerCreator.instance.WingsLeft[0].CostMetal
                    && Globals.Players[0].Plasma >= PlayerCreator.instance.WingsLeft[0].CostPlasma)
                    || (!PlayerCreator.instance.ContainsEngine(Globals.ConfigurePlayerIndex)
                    && Globals.Players[0].Metal >= PlayerCreator.instance.Engines[0].CostMetal
                    && Globals.Players[0].Iridium >= PlayerCreator.instance.Bodies[0].CostIridium)
                    )
            {
                ButtonFactory.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                PlaySpeech("KI-UpgradeYourShip", -1);
                upgradedship = true;
            }
            // Station hint: any facility level still at 0 with its resource threshold met, for
            // example Metal 10, Plasma 20 and Admantium 1 with LevelHangar 0. Because && binds
            // tighter than ||, each line forms one complete clause.
            if (Globals.Players[Globals.ConfigurePlayerIndex].LevelHangar == 0 && Globals.Players[0].Metal >= 10 && Globals.Players[0].Plasma >= 20 && Globals.Players[0].Admantium >= 1
                || (Globals.Players[Globals.ConfigurePlayerIndex].LevelWeapons == 0 && Globals.Players[0].Metal >= 10 && Globals.Players[0].Plasma >= 10 && Globals.Players[0].Admantium >= 2)
                || (Globals.Players[Globals.ConfigurePlayerIndex].LevelEnhanceparts == 0 && Globals.Players[0].Metal >= 8 && Globals.Players[0].Plasma >= 8 && Globals.Players[0].Admantium >= 16)
                || (Globals.Players[Globals.ConfigurePlayerIndex].LevelLandplat == 0 && Globals.Players[0].Metal >= 20 && Globals.Players[0].Plasma >= 5))
            {
                ButtonAbilities.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                PlaySpeech("KI-UpgradeOurStation", -1);
            }
            // Module hint by score tier: a score of at least 5000 with no modules, or a reached
            // tier (25000, 50000, 100000, 250000) whose slot 1–4 exists and holds a value below 1.
            // For example, a score of 30000 with Modules [1, 0] matches the 25000 tier.
            if ((Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 5000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count == 0)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 25000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 1 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 50000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 2 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 100000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 3 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 250000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 4 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] < 1)
                 )
            {
                ButtonSettings.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                if (!upgradedship)
                {
                    PlaySpeech("KI-ModifyYourShip", -1);
                    upgradedship = true;
                }
            }
            else if (Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 0)
            {
                // This covers slot 0, which the first test never reads. A score of 6000 with
                // Modules [0] fails every clause above but matches here.
                if ((Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 5000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[0] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 25000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 1 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 50000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 2 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 100000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 3 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] < 1)
                || (Globals.Players[Globals.ConfigurePlayerIndex].OverallScore >= 250000 && Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 4 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] < 1)
                )
                {
                    ButtonSettings.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                    if (!upgradedship)
                    {
                        PlaySpeech("KI-ModifyYourShip", -1);
                        upgradedship = true;
                    }
                }
            }
            // Fallback speech when no other ship hint played and player one's last level was not
            // successful.
            if (!upgradedship && !Globals.Players[0].LevelSuccessful)
            {
                PlaySpeech("KI-CollectResources", -1);
                upgradedship = true;
            }
            // The first map visit shows help and sets SpeechPlayed[0]; random greetings only come
            // on later visits.
            if (!SpeechPlayed[0])
            {
                ShowHelp(0, 3);
                SpeechPlayed[0] = true;
            }
            else if (playWelcome && !upgradedship)
            {
                // Integer Range excludes the upper bound, so s is 0–4. Values 1 and 4 both pick
                // HelloAgain, making it twice as likely as each other greeting.
                var s = UnityEngine.Random.Range(0, 5);
                if (s == 0) PlaySpeech("KI-Welcome", -1);
                else if (s == 1) PlaySpeech("KI-HelloAgain", -1);
                else if (s == 2) PlaySpeech("KI-NiceToSeeYou", -1);
                else if (s == 3) PlaySpeech("KI-WhatsNext", -1);
                else if (s == 4) PlaySpeech("KI-HelloAgain", -1);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in StartMap: " + ex);
        }
    }
    /// <summary>
    /// Turns Enviro on or off for a scene, and disables Enviro audio in both cases. Turning off
    /// disables the renderer, clouds and fog and sets the clock to hour 0, leaving weather and
    /// season alone. Turning on sets the given season with automatic season change off.
    /// </summary>
    public void SetEnviro(bool enable, EnviroWeatherType weather, Seasons season = Seasons.Summer, int hour = 6, float fogDensity = 0.5f, float fogDensity2 = 0.5f, float fogMaxOpacity = 0.1f)
    {
        if (enable)
        {
            EnviroManager.instance.Audio.Disable();
            Camera.main.gameObject.GetComponent<EnviroRenderer>().enabled = true;
            EnviroManager.instance.Environment.Settings.changeSeason = false;
            EnviroManager.instance.Environment.ChangeSeason(season);

            SetQualityEnviro();
            EnviroManager.instance.Weather.ChangeWeatherInstant(weather);
            // Level 6 in side-scroller mode replaces the requested hour with 11.
            if (Globals.LevelIndex == 6 && Globals.IsSideScroller) EnviroManager.instance.Time.SetDateTime(0, 0, 11, 1, 6, 2077);
            else EnviroManager.instance.Time.SetDateTime(0, 0, hour, 1, 6, 2077);

            // The fog parameters come from the arguments; their defaults are 0.5, 0.5 and 0.1.
            EnviroManager.instance.Fog.Settings.fogDensity = fogDensity;
            EnviroManager.instance.Fog.Settings.fogDensity2 = fogDensity2;
            EnviroManager.instance.Fog.Settings.fogMaxOpacity = fogMaxOpacity;
        }
        else
        {
            EnviroManager.instance.Audio.Disable();
            Camera.main.gameObject.GetComponent<EnviroRenderer>().enabled = false;
            EnviroManager.instance.Time.SetDateTime(0, 0, 0, 1, 6, 2077);
            EnviroManager.instance.VolumetricClouds.settingsQuality.volumetricClouds = false;
            EnviroManager.instance.VolumetricClouds.settingsGlobal.dualLayer = false;
            EnviroManager.instance.FlatClouds.settings.useCirrusClouds = false;
            EnviroManager.instance.FlatClouds.settings.useFlatClouds = false;
            EnviroManager.instance.Fog.Settings.fog = false;
            EnviroManager.instance.Environment.Settings.changeSeason = false;
        }
    }



    /// <summary>
    /// Opens the map without a welcome greeting, the same as calling ShowMap(false).
    /// </summary>
    public void StartMap()
    {
        ShowMap(false);
    }





    /// <summary>
    /// Labels the factory and abilities buttons and refreshes the daily quests. It does nothing
    /// when there are no players, and exceptions are only logged.
    /// </summary>
    void FillOverviewMapPanel()
    {
        try
        {
            if (Globals.Players != null && Globals.Players.Count > 0)
            {
                // && binds tighter than ||, giving three tiers: Metal ≥ 4 with no parts; Metal ≥ 6
                // and Plasma ≥ 1 with fewer than two parts; Metal ≥ 8 and Plasma ≥ 2 with fewer
                // than three. For example, Metal 7, Plasma 1 and one owned part match the second
                // tier, so the factory button blinks.
                if (((Globals.Players[0].Metal >= 4))
                    && Globals.Players[0].PartsOwned.Count < 1
                    || ((Globals.Players[0].Metal >= 6) && (Globals.Players[0].Plasma >= 1))
                    && Globals.Players[0].PartsOwned.Count < 2
                    || ((Globals.Players[0].Metal >= 8) && (Globals.Players[0].Plasma >= 2))
                    && Globals.Players[0].PartsOwned.Count < 3
                    )
                    ButtonFactory.GetComponent<BlinkUI>().StartBlinking(10);
                if (Globals.Players[0].PartsOwned == null || Globals.Players[0].PartsOwned.Count == 0)
                {
                    ButtonFactory.GetComponentInChildren<Text>().text = GUITranslator.Instance.GetLocalisedText("_VisitPartsFactory");
                }
                else
                {
                    // Ship stats are recalculated before Rating is read, so the label shows the
                    // current configuration. F1 gives one decimal: 3.46 becomes "3.5".
                    Globals.CalcPlayerShip(Globals.ConfigurePlayerIndex);
                    ButtonFactory.GetComponentInChildren<Text>().text = GUITranslator.Instance.GetLocalisedText("_VisitPartsFactory") + "\n" + GUITranslator.Instance.GetLocalisedText("_YourRating") + " " + Globals.Players[Globals.ConfigurePlayerIndex].Rating.ToString("F1");
                }

                // Sum of player one's four facility levels; levels 1, 2, 0 and 1 show "4:/8".
                ButtonAbilities.GetComponentInChildren<Text>().text = GUITranslator.Instance.GetLocalisedText("_AbilitiesMore") + $"\n{GUITranslator.Instance.GetLocalisedText("_Improvements")} {Globals.Players[0].LevelLandplat + Globals.Players[0].LevelHangar + Globals.Players[0].LevelEnhanceparts + Globals.Players[0].LevelWeapons}:/8";
                // Quest completion dates are checked before the quest lists are filled and the
                // quest of the day is chosen.
                Globals.CheckQuestDoneDates();
                Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().FillQuests();
                Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().GetQuestOfTheDay();
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in FillOverviewMapPanel: " + ex.ToString());
        }
    }
}
