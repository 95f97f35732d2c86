/*
 * Runs a timed frame-rate benchmark on the scene under this object, at the active quality level or
 * at levels 0 to 3 in turn, and shows per-level scores with system details on a panel.
 * StartBenchmark(BenchModes, bool) sets up a fixed scene and the panel. StartBenchmark(bool) picks
 * All or Current and resets the counters first. Update adds each frame's FPS sample into the slot
 * for the current Globals.QualityLevel and, after 15 seconds, moves to the next level or calls
 * EndBenchmark. The frame cap is lifted while measuring and restored from the "TargetFPS" option
 * on end or quit.
 */
using System;
using Enviro;
using UnityEngine;
using UnityEngine.UI;

public class BenchmarkManager : MonoBehaviour
{
  // Static singleton instance
  public static BenchmarkManager Instance;

  /// <summary>
  /// The first instance becomes Instance and later copies destroy their object; in both cases the
  /// object is deactivated, so Update measures nothing until StartBenchmark activates it.
  /// </summary>
  void Awake()
  {
    if (Instance == null)
    {
      Instance = this;
    }
    else if (Instance != this)
    {
      //destroy if there is already an instance
      Destroy(gameObject);
    }
    gameObject.SetActive(false);
  }

  // Start is called before the first frame update
  void Start()
  {

  }

  /// <summary>
  /// Hides the panel and this object, returns to the config screen and puts back the frame cap that
  /// StartBenchmark removed.
  /// </summary>
  public void QuitBenchmarks()
  {
    Globals.BenchmarkPanel.gameObject.SetActive(false);
    Instance.gameObject.SetActive(false);
    GameManager.Instance.OpenConfig();
    Application.targetFrameRate = Convert.ToInt16(GameOptions.Instance.GetOptionValueByName("TargetFPS"));
  }

  /// <summary>
  /// Current measures the active level for one 15-second window. All measures levels 0, 1, 2 and 3
  /// one after another. FromStart and OpenFromOptions show empty or zero scores.
  /// </summary>
  public enum BenchModes
  {
    FromStart,
    Current,
    All,
    OpenFromOptions
  }

  public Dropdown DropDownQualityCombo;

  public Text FPS;
  public Text Score;
  public Text CurrentFPS;
  public Text SystemInfos;
  public Text WaitLabel;
  public GameObject ButtonStartAll;
  public GameObject ButtonStartCurrent;
  public GameObject ButtonQuit;
  public GameObject Target;
  /// <summary>
  /// Frames counted in the current measuring window. Update increments it before dividing by it, so
  /// it is at least 1 there.
  /// </summary>
  public int FrameCount = 0;

  private int fps;
  /// <summary>
  /// Sum of the per-frame FPS samples in the window; _timeElapsed is that window's length in
  /// seconds.
  /// </summary>
  private int totalFps;
  private float _timeElapsed;
  /// <summary>
  /// A score is the FPS sum divided by elapsed seconds. The fps fields hold the sum divided by
  /// frames. For 600 frames at 60 FPS over 10 s, the sum is 36000, the FPS is 60 and the score is
  /// 3600.
  /// </summary>
  private int scoreLow = 0;
  private int scoreNormal = 0;
  private int scoreHigh = 0;
  private int scoreUltra = 0;

  private int fpsLow = 0;
  private int fpsNormal = 0;
  private int fpsHigh = 0;
  private int fpsUltra = 0;

  public BenchModes BenchMode = BenchModes.FromStart;
  /// <summary>
  /// Index of the level being measured in All mode, from 0 up to 3.
  /// </summary>
  int _testedQuality = 0;
  /// <summary>
  /// Starts at -1 so the first UpdateQualityLevel call always counts as a change.
  /// </summary>
  public int _lastQualityLevel = -1;

