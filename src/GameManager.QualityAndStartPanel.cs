/*
 * Applies the selected quality tier (Globals.QualityLevel) to the Enviro sky, fog, cloud, aurora
 * and reflection settings, the MK glow effect, Unity's quality settings and the main camera, and
 * also drives the start and language panels and the sound helpers. SetQuality is the entry point:
 * it calls SetQualityEnviro and SetQualityMaterials first, then sets glow, HDR, mipmap limits and
 * Enviro audio volumes, all inside one try/catch. The start-panel path runs ShowStartPanel, then
 * FillStartPanel, then TranslateGui, while CheckContinue lays out the start buttons depending on
 * whether save files exist. PlaySpeech and the two PlaySFX overloads share audio sources, and the
 * SpeechPlayed flags make indexed speech lines play once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public partial class GameManager : MonoBehaviour
{
    // Class that manages all game logic and flow

    public void SetQualityEnviro()
    {
        // These four sky and reflection values are written for every quality level before
        // branching, so the branches below only change fog, clouds, aurora and reflection-probe
        // settings.
        Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsIntensity = 1.2f;
        Enviro.EnviroManager.instance.Sky.Settings.intensity = 0.25f;
        Enviro.EnviroManager.instance.Sky.Settings.moonMode = Enviro.EnviroSky.MoonMode.SmallMoons;
        Enviro.EnviroManager.instance.Sky.Settings.moonPhase = 0f;
        // Levels below 1 take the cheapest path: volumetric fog and clouds are off, and the flat
        // and cirrus cloud layers are switched on at full coverage instead.
        if (Globals.QualityLevel < 1)
        {
            Enviro.EnviroManager.instance.Fog.Settings.volumetrics = false;
            Enviro.EnviroManager.instance.Fog.Settings.quality = Enviro.EnviroFogSettings.Quality.Low;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsQuality.volumetricClouds = false;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.dualLayer = false;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.depthBlending = false;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.cloudShadows = false;
            Enviro.EnviroManager.instance.FlatClouds.settings.useCirrusClouds = true;
            Enviro.EnviroManager.instance.FlatClouds.settings.useFlatClouds = true;
            Enviro.EnviroManager.instance.FlatClouds.settings.cirrusCloudsCoverage = 1f;
            Enviro.EnviroManager.instance.FlatClouds.settings.flatCloudsCoverage = 1f;
            Enviro.EnviroManager.instance.Aurora.active = false;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraIntensityModifier = 1f;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraBrightness = 100f;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraSteps = 24;
            Enviro.EnviroManager.instance.Objects.globalReflectionProbe.enabled = false;
            return;
        }
        // Levels above 2 turn every effect on, including cloud shadows, which level 2 leaves off;
        // flat clouds are disabled while cirrus stays on.
        if (Globals.QualityLevel > 2)
        {
            Enviro.EnviroManager.instance.Fog.Settings.volumetrics = true;
            Enviro.EnviroManager.instance.Fog.Settings.quality = Enviro.EnviroFogSettings.Quality.High;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsQuality.volumetricClouds = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.dualLayer = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.depthBlending = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.cloudShadows = true;
            Enviro.EnviroManager.instance.FlatClouds.settings.useCirrusClouds = true;
            Enviro.EnviroManager.instance.FlatClouds.settings.useFlatClouds = false;
            Enviro.EnviroManager.instance.Aurora.active = true;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraIntensityModifier = 1f;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraBrightness = 100f;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraSteps = 24;
            Enviro.EnviroManager.instance.Objects.globalReflectionProbe.enabled = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsUpdateOnGameTime = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsUpdateOnPosition = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionResolution = Enviro.EnviroReflections.GlobalReflectionResolution.x512;
            // As a layer bit mask, -1 has all bits set, so every layer is rendered into the global
            // reflections.
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionLayers = -1;
            // Any setting a branch does not assign keeps its earlier value, so after switching
            // from level 3 to 2 these thresholds stay at 0.01 and the layer mask stays at -1.
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsTimeTreshold = 0.01f;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsPositionTreshold = 0.01f;
            return;
        }
        // Level 2 matches the top tier except that cloud shadows and cirrus are off and
        // reflections render at 256 instead of 512.
        if (Globals.QualityLevel == 2)
        {
            Enviro.EnviroManager.instance.Fog.Settings.volumetrics = true;
            Enviro.EnviroManager.instance.Fog.Settings.quality = Enviro.EnviroFogSettings.Quality.High;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsQuality.volumetricClouds = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.dualLayer = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.depthBlending = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.cloudShadows = false;
            Enviro.EnviroManager.instance.FlatClouds.settings.useCirrusClouds = false;
            Enviro.EnviroManager.instance.FlatClouds.settings.useFlatClouds = false;
            Enviro.EnviroManager.instance.Aurora.active = true;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraIntensityModifier = 1f;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraBrightness = 100f;
            Enviro.EnviroManager.instance.Aurora.Settings.auroraSteps = 24;
            Enviro.EnviroManager.instance.Objects.globalReflectionProbe.enabled = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsUpdateOnGameTime = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsUpdateOnPosition = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionResolution = Enviro.EnviroReflections.GlobalReflectionResolution.x256;
            return;
        }
        // Level 1 keeps volumetric clouds but uses low fog quality, no aurora, and a 128
        // reflection resolution that does not refresh with game time or position; this last branch
        // needs no return.
        if (Globals.QualityLevel == 1)
        {
            Enviro.EnviroManager.instance.Fog.Settings.volumetrics = true;
            Enviro.EnviroManager.instance.Fog.Settings.quality = Enviro.EnviroFogSettings.Quality.Low;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsQuality.volumetricClouds = true;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.cloudShadows = false;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.dualLayer = false;
            Enviro.EnviroManager.instance.VolumetricClouds.settingsGlobal.depthBlending = false;
            Enviro.EnviroManager.instance.FlatClouds.settings.useCirrusClouds = false;
            Enviro.EnviroManager.instance.FlatClouds.settings.useFlatClouds = false;
            Enviro.EnviroManager.instance.Aurora.active = false;
            Enviro.EnviroManager.instance.Objects.globalReflectionProbe.enabled = true;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsUpdateOnGameTime = false;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionsUpdateOnPosition = false;
            Enviro.EnviroManager.instance.Reflections.Settings.globalReflectionResolution = Enviro.EnviroReflections.GlobalReflectionResolution.x128;
        }
    }

    /// <summary>
    /// Runs every quality step inside a single try/catch, so an exception is logged and not
    /// rethrown, and any settings applied before the failing step stay in effect.
    /// </summary>
    public void SetQuality()
    {
        try
        {
            // Enviro and material settings go first, so if either throws, the glow, camera and
            // audio steps below are skipped.
            SetQualityEnviro();
            SetQualityMaterials();
            MK.Glow.Legacy.MKGlow GlowScript = Camera.main.GetComponent<MK.Glow.Legacy.MKGlow>();
            if (GlowScript != null)
            {
                // Levels 0 to 3 map one to one onto glow quality, and any other level leaves the
                // glow quality unchanged.
                if (Globals.QualityLevel == 3)
                {
                    GlowScript.quality = MK.Glow.Quality.High;
                }
                else if (Globals.QualityLevel == 2)
                {
                    GlowScript.quality = MK.Glow.Quality.Medium;
                }
                else if (Globals.QualityLevel == 1)
                {
                    GlowScript.quality = MK.Glow.Quality.Low;
                }
                else if (Globals.QualityLevel == 0)
                {
                    GlowScript.quality = MK.Glow.Quality.Disabled;
                }
            }

            // Level 0 turns HDR and shoot lights off and allows dynamic resolution; a mipmap limit
            // of 2 drops the two largest mip levels, so a 2048 texture is sampled at 512.
            if (Globals.QualityLevel == 0)
            {
                Camera.main.allowHDR = false;
                Globals.ShootLights = false;
                QualitySettings.SetQualityLevel(0);
                QualitySettings.globalTextureMipmapLimit = 2;
                Camera.main.allowDynamicResolution = true;
            }
            else
            {
                // Levels 1 to 3 map directly onto Unity quality indices; a level above 3 keeps the
                // current Unity quality and mipmap limit but still goes through the rest of this
                // branch.
                if (Globals.QualityLevel == 3)
                {
                    QualitySettings.SetQualityLevel(3);
                    QualitySettings.globalTextureMipmapLimit = 0;
                }
                if (Globals.QualityLevel == 2)
                {
                    QualitySettings.SetQualityLevel(2);
                    QualitySettings.globalTextureMipmapLimit = 0;
                }
                if (Globals.QualityLevel == 1)
                {
                    QualitySettings.SetQualityLevel(1);
                    // A limit of 1 halves each texture axis, for example from 2048 to 1024.
                    QualitySettings.globalTextureMipmapLimit = 1;
                }
                Camera.main.allowDynamicResolution = false;
                // The option is stored as a string, and only a case-insensitive "true" turns shoot
                // lights on; any other value turns them off.
                Globals.ShootLights = GameOptions.Instance.GetOptionValueByName("ManyLights").ToLower() == "true";
                Camera.main.allowHDR = Globals.UseHDR;

                // HDR on Enviro's camera and on the reflection probe is kept in step with the main
                // camera, all three following Globals.UseHDR.
                Enviro.EnviroManager.instance.Camera.allowHDR = Globals.UseHDR;
                if (Enviro.EnviroManager.instance.Objects != null)
                {
                    Enviro.EnviroManager.instance.Objects.globalReflectionProbe.myProbe.hdr = Globals.UseHDR;
                }
            }

            // The ambient, weather and thunder volumes are set to zero at every quality level
            // whenever Enviro has an audio module.
            if (Enviro.EnviroManager.instance.Audio != null)
            {
                // Sfx vs ambient
                Enviro.EnviroManager.instance.Audio.Settings.ambientMasterVolume = 0;
                Enviro.EnviroManager.instance.Audio.Settings.weatherMasterVolume = 0;
                Enviro.EnviroManager.instance.Audio.Settings.thunderMasterVolume = 0;
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error in SetQuality:" + ex);
        }
    }

    /// <summary>
    /// Waits one second, then shows the start panel only when the game was not reloaded; the
    /// quotation hint is shown at most once because its flag is cleared before ShowHelp runs.
    /// </summary>
    private IEnumerator ShowStartPanel()
    {
        yield return new WaitForSeconds(1f);
        if (!Globals.IsReloaded)
        {
            FillStartPanel();
            Globals.SetGUI(Globals.StartPanel);
        }
        if (_quotationHint)
        {
            _quotationHint = false;
            ShowHelp(6, 3);
        }
    }

    /// <summary>
    /// After the delay, the help panel is closed only if its second child is not active in the
    /// hierarchy, so GetChild(1) needs the panel to have at least two children.
    /// </summary>
    public IEnumerator CloseHelpPanel(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (!Globals.HelpPanel.transform.GetChild(1).gameObject.activeInHierarchy)
        {
            CloseHelp();
        }
    }

    /// <summary>
    /// Entries are added to whatever options the dropdown already holds, and only sizes larger than
    /// 600x400 whose aspect ratio is within 0.1 of the current one are kept.
    /// </summary>
    private void FillResolutions()
    {
        // Fill resolution combo in start panel
        int countEntries = 0;
        // For example, on a 1920x1080 screen the ratio is 1.778, so 1280x720 is kept (difference
        // 0) and 1280x1024 is dropped (1.25, difference 0.53).
        float currAspectRatio = (float)Screen.currentResolution.width / Screen.currentResolution.height;
        foreach (Resolution resolution in Screen.resolutions)
        {
            if (resolution.width > 600 && resolution.height > 400 && Mathf.Abs((float)resolution.width / resolution.height - currAspectRatio) < 0.1f)
            {
                DropDownResolutionCombo.options.Add(new Dropdown.OptionData(ResToString(resolution)));
                // countEntries counts only the entries added here, so it matches the dropdown
                // position when the list started empty; the refresh rate must also match, so the
                // same size at another rate is not selected.
                if (Screen.currentResolution.width == resolution.width && Screen.currentResolution.height == resolution.height && Screen.currentResolution.refreshRate == resolution.refreshRate)
                {
                    DropDownResolutionCombo.value = countEntries;
                }
                countEntries++;
            }
        }
    }

    /// <summary>
    /// Computes the diagonal in pixels divided by dpi, giving the screen diagonal in inches; for
    /// example 1920x1080 is about 2203 pixels, or about 22.9 at 96 dpi. Screen.dpi is 0 when the
    /// platform cannot report it.
    /// </summary>
    void RearrangeGui(int oldWidth = 0, int oldHeight = 0)
    {
        Globals.Inch = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        Globals.Inch /= Screen.dpi;
        // FlyIn children are reset to the old size only when both old dimensions are given, so the
        // default call just rescales the canvas.
        if (oldWidth != 0 && oldHeight != 0)
        {
            foreach (Transform child in MainCanvas.transform)
            {
                if (child.GetComponent<FlyIn>())
                {
                    child.GetComponent<FlyIn>().Reset(oldWidth, oldHeight);
                }
            }
        }
        // The scale is the smaller of width/1920 and height/1080, capped at 1.33: 1280x1024 gives
        // 0.667, and 3840x2160 would give 2 but is capped at 1.33.
        MainCanvas.scaleFactor = Mathf.Min(1.33f, Mathf.Min((float)Screen.width / 1920, (float)Screen.height / 1080));
    }

    private void FillStartPanel()
    {
        // The randomize toggle mirrors the first player's RandomGameplay and is off when no
        // players exist.
        ToggleRandomize.isOn = Globals.Players.Count > 0 && Globals.Players[0].RandomGameplay;
        TranslateGui();
    }

    /// <summary>
    /// When allowLoad is false, the GUI is translated to "DE" without changing CurrentLanguage;
    /// otherwise an unset language falls back to the player's saved language.
    /// </summary>
    public void TranslateGui(bool allowLoad = true)
    {
        if (allowLoad)
        {
            if (string.IsNullOrEmpty(GUITranslator.Instance.CurrentLanguage))
            {
                GUITranslator.Instance.CurrentLanguage = Globals.PlayerBinary.Language;
            }
            GUITranslator.Instance.UpdateGUI(GUITranslator.Instance.CurrentLanguage);
        }
        else
        {
            GUITranslator.Instance.UpdateGUI("DE");
        }
        // Every '1' character in the localized text becomes the first digit of the one-based
        // player index: index 2 gives '3', but index 9 gives "10", of which only '1' is used.
        TextPlayerConfigure.text = GUITranslator.Instance.GetLocalisedText("_PlayerConfigure").Replace('1', (Globals.ConfigurePlayerIndex + 1).ToString()[0]);
        // These cached strings are re-read on every call so that hints and dialogs built later
        // follow a language change.
        _textConfigureHere = GUITranslator.Instance.GetLocalisedText("_ConfigureHere");
        _textSwitchPlayerHere = GUITranslator.Instance.GetLocalisedText("_SwitchPlayerHere");
        _textChooseLanguage = GUITranslator.Instance.GetLocalisedText("_ChooseLanguage");
        _textCloseLanguage = GUITranslator.Instance.GetLocalisedText("_CloseLanguage");
        _textActivateItHere = GUITranslator.Instance.GetLocalisedText("_ActivateItHere");
        _textYes = GUITranslator.Instance.GetLocalisedText("_Yes");
        _textNo = GUITranslator.Instance.GetLocalisedText("_No");
        _textQuestionQuit = GUITranslator.Instance.GetLocalisedText("_questionQuit");
        _textQuestionRestart = GUITranslator.Instance.GetLocalisedText("_questionRestart");
        _textDistance = GUITranslator.Instance.GetLocalisedText("_Distance");
        _textEnemiesDestroyed = GUITranslator.Instance.GetLocalisedText("_EnemiesDestroyed");
        _textBossesDestroyed = GUITranslator.Instance.GetLocalisedText("_BossesDestroyed");
    }

    public void CloseLanguage()
    {
        PlaySFX(SFXClick);
        // Close the language panel by either leaving to the start panel or the info panel
        CheckContinue();
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu, false);
        if (!_updateRunning)
        {
            _updateRunning = true;
        }
        // The start panel is refilled before it is shown again, so its toggle and texts use the
        // newly chosen language.
        if (Globals.LastPanel == Globals.StartPanel)
        {
            FillStartPanel();
        }
        Globals.SetGUI(Globals.LastPanel);
    }

    public void ShowLanguages()
    {
        PlaySFX(SFXClick);
        // Show the language panel with flags to be selected
        StartCoroutine(ShowHintFinger(DeutschButton, _textChooseLanguage, 5));
        GameOptions.Instance.ShowOptionsForm();
    }

    private void CheckContinue()
    {
        // Any file with a .sav extension in Globals.DataPath counts as a save and enables both the
        // continue and load buttons.
        bool found = Directory.GetFiles(Globals.DataPath, "*.sav").Count() > 0;
        ContinueButton.gameObject.SetActive(found);
        LoadGameButton.gameObject.SetActive(found);
        if (found)
        {
            StartLabel.text = GUITranslator.Instance.GetLocalisedText("_StartOrLoad");
            // The continue button needs at least two Text children: the first is cleared and the
            // second shows the label with the last save's data.
            ContinueButton.GetComponentsInChildren<Text>()[0].text = "";
            ContinueButton.GetComponentsInChildren<Text>()[1].text = GUITranslator.Instance.GetLocalisedText("_Continue") + ": " + Globals.GetGameData(Globals.PlayerBinary.LastSaveGame);
            // With saves, the four buttons form a two-by-two grid at x = -220 and 220, on rows y =
            // -190 and -360; without saves, the two new-game buttons sit together at y = -250.
            NewGameButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-220, -190, 0);
            NewArcadeButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(220, -190, 0);
            ContinueButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-220, -360, 0);
            LoadGameButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(220, -360, 0);
        }
        else
        {
            StartLabel.text = GUITranslator.Instance.GetLocalisedText("_StartNewGame");
            NewGameButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(-220, -250, 0);
            NewArcadeButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(220, -250, 0);
        }
    }

    public void ShowGameDatas()
    {
        Globals.SetGUI(Globals.GameDataPanel);
        // Opens the save-data panel with Init(true), while ChooseSaveSlot opens the same panel
        // with Init(false).
        Globals.GameDataPanel.GetComponent<GameDataController>().Init(true);
    }

    public void ChooseSaveSlot()
    {
        // Only Story mode goes through the save-slot panel first; every other mode starts the game
        // directly.
        if (Globals.GameMode == GameManager.GameModes.Story)
        {
            // Adventure select save slot
            Globals.SetGUI(Globals.GameDataPanel);
            Globals.GameDataPanel.GetComponent<GameDataController>().Init(false);
        }
        else
        {
            StartGame();
        }
    }

    public void PlaySFX(AudioClip sfx, Vector3 pos)
    {
        // PlayClipAtPoint plays through its own temporary source at pos, independent of
        // SFXAudioSource, so these sounds can overlap.
        AudioSource.PlayClipAtPoint(sfx, pos);
    }

    void PlaySpeech(string fileName, int index = -1)
    {
        // Index -1 means the line may be replayed; any other index plays once, because the flag is
        // set before loading, so even a failed load marks the line as played.
        if (index == -1 || !SpeechPlayed[index])
        {
            if (index > -1)
            {
                SpeechPlayed[index] = true;
            }
            try
            {
                // Stopping first cuts off any speech that is playing, so only one speech line is
                // heard at a time.
                SpeechAudioSource.Stop();
                AudioClip clip = Resources.Load("Speech/" + fileName) as AudioClip;
                SpeechAudioSource.clip = clip;
                SpeechAudioSource.PlayOneShot(clip);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error playing speech: " + fileName + "\n" + ex);
            }
        }
    }

    /// <summary>
    /// Plays only while the effect source reports time 0, so an effect requested while another is
    /// still playing is dropped rather than queued.
    /// </summary>
    public void PlaySFX(AudioClip sfx)
    {
        // Only play when nothing else is played yet
        if (SFXAudioSource.time == 0)
        {
            SFXAudioSource.clip = sfx;
            SFXAudioSource.loop = false;
            SFXAudioSource.Play();
        }
    }
}
