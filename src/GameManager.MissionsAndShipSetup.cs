/*
 * Runs the end-of-mission flow, the hangar and ship screens, pilot and control selection,
 * view-mode toggles and the hangar camera's hover focus for the game manager. MissionCompleted
 * scores the run through CheckLevelQuests, unlocks planets, banks both players' temporary haul
 * into player 0 and fills the success panel; EndLevel then starts the next cutscene. MissionFailed
 * and FillGameOverPanel share the _failed counter, which picks the game-over hint. Most state
 * lives in Globals (Players, LevelIndex, panels), with the pilot gimmick counters and the pause
 * flag held in fields. For LevelIndex above zero the finished planet is Planets[LevelIndex - 1].
 */
using Assets.Scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

//the gamemanager contets pretty much all game specific parameters
public partial class GameManager : MonoBehaviour {
    /// <summary>
    /// Ends a won mission. The order matters: quest bonuses are added to CurrentScore before the
    /// completion bonus and the hiscore check, and the resources are banked before the save. When
    /// LevelIndex is 0, no planet is marked finished, nothing is banked, and the method goes
    /// straight to a cutscene instead of the completed panel.
    /// </summary>
    internal void MissionCompleted() {
        // Hides the result rows at once and brings them back one by one while the rest of this
        // method fills them in.
        HideAndActivateCompleted();
        Globals.PlayerHUDLeft.StopEnergyAlert();
        Globals.PlayerHUDRight.StopEnergyAlert();
        if (Globals.LevelIndex > 0) {
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareMissionCompleted, true);
        }
        Completed = true;
        if (Globals.LevelIndex > 0) {
            Globals.Players[0].LevelSuccessful = true;
        }
        Globals.RemoveAllEnemies();
        // Must run before the completion bonus below, because it adds its own bonuses to player
        // 0's CurrentScore and sets the key and special flags on the planet.
        CheckLevelQuests();
        int correctHighscore = Globals.Players[0].CurrentScore;
        if (Globals.Players != null && Globals.Players.Count > 0) {
            if (Globals.Players.Count == 2) {
                correctHighscore = Mathf.Max(correctHighscore, Globals.Players[1].CurrentScore);
            }
            // Planets[LevelIndex] is the planet after the one just finished (Planets[LevelIndex -
            // 1]). Example: LevelIndex 3, ten planets, LevelMax 10 makes Planets[3] and Planets[4]
            // playable.
            if (Globals.LevelIndex < Globals.Players[0].Planets.Count) {
                Globals.Players[0].Planets[Globals.LevelIndex].IsFreeToPlay = true;
                if (Globals.LevelIndex + 1 < Globals.Players[0].Planets.Count && Globals.LevelIndex > 0 &&
                    Globals.LevelIndex + 1 < Globals.LevelMax) {
                    Globals.Players[0].Planets[Globals.LevelIndex + 1].IsFreeToPlay = true;
                }
            }

            // All three slots start hidden, so for LevelIndex 0 the success panel shows no
            // resources.
            SuccessResourceImage1.gameObject.SetActive(false);
            SuccessResourceImage2.gameObject.SetActive(false);
            SuccessResourceImage3.gameObject.SetActive(false);

            if (Globals.LevelIndex > 0) {
                SuccessSecretKeyImage.GetComponentInChildren<Text>().text =
                    Globals.PlayerHUDLeft.SecretKeyImage.GetComponentInChildren<Text>().text;
                SuccessSecretKeyImage.GetComponentInChildren<Image>().sprite =
                    Globals.PlayerHUDLeft.SecretKeyImage.GetComponentInChildren<Image>().sprite;

                // Each slot copies the left HUD's visibility, count text and icon, so the panel
                // shows what the HUD showed at the end.
                SuccessResourceImage1.gameObject.SetActive(Globals.PlayerHUDLeft.ResourceImage1.IsActive());
                SuccessResourceImage1.GetComponentInChildren<Text>().text =
                    Globals.PlayerHUDLeft.ResourceImage1.GetComponentInChildren<Text>().text;
                SuccessResourceImage1.GetComponentInChildren<Image>().sprite =
                    Globals.PlayerHUDLeft.ResourceImage1.GetComponentInChildren<Image>().sprite;
                SuccessResourceImage2.gameObject.SetActive(Globals.PlayerHUDLeft.ResourceImage2.IsActive());
                SuccessResourceImage2.GetComponentInChildren<Text>().text =
                    Globals.PlayerHUDLeft.ResourceImage2.GetComponentInChildren<Text>().text;
                SuccessResourceImage2.GetComponentInChildren<Image>().sprite =
                    Globals.PlayerHUDLeft.ResourceImage2.GetComponentInChildren<Image>().sprite;
                SuccessResourceImage3.gameObject.SetActive(Globals.PlayerHUDLeft.ResourceImage3.IsActive());
                SuccessResourceImage3.GetComponentInChildren<Text>().text =
                    Globals.PlayerHUDLeft.ResourceImage3.GetComponentInChildren<Text>().text;
                SuccessResourceImage3.GetComponentInChildren<Image>().sprite =
                    Globals.PlayerHUDLeft.ResourceImage3.GetComponentInChildren<Image>().sprite;
                Globals.Players[0].Planets[Globals.LevelIndex - 1].HasFinished = true;
                // Counts as a two-player finish if a second player object exists or more than one
                // human player is set.
                if (Globals.Players.Count > 1 || Globals.HumanplayerCount > 1) {
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].HasFinishedWith2 = true;
                }
                // Each completion cuts the planet's loot factor by 5%, with a floor of 0.25.
                // Starting from 1.0: 0.95, 0.9025, and so on. The 27th completion leaves about
                // 0.2503, and the 28th would give 0.2378, so it is clamped to 0.25.
                Globals.Players[0].Planets[Globals.LevelIndex - 1].LootFactor = Mathf.Max(0.25f,
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].LootFactor * 0.95f);
                ToggleFinished.isOn = true;
                // Completion bonus is 100 × DifficultyFactor, truncated: a factor of 1.5 gives 150
                // and 0.333 gives 33. The same number is shown in BonusCompletedText.
                Globals.Players[0].CurrentScore += (int)(100f*Globals.DifficultyFactor);
                BonusCompletedImage.sprite = SpriteBonus;
                BonusCompletedText.text = ((int)(100f * Globals.DifficultyFactor)).ToString();
                AchievmentsTrophiesHelper.CheckUnlock(false, false, false);
                // Only player 0's score is compared, and only a strictly higher score replaces the
                // hiscore and triggers the overall recalculation.
                if (Globals.Players[0].CurrentScore > Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore) {
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore = Globals.Players[0].CurrentScore;
                    Globals.CalcOverallScore();
                }
                // Conversion rates: crap metal ×1, good ×3, great ×10, plasma ×1, big plasma ×3,
                // and the rest ×1. Example: 4 crap, 2 good and 1 great give 4 + 6 + 10 = 20 metal.
                Globals.Players[0].Metal += Globals.Players[0].TemporaryCrapMetal;
                Globals.Players[0].Metal += Globals.Players[0].TemporaryGoodMetal * 3;
                Globals.Players[0].Metal += Globals.Players[0].TemporaryGreatMetal * 10;
                Globals.Players[0].Plasma += Globals.Players[0].TemporaryPlasma;
                Globals.Players[0].Plasma += Globals.Players[0].TemporaryBigPlasma * 3;
                Globals.Players[0].Titanium += Globals.Players[0].TemporaryTitanium;
                Globals.Players[0].Iridium += Globals.Players[0].TemporaryIridium;
                Globals.Players[0].Admantium += Globals.Players[0].TemporaryAdmantium;
                // Player 2's haul goes into player 0's store at the same rates, so both players
                // share one resource pool.
                if (Globals.Players.Count > 1) {
                    Globals.Players[0].Metal += Globals.Players[1].TemporaryCrapMetal;
                    Globals.Players[0].Metal += Globals.Players[1].TemporaryGoodMetal * 3;
                    Globals.Players[0].Metal += Globals.Players[1].TemporaryGreatMetal * 10;
                    Globals.Players[0].Plasma += Globals.Players[1].TemporaryPlasma;
                    Globals.Players[0].Plasma += Globals.Players[1].TemporaryBigPlasma * 3;
                    Globals.Players[0].Titanium += Globals.Players[1].TemporaryTitanium;
                    Globals.Players[0].Iridium += Globals.Players[1].TemporaryIridium;
                    Globals.Players[0].Admantium += Globals.Players[1].TemporaryAdmantium;
                }
            }

            Navigator.Instance?.RefreshAll();
            // For a real mission the completed panel stays up and EndLevel moves on later. For
            // LevelIndex 0 the players are cleared and nulled after saving, and cutscene
            // LevelIndex + 1 starts right away.
            if (Globals.LevelIndex > 0) {
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicFinished, false);
                Globals.SetGUI(Globals.MissionCompletedPanel);
                Cursor.visible = true;
                CameraManager.FocusPlayer(5f);
            } else {
                ClearPlayerStuff();
                if (Globals.LevelIndex > 0) {
                    Globals.LevelIndex++;
                }
                Globals.SaveGame();
                Globals.Player = null;
                Globals.Player2 = null;
                CutsceneInGameManager.Instance.StartCutScene(Globals.LevelIndex + 1);
                CutsceneInGameManager.Instance.Init(Globals.LevelIndex + 1, true, true, false, null);
            }
        }
        // The steps below run after both branches, including the LevelIndex 0 path.
        FillStaticsString();

        Globals.QuestOfDayPanel.GetComponent<QuestOfThe>()
            .CheckQuestsForInfo(false);
        // Needs every one of LevelMax planets marked finished. Example: LevelMax 10 needs ten
        // finished planets.
        if (Globals.Players[0].Planets.Where(x => x.HasFinished).Count() == Globals.LevelMax) {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.Cluster42Explorer);
        }
        // Needs more than one finished planet and two players in the current session.
        if (Globals.Players[0].Planets.Where(x => x.HasFinished).Count() > 1 && Globals.Players.Count == 2) {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.TwoWith2);
        }
        TranslateGui(true);
        Globals.SaveGame();
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu, false);
    }
    /// <summary>
    /// Hides the object at once and shows it again after the delay. WaitForSeconds counts scaled
    /// time, so with a timeScale of zero the object stays hidden. The coroutine stops if this
    /// MonoBehaviour is disabled.
    /// </summary>
    private IEnumerator HideAndActivateGameObject(GameObject go, float seconds) {
        go.SetActive(false);
        yield return new WaitForSeconds(seconds);
        go.SetActive(true);
    }
    /// <summary>
    /// Reveals the result rows in a fixed order: asteroids at 0.5 s, enemies at 0.75 s, boss at 1.0
    /// s, structures at 1.2–1.25 s and damage at 1.5 s. The four toggles follow in 0.25 s steps
    /// from 2 s to 2.75 s.
    /// </summary>
    private void HideAndActivateCompleted() {
        StartCoroutine(HideAndActivateGameObject(MissionAsteroidsNo.gameObject, 0.5f));
        StartCoroutine(HideAndActivateGameObject(MissionAsteroidsLabel.gameObject, 0.5f));
        StartCoroutine(HideAndActivateGameObject(MissionEnemiesNo.gameObject, 0.75f));
        StartCoroutine(HideAndActivateGameObject(MissionEnemiesLabel.gameObject, 0.75f));

        StartCoroutine(HideAndActivateGameObject(MissionBossNo.gameObject, 1.0f));
        StartCoroutine(HideAndActivateGameObject(MissionBossLabel.gameObject, 1.0f));
        StartCoroutine(HideAndActivateGameObject(MissionStructuresNo.gameObject, 1.2f));
        StartCoroutine(HideAndActivateGameObject(MissionStructuresLabel.gameObject, 1.25f));

        StartCoroutine(HideAndActivateGameObject(MissionDamageNo.gameObject, 1.5f));
        StartCoroutine(HideAndActivateGameObject(MissionDamageLabel.gameObject, 1.50f));
        StartCoroutine(HideAndActivateGameObject(ToggleFinished.gameObject, 2f));
        StartCoroutine(HideAndActivateGameObject(ToggleKeyCollected.gameObject, 2.25f));
        StartCoroutine(HideAndActivateGameObject(ToggleSpecialSelected.gameObject, 2.5f));
        StartCoroutine(HideAndActivateGameObject(ToggleHasLastMission.gameObject, 2.75f));
    }

    /// <summary>
    /// Clears the special, keys and mission bonus slots to the empty icon. It then sets the key and
    /// special toggles and awards 100 × DifficultyFactor to player 0 for each one earned. The award
    /// branches write to Planets[LevelIndex - 1], so they need LevelIndex of at least 1.
    /// </summary>
    private void CheckLevelQuests() {
        BonusSpecialImage.sprite = IconEmpty;
        BonusSpecialText.text = "";
        BonusKeysImage.sprite = IconEmpty;
        BonusKeysText.text = "";
        BonusMissionImage.sprite = IconEmpty;
        BonusMissionText.text = "";
        // Needs exactly 4 keys, from player 0 alone or from both players together. Example: 3 + 1
        // turns it on, 2 + 1 does not, and 5 from player 0 alone does not.
        ToggleKeyCollected.isOn = Globals.Players[0].TemporaryKeys == 4
                                  || (Globals.Players.Count > 1 && Globals.Players[0].TemporaryKeys + Globals.Players[1].TemporaryKeys == 4);
        ToggleSpecialSelected.isOn = Globals.Players[0].TempSecretPrototype ||
                                     (Globals.Players.Count > 1 && Globals.Players[1].TempSecretPrototype);
        if (ToggleSpecialSelected.isOn) {
            Globals.Players[0].CurrentScore += (int) (100*Globals.DifficultyFactor);
            Globals.Players[0].Planets[Globals.LevelIndex - 1].HasCollectedSpecial = true;
            BonusSpecialImage.sprite = SpriteBonus;
            BonusSpecialText.text = ((int)(100 * Globals.DifficultyFactor)).ToString();
        }
        if (ToggleKeyCollected.isOn) {
            Globals.Players[0].CurrentScore += (int) (100*Globals.DifficultyFactor);
            Globals.Players[0].Planets[Globals.LevelIndex - 1].HasCollectedKey = true;
            BonusKeysImage.sprite = SpriteBonus;
            BonusKeysText.text = ((int)(100 * Globals.DifficultyFactor)).ToString();
        }

        if (Globals.LevelIndex > 0) {
            // This reads HasFinishedWith2 before MissionCompleted sets it for this run, so the
            // toggle shows the state left by earlier completions.
            ToggleHasLastMission.isOn = Globals.Players[0].Planets[Globals.LevelIndex - 1].HasFinishedWith2;
        }
    }
    
    /// <summary>
    /// Closes the result panels. Outside arcade mode it saves and plays cutscene ps + 1, where ps
    /// is LevelIndex except that 2 becomes 3. So LevelIndex 1 plays cutscene 2, and both 2 and 3
    /// play cutscene 4. Arcade mode returns to the start screen instead.
    /// </summary>
    public void EndLevel() {
        Globals.MissionCompletedPanel.SetActive(false);
        Globals.ScoreInfoPanel.SetActive(false);
        if (Globals.GameMode != GameManager.GameModes.Arcade) {
            Globals.SaveGame();
            int ps = Globals.LevelIndex;
            if (Globals.LevelIndex == 2) {
                ps = 3;
            }
            CutsceneInGameManager.Instance.StartCutScene(ps + 1);
            CutsceneInGameManager.Instance.Init(ps + 1, true, true, false, null);
        } else {
            BackToStart();
        }
    }

    public void ConfigureShip()
    {
        // Opens the ship-parts shop. Achievements are checked first, so unlocks from the last run
        // are counted before the shop appears.
        PlaySFX(SFXClick);
        AchievmentsTrophiesHelper.CheckUnlock(false, false, false);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicShop, false);
        Globals.SetGUI(Globals.ConfigureShipPartsPanel);
        ShipPartViewer.instance.RefreshView(true);
    }

    /// <summary>
    /// Opens the hangar ship-settings screen. ConfigurePlayerIndex resets to 0 only when the panel
    /// isn't already open, so reopening it keeps the player being configured. After the hangar
    /// refresh, player 0's ship is refreshed, and player 1's too when two players are present.
    /// </summary>
    public void OpenShipSettings() {
        Globals.CalcOverallScore();
        Instance.SetEnviro(true, Instance.EnviroClearSky);
        ButtonSettings.GetComponent<BlinkUI>().StopBlinking();
        if (!Globals.ShipSettingsPanel.activeInHierarchy) {
            Globals.ConfigurePlayerIndex = 0;
        }
        ConfigButton.gameObject.SetActive(false);
        PlaySFX(SFXClick);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicFacility, false);
        ShipPartViewer.instance.Init(HangarMode.Parts);
        RefreshPlayerShip(Globals.ConfigurePlayerIndex);
        ShipPartViewer.instance.RefreshInfo();
        State = States.ShipSettings;
        SwitchBackground(null, null, true, null);
        // The hangar is created once, on first use, and then reused by this screen and by
        // OpenAbilities.
        if (HangarMenuGO == null) {
            HangarMenuGO = Instantiate(HangarHumanPrefab, Vector3.zero, Quaternion.identity);
        }
        HangarMenuGO.SetActive(true);
        RefreshHumanBase();
        RefreshPlayerShip(0);
        if (HangarHumanShip != null) {
            HangarHumanShip.SetActive(true);
        }
        if (Globals.Players.Count == 2) {
            RefreshPlayerShip(1);
            if (HangarHumanShip2 != null) {
                HangarHumanShip2.SetActive(true);
            }
        }
        // Index 0 frames player 1's ship. Any other index frames HangarHumanShip2.
        if (Globals.ConfigurePlayerIndex == 0) {
            CameraManager.SetModulesSettingsCam(HangarHumanShip);
        } else {
            CameraManager.SetModulesSettingsCam(HangarHumanShip2);
        }

        // Exactly one start button is shown: the map button outside arcade mode, the arcade start
        // button in it.
        StartMapButton.gameObject.SetActive(!(Globals.GameMode == GameModes.Arcade));
        StartGameArcadeButton.gameObject.SetActive((Globals.GameMode == GameModes.Arcade));
        Globals.SetGUI(Globals.ShipSettingsPanel);
        Globals.PlayerInfoPanel.SetActive(true);
        Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
        Globals.ShipSettingsPanel.GetComponent<AbiliesSettingsGui>()
            .Init();
        ShowHelp(3, 3);
    }

    /// <summary>
    /// Opens the abilities screen in the hangar, creating the hangar if needed. The player info
    /// panel is hidden here, while the ship-settings screen shows it.
    /// </summary>
    public void OpenAbilities() {
        Instance.SetEnviro(true, Instance.EnviroClearSky);
        PlaySFX(SFXClick);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicFacility, false);
        Globals.PlayerInfoPanel.SetActive(false);
        State = States.Hangar;
        SwitchBackground(null, null, true, null);
        if (HangarMenuGO == null) {
            HangarMenuGO = Instantiate(HangarHumanPrefab, Vector3.zero, Quaternion.identity);
        }

        HangarMenuGO.SetActive(true);
        RefreshHumanBase();
        CameraManager.SetAbilitiesCam();
        Globals.SetGUI(Globals.AbilitiesPanel);
        Globals.AbilitiesPanel.GetComponent<AbilitiesManager>()
            .Init();
        Globals.HangarSummaryPanel.SetActive(true);
        // The camera distance is set before SetSettingsCam frames the hangar.
        CameraController.Instance.HangarCamDistance = 32;
        CameraManager.SetSettingsCam(HangarMenuGO);
        ShowHelp(2, 3);
    }

    /// <summary>
    /// Only acts in the Game state. Any call there marks the level as a boss level. Energy of zero
    /// or below hides the bar. Otherwise the bar's x scale is energy / maxEnergy: 250 of 1000 gives
    /// 0.25. With showCloseUp the camera retargets the boss on every call.
    /// </summary>
    public void ShowBossBar(float energy, float maxEnergy, string bossName, GameObject bossGo, bool showCloseUp = true) {
        if (State == States.Game) {
            IsBossLevel = true;
            if (energy <= 0) {
                BossHUD.SetActive(false);
                return;
            }
            BossHUD.SetActive(true);
            if (showCloseUp) {
                CameraController.Instance.SetTargetInGame(bossGo, true);
            }
            BossBar.transform.localScale = new Vector3(energy/maxEnergy, 1, 1);
            BossText.text = bossName;
        }
    }

    public void ShowExtras() {
        // Ignores presses that come within one second of the last accepted one. It uses the wall
        // clock, so it still works while the game's time is paused.
        if (DateTime.Now - _dateLastClicked > new TimeSpan(0, 0, 0, 1)) {
            PlaySFX(SFXClick);
            _dateLastClicked = DateTime.Now;
            CutsceneInGameManager.Instance.Subtitle.gameObject.SetActive(false);
            CutsceneInGameManager.Instance.TitleMiddle.transform.parent.gameObject.SetActive(false);

            // Three cases. If Extras is open and no options window is shown, Extras closes:
            // outside a game the last panel returns, and in a game the pause label goes back to
            // the paused state. If the options window is open, it closes and Extras comes back.
            // Otherwise Extras opens with both pause labels hidden.
            if (Globals.ExtrasPanel.activeInHierarchy && !GameOptions.Instance.isOptionsWindowShown) {
                if (State != States.Game) {
                    Globals.SetGUI(Globals.LastPanel);
                } else {
                    LabelPaused.SetActive(_isPaused);
                    LabelPausedNoJoystick.SetActive(false);
                    Globals.ExtrasPanel.SetActive(false);
                }
                EventSystem.current.SetSelectedGameObject(null);
            } else if (GameOptions.Instance.isOptionsWindowShown) {
                GameOptions.Instance.HideOptionsWindow();
                Globals.SetGUI(Globals.ExtrasPanel);
                LabelPaused.SetActive(_isPaused);
                LabelPausedNoJoystick.SetActive(false);
            } else {
                LabelPaused.SetActive(false);
                LabelPausedNoJoystick.SetActive(false);
                Globals.SetGUI(Globals.ExtrasPanel);
            }
            // Opening or closing Extras during a cutscene pauses it, blurs the view and hides the
            // cutscene root.
            if (State == States.CutScene) {
                _isPaused = true;
                Globals.SetDepthOfField(5f, 2f, 40);
                CutsceneInGameManager.ParentInstance.gameObject.SetActive(false);
            }
            TranslateGui(true);
        }
    }

    public void SelectPilot() {
        PlaySFX(SFXClick);
        SetPlayerData();
        Globals.SelectPilotPanel.GetComponent<SelectPilotController>()
            .Init();
        Globals.SetGUI(Globals.SelectPilotPanel);
        // Only the first two gimmick slots get sprites here, from the current _gimmick1 and
        // _gimmick2.
        Pilot1Gimmick1.sprite = PilotGimmicks[_gimmick1];
        Pilot1Gimmick2.sprite = PilotGimmicks[_gimmick2];
    }

    public void ChoosePilot(int index) {
        PlaySFX(SFXClick);
        // Indices 0–3 copy _gimmick1 to _gimmick4 to the player being configured. Any other index
        // keeps the old gimmick but is still stored as PilotIndex.
        if (index == 0) {
            Globals.Players[Globals.ConfigurePlayerIndex].PilotGimmickIndex = _gimmick1;
        }
        if (index == 1) {
            Globals.Players[Globals.ConfigurePlayerIndex].PilotGimmickIndex = _gimmick2;
        }
        if (index == 2) {
            Globals.Players[Globals.ConfigurePlayerIndex].PilotGimmickIndex = _gimmick3;
        }
        if (index == 3) {
            Globals.Players[Globals.ConfigurePlayerIndex].PilotGimmickIndex = _gimmick4;
        }
        Globals.Players[Globals.ConfigurePlayerIndex].PilotIndex = index;
        SetPlayerData();
        FillPlayerControls();
        Globals.SetGUI(Globals.SelectControlPanel);
    }

    /// <summary>
    /// Moves the chosen slot to the next gimmick sprite and wraps to the start. With four sprites,
    /// 3 goes to 0. The placement index is ConfigurePlayerIndex × 2 for slot 0 and that plus 1 for
    /// slot 1, so player 0 uses 0/1 and player 1 uses 2/3. Other slot indices only refresh the
    /// sprites.
    /// </summary>
    public void ChoosePilotGimmick(int index) {
        PlaySFX(SFXClick);
        if (index == 0) {
            _gimmick1++;
            if (_gimmick1 > PilotGimmicks.Length - 1) {
                _gimmick1 = 0;
            }
            MoveGimmickImage(Pilot1Gimmick1, Pilot1Base, Globals.ConfigurePlayerIndex*2, _gimmick1, 0);
        }
        if (index == 1) {
            _gimmick2++;
            if (_gimmick2 > PilotGimmicks.Length - 1) {
                _gimmick2 = 0;
            }
            MoveGimmickImage(Pilot1Gimmick2, Pilot2Base, (1+Globals.ConfigurePlayerIndex*2), _gimmick2, 0);
        }

        Pilot1Gimmick1.sprite = PilotGimmicks[_gimmick1];
        Pilot1Gimmick2.sprite = PilotGimmicks[_gimmick2];
    }

    /// <summary>
    /// Places the gimmick image relative to its base image using fixed offsets for certain pilot
    /// and gimmick pairs. Example: pilot 0 with gimmick 2 gives an offset of (3, 28 + yOffset) and
    /// a −4° z rotation. Pairs not listed get (0, yOffset) and no rotation.
    /// </summary>
    public void MoveGimmickImage(Image image, RawImage baseImage, int pilotIndex, int gimmickIndex, int yOffset = 0) {
        Vector2 targetOffset = Vector2.zero;
        Vector3 targetRotation = Vector3.zero;

        if (pilotIndex == 0 && gimmickIndex == 1) {
            targetOffset = new Vector2(-1f, 29 + yOffset);
            targetRotation = new Vector3(0, 0, -1);
        }

        else if (pilotIndex == 0 && gimmickIndex == 2) {
            targetOffset = new Vector2(3, 28 + yOffset);
            targetRotation = new Vector3(0, 0, -4);
        }

        else if (pilotIndex == 0 && gimmickIndex == 3) {
            targetOffset = new Vector2(1, 26 + yOffset);
            targetRotation = new Vector3(0, 0, -1);
        }

        else if (pilotIndex == 1 && gimmickIndex == 1) {
            targetOffset = new Vector2(2, 2 + yOffset);
            targetRotation = new Vector3(0, 0, 0);
        }
        else if (pilotIndex == 1 && gimmickIndex == 2) {
            targetOffset = new Vector2(2, 6 + yOffset);
            targetRotation = new Vector3(0, 0, 0);
        }
        else if (pilotIndex == 2 && gimmickIndex == 3) {
            targetOffset = new Vector2(-1, -1 + yOffset);
            targetRotation = new Vector3(0, 0, 0);
        }

        else {
            targetOffset = new Vector2(0, yOffset);
        }

        image.GetComponent<RectTransform>().anchoredPosition = baseImage.GetComponent<RectTransform>().anchoredPosition + targetOffset;
        // This sets the world rotation, so any rotation of a parent is replaced rather than added
        // to.
        image.GetComponent<RectTransform>().rotation = Quaternion.Euler(targetRotation);
    }

    public void ChooseControls(int index) {
        PlaySFX(SFXClick);
        // Stores the input choice for the player being configured, then rebuilds the control list
        // and shows the control selection again.
        Globals.Players[Globals.ConfigurePlayerIndex].InputIndex = index;
        SetPlayerData();
        FillPlayerControls();
        Globals.SetGUI(Globals.SelectControlPanel);
    }

    public void ShowControlDetails() {
        PlaySFX(SFXClick);
        SetPlayerData();
        Globals.SetGUI(Globals.ControlDetailsPanel);
    }

    /// <summary>
    /// Hides the start panel now if it exists. If not, it waits one frame at a time, for up to 1000
    /// frames, for it to appear, then hides it.
    /// </summary>
    public IEnumerator InitAfterSceneChange() {
        int counter = 0;
        if (Globals.StartPanel != null) {
            Globals.StartPanel.SetActive(false);
        }
        while (Globals.StartPanel == null && counter < 1000) {
            counter++;
            yield return new WaitForEndOfFrame();
        }
        counter = 0;
        Globals.StartPanel.SetActive(false);
    }

    /// <summary>
    /// Checks every 0.1 s of scaled time until the player list exists and has entries, then opens
    /// the map.
    /// </summary>
    public IEnumerator ContinueAfterSceneChange()
    {
        int counter = 0;
        while (Globals.Players == null || Globals.Players.Count == 0 && counter < 1000)
        {
            counter++;
            yield return new WaitForSeconds(0.1f);
        }
        ShowMap(true);
    }

    /// <summary>
    /// Side-scroller mode is the opposite of the top-down toggle. The new mode goes to Globals, and
    /// both side-scroller toggles are set to match.
    /// </summary>
    public void SetTopDown() {
        PlaySFX(SFXClick);
        Globals.Players[0].SideScroller = !ToggleTopDown.isOn;
        Globals.SetGlobalsSideScroller(Globals.Players[0].SideScroller);
        ToggleSidescroller.isOn = !ToggleTopDown.isOn;
        ToggleSidescroller2.isOn = !ToggleTopDown.isOn;
    }

    public void SetSidescroller() {
        PlaySFX(SFXClick);
        Globals.Players[0].SideScroller = ToggleSidescroller.isOn;
        Globals.SetGlobalsSideScroller(Globals.Players[0].SideScroller);
        ToggleTopDown.isOn = !ToggleSidescroller.isOn;
        ToggleTopDown2.isOn = !ToggleSidescroller.isOn;
    }

    /// <summary>
    /// Does the same job as SetTopDown but also saves the game, so the choice is kept.
    /// </summary>
    public void SetTopDown2() {
        PlaySFX(SFXClick);
        Globals.Players[0].SideScroller = !ToggleTopDown.isOn;
        Globals.SetGlobalsSideScroller(Globals.Players[0].SideScroller);
        ToggleSidescroller.isOn = !ToggleTopDown2.isOn;
        ToggleSidescroller2.isOn = !ToggleTopDown2.isOn;
        Globals.SaveGame();
    }

    /// <summary>
    /// Does the same job as SetSidescroller but also saves, and sets both top-down toggles from the
    /// second side-scroller toggle.
    /// </summary>
    public void SetSidescroller2() {
        PlaySFX(SFXClick);
        Globals.Players[0].SideScroller = ToggleSidescroller.isOn;
        Globals.SetGlobalsSideScroller(Globals.Players[0].SideScroller);
        ToggleTopDown.isOn = !ToggleSidescroller2.isOn;
        ToggleTopDown2.isOn = !ToggleSidescroller2.isOn;
        Globals.SaveGame();
    }

    public void ChangeRandomizes2() {
        PlaySFX(SFXClick);
        // The flag is written only when a player exists, but the game is saved either way.
        if (Globals.Players.Count > 0) {
            Globals.Players[0].RandomGameplay = ToggleRandomize2.isOn;
        }
        Globals.SaveGame();
    }

    /// <summary>
    /// Clears the temporary pickups first. Outside arcade mode with LevelIndex above 0, it steps
    /// LevelIndex back by one and shows the map. In arcade mode it resets to level 0 and the start
    /// menu. In story mode at LevelIndex 0 only the HUD is turned off. Every call adds to _failed,
    /// which FillGameOverPanel reads.
    /// </summary>
    public void MissionFailed() {
        ResetTempItems();
        Globals.Players[0].LevelSuccessful = false;
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu, false);
        SetPlayerHUD(false);
        if (Globals.GameMode != GameModes.Arcade && Globals.LevelIndex > 0) {
            Globals.LevelIndex--;
            ShowMap(true);
        } else if(Globals.GameMode == GameModes.Arcade) {
            //just quit arcade
            Globals.LevelIndex = 0;
            FillStartPanel();
            ConfigButton.gameObject.SetActive(true);
            State = States.Menu;
            SwitchBackground(null, null, true, null);
            Globals.SetGUI(Globals.StartPanel);
        }   
        _failed++; //just to check it isnt the first reason for failure (which gives a fancy tipp)
    }

    public void FillGameOverPanel() {
        Globals.PlayerHUDLeft.StopEnergyAlert();
        Globals.PlayerHUDRight.StopEnergyAlert();
        CutsceneInGameManager.Instance.BlendOut(false, false, true);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareGameOver, true);
        Cursor.visible = true;
        FreezeGalaxySpawner();
        if (Globals.GameMode == GameModes.Arcade) {
            GamoverTitle.text = GUITranslator.Instance.GetLocalisedText("_ArcadeGameOver");
        } else {
            GamoverTitle.text = GUITranslator.Instance.GetLocalisedText("_MissionFailed");
            // The first failure always gets hint 1. After that, each Random.Range(0, 2) returns 0
            // or 1, like a coin flip, and the first call is made even when _failed is 1 or 2. With
            // _failed above 2 the chances are: hint 2 one half, hint 3 one quarter, hint 4 and
            // hint 5 one eighth each. With 1 or 2: hint 3 one half, hint 4 and hint 5 one quarter
            // each.
            if (_failed == 0) {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_GameOverHint1");
            } else if(UnityEngine.Random.Range(0, 2) ==0 && _failed>2) {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_GameOverHint2");
            } else if (UnityEngine.Random.Range(0, 2) == 0) {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_GameOverHint3");
            } else if (UnityEngine.Random.Range(0, 2) == 0) {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_GameOverHint4");
            } else {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_GameOverHint5");
            }
        }

        Globals.SetGUI(Globals.GameOverPanel);
        //some cutscenes (if repeated) don't stop automatically
        CutsceneInGameManager.Instance.QuitEndStop();
        // The GameOver state is set last, after the panel is shown and the cutscenes are stopped.
        Instance.State = States.GameOver;

    }

    public void MouseLeftHangarEtc() {
        // Frames the whole hangar again without checking the distance, undoing any hover close-up.
        CameraManager.SetSettingsCam(HangarMenuGO);
    }

    public void MouseOverHangar() {
        // Hover close-ups only happen while the camera is nearer than 10. Farther out, hovering
        // does nothing.
        if (CameraManager.HangarCamDistance < 10)
        {
            CameraManager.SetSettingsCam(HangarMenuGO, "Hangar");
        }
    }

    public void MouseOverLandplat() {
        if (CameraManager.HangarCamDistance < 10)
        {
            CameraManager.SetSettingsCam(HangarMenuGO, "Plat");
        }
    }

    public void MouseOverShild() {
        if (CameraManager.HangarCamDistance < 10)
        {
            CameraManager.SetSettingsCam(HangarMenuGO, "Schild");
        }
    }

    public void MouseOverFunk() {
        if (CameraManager.HangarCamDistance < 10)
        {
            CameraManager.SetSettingsCam(HangarMenuGO, "Funk");
        }
    }

    public void MouseOverEscapeRocket() {
        if (CameraManager.HangarCamDistance < 10)
        {
            // Also passes player 0's built rocket parts along with the module name.
            CameraManager.SetSettingsCam(HangarMenuGO, "basis-modul-plattform", Globals.Players[0].BuildRocketParts);
        }
    }
}