  /// <summary>
  /// vSync off and a target of -1 remove the frame cap so the hardware limit is measured. Depth of
  /// field, summer clear sky and no water give every run the same scene.
  /// </summary>
  public void StartBenchmark(BenchModes benchMode, bool fromOutside = false)
  {
    QualitySettings.vSyncCount = 0;
    Application.targetFrameRate = -1;

    Globals.SetDepthOfField(20f, 5f, 40f);
    GameManager.Instance.SetEnviro(true, GameManager.Instance.EnviroClearSky, EnviroEnvironment.Seasons.Summer, 8, 0.2f, 0.2f, 0.1f);
    SpaceManager.instance.SetWater(false, false);
    BenchMode = benchMode;

    // During a run the start and quit buttons are hidden, so a window can't be restarted halfway;
    // Escape still quits through Update.
    if (benchMode != BenchModes.OpenFromOptions)
    {
      ButtonStartAll.SetActive(false);
      ButtonStartCurrent.SetActive(false);
      ButtonQuit.SetActive(false);
      WaitLabel.text = "Please wait - measuring system performance";
      WaitLabel.gameObject.SetActive(true);
    }
    else
    {
      ButtonStartAll.SetActive(true);
      ButtonStartCurrent.SetActive(true);
      ButtonQuit.SetActive(true);
      WaitLabel.gameObject.SetActive(false);
    }

    CameraController.Instance.SetSkyBox(CameraController.Instance.SkyBoxUniverse);
    GameManager.Instance.DeactivateMenuBackgrounds();
    // Destroy Asteroids
    foreach (Transform child in transform)
    {
      // Children whose name contains "aster" in any case are removed before a new glow field is
      // instantiated under this transform. Unity defers Destroy to the end of the frame, so the
      // loop can keep iterating.
      if (child.name.ToLower().Contains("aster"))
      {
        Destroy(child.gameObject);
      }
    }

    GalaxySpawner.Instance.InstantiateGlowField(transform);

    SpaceManager.instance.gameObject.SetActive(false);

    GameManager.Instance.State = GameManager.States.Benchmark;
    gameObject.SetActive(true);
    GameOptions.Instance.HideOptionsWindow();
    Globals.SetGUI(Globals.BenchmarkPanel);
    GameManager.Instance.SetQuality();
    // The reflection probes under this object are initialised again after SetQuality has applied
    // the level.
    ReflectionProbeGalaxy[] reflections = GetComponentsInChildren<ReflectionProbeGalaxy>();
    foreach (var refleciton in reflections)
    {
      refleciton.InitReflections();
    }
    FillScores();
    _timeElapsed = 0;

    // Setting Dropdown.value to a new value raises its onValueChanged event; the inequality checks
    // skip that when the dropdown already matches. A level outside 0 to 3 leaves it unchanged.
    if ((benchMode == BenchModes.FromStart) || fromOutside == true)
    {
      if (Globals.QualityLevel == 0 && DropDownQualityCombo.value != 0)
      {
        DropDownQualityCombo.value = 0;
      }

      else if (Globals.QualityLevel == 3 && DropDownQualityCombo.value != 3)
      {
        DropDownQualityCombo.value = 3;
      }

      else if (Globals.QualityLevel == 2 && DropDownQualityCombo.value != 2)
      {
        DropDownQualityCombo.value = 2;
      }

      else if (Globals.QualityLevel == 1 && DropDownQualityCombo.value != 1)
      {
        DropDownQualityCombo.value = 1;
      }
    }

    EnviroManager.instance.Reflections.UpdateModule();
    CameraController.Instance.SetBenchmarkCam(Target);
  }

  /// <summary>
  /// Chooses the panel text from BenchMode. Only All lists all four levels, and any level above 2
  /// goes to Ultra.
  /// </summary>
  private void FillScores()
  {
    if (BenchMode == BenchModes.All)
    {
      Score.text = $"Score:\nLow {scoreLow}\nNormal {scoreNormal}\nHigh {scoreHigh}\n Ultra {scoreUltra}\n";
      FPS.text = $"FPS:\nLow {fpsLow}\nNormal {fpsNormal}\nHigh {fpsHigh}\n Ultra {fpsUltra}\n";
    }
    else if (BenchMode == BenchModes.FromStart)
    {
      Score.text = "Score: 0";
      FPS.text = "FPS: 0";
    }
    else if (BenchMode == BenchModes.OpenFromOptions)
    {
      Score.text = $"Score:";
      FPS.text = $"FPS:";
    }
    else
    {
      // The guards show 0 before any time or frames exist. With totalFps 9000, 150 frames and 2.5
      // s, the panel shows Score 3600 and FPS 60.
      Score.text = $"Score: {(_timeElapsed > 0f ? (int)(totalFps / _timeElapsed) : 0)}";
      FPS.text = $"FPS: {(FrameCount > 0 ? totalFps / FrameCount : 0)}";
    }
  }

  public void ShowBenchmarkOptions()
  {
    StartBenchmark(BenchModes.OpenFromOptions, false);
  }

  /// <summary>
  /// All starts at level 0 and saves that choice before the scene is set up. Both modes zero the
  /// frame and FPS counters here, and StartBenchmark(BenchModes) zeroes the time.
  /// </summary>
  public void StartBenchmark(bool all)
  {
    if (all)
    {
      BenchMode = BenchModes.All;
      _testedQuality = 0;
      Instance.ChangeQuality(0);
      GameOptions.Instance.ApplyAndSaveOptions();
    }
    else
    {
      BenchMode = BenchModes.Current;
    }

    FrameCount = 0;
    totalFps = 0;
    CameraController.Instance.SetBenchmarkCam(Target);
    StartBenchmark(BenchMode, false);
  }

