/*
 * Keeps a single live GameManager, restyles the text on every menu button at startup, and on a
 * first start runs a timed frame-rate benchmark that moves graphics quality up or down before the
 * first configuration panel appears. Awake claims the static Instance and grabs the camera's
 * SineWave before any Start runs. Start then takes one of two paths: a first start builds the
 * base, runs CheckContinue and launches FillStartConfig, while a returning start checks the
 * language, runs CheckContinue and schedules LateStart. The benchmark writes its choices through
 * GameOptions and BenchmarkManager as option strings. SetGlobalOptionsAndHDR later reads those
 * strings back into Globals flags and the camera's HDR setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CarterGames.Assets.AudioManager;
using Enviro;
using BrileVo;

using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Debug = UnityEngine.Debug;
using Random = System.Random;

#pragma warning disable CS0618

public partial class GameManager : MonoBehaviour
{
    // Secret Cheats, disabled by default

    #region Cheats

    private bool canCheat;
    private bool canScreenshot;

    #endregion

    public PostProcessVolume GlobalsPostProcess;
    public PostProcessVolume UnderWaterPostProcess;
    public EnviroWeatherType EnviroClearSky;
    public States State;
    public bool Completed;
    public GameObject messageBox;
    public Canvas MainCanvas;
    public GameObject WaitIndicator;
    public Font UIFont;
    public CameraController CameraManager;
    /// <summary>
    /// Set in Awake to the first GameManager that wakes, and FillStartConfig reaches TextFPS
    /// through this static instead of through this.
    /// </summary>
    public static GameManager Instance;
    public Color BlinkRed;
    public Color BlinkYellow;
    public FPSCounter FPSCounter;
    public GameObject BossHUD;
    public GameObject BossBar;
    public Text BossText;
    public Text FPSText;
    public Text LoadLabel;
    public dreamloLeaderBoard LeaderBoard;
    public SteamLeaderboard SteamLeaderboard;
    public Text LeaderBoardIndexText;
    public Text LeaderBoardWarning;


    #region Score Panel

    // Score

    private string highScores;

    public Text HiscoresPlaceText;
    public Text HiscoresNameText;
    public Text HiscoresScoreText;
    public Text HiscoresShipText;
    public Text HiscoresDateText;
    public Text HiscoresDifficultyText;
    public Text HiscoresRatingText;
    public Text HiscoresLocalPlaceText;
    public Text HiscoresLocalNameText;
    public Text HiscoresLocalScoreText;
    public Text HiscoresLocalShipText;
    public Text HiscoresLocalDateText;
    public Text HiscoresLocalDifficultyText;
    public Text HiscoresLocalRatingText;
    public GameObject ScrollViewLeaderboardOnline;
    public GameObject ScrollViewLeaderboardLocal;
    public GameObject ManualPanel;

    public Text TextYourScore;
    public Text TextYourScoreOverall;
    public Text TextYourScoreInfo;

    public Text TextOnlineOaPlace;
    public Text TextOnlineOaHi;
    public Text TextOnlineMiPlace;
    public Text TextOnlineMiHi;

    public Text TextLocalOaPlace;
    public Text TextLocalOaHi;
    public Text TextLocalMiPlace;
    public Text TextLocalMiHi;

    #endregion


    #region Failed Panel

    // Game over

    public TextMeshProUGUI MissionAsteroidsNo;
    public TextMeshProUGUI MissionAsteroidsLabel;
    public TextMeshProUGUI MissionEnemiesNo;
    public TextMeshProUGUI MissionEnemiesLabel;
    public TextMeshProUGUI MissionBossNo;
    public TextMeshProUGUI MissionBossLabel;
    public TextMeshProUGUI MissionStructuresNo;
    public TextMeshProUGUI MissionStructuresLabel;
    public TextMeshProUGUI MissionDamageNo;
    public TextMeshProUGUI MissionDamageLabel;

    public Text TextFailedReason;
    public Text GamoverTitle; //! unused. We work with sprites

    public Text HelpText;
    public Text ManualText;
    private int _failed;

    #endregion


    #region Hangar

    public GameObject PlayerPrefab;
    public GameObject EvasionRocketPrefab;
    private GameObject EvasionRocket;

    public GameObject SpaceManagerGO;

    // Hangar
    public GameObject HangarMenuGO;
    public GameObject HumanBaseHangar;
    public GameObject HumanBaseShield;
    public GameObject HumanBaseFunk;
    public GameObject HangarHumanPrefab;
    public GameObject PlanetGO;
    public GameObject HangarHumanShip;
    public GameObject HangarHumanShip2;
    public GameObject HangarInsectoidPrefab;

    // various GOs
    public GameObject OverviewMapGO;
    public GameObject InnerSkySphere1;
    public GameObject InnerSkySphere2;

    public GameObject OptionsWindow;
    public GameObject SuperBomb;

    public GameObject LabelPaused;
    public GameObject LabelPausedNoJoystick;

    #endregion


    // i18n and GUI for online highscore

    #region Config Buttons

    public Color[] PlayerColors;

    public Button StartArcadeFromModulesButton;
    public Button ButtonPlayerKey; //! unused
    public Button SwitchPlayerButton;

    public Button ConfigButton;
    public Button LeaderboardButton;
    public Button NewGameButton;

    public Button NewArcadeButton;
    public Text StartLabel;
    public Button ContinueButton;
    public Button LoadGameButton;
    public Button ConfigLanguagesButton;

    public Button ButtonAbilities;
    public Button ButtonFactory;
    public Button ButtonSettings;

    public Button ButtonPlayMission;
    public Button ButtonCheatMaterial;
    public Button ButtonCheatMaterial2;
    public Button ButtonCheatModules;
    public Button ButtonCheatModules2;

    public Toggle ToggleDiffEasy; //! not present
    public Toggle ToggleDiffNormal; //! not present
    public Toggle ToggleDiffHard; //! not present

    public Button StartGameButton;
    public Button StartArcadeAbilitiesButton;
    public Button StartGameArcadeButton;
    public Button StartMapButton;

    public Toggle ToggleRetro;
    public Toggle ToggleRetroStart;

    #endregion


    #region Module Page

    public string[] ModuleTexts;

    public Sprite[] ModuleSprites;
    public Sprite[] ModuleSpritesDisabled;
    public Sprite[] PilotGimmicks;

    public Sprite SpriteF2;
    public Sprite SpriteF3;
    public Sprite SpriteF10;
    public Sprite SpriteF11;

    #endregion


    #region New Player Configure GUI

    public Text TextBuyHint;
    public Image ImageBuyHint;
    public GameObject CloseLanguagesButton;
    public GameObject DeutschButton;
    public GameObject ButtonBackToStart;
    public Image LanguageImage;
    public Text TextVersion;
    public PlayerManager PlayerManager;

    public GameObject PopUpPrefab;
    public GameObject TextPrefab;

    public GameObject HintFinger;
    public GameObject HintFingerDown;

    public Sprite IconEmpty;
    public Sprite IconContinue;
    public Sprite IconBack;
    public Sprite IconDayQuest;
    public Sprite IconWeekQuest;
    public Sprite IconHiScore;
    public Sprite IconHiScoreBefore;
    public Text TextPlayerConfigure;

    public Text TextFPS;
    public Text WaitPanelText;

    public Image Player1Panel;
    public Text Player1Headline;


    public Sprite SpriteDeutsch;
    public Sprite SpriteEnglish;
    public Sprite SpriteEspanol;
    public Sprite SpriteFrancais;

    public InputField InputPilotName;

    public InputField InputInitialShipName;
    public Button Player1Color;
    public Button ButtonConfigureNextPlayer;
    public Button ButtonSwitchPlayer;

    #endregion


    #region Bonus Panel

    // Bonus hints
    public Image BonusCompletedImage;
    public Text BonusCompletedText;
    public Image BonusSpecialImage;
    public Text BonusSpecialText;
    public Image BonusKeysImage;
    public Text BonusKeysText;
    public Image BonusMissionImage;
    public Text BonusMissionText;
    public Sprite SpriteBonus;

    #endregion


    #region Configs

    public Toggle ToggleFinished;
    public Toggle ToggleKeyCollected;
    public Toggle ToggleSpecialSelected;
    public Toggle ToggleHasLastMission;
    public Toggle ToggleSidescroller;
    public Toggle ToggleTopDown;
    public Toggle ToggleSidescroller2;
    public Toggle ToggleRandomize2;
    public Toggle ToggleTopDown2;

    // Options Menu
    public Text TextMetal;
    public Text TextPlasma;
    public Text TextTitanium;
    public Text TextAdmantium;
    public Text TextIridium;
    public Toggle ToggleRandomize;
    public Dropdown DropDownMusicAmbient;
    public Dropdown DropDownResolutionCombo;
    public Dropdown DropDownQualityCombo;
    /// <summary>
    /// Overwritten in Awake with the SineWave component on the main camera, which is then disabled,
    /// so an inspector value here does not survive.
    /// </summary>
    public SineWave SineWave;


    // Score Panel
    public Image SuccessSecretKeyImage;
    public Image SuccessResourceImage1;
    public Image SuccessResourceImage2;
    public Image SuccessResourceImage3;

    #endregion


    #region Arcade Panels

    // PilotSelect
    public RawImage Pilot1Base;
    public RawImage Pilot2Base;
    public Image Pilot1Gimmick1;
    public Image Pilot1Gimmick2;

    #endregion


    #region Audio Manager

    public AudioSource SFXAudioSource;
    public AudioSource SpeechAudioSource;
    public AudioClip SFXClick;
    public AudioClip SFXClickWrench;
    public AudioClip SFXNotAllowed;
    public AudioClip SFXBuy;
    public AudioClip SFXMechanics;
    public AudioClip SFXEngineFallback;
    public AudioClip SFXCounterBeep;
    public AudioManager AudioManager;

    #endregion


    public DateTime LastItemTime;
    public bool IsBossLevel;

    // Ambience count, to not swap on waiting panels
    internal PlanetInfo CurrentPlanetInfo;
    private DateTime _dateLastBackground;
    internal DateTime DateItemCollection;
    /// <summary>
    /// RefreshPauseLabel reads this to show or hide the pause label during play.
    /// </summary>
    internal bool _isPaused;
    private bool _isLeftHudVsisble;
    internal DateTime LastCommentTime;
    /// <summary>
    /// Captured in Start from Time.timeScale before Globals.Init or any coroutine runs, so it holds
    /// the scale that was active when the scene started.
    /// </summary>
    internal float OriginalTimeScale;

    // Translated panel info
    private string _textYes;
    private string _textNo;
    private string _textQuestionQuit;
    private string _textQuestionRestart;
    private string _textConfigureHere;
    private string _textSwitchPlayerHere;
    private string _textCloseLanguage;
    private string _textChooseLanguage;
    private string _textActivateItHere;
    internal string _textDistance;
    internal string _textEnemiesDestroyed;
    internal string _textBossesDestroyed;

    // Icon State for the Continue button
    internal Sprite ItemIcon;
    internal int ItemPlayerIndex;

    // HighScore
    private int _leaderboardIndex;
    private bool _updateStatics;
    private float _dateUpdated;
    public int MenuSwitch;
    private bool _controlsSet;
    /// <summary>
    /// Set while FillStartConfig applies a quality change; while it is true, FPS readings are not
    /// counted and no further switch can start.
    /// </summary>
    private bool _fpsIsSwitching;
    private bool _updateRunning;

    // Benchmark info
    private bool _measured;
    private int _screenWidth;
    private int _oldWidth;
    private int _oldHeight;
    private bool _joystickLogged;

    // New material preloader setting, to quarantee equal memory use
    // Atleast we know that earth*level background is in memory, and one other is maybe??
    // But we can not clean up memory this way, so maybe some textures are still in memory somewhere.
    public GameObject CurrentLandscapeGO;
    public GameObject CurrentWaterGO;
    public GameObject CurrentBasisGO;

    // New for migration  
    private int _gimmick1;
    private int _gimmick2;
    private int _gimmick4;

    private void Awake()
    {
        // Starting the item timer at wake time means elapsed time counts from scene load rather
        // than from DateTime.MinValue, the default for an unset DateTime.
        LastItemTime = DateTime.Now;
        // Singleton -> this needs to be done early
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Unity defers Destroy until the end of the frame, so a duplicate still runs the rest
            // of Awake, including the camera lookup below.
            Destroy(gameObject);
        }

        // Sinewave setting
        SineWave = Camera.main.GetComponent<SineWave>();
        // The main camera must carry a SineWave component or this line throws; the effect starts
        // switched off.
        SineWave.enabled = false;
    }

    // Pause Label is shared
    internal void RefreshPauseLabel()
    {
        // Outside the Game state both labels are left as they are. Inside it, the no-joystick
        // variant is always hidden and the plain label mirrors _isPaused.
        if (State == States.Game)
        {
            LabelPaused.SetActive(_isPaused);
            LabelPausedNoJoystick.SetActive(false);
        }
    }

    private bool _screenStartedResizing;

    private int _updateCounter;
    private bool _steamLeaderBoards;

    // Start is called before the first frame update
    void Start()
    {
        try
        {
            // Resolutions and the FPS counter are set up in their own try, so a failure there is
            // logged and the button styling below still runs.
            FillResolutions();

            FPSCounter = Camera.main.GetComponent<FPSCounter>();
        }
        catch (Exception e)
        {
            Debug.LogError("Error creating Enviro: " + e);
        }

        try
        {
            // Change button font size
            foreach (var obj in FindObjectsOfType<Button>())
            {
                // Don't change popUps
                if (obj.CompareTag("OptionForm"))
                {
                    // Buttons tagged OptionForm keep their own text layout.
                    continue;
                }

                // Every Text under the button is switched to UIFont at size 42, centred in its
                // box.
                var texts = obj.GetComponentsInChildren<Text>();

                for (int i = 0; i < texts.Count(); i++)
                {
                    texts[i].font = UIFont;

                    texts[i].fontSize = 42;
                    texts[i].alignment = TextAnchor.MiddleCenter;

                    // With exactly two labels, the first moves to y -28 and the second to y +28,
                    // placing them 56 units apart; any other count leaves y at 0.
                    int adjust = 0;
                    if (texts.Count() == 2)
                    {
                        if (i == 0)
                        {
                            adjust = -28;
                        }
                        else
                        {
                            adjust = 28;
                        }
                    }

                    // GetComponentsInChildren also returns the button's own Image first, so index
                    // 1 is the first child image. If that image has a sprite, the text starts at x
                    // 104 to clear the icon; otherwise it starts at 52 divided by the button's x
                    // scale, for example 104 at a scale of 0.5.
                    if (obj.GetComponentsInChildren<Image>().Length > 1 &&
                        obj.GetComponentsInChildren<Image>()[1].sprite != null)
                    {
                        // There are images on left
                        texts[i].rectTransform.anchoredPosition =
                            new Vector3(104, adjust);
                    }
                    else
                    {
                        texts[i].rectTransform.anchoredPosition =
                            new Vector3(52f / obj.transform.localScale.x, adjust);
                    }

                    // The width is a fixed 480 whenever a second image exists, even one without a
                    // sprite; otherwise it is 960 times the x scale, for example 480 at scale 0.5.
                    if (obj.GetComponentsInChildren<Image>().Length > 1)
                    {
                        texts[i].rectTransform.SetSizeWithCurrentAnchors(
                            RectTransform.Axis.Horizontal, 480);
                    }
                    else
                    {
                        texts[i].rectTransform.SetSizeWithCurrentAnchors(
                            RectTransform.Axis.Horizontal, 960 * obj.transform.localScale.x);
                    }
                }
            }

            OriginalTimeScale = Time.timeScale;

            // A false result from Globals.Init marks a first start. That path shows the loading
            // label, builds the base, runs CheckContinue and starts the benchmark after one
            // second, while a true result only rechecks the language and runs CheckContinue.
            var doStart = !Globals.Init();
            if (doStart)
            {
                // During first-start setup, Enviro audio is turned off, but only when both the
                // Enviro manager and its audio module exist.
                if (EnviroManager.instance != null && EnviroManager.instance.Audio != null)
                {
                    EnviroManager.instance.Audio.Disable();
                }

                LoadLabel.gameObject.SetActive(true);
                LoadLabel.text = "Please wait - loading startup data and measuring system performance";
                InstantiateBase();
                CheckContinue();
                StartCoroutine(FillStartConfig(1));
            }
            else if (GUITranslator.Instance != null)
            {
                GUITranslator.Instance.CheckLanguageAndCode(Globals.PlayerBinary.Language);
                CheckContinue();
            }

            // Set player Colors
            for (var i = 0; i < 20; i++)
            {
                // ColorBlock is a struct, so the copy is edited and then assigned back to the
                // button. The loop needs at least 20 buttons in the color panel and 20 entries in
                // PlayerColors, otherwise indexing throws into the catch below and the rest of the
                // setup is skipped.
                var cb = Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].colors;
                cb.normalColor = PlayerColors[i];
                cb.highlightedColor = PlayerColors[i];
                Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].colors = cb;
            }

            // Appends the localised full or trial suffix to the version label.
            if (Globals.GotF)
            {
                TextVersion.text += " " + GUITranslator.Instance.GetLocalisedText("_FullV");
            }
            else
            {
                TextVersion.text += " " + GUITranslator.Instance.GetLocalisedText("_TrialV");
            }

            _dateLastBackground = DateTime.Now;

            // A returning start defers LateStart by half a second, while a first start relies on
            // FillStartConfig instead.
            if (!doStart)
            {
                // if coming back not from first start
                StartCoroutine(LateStart(0.5f));
            }

            // The FPS label follows Globals.ShowFPS here; on a first start, FillStartConfig later
            // turns that flag on and then off again.
            FPSText.gameObject.SetActive(Globals.ShowFPS);

            // While canCheat holds its default of false, all four cheat buttons are hidden.
            if (!canCheat)
            {
                ButtonCheatMaterial.gameObject.SetActive(false);
                ButtonCheatMaterial2.gameObject.SetActive(false);
                ButtonCheatModules.gameObject.SetActive(false);
                ButtonCheatModules2.gameObject.SetActive(false);
            }

            // Screen width and height as they stand at the end of Start are kept as both the
            // current and the old size.
            _screenWidth = Screen.width;
            _oldWidth = Screen.width;
            _oldHeight = Screen.height;
        }
        catch (Exception e)
        {
            Debug.LogError("Error creating gamemanager start: " + e);
        }

        // These two calls sit outside the try, so trophies load and the loading label is hidden
        // even when the setup above failed.
        Globals.TrophiesPanel.GetComponent<SteamAchievementsAndStats>().Load();
        LoadLabel.gameObject.SetActive(false);
    }

    private IEnumerator FillStartConfig(float waitTime)
    {
        // This coroutine runs once, only on a first start, and waits waitTime seconds before doing
        // anything (Start passes 1).
        yield return new WaitForSeconds(waitTime);

        // system testing PHASE 1 - open in safe mode.

        // set to max safe mode.
        var benchMarkMax = (float)int.MaxValue;
        // Polls for GameOptions.Instance up to 10 times, 0.3 seconds apart, for about 3 seconds in
        // all; the code below proceeds after that either way.
        var count = 0;
        while (GameOptions.Instance == null && count < 10)
        {
            yield return new WaitForSeconds(0.3f);
            count++;
        }

        // Option values are stored as strings, written here in the current culture's number format.
        GameOptions.Instance.SetOptionValueByName("Gamma", 0.5f.ToString());
        GameOptions.Instance.SetOptionValueByName("EffectStrength", 0.6f.ToString());

        // The benchmark starts from Normal quality, so the first readings come from a middle
        // setting.
        GameOptions.Instance.SetQualitySettings(OptionQuality.Normal);

        GameOptions.Instance.SetGFXProjectQualityIntern("Normal");
        GameOptions.Instance.ApplyAndSaveOptions();

        // The benchmark runs in FromStart mode, and the FPS display is forced on so TextFPS shows
        // readings while samples are taken.
        BenchmarkManager.Instance.StartBenchmark(BenchmarkManager.BenchModes.FromStart, false);

        Globals.ShowFPS = true;
        Instance.TextFPS.gameObject.SetActive(true);
        // TESTING PHASE 2
        var jumps = 0;
        // jumps counts quality switches and caps the raise and Normal branches at 5. count tracks
        // accepted samples, while fallbackCount counts every 1.5-second poll.
        var maxFps = 0;
        var minFps = int.MaxValue;
        count = 0;
        var fallbackCount = 0;
        // The loop ends after 10 accepted samples or 20 polls, so it runs for at most about 30
        // seconds after the benchmark starts.
        while (count < 10 && fallbackCount < 20)
        {
            yield return new WaitForSeconds(1.5f);

            // if we still switched, we are skipping that since the framerate isn't comparable.
            if (!_fpsIsSwitching)
            {
                if (FPSCounter.m_CurrentFps > maxFps)
                {
                    maxFps = FPSCounter.m_CurrentFps;
                }

                // minFps follows the lowest reading seen since the last quality switch.
                if (FPSCounter.m_CurrentFps < minFps)
                {
                    minFps = FPSCounter.m_CurrentFps;
                }

                count++;
            }

            fallbackCount++;

            // Because && binds tighter than ||, this reads maxFps < 30 || (minFps < 30 && jumps <
            // 5). From here the tiers are: a reading below 30 goes to Low (0); max above 75 with
            // min above 45 goes to Ultra (3); max above 60 with min above 30 goes to High (2);
            // anything else goes to Normal (1). The same index goes to the dropdown, to
            // BenchmarkManager.ChangeQuality and to the QualityLevel check.
            if (maxFps < 30 || minFps < 30 && jumps < 5)
            {
                if (Globals.QualityLevel != 0 && !_fpsIsSwitching)
                {
                    _fpsIsSwitching = true;

                    GameOptions.Instance.SetQualitySettings(OptionQuality.Low);

                    GameOptions.Instance.SetGFXProjectQualityIntern("Low");
                    DropDownQualityCombo.value = 0;

                    // Apply to all levels
                    BenchmarkManager.Instance.ChangeQuality(0);

                    GameOptions.Instance.ApplyAndSaveOptions();

                    // Dropping three accepted samples after a switch makes the new level prove
                    // itself, so 7 becomes 4 and 2 becomes 0. Max and min also restart, so
                    // readings from the old level do not carry over.
                    count = Math.Max(0, count - 3);

                    maxFps = 0;
                    minFps = int.MaxValue;

                    // benchMarkMax caps later raises. The first drop sets it to 2, which blocks
                    // Ultra because that needs above 2; the second drop sets it to 1, which also
                    // blocks High because that needs above 1. Further drops leave it at 1.
                    if (benchMarkMax > 2)
                    {
                        benchMarkMax = 2;
                    }
                    else if (benchMarkMax > 1)
                    {
                        benchMarkMax = 1;
                    }

                    _fpsIsSwitching = false;

                    jumps++;
                }
            }
            else if (maxFps > 75 && minFps > 45 && jumps < 5)
            {
                // Readings that qualify for Ultra never fall through to the High branch, so with
                // benchMarkMax at 2 a run with max 80 and min 50 changes nothing.
                if (Globals.QualityLevel != 3 && benchMarkMax > 2 && !_fpsIsSwitching)
                {
                    _fpsIsSwitching = true;

                    GameOptions.Instance.SetQualitySettings(OptionQuality.Ultra);
                    GameOptions.Instance.SetGFXProjectQualityIntern("Ultra");
                    DropDownQualityCombo.value = 3;

                    // Apply to all levels
                    BenchmarkManager.Instance.ChangeQuality(3);

                    GameOptions.Instance.ApplyAndSaveOptions();

                    count = Math.Max(0, count - 3);

                    maxFps = 0;
                    minFps = int.MaxValue;

                    _fpsIsSwitching = false;

                    jumps++;
                }
            }
            else if (maxFps > 60 && minFps > 30 && jumps < 5)
            {
                // With benchMarkMax still above 1, High remains reachable after one drop, for
                // example when max is 65 and min is 40.
                if (Globals.QualityLevel != 2 && benchMarkMax > 1 && !_fpsIsSwitching)
                {
                    _fpsIsSwitching = true;

                    GameOptions.Instance.SetQualitySettings(OptionQuality.High);

                    GameOptions.Instance.SetGFXProjectQualityIntern("High");
                    DropDownQualityCombo.value = 2;

                    // Apply to all levels
                    BenchmarkManager.Instance.ChangeQuality(2);

                    GameOptions.Instance.ApplyAndSaveOptions();

                    count = Math.Max(0, count - 3);

                    maxFps = 0;
                    minFps = int.MaxValue;

                    _fpsIsSwitching = false;

                    jumps++;
                }
            }
            else
            {
                // Normal has no benchMarkMax check, so after drops the quality can still climb
                // back from Low to Normal, for example when max is 55 and min is 35.
                if (Globals.QualityLevel != 1 && jumps < 5 && !_fpsIsSwitching)
                {
                    _fpsIsSwitching = true;

                    GameOptions.Instance.SetQualitySettings(OptionQuality.Normal);

                    GameOptions.Instance.SetGFXProjectQualityIntern("Normal");
                    DropDownQualityCombo.value = 1;

                    // Apply to all levels
                    BenchmarkManager.Instance.ChangeQuality(1);

                    GameOptions.Instance.ApplyAndSaveOptions();

                    count = Math.Max(0, count - 3);

                    maxFps = 0;
                    minFps = int.MaxValue;

                    _fpsIsSwitching = false;

                    jumps++;
                }
            }
        }

        // Turns the FPS flag back off and saves, then moves the UI to the first configuration
        // panel and removes the hangar menu and both hangar ships if they exist.
        Globals.ShowFPS = false;
        GameOptions.Instance.ApplyAndSaveOptions();
        Globals.SetGUI(Globals.StartConfigPanel1);
        LoadLabel.gameObject.SetActive(false);
        if (HangarMenuGO != null)
        {
            Destroy(HangarMenuGO);
        }

        if (HangarHumanShip != null)
        {
            Destroy(HangarHumanShip);
        }

        if (HangarHumanShip2 != null)
        {
            Destroy(HangarHumanShip2);
        }

        Instance.TextFPS.gameObject.SetActive(false);
    }

    internal void SetGlobalOptionsAndHDR()
    {
        if (!Globals.BenchmarkPanel.activeInHierarchy)
        {
            // TargetFPS is left untouched while the benchmark panel is active, and Convert.ToInt16
            // throws if the stored string is not a whole number within the Int16 range.
            Application.targetFrameRate = Convert.ToInt16(GameOptions.Instance.GetOptionValueByName("TargetFPS"));
        }

        // Each flag becomes true only when its stored string equals true, ignoring case; any other
        // value gives false.
        Globals.UseDepthOfField = GameOptions.Instance.GetOptionValueByName("DepthOfField").ToLower() == "true";
        Globals.ShootLights = GameOptions.Instance.GetOptionValueByName("ManyLights").ToLower() == "true";
        Globals.QualityLevel = Globals.SetQuality(GameOptions.Instance.GetOptionValueByName("GlobalQuality"));
        Globals.UseHDR = GameOptions.Instance.GetOptionValueByName("HDR").ToLower() == "true";
        Globals.ShowFPS = GameOptions.Instance.GetOptionValueByName("ShowFPS").ToLower() == "true";
        Globals.ShowSimpleActionUI = GameOptions.Instance.GetOptionValueByName("ShowSimpleActionUI").ToLower() == "true";
        Globals.ShowPilotPortraits = GameOptions.Instance.GetOptionValueByName("ShowPilotPortraits").ToLower() == "true";
        // Using the joystick like a mouse also requires a connected joystick whose display name
        // does not start with BEEF-.
        Globals.UseJoystickLikeMouse =
            GameOptions.Instance.GetOptionValueByName("UseJoystickLikeMouse").ToLower() == "true" &&
            UnityEngine.InputSystem.Joystick.current != null &&
            !UnityEngine.InputSystem.Joystick.current.displayName.StartsWith("BEEF-");

        // HDR is pushed to the main camera and the FPS label follows ShowFPS before SetQuality
        // runs as the last step.
        Camera.main.allowHDR = Globals.UseHDR;
        FPSText.gameObject.SetActive(Globals.ShowFPS);

        SetQuality();
    }

    private DateTime _dateLastClicked;


    #region Quality Settings implementation	

    private int _targetFrameRate;

    public Texture2D MouseWaitingTexture;

    #endregion

    #region Preloader of materials to keep memory space constant

    // Dictionaries cant be shown in editor
    public List<MaterialForQuality> MaterialsForQuality;

    #endregion
}
