/*
 * Runs the station and hangar screens: it spends the first player's metal, plasma and admantium to
 * raise four station part levels and counts rocket parts. It redraws the base from those levels
 * and also drives the help panel with speech, the difficulty and ASCII retro toggles, pause, the
 * trophy and quest alert, the online score labels and the manual. Each upgrade click checks the
 * cost, deducts it and raises the level, then always runs the achievement check, RefreshHumanBase
 * and SaveGame in that order. Pausing shares Time.timeScale and OriginalTimeScale:
 * BackToStartClick stores a nonzero scale, and SetPause(false) restores it.
 */
using Assets.Scripts;
using Enviro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;
using Rect = UnityEngine.Rect;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Raises LevelLandplat from 0 to 1 or from 1 to 2; at level 2 or higher, or with too few
    /// resources, nothing is deducted. The sound, achievement check, base refresh and save still
    /// run. Example: at level 0 with 25 metal and 5 plasma, the player ends with 5 metal, 0 plasma
    /// and level 1.
    /// </summary>
    public void ClickRepairLandplat()
    {
        PlaySFX(SFXMechanics);
        // && binds tighter than ||, so each line of the condition is one complete case: the
        // current level together with the stock needed for that level's cost.
        if (Globals.Players[0].LevelLandplat == 0 && Globals.Players[0].Metal >= 20 && Globals.Players[0].Plasma >= 5 ||
                    Globals.Players[0].LevelLandplat == 1 && Globals.Players[0].Metal >= 50 && Globals.Players[0].Plasma >= 15 && Globals.Players[0].Admantium >= 2)
        {
            if (Globals.Players[0].LevelLandplat == 0)
            {
                Globals.Players[0].Metal -= 20;
                Globals.Players[0].Plasma -= 5;
            }
            else
            {
                Globals.Players[0].Metal -= 50;
                Globals.Players[0].Plasma -= 15;
                Globals.Players[0].Admantium -= 2;
            }
            Globals.Players[0].LevelLandplat += 1;
            // Only a successful purchase refreshes the resource display, because only then have
            // the amounts changed.
            RefreshMaterials();
        }
        AchievmentsTrophiesHelper.CheckUnlock();
        RefreshHumanBase();
        Globals.SaveGame();
    }   
    
    /// <summary>
    /// Same pattern as the landing platform, but for LevelHangar, with costs of 10/20/1 at level 0
    /// and 20/50/2 at level 1 (metal/plasma/admantium).
    /// </summary>
    public void ClickRepairHangar()
    {
        PlaySFX(SFXMechanics);
        if (Globals.Players[0].LevelHangar == 0 && Globals.Players[0].Metal >= 10 && Globals.Players[0].Plasma >= 20 && Globals.Players[0].Admantium >= 1 ||
                    Globals.Players[0].LevelHangar == 1 && Globals.Players[0].Metal >= 20 && Globals.Players[0].Plasma >= 50 && Globals.Players[0].Admantium >= 2)
        {
            if (Globals.Players[0].LevelHangar == 0)
            {
                Globals.Players[0].Metal -= 10;
                Globals.Players[0].Plasma -= 20;
                Globals.Players[0].Admantium -= 1;
            }
            else
            {
                Globals.Players[0].Metal -= 20;
                Globals.Players[0].Plasma -= 50;
                Globals.Players[0].Admantium -= 2;
            }
            Globals.Players[0].LevelHangar += 1;
            RefreshMaterials();
        }
        AchievmentsTrophiesHelper.CheckUnlock();
        RefreshHumanBase();
        Globals.SaveGame();
    }

    /// <summary>
    /// Upgrades LevelEnhanceparts, which RefreshHumanBase applies to the "schild" parts of the
    /// base. It costs 8/8/16 at level 0 and 20/20/32 at level 1; other levels buy nothing.
    /// </summary>
    public void ClickRepairShild()
    {
        PlaySFX(SFXMechanics);
        if (Globals.Players[0].LevelEnhanceparts == 0 && Globals.Players[0].Metal >= 8 && Globals.Players[0].Plasma >= 8 && Globals.Players[0].Admantium >= 16 ||
                    Globals.Players[0].LevelEnhanceparts == 1 && Globals.Players[0].Metal >= 20 && Globals.Players[0].Plasma >= 20 && Globals.Players[0].Admantium >= 32)
        {
            if (Globals.Players[0].LevelEnhanceparts == 0)
            {
                Globals.Players[0].Metal -= 8;
                Globals.Players[0].Plasma -= 8;
                Globals.Players[0].Admantium -= 16;
            }
            else
            {
                Globals.Players[0].Metal -= 20;
                Globals.Players[0].Plasma -= 20;
                Globals.Players[0].Admantium -= 32;
            }
            Globals.Players[0].LevelEnhanceparts += 1;
            RefreshMaterials();
        }
        AchievmentsTrophiesHelper.CheckUnlock();
        RefreshHumanBase();
        Globals.SaveGame();
    }

    /// <summary>
    /// Upgrades LevelWeapons, which RefreshHumanBase applies to the "funk" parts of the base. It
    /// costs 16/16/2 at level 0 and 32/32/5 at level 1.
    /// </summary>
    public void ClickRepairFunk()
    {
        PlaySFX(SFXMechanics);
        if (Globals.Players[0].LevelWeapons == 0 && Globals.Players[0].Metal >= 16 && Globals.Players[0].Plasma >= 16 && Globals.Players[0].Admantium >= 2 ||
                    Globals.Players[0].LevelWeapons == 1 && Globals.Players[0].Metal >= 32 && Globals.Players[0].Plasma >= 32 && Globals.Players[0].Admantium >= 5)
        {
            if (Globals.Players[0].LevelWeapons == 0)
            {
                Globals.Players[0].Metal -= 16;
                Globals.Players[0].Plasma -= 16;
                Globals.Players[0].Admantium -= 2;
            }
            else
            {
                Globals.Players[0].Metal -= 32;
                Globals.Players[0].Plasma -= 32;
                Globals.Players[0].Admantium -= 5;
            }
            Globals.Players[0].LevelWeapons += 1;

            RefreshMaterials();
        }
        AchievmentsTrophiesHelper.CheckUnlock();
        RefreshHumanBase();
        Globals.SaveGame();
    }

    /// <summary>
    /// Adds one rocket part per click, with no resource cost, up to 14. The click that reaches 14
    /// unlocks Ready4LiftOff. Any further click unlocks Evaded, hides the abilities and hangar
    /// summary panels and starts cutscene 3. The count itself never goes above 14 here.
    /// </summary>
    public void ClickBuildRocket()
    {
        if (Globals.Players[0].BuildRocketParts < 14)
        {
            Globals.Players[0].BuildRocketParts += 1;
            if (Globals.Players[0].BuildRocketParts == 14)
            {
                AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.Ready4LiftOff);
            }
        }
        else
        {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.Evaded);

            Globals.AbilitiesPanel.SetActive(false);
            Globals.HangarSummaryPanel.SetActive(false);

            CutsceneInGameManager.Instance.StartCutScene(3);
            CutsceneInGameManager.Instance.Init(3);
        }
        RefreshHumanBase();
        Globals.SaveGame();
    }

    /// <summary>
    /// Cache of the tagged hangar bots. It is searched again when it is empty or when any entry
    /// compares equal to null, which in Unity also covers destroyed objects.
    /// </summary>
    private GameObject[] _hangarBots;

    /// <summary>
    /// Rebuilds the base's look from the first player's four part levels and rocket part count: how
    /// many bots are active, whether the rocket and its parts show, and a rusty, standard or shiny
    /// material per base module.
    /// </summary>
    public void RefreshHumanBase()
    {
        if (_hangarBots == null || _hangarBots.Length == 0 || _hangarBots.Any(b => b == null))
            _hangarBots = GameObject.FindGameObjectsWithTag("HangarBot");
        GameObject[] Bots = _hangarBots;
        int cntBots = 4;
        // Random.Range with int bounds excludes the upper bound, so each level is 0, 1 or 2. These
        // random values apply only when no player is loaded, giving the menu base a random look.
        int iLevelLandplat = Random.Range(0, 3);
        int iLevelHangar = Random.Range(0, 3);
        int iLevelEnhanceparts = Random.Range(0, 3);
        int iLevelWeapons = Random.Range(0, 3);
        if (Globals.Players.Count > 0)
        {
            iLevelHangar = Globals.Players[0].LevelHangar;
            iLevelLandplat = Globals.Players[0].LevelLandplat;
            iLevelEnhanceparts = Globals.Players[0].LevelEnhanceparts;
            iLevelWeapons = Globals.Players[0].LevelWeapons;
        }
        // Each level is normally 0 to 2, so the count runs from 0 to 8. Example: levels 1, 0, 1, 0
        // give 2, which enables bots 1 and 2 and disables bots 3 and up.
        cntBots = iLevelHangar + iLevelLandplat + iLevelEnhanceparts + iLevelWeapons;
        // The loop starts at index 1, so the first bot in the array is never switched and keeps
        // whatever state it has. Bot iBot is active when iBot ≤ cntBots.
        for (int iBot = 1; iBot < Bots.Count(); iBot++)
        {
            Bots[iBot].SetActive(iBot < cntBots + 1);
        }

        if (Globals.Players.Count > 0 && Globals.Players[0].BuildRocketParts > 0)
        {
            var gOplatform = GameObject.Find("basis-modul-plattform (1)");
            // The rocket is created only once, when the first part exists. It is placed at the
            // platform's position and parented to the hangar menu, and its scale is reset to one
            // under that parent.
            if (EvasionRocket == null)
            {
                EvasionRocket = Instantiate(EvasionRocketPrefab, gOplatform.transform.position, Quaternion.identity, HangarMenuGO.transform);
                EvasionRocket.transform.localScale = Vector3.one;
            }

            // Child t shows when t is below the part count. Example: 5 parts show children 0 to 4
            // and hide the rest.
            for (int t = 0; t < EvasionRocket.transform.childCount; t++)
            {
                EvasionRocket.transform.GetChild(t).gameObject.SetActive(t < Globals.Players[0].BuildRocketParts);
            }
        }
        var gORocket = GameObject.Find("Robot_EvasionRocket");
        if (gORocket != null)
            gORocket.SetActive(Globals.Players.Count > 0 && Globals.Players[0].BuildRocketParts > 0);
        if (gORocket != null && Globals.Players.Count > 0 && Globals.Players[0].BuildRocketParts > 0)
        {
            gORocket.GetComponent<RandomFlying>().Target = EvasionRocket;
        }

        Material baseMaterial;

        // Each direct child of the hangar menu is matched by lowercase substrings in this order,
        // and the first match wins. The "wohn" module follows the landing platform level, and
        // children matching no name keep their material.
        foreach (Transform ta in HangarMenuGO.transform)
        {
            if (ta.name.ToLower().Contains("hangar"))
            {
                baseMaterial = GetBaseMaterial(iLevelHangar);
                ta.GetComponent<MeshRenderer>().material = baseMaterial;
                SetSubMaterial(ta, "Steg", baseMaterial);
            }
            else if (ta.name.ToLower().Contains("landeplat"))
            {
                baseMaterial = GetBaseMaterial(iLevelLandplat);
                ta.GetComponent<MeshRenderer>().material = baseMaterial;
                SetSubMaterial(ta, "Steg", baseMaterial);
                if (ta.Find("ventiblock-base Variant"))
                {
                    var variant = ta.Find("ventiblock-base Variant");
                    variant.GetComponent<MeshRenderer>().material = baseMaterial;
                    foreach (Transform t in variant)
                    {
                        if (t.GetComponent<MeshRenderer>() != null)
                            t.GetComponent<MeshRenderer>().material = baseMaterial;
                    }
                }
            }
            else if (ta.name.ToLower().Contains("wohn"))
            {
                baseMaterial = GetBaseMaterial(iLevelLandplat);
                ta.GetComponent<MeshRenderer>().material = baseMaterial;
                SetSubMaterial(ta, "Steg", baseMaterial);
            }
            else if (ta.name.ToLower().Contains("schild"))
            {
                baseMaterial = GetBaseMaterial(iLevelEnhanceparts);
                ta.GetComponent<MeshRenderer>().material = baseMaterial;
                SetSubMaterial(ta, "Steg", baseMaterial);
            }
            else if (ta.name.ToLower().Contains("funk"))
            {
                baseMaterial = GetBaseMaterial(iLevelWeapons);
                ta.GetComponent<MeshRenderer>().material = baseMaterial;
                SetSubMaterial(ta, "Steg", baseMaterial);
            }
            else if (ta.name.ToLower().Contains("basis-modul-plattform (1)"))
            {
                // The rocket platform uses the rocket part count as its level. Zero parts give
                // rusty, one gives standard, and two or more give shiny.
                baseMaterial = GetBaseMaterial(Globals.Players.Count > 0 ? Globals.Players[0].BuildRocketParts : 0);
                ta.GetComponent<MeshRenderer>().material = baseMaterial;
                SetSubMaterial(ta, "Steg", baseMaterial);
            }
        }

        // The abilities panel is reinitialised only when a player exists, because the levels it
        // would show come from that player.
        if (Globals.Players.Count > 0)
            Globals.AbilitiesPanel.GetComponent<AbilitiesManager>().Init();
    }

    /// <summary>
    /// Sets the material only when a direct child with that name exists, so modules without a
    /// "Steg" child are skipped.
    /// </summary>
    private void SetSubMaterial(Transform tr, string subName, Material material)
    {
        if (tr.Find(subName))
            tr.Find(subName).GetComponent<MeshRenderer>().material = material;
    }

    /// <summary>
    /// Maps a level to a material: 0 is rusty, 1 is standard, and any other value, including
    /// negatives and levels above 2, is shiny.
    /// </summary>
    private Material GetBaseMaterial(int level)
    {
        if (level == 0)
            return PlayerCreator.instance.MaterialRusty;
        else if (level == 1)
            return PlayerCreator.instance.MaterialStandard;
        else return PlayerCreator.instance.MaterialShiny;
    }

    /// <summary>
    /// Looks for the map child whose sibling index equals LevelIndex and whose planet is free to
    /// play; only the first match is used. If the next level has a start cutscene that has not
    /// played yet, that cutscene runs here. Otherwise the planet goes to Navigator.StartNewLevel.
    /// With no match, nothing starts and CurrentPlanetInfo stays null.
    /// </summary>
    public void StartNextMission(bool alwaysincreaseLevelIndex)
    {
        CurrentPlanetInfo = null;
        foreach (Transform map in Navigator.Instance.MapGO.transform)
        {
            var planet = map.GetComponent<PlanetInfo>();
            if (planet != null && planet.transform.GetSiblingIndex() == Globals.LevelIndex && Globals.Players[0].Planets[Globals.LevelIndex].IsFreeToPlay)
            {
                planet.Blink(0);
                // The cutscene check looks at LevelIndex + 1, the level about to begin, while the
                // planet is matched on the current index.
                if (GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex + 1].StartCutScene != null && !GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex + 1].StartedCutScene)
                {
                    CurrentPlanetInfo = planet;
                    Instance.CloseHelp();
                    // The index is raised before the following LevelDatas[Globals.LevelIndex]
                    // reads, so they refer to the same entry checked above. The flag records that
                    // the increase has already happened in this turn.
                    Globals.LevelIndex++;
                    Globals.LevelIndexWasIncreasedAlreadyInThisTurn = true;
                    Globals.OverviewMapPanel.SetActive(false);
                    Globals.QuestOfDayPanel.SetActive(false);

                    // Marking the cutscene as started makes it play only once; a later call for
                    // this level takes the Navigator branch.
                    GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].StartedCutScene = true;

                    CutsceneInGameManager.Instance.Init(Globals.LevelIndex, true, true, !GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].ShowOverview,
                        GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].StartCutScene);

                    // Water is enabled only when the new level index is 9.
                    SpaceManager.instance.SetWater(Globals.LevelIndex == 9, isUnderSea: false, waterLevel: -50.5f);
                    SetEnviro(true,
                             GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].Weather,
                             EnviroEnvironment.Seasons.Summer,
                            GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].CutSceneHourOfDayTime,
                            GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].FogDensity,
                             GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].FogDensity2,
                             0.1f);
                    OverviewMapGO.SetActive(false);
                }
                else
                {
                    Navigator.Instance.StartNewLevel(planet, planet.transform, false, alwaysincreaseLevelIndex);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Passing 101 seconds forces topics 1 to 3 to show even after their speech has played. Because
    /// the value is not below 100, the panel is not closed automatically.
    /// </summary>
    public void HelpClicked(int index)
    {
        ShowHelp(index, 101);
    }

    /// <summary>
    /// Acts as a toggle: an open panel is closed instead. Topics 0, 4 and 5 always play speech, and
    /// topics 1 to 3 play only if their speech has not played yet or seconds is at least 100.
    /// Topics 6 and 7 show text without speech. The panel opens only when seconds is above zero and
    /// some text was set, so the default of 0 plays speech without opening it.
    /// </summary>
    private void ShowHelp(int index, int seconds = 0)
    {
        if (!Globals.HelpPanel.activeInHierarchy)
        {
            // Cleared first so that an unknown index, or a skipped topic 1 to 3, leaves empty text
            // and the panel stays closed.
            HelpText.text = "";
            if (index == 0)
            {
                PlaySpeech("KI-Hello-Intro", index);
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationAI");
            }
            if (index == 1 && (!SpeechPlayed[1] || seconds >= 100))
            {
                PlaySpeech("Help-ImproveShip", index);
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationStore");
            }
            if (index == 2 && (!SpeechPlayed[2] || seconds >= 100))
            {
                PlaySpeech("Help-ImproveStation", index);
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationImprove");
            }
            if (index == 3 && (!SpeechPlayed[3] || seconds >= 100))
            {
                PlaySpeech("Help-ImproveModules", index);

                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationModules");
            }
            if (index == 4)
            {
                PlaySpeech("Help-SelectUnlockMissions", index);
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationMissions") + "\n" + GUITranslator.Instance.GetLocalisedText("_ExplanationMissionRoom");
            }
            else if (index == 5)
            {
                PlaySpeech("Help-RetroRandomSidescrol", index);
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationGameplayOptions");
            }
            else if (index == 6)
            {
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationHelp");
            }
            else if (index == 7)
            {
                HelpText.text = GUITranslator.Instance.GetLocalisedText("_ExplanationStartMenu");
            }

            if (seconds > 0 && HelpText.text != "")
            {
                Globals.HelpPanel.SetActive(true);
                Globals.HelpPanel.GetComponent<ResizePanel>().Init();

                // The auto-close waits at least one second past the clip's end. Example: seconds 3
                // and a 4.2 s clip give Max(3, Ceiling(5.2)) = 6 seconds.
                if (seconds < 100 && SpeechAudioSource.clip != null)
                    StartCoroutine(CloseHelpPanel(Mathf.Max(seconds, (int)Math.Ceiling(SpeechAudioSource.clip.length + 1f))));
            }
        }
        else
        {
            CloseHelp();
        }
    }
    
    /// <summary>
    /// After half a second, sets the help panel's height to the first Text child's height plus 410
    /// and keeps its width.
    /// </summary>
    private IEnumerator SetHelpPanelHeight()
    {
        yield return new WaitForSeconds(0.5f);
        Globals.HelpPanel.GetComponent<RectTransform>().sizeDelta =
            new Vector2(Globals.HelpPanel.GetComponent<RectTransform>().sizeDelta.x, Globals.HelpPanel.GetComponentsInChildren<Text>()[0].GetComponent<RectTransform>().sizeDelta.y + 410);
    }

    /// <summary>
    /// Sets difficulty to -1 only while the Easy toggle is on. A click that leaves it off keeps the
    /// old value, but player data and controls are refreshed either way.
    /// </summary>
    public void ClickDifficultyEasy()
    {
        if (ToggleDiffEasy.isOn)
            Globals.Difficulty = -1f;

        SetPlayerData();
        FillPlayerControls();
    }

    /// <summary>
    /// Turns the ASCII retro effect on or off from the in-game toggle. It clears LevelSuccessful
    /// for a loaded player and shows the wait cursor until the switch coroutine resets it.
    /// </summary>
    public void ClickAscIIRetro()
    {
        if(Globals.Players.Count > 0)
            Globals.Players[0].LevelSuccessful = false; 
        PlaySFX(SFXClick);
        Cursor.SetCursor(MouseWaitingTexture, Vector2.zero, CursorMode.Auto);

        StartCoroutine(SwitchToggleAscIIRetro(false));
    }

    /// <summary>
    /// Falls man im Startmenü auf den Toggle klickt sofort anwenden
    /// </summary>
    public void ClickAscIIRetroFromStart()
    {
        Cursor.SetCursor(MouseWaitingTexture, Vector2.zero, CursorMode.Auto);

        StartCoroutine(SwitchToggleAscIIRetro(true));
    }
    
    /// <summary>
    /// Copies the clicked toggle into the save and disables that toggle so it cannot be clicked
    /// during the wait, then saves. After half a second it applies the effect and re-enables both
    /// toggles and the normal cursor.
    /// </summary>
    private IEnumerator SwitchToggleAscIIRetro(bool isStart)
    {
        if(isStart)
        {
            if(Globals.Players.Count > 0)
                Globals.Players[0].AscIIRetro = ToggleRetroStart.isOn;
            ToggleRetroStart.enabled = false;
        }
        else
        {
            if(Globals.Players.Count > 0)
                Globals.Players[0].AscIIRetro = ToggleRetro.isOn;
            ToggleRetro.enabled = false;
        }
        Globals.SaveGame();
        yield return new WaitForSeconds(0.5f);

        // Reads the saved flag rather than the toggle, so both entry points apply the same value;
        // with no game loaded there is no flag, and the clicked toggle's value applies.
        Camera.main.GetComponent<ASCII>().enabled = Globals.Players.Count > 0 ? Globals.Players[0].AscIIRetro : (isStart ? ToggleRetroStart : ToggleRetro).isOn;

        ToggleRetro.enabled = true;
        ToggleRetroStart.enabled = true;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Sets difficulty to 0 only while the Normal toggle is on, then refreshes player data and
    /// controls.
    /// </summary>
    public void ClickDifficultyNormal()
    {
        if (ToggleDiffNormal.isOn)
            Globals.Difficulty = 0f;

        SetPlayerData();
        FillPlayerControls();
    }

    /// <summary>
    /// Sets difficulty to 1 only while the Hard toggle is on, then refreshes player data and
    /// controls.
    /// </summary>
    public void ClickDifficultyHard()
    {
        if (ToggleDiffHard.isOn)
            Globals.Difficulty = 1f;

        SetPlayerData();
        FillPlayerControls();
    }
    /// <summary>
    /// Stops any help speech, hides the help panel's second child and hands the panel to its
    /// FlyInFromAbove component to disable.
    /// </summary>
    public void CloseHelp()
    {
        SpeechAudioSource.Stop();
        Globals.HelpPanel.transform.GetChild(1).gameObject.SetActive(false);
        Globals.HelpPanel.GetComponent<FlyInFromAbove>().Disable();
    }

    /// <summary>
    /// The options help (topic 5) is shown for at least 3 seconds, and only until its speech has
    /// played once.
    /// </summary>
    public void ShowGameplayOptions()
    {
        ConfigButton.gameObject.SetActive(true);
        Globals.SetGUI(Globals.GameOptionsPanel);
        if (!SpeechPlayed[5])
            ShowHelp(5, 3);
    }

    /// <summary>
    /// Leaves the game for the start menu and clears the pause flag without restoring the time
    /// scale. The current scale is saved to OriginalTimeScale only when it is above zero, so a
    /// paused 0 never overwrites the scale that SetPause(false) restores later.
    /// </summary>
    public void BackToStartClick()
    {
        _isPaused = false;
        Globals.SetDepthOfField(0, 0, 40);
        State = States.Menu;
        _dateLastBackground = DateTime.Now;
        if (Time.timeScale > 0)
            OriginalTimeScale = Time.timeScale;
        CameraController.Instance.Unfokus = true;

        CutsceneInGameManager.Instance.HintLeft.transform.parent.gameObject.SetActive(false);
        CutsceneInGameManager.Instance.HintRight.transform.parent.gameObject.SetActive(false);
        LabelPaused.SetActive(false);
        LabelPausedNoJoystick.SetActive(false);
        CutsceneInGameManager.ParentInstance.gameObject.SetActive(true);
        MenuSwitch = 666;
        SwitchMenuScene();
        Globals.SetGUI(Globals.StartPanel);
    }

    public void CloseSolvedQuestAward()
    {
        Globals.SolvedQuestPanel.SetActive(false);
    }

    /// <summary>
    /// Hides the second start-config panel and saves binary settings, then runs LateStart with a
    /// 0.5 second argument.
    /// </summary>
    public void QuitStartConfig()
    {
        Globals.StartConfigPanel2.SetActive(false);
        Globals.SaveBinary();
        StartCoroutine(LateStart(0.5f));
    }

    /// <summary>
    /// Reloads the manual text on every call and toggles its visibility. The manual takes the help
    /// panel's width and half the screen height and is placed below the help panel. Example: a
    /// 400-high help panel on a 1080-high screen moves it down by 200 + 270 = 470.
    /// </summary>
    public void ShowManual()
    {
        InitManualPanel();
        if (ManualPanel.activeInHierarchy)
            ManualPanel.SetActive(false);
        else
            ManualPanel.SetActive(true);
        ManualPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(Globals.HelpPanel.GetComponent<RectTransform>().sizeDelta.x, Screen.height / 2f);
        ManualPanel.GetComponent<RectTransform>().anchoredPosition = Globals.HelpPanel.GetComponent<RectTransform>().anchoredPosition - new Vector2(0, Globals.HelpPanel.GetComponent<RectTransform>().sizeDelta.y / 2 + Screen.height / 4f);
    }

    /// <summary>
    /// Picks the German readme when the language code starts with "de" and the English one
    /// otherwise. It checks the persistent data folder, then the data folder, then the data
    /// folder's parent. If none of these exists, it uses the Resources text asset with the same
    /// base name.
    /// </summary>
    private void InitManualPanel()
    {
        string path;
        string fileName;
        if (GUITranslator.Instance.CurrentLanguage.ToLower().StartsWith("de"))
        {
            path = Application.persistentDataPath + "/liesmich_de.txt";
            if (!System.IO.File.Exists(path))
            {
                path = Application.dataPath + "/liesmich_de.txt";
            }
            if (!System.IO.File.Exists(path))
                path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/liesmich_de.txt";
            fileName = "liesmich_de";
        }
        else
        {
            path = Application.persistentDataPath + "/readme_en.txt";
            if (!System.IO.File.Exists(path))
            {
                path = Application.dataPath + "/readme_en.txt";
            }
            if (!System.IO.File.Exists(path))
                path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/readme_en.txt";
            fileName = "readme_en";
        }

        string readme;
        if (System.IO.File.Exists(path))
        {
            StreamReader sreader = new StreamReader(path);
            readme = sreader.ReadToEnd();
            ManualText.text = readme;
            sreader.Close();
        }
        else
        {
            string ressourcePath = fileName;
            string ressourceText = ((TextAsset)Resources.Load(ressourcePath)).text;
            ManualText.text = ressourceText;
        }
    }

    /// <summary>
    /// Closes the hint that paused the game: it clears the blur, hides the panel, resumes at
    /// OriginalTimeScale and hides the cursor.
    /// </summary>
    public void QuitHintWithPausePanel()
    {
        Globals.SetDepthOfField(0f, 0f, 0f);
        Globals.HintWithPausePanel.SetActive(false);
        SetPause(false);
        Cursor.visible = false;
    }

    /// <summary>
    /// WaitForSecondsRealtime runs on unscaled time, so the one-second delay still passes while
    /// Time.timeScale is 0.
    /// </summary>
    public IEnumerator SetPauseIENumerator(bool setPause)
    {
        yield return new WaitForSecondsRealtime(1);
        SetPause(setPause);
    }

    /// <summary>
    /// Writes the flag through Instance rather than this. Pausing sets the time scale to 0 and
    /// blurs the view. Resuming clears the blur, restores OriginalTimeScale and resets SlowTicks.
    /// </summary>
    internal void SetPause(bool isPaused)
    {
        Instance._isPaused = isPaused;
        if (isPaused)
        {
            Time.timeScale = 0;
            Globals.SetDepthOfField(5, 2, 40);
        }
        else
        {
            Globals.SetDepthOfField(0, 0, 0);
            Time.timeScale = OriginalTimeScale;
            Globals.SlowTicks = 0;
        }
    }


    /// <summary>
    /// Shows a single alert, chosen by priority: a trophy first, then quest 0, 1 or 2, then a
    /// score. The defaults of -1 and -2 select nothing. A scoreIndex above 100 means close but a
    /// new record, and one from 1 to 100 means a new high score; both apply only in the Game state.
    /// Example: 150 in game shows the close-record fanfare, and 5 shows the new high score.
    /// </summary>
    internal void ShowAlertPanel(int trophyIndex = -1, int questIndex = -1, int scoreIndex = -2, int score = -1)
    {
        try
        {
            CloseHelp();
            if (trophyIndex > -1)
            {
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareTrophy, true);
                AchievmentsTrophies.Instance.WonTrophyText.text = AchievmentsTrophies.Instance.Trophies[trophyIndex].Name;
                AchievmentsTrophies.Instance.WonTrophyImage.sprite = AchievmentsTrophies.Instance.Trophies[trophyIndex].Sprite;
                Globals.WonTrophyPanel.SetActive(true);
            }
            else if (questIndex == 0)
            {
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareQuest, true);
                AchievmentsTrophies.Instance.WonTrophyText.text = GUITranslator.Instance.GetLocalisedText(Globals.QuestOfDayPanel.GetComponent<Assets.Scripts.QuestOfThe>().GetQuestText(0));
                AchievmentsTrophies.Instance.WonTrophyImage.sprite = IconDayQuest;
                Globals.WonTrophyPanel.SetActive(true);
            }
            else if (questIndex == 1)
            {
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareQuest, true);
                AchievmentsTrophies.Instance.WonTrophyText.text = GUITranslator.Instance.GetLocalisedText(Globals.QuestOfDayPanel.GetComponent<Assets.Scripts.QuestOfThe>().GetQuestText(1));
                AchievmentsTrophies.Instance.WonTrophyImage.sprite = IconDayQuest;
                Globals.WonTrophyPanel.SetActive(true);
            }
            else if (questIndex == 2)
            {
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareQuest, true);
                AchievmentsTrophies.Instance.WonTrophyText.text = GUITranslator.Instance.GetLocalisedText(Globals.QuestOfDayPanel.GetComponent<Assets.Scripts.QuestOfThe>().GetQuestText(2));
                AchievmentsTrophies.Instance.WonTrophyImage.sprite = IconDayQuest;
                Globals.WonTrophyPanel.SetActive(true);
            }
            else if (scoreIndex > 100 && Instance.State == States.Game)
            {
                //close but new record
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareScore, true);
                AchievmentsTrophies.Instance.WonTrophyText.text = GUITranslator.Instance.GetLocalisedText("_CloseNewHiscore");
                AchievmentsTrophies.Instance.WonTrophyImage.sprite = IconHiScoreBefore;
                Globals.WonTrophyPanel.SetActive(true);
            }
            else if (scoreIndex > 0 && Instance.State == States.Game)
            {
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareScore, true);
                AchievmentsTrophies.Instance.WonTrophyText.text = GUITranslator.Instance.GetLocalisedText("_GotNewHiscore");
                AchievmentsTrophies.Instance.WonTrophyImage.sprite = IconHiScore;
                Globals.WonTrophyPanel.SetActive(true);
            }
        }
        catch (Exception e)
        {
            // Errors while filling the panel are logged rather than thrown, so the hide coroutine
            // below still starts.
            Debug.LogError("Error showing achievement\n" + e.ToString());
        }
        // The hide timer starts on every call, even when no alert was shown.
        StartCoroutine(Instance.DisableTrophyPanel());
    }

    internal IEnumerator DisableTrophyPanel()
    {
        // WaitForSeconds uses scaled time, so while the game is paused at a time scale of 0 the
        // panel stays up until play resumes.
        yield return new WaitForSeconds(8);
        Globals.WonTrophyPanel.SetActive(false);
    }

    /// <summary>
    /// In arcade mode, the rank and score go to the first label pair under arcade captions, and the
    /// mission pair is blanked. In other modes, flag "OA" fills the overall pair and any other flag
    /// fills the mission pair, leaving the other pair unchanged.
    /// </summary>
    internal void FillScoreInfoOnline(string rank, string hiScore, string flag)
    {
        if (Globals.GameMode == GameModes.Arcade)
        {
            TextOnlineOaPlace.text = GUITranslator.Instance.GetLocalisedText("_OnlineArcadePlace") + ": " + rank;
            TextOnlineOaHi.text = GUITranslator.Instance.GetLocalisedText("_OnlineArcadeTopScore") + ": " + hiScore;

            TextOnlineMiPlace.text = "";
            TextOnlineMiHi.text = "";
        }
        else
        {
            if (flag == "OA")
            {
                TextOnlineOaPlace.text = GUITranslator.Instance.GetLocalisedText("_OnlineOverallPlace") + ": " + rank;
                TextOnlineOaHi.text = GUITranslator.Instance.GetLocalisedText("_OnlineOverallTopScore") + ": " + hiScore;
            }
            else
            {
                TextOnlineMiPlace.text = GUITranslator.Instance.GetLocalisedText("_OnlineMissionPlace") + ": " + rank;
                TextOnlineMiHi.text = GUITranslator.Instance.GetLocalisedText("_OnlineMissionTopScore") + ": " + hiScore;
            }
        }
    }

    /// <summary>
    /// The button shows the continue icon and the "_Start" tooltip only when checkForContinue is
    /// set, the mode is arcade and CheckArcadeStart returns true. Otherwise it shows the back icon
    /// with "_SelectModuleFirst". The icon is the second Image found in the button's hierarchy.
    /// </summary>
    internal void RefreshStartArcadeFromModulesButton(bool checkForContinue)
    {
        if (checkForContinue && Globals.GameMode == GameModes.Arcade && Globals.ShipSettingsPanel.GetComponent<AbiliesSettingsGui>().CheckArcadeStart())
        {
            StartArcadeFromModulesButton.GetComponent<ToolTip>().TextTranslatableKey = "_Start";
            StartArcadeFromModulesButton.GetComponentsInChildren<Image>()[1].sprite = IconContinue;
        }
        else
        {
            StartArcadeFromModulesButton.GetComponent<ToolTip>().TextTranslatableKey = "_SelectModuleFirst";
            StartArcadeFromModulesButton.GetComponentsInChildren<Image>()[1].sprite = IconBack;
        }
    }

    /// <summary>
    /// Moves the mission selection one entry up or down from the Navigator's current object.
    /// </summary>
    public void ClickMissionScroll(bool up)
    {
        if (up)
            Navigator.Instance.NextAbove(Navigator.Instance.CurrentGO);
        else
            Navigator.Instance.NextBelow(Navigator.Instance.CurrentGO);
    }

    /// <summary>
    /// Quality 0 brightens each material's base color by 1.25, and quality 1 darkens it to 0.8.
    /// Qualities 2 and 3 use the base color, and any other level leaves the color as it is.
    /// Multiplying a Color scales alpha too: a base of 0.4 on every channel becomes 0.5 at quality
    /// 0.
    /// </summary>
    private void SetQualityMaterials()
    {
        foreach (var mat in MaterialsForQuality)
        {
            if (Globals.QualityLevel == 0)
                mat.Material.color = mat.BaseColor * 1.25f;
            if (Globals.QualityLevel == 1)
                mat.Material.color = mat.BaseColor * .8f;
            if (Globals.QualityLevel == 2)
                mat.Material.color = mat.BaseColor;
            if (Globals.QualityLevel == 3)
                mat.Material.color = mat.BaseColor;
        }
    }
}
