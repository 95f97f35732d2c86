/*
 * Drives the startup scene as a singleton. It scales the main canvas down for screens below
 * 1920×1080 and shows the version. Once LoadTime passes or F12 is pressed in build index 0, it
 * reveals the load image and starts one asynchronous load of scene 1. A sceneLoaded handler
 * registered in Awake resets the time scale for later scenes.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.InputSystem;

public class LevelLoader : MonoBehaviour
{

    public static LevelLoader Instance;

    public Canvas MainCanvas;
    public Text TextVersion;

    public int LastBuildIndex = 0;

    public float LoadTime;

    public GameObject LoadImage;

    private AsyncOperation _asyncOp;
    private float _timeElapsed = 0f;
    float _lifeTime = 0f;

    private bool _loaded = false;

    void Awake()
    {

        if (Instance == null)
        {
            // Removing before adding keeps the handler subscribed once.
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
            Instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (Screen.width < 1920 || Screen.height < 1080)
        {
            if (MainCanvas != null)
            {
                // The smaller ratio keeps the whole layout visible: 1600×1080 gives min(0.833, 1)
                // = 0.833.
                MainCanvas.scaleFactor = Mathf.Min(Screen.width / 1920f, Screen.height / 1080f);
            }
        }

        if (TextVersion != null)
        {
            TextVersion.text = "v" + Application.version;
        }
    }

    // Update is called once per frame
    void Update()
    {
        _lifeTime += Time.deltaTime;
        // _lifeTime keeps growing, so this holds every later frame; _loaded makes the load start
        // only once.
        if (_lifeTime > LoadTime || Keyboard.current[Key.F12].wasPressedThisFrame)
        {
            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                LoadImage.SetActive(true);
                if (TextVersion != null)
                {
                    TextVersion.gameObject.SetActive(true);
                }

                if (!_loaded)
                {
                    StartCoroutine(AsynchronousLoad(1));
                    _loaded = true;
                }
            }
        }
    }

    IEnumerator AsynchronousLoad(int sceneIndex)
    {
        yield return new WaitForSeconds(0.1f);

        _asyncOp = SceneManager.LoadSceneAsync(sceneIndex);
        
        try
        {
            // While activation is held back, Unity's async load reports progress 0.9 once loading
            // is finished, which is the value checked below; more than 9 s elapsed also releases
            // it.
            _asyncOp.allowSceneActivation = false;
            while (!_asyncOp.isDone && _timeElapsed < 10.0f)
            {
                _timeElapsed += Time.deltaTime;
                if (Mathf.Approximately(_asyncOp.progress, 0.9f) || _timeElapsed > 9.0f)
                {
                    _asyncOp.allowSceneActivation = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error in LevelLoader AsynchronousLoad: " + e);
        }

        // Activation is released regardless of how the loop ended.
        _asyncOp.allowSceneActivation = true;
        yield return null;
    }

    void JustLoad(int sceneIndex)
    {
        try
        {
            SceneManager.LoadScene(sceneIndex);
        }
        catch (Exception e)
        {
            Debug.LogError("Error in LevelLoader JustLoad: " + e);
        }
    }

    public void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
    {
        // Only scenes after build index 1 get the time scale reset to 1.
        if (scene.buildIndex > 1)
        {
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// The first run only advances LastBuildIndex. Later runs poll every 0.1 s, at most 1000 times
    /// each (about 100 s): first for GameManager.Instance, then for a StartPanel that exists and is
    /// inactive. Around these waits they set the Map state, load the game and start GameManager's
    /// init and continue coroutines.
    /// </summary>
    IEnumerator LevelFinishedLoading()
    {
        int counter = 0;
        if (LastBuildIndex == 0)
        {
            LastBuildIndex++;
            yield break;    // skip first load
        }

        while (GameManager.Instance == null && counter < 1000)
        {
            counter++;
            yield return new WaitForSeconds(0.1f);
        }

        Debug.LogError("Done loading, Counter " + counter);

        Globals.IsGameStarted = true;

        GameManager.Instance.State = GameManager.States.Map;
        Globals.LoadGame("", false);
        StartCoroutine(GameManager.Instance.InitAfterSceneChange());

        GameManager.Instance.State = GameManager.States.Map;

        counter = 0;

        while ((Globals.StartPanel == null || Globals.StartPanel.activeInHierarchy) && counter < 1000)
        {
            counter++;
            yield return new WaitForSeconds(0.1f);            
        }

        GameManager.Instance.State = GameManager.States.Map;

        StartCoroutine(GameManager.Instance.ContinueAfterSceneChange());
    }
}