  void Update()
  {
    EnviroManager.instance.Reflections.UpdateModule();

    if (UnityEngine.InputSystem.Keyboard.current[UnityEngine.InputSystem.Key.Escape].wasPressedThisFrame)
    {
      QuitBenchmarks();
    }
    // The average is taken over the counter's sampled values, not as frames divided by time.
    FrameCount++;

    _timeElapsed += Time.deltaTime;
    fps = GameManager.Instance.FPSCounter.m_CurrentFps;
    totalFps += fps;
    CurrentFPS.text = "Current FPS: " + fps.ToString();

    // Scores are recorded only while a run measures, not on the panel opened from the options
    // nor after a run has ended. Any level other than 0, 1 or 2 is recorded as Ultra.
    if (BenchMode == BenchModes.OpenFromOptions)
    {
    }
    else if (Globals.QualityLevel == 0)
    {
      fpsLow = totalFps / FrameCount;
      scoreLow = (int)(totalFps / _timeElapsed);
    }
    else if (Globals.QualityLevel == 1)
    {
      fpsNormal = totalFps / FrameCount;
      scoreNormal = (int)(totalFps / _timeElapsed);
    }
    else if (Globals.QualityLevel == 2)
    {
      fpsHigh = totalFps / FrameCount;
      scoreHigh = (int)(totalFps / _timeElapsed);
    }
    else
    {
      fpsUltra = totalFps / FrameCount;
      scoreUltra = (int)(totalFps / _timeElapsed);
    }
    // Each window lasts just over 15 seconds. In All mode, four windows (levels 0 to 3) come
    // before EndBenchmark.
    if (BenchMode == BenchModes.All && _timeElapsed > 15)
    {
      if (_testedQuality < 3)
      {
        // Each level is measured on its own: time, frames and FPS sum start again.
        _timeElapsed = 0f;
        FrameCount = 0;
        totalFps = 0;
        _testedQuality++;
        Globals.QualityLevel = _testedQuality;
        Instance.ChangeQuality(_testedQuality);
        GameOptions.Instance.ApplyAndSaveOptions();
      }
      else
      {
        EndBenchmark();
      }
    }
    else if (BenchMode == BenchModes.Current && _timeElapsed > 15)
    {
      EndBenchmark();
    }

    // System details are rebuilt as text on every frame.
    SystemInfos.text = string.Format("{0}: "
              + "{1}\n"
              + "{2}\n"
              + "CPUs: {3} "
              + " Frequency: {4} "
              + " RAM: {5}"
              , SystemInfo.deviceName
              , Screen.currentResolution
              , SystemInfo.processorType
              , SystemInfo.processorCount
              , SystemInfo.processorFrequency
              , SystemInfo.systemMemorySize)

              + string.Format("\n{0}\n"
              + "RAM: {1}\n"
              + "{2}"
              , SystemInfo.graphicsDeviceName, SystemInfo.graphicsMemorySize, SystemInfo.graphicsDeviceVersion);
  }

  /// <summary>
  /// Shows the run's scores and restores the buttons and the frame cap. The object stays active
  /// (Escape still quits), but as a panel opened from the options it records no more scores, so
  /// they stay as the run left them.
  /// </summary>
  private void EndBenchmark()
  {
    FillScores();
    BenchMode = BenchModes.OpenFromOptions;
    ButtonStartAll.SetActive(true);
    ButtonStartCurrent.SetActive(true);
    ButtonQuit.SetActive(true);
    WaitLabel.gameObject.SetActive(false);
    Application.targetFrameRate = Convert.ToInt16(GameOptions.Instance.GetOptionValueByName("TargetFPS"));
  }

  /// <summary>
  /// Does nothing unless the global level changed. It reruns the scene setup in the current mode,
  /// then sets vSyncCount to the level number after StartBenchmark had set it to 0. Level 2 gives
  /// vSyncCount 2 and the option "x2", and level 0 gives "Off".
  /// </summary>
  internal void UpdateQualityLevel()
  {
    if (Globals.QualityLevel != _lastQualityLevel)
    {
      _lastQualityLevel = Globals.QualityLevel;
      StartBenchmark(BenchMode, false);
      QualitySettings.vSyncCount = Globals.QualityLevel;
      var vSync = "Off";
      if(Globals.QualityLevel > 0)
      {
        vSync = "x" + Globals.QualityLevel.ToString();
      }
      GameOptions.Instance.SetOptionValueByName("VSync", vSync);
    }
  }

  /// <summary>
  /// Sets the dropdown first and the global level second.
  /// </summary>
  internal void ChangeQuality(int qualityLevel)
  {
    DropDownQualityCombo.value = qualityLevel;
    Globals.QualityLevel = qualityLevel;
  }
}
