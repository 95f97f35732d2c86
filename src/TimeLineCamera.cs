/*
 * Plays a timed cutscene from a single elapsed-time clock. When enabled, it picks a camera path,
 * spawns display-only player ships, starts the music and places the camera on the first waypoint.
 * Each frame it then drives the main camera, the story texts with their voice clips, and the
 * blend-shape morphs. The chosen path is held in _cameraPositions, which StartCutscene fills
 * before Update has anything to follow, and Globals.CutSceneIsStarted keeps a re-enable from
 * starting the cutscene again. CutsceneInGameManager ends the cutscene once EndTime passes or
 * Escape is pressed; an exception in a frame is logged and the clock still advances.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Enviro;

public class TimeLineCamera : MonoBehaviour
{
    /// <summary>
    /// Transform captured in Start; Init puts the object back there.
    /// </summary>
    public Vector3 OriginalPosition;
    public Quaternion OriginalRotation;

    /// <summary>
    /// Seconds after which the cutscene ends, unless Escape ends it first; End3DTextTime separately
    /// hides the three text objects.
    /// </summary>
    public float EndTime = 30f;
    public float End3DTextTime = 300f;
    public AudioSource AudioSource;

    public AudioClip MusicClip;

    /// <summary>
    /// A mesh whose first blend shape ramps from 0 to 100 at 24 per second once TimeInSeconds has
    /// passed, reaching full after about 4.2 s.
    /// </summary>
    [System.Serializable]
    public struct BlendShape
    {
        public float TimeInSeconds;
        public GameObject BlendShapeGO;
    }

    /// <summary>
    /// Camera waypoint. From TimeInSeconds on, the camera moves toward the next entry's Position
    /// and Euler Rotation; it holds here instead when NoLerping is set or this is the last entry.
    /// </summary>
    [System.Serializable]
    public struct VectorWithTime
    {
        public float TimeInSeconds;
        public Vector3 Position;
        public Vector3 Rotation;
        public bool SimpleRotate;
        public bool NoLerping;
    }

    /// <summary>
    /// One subtitle beat. At TimeInSeconds, StoryText is localised and shown on text mesh 0, 1 or 2
    /// at TextPosition, and StoryClip plays once. Started marks the beat as fired.
    /// </summary>
    [System.Serializable]
    public struct StoryWithTime
    {
        public float TimeInSeconds;
        public Vector3 TextPosition;
        public AudioClip StoryClip;
        public string StoryText;
        public int TextMeshIndex;
        internal bool Started;
    }

    /// <summary>
    /// Path chosen by StartCutscene from the three public arrays; Update reads only this one.
    /// </summary>
    private VectorWithTime[] _cameraPositions;

    public VectorWithTime[] CameraPositions;
    public VectorWithTime[] CameraPositionsAlternative1;
    public VectorWithTime[] CameraPositionsAlternative2;
    public StoryWithTime[] StorySequence;
    public BlendShape[] BlendShapes;
    /// <summary>
    /// 0 selects the close-up setup with small ships near y 3. Any other value places large ships
    /// at y 60 without weapon controllers. The value is also copied to Globals.CutSceneIndex.
    /// </summary>
    public int CutSceneIndex = 0;

    public GameObject TextGO;
    public GameObject TextGO2;
    public GameObject TextGO3;

    private float timeElapsed;

    /// <summary>
    /// Where the CutsceneOverviewMap singleton is moved each time a cutscene starts.
    /// </summary>
    public Vector3 CutsceneOverViewMapPosition = new Vector3(0, 240, 24);
    public Quaternion CutsceneOverViewMapRotatition = Quaternion.Euler(272, 180, 180);

    void Start()
    {
        OriginalPosition = transform.position;
        OriginalRotation = transform.rotation;
    }

    internal void Init()
    {
        transform.position = OriginalPosition;
        transform.rotation = OriginalRotation;
    }

    void StartCutscene()
    {
        // Random.Range(0, 3) yields 0, 1 or 2. With both alternatives filled, the first is chosen
        // one time in three, the second 2/9 of the time and the main path 4/9.
        if (CameraPositionsAlternative1 != null && CameraPositionsAlternative1.Length > 0 && Random.Range(0, 3) == 0)
        {
            _cameraPositions = CameraPositionsAlternative1;
        }
        else if (CameraPositionsAlternative2 != null && CameraPositionsAlternative2.Length > 0 && Random.Range(0, 3) == 0)
        {
            _cameraPositions = CameraPositionsAlternative2;
        }
        else
        {
            _cameraPositions = CameraPositions;
        }

        // Marking the cutscene as started stops OnEnable from running this setup again.
        Globals.CutSceneIsStarted = true;
        Cursor.lockState = CursorLockMode.Locked;

        if (CutSceneIndex == 0)
        {
            // The ships are only props: PlayerControl is removed right after creation, so they
            // cannot be steered.
            Globals.Player = PlayerCreator.instance.InitPlayerShip(playerIndex: 0,
                                                    weaponController: Globals.GameMode != GameManager.GameModes.Arcade,
                                                    enableControls: false,
                                                    shipMode: false,
                                                    enableShields: false,
                                                    enableThrusterLights: false);
            Globals.Player.transform.position = new Vector3(5, 3, 0);
            Globals.Player.transform.rotation = Quaternion.Euler(0, -90, 90);
            Globals.Player.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
        }
        else
        {
            Globals.Player = PlayerCreator.instance.InitPlayerShip(playerIndex: 0,
                weaponController: false,
                enableControls: false,
                shipMode: false,
                enableShields: false,
                enableThrusterLights: false);
            Globals.Player.transform.position = new Vector3(5, 60, 0);
            Globals.Player.transform.rotation = Quaternion.Euler(0, -90, 0);
            Globals.Player.transform.localScale = new Vector3(2, 2, 2);
        }
        Globals.CutSceneIndex = CutSceneIndex;
        Globals.Player.name = "Player1";
        Destroy(Globals.Player.GetComponent<PlayerControl>());
        Globals.Player.GetComponent<EngineManager>().InitializeEngines();
        if (Globals.Player2 != null)
        {
            Globals.Player2.GetComponent<EngineManager>().InitializeEngines();
        }

        // A second ship appears when more than one player is registered, or in the first cutscene
        // outside Arcade mode even with a single player.
        if (Globals.Players.Count > 1 || (CutSceneIndex == 0 && Globals.GameMode != GameManager.GameModes.Arcade))
        {
            if (CutSceneIndex == 0)
            {
                Globals.Player2 = PlayerCreator.instance.InitPlayerShip(playerIndex: 1,
                                                        weaponController: Globals.GameMode != GameManager.GameModes.Arcade,
                                                        enableControls: false,
                                                        shipMode: false,
                                                        enableShields: false,
                                                        enableThrusterLights: false);
                Globals.Player2.transform.rotation = Quaternion.Euler(0, -90, 90);
                Globals.Player2.transform.position = new Vector3(-5, 3, 0);
                Globals.Player2.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            }
            else
            {
                Globals.Player2 = PlayerCreator.instance.InitPlayerShip(playerIndex: 1,
                    weaponController: false,
                    enableControls: false,
                    shipMode: false,
                    enableShields: false,
                    enableThrusterLights: false);
                Globals.Player2.transform.position = new Vector3(60, 60, 0);
                Globals.Player2.transform.rotation = Quaternion.Euler(0, -90, 0);
                Globals.Player2.transform.localScale = new Vector3(2, 2, 2);
            }
            Globals.Player2.name = "Player2";
            Destroy(Globals.Player2.GetComponent<PlayerControl>());
            Globals.Player2.GetComponent<EngineManager>().InitializeEngines();
        }
        if (MusicClip != null)
        {
            MusicPlayerManager.instance.PlayMusic(MusicClip);
        }

        // Restarting the clock makes the waypoints and blend shapes count from the beginning.
        timeElapsed = 0;

        CutsceneOverviewMap.Instance.transform.position = CutsceneOverViewMapPosition;
        CutsceneOverviewMap.Instance.transform.rotation = CutsceneOverViewMapRotatition;
        // The first waypoint sets the opening shot, so _cameraPositions needs at least one entry
        // here.
        Camera.main.transform.position = _cameraPositions[0].Position;
        Camera.main.transform.rotation = Quaternion.Euler(_cameraPositions[0].Rotation);
        EnviroManager.instance.Reflections.Settings.globalReflectionsIntensity = 1.2f;
    }

    /// <summary>
    /// Runs on every enable, but the global flag keeps a cutscene that has already started from
    /// being set up again.
    /// </summary>
    private void OnEnable()
    {
        if (!Globals.CutSceneIsStarted)
        {
            StartCutscene();
        }
    }

    void Update()
    {
        try
        {
            // Every waypoint whose time has passed writes the camera in turn, so the latest passed
            // one wins; waypoints must therefore be sorted by time.
            for (var i = 0; i < _cameraPositions.Length; i++)
            {
                if (timeElapsed > _cameraPositions[i].TimeInSeconds)
                {
                    // NoLerping holds the camera on this waypoint, and so does the last waypoint,
                    // as lerping reads the next one; SimpleRotate then adds a slow
                    // sway of about one degree on X and 1.6 degrees on Y.
                    if (_cameraPositions[i].NoLerping || i == _cameraPositions.Length - 1)
                    {
                        Camera.main.transform.position = _cameraPositions[i].Position;
                        if (_cameraPositions[i].SimpleRotate)
                        {
                            Camera.main.transform.rotation = Quaternion.Euler(_cameraPositions[i].Rotation + new Vector3((float)System.Math.Sin(timeElapsed / 2.4), (float)System.Math.Cos(timeElapsed / 2.7) * 1.6f, 0f));
                        }
                        else
                        {
                            Camera.main.transform.rotation = Quaternion.Euler(_cameraPositions[i].Rotation);
                        }
                    }
                    else
                    {
                        // The lerp factor is the share of the gap to the next waypoint that has
                        // already elapsed: waypoints at 2 s and 6 s with 3 s elapsed give 0.25.
                        // Vector3.Lerp clamps the factor at 1, and rotation is interpolated per
                        // Euler component.
                        var duration = _cameraPositions[i + 1].TimeInSeconds - _cameraPositions[i].TimeInSeconds;
                        var passed = timeElapsed - _cameraPositions[i].TimeInSeconds;
                        Camera.main.transform.position = Vector3.Lerp(_cameraPositions[i].Position, _cameraPositions[i + 1].Position, (passed) / duration);
                        if (_cameraPositions[i].SimpleRotate)
                        {
                            // With SimpleRotate, the target rotation is scaled by a fresh random
                            // factor between 0.8 and 1.2 every frame, so the camera jitters as it
                            // turns.
                            Camera.main.transform.rotation = Quaternion.Euler(Vector3.Lerp(_cameraPositions[i].Rotation, _cameraPositions[i + 1].Rotation * Random.Range(0.8f, 1.2f), (passed) / duration));
                        }
                        else
                        {
                            Camera.main.transform.rotation = Quaternion.Euler(Vector3.Lerp(_cameraPositions[i].Rotation, _cameraPositions[i + 1].Rotation, (passed) / duration));
                        }
                    }
                }
            }

            // Each story beat fires once. Started is written back into the array element itself,
            // so the flag persists between frames.
            for (var i = 0; i < StorySequence.Length; i++)
            {
                if (timeElapsed > StorySequence[i].TimeInSeconds)
                {
                    if (!StorySequence[i].Started)
                    {
                        StorySequence[i].Started = true;
                        // An empty beat clears every text mesh and plays no clip.
                        if (string.IsNullOrEmpty(StorySequence[i].StoryText))
                        {
                            TextGO.GetComponent<TMPro.TextMeshPro>().text = "";
                            TextGO2.GetComponent<TMPro.TextMeshPro>().text = "";
                            TextGO3.GetComponent<TMPro.TextMeshPro>().text = "";
                        }
                        else
                        {
                            // A TextMeshIndex outside 0 to 2 shows no text, yet its clip still
                            // plays.
                            if (StorySequence[i].TextMeshIndex == 0)
                            {
                                TextGO.transform.position = StorySequence[i].TextPosition;
                                TextGO.GetComponent<TMPro.TextMeshPro>().text = GUITranslator.Instance.GetLocalisedText(StorySequence[i].StoryText);
                            }
                            else if (StorySequence[i].TextMeshIndex == 1)
                            {
                                TextGO2.transform.position = StorySequence[i].TextPosition;
                                TextGO2.GetComponent<TMPro.TextMeshPro>().text = GUITranslator.Instance.GetLocalisedText(StorySequence[i].StoryText);
                            }
                            else if (StorySequence[i].TextMeshIndex == 2)
                            {
                                TextGO3.transform.position = StorySequence[i].TextPosition;
                                TextGO3.GetComponent<TMPro.TextMeshPro>().text = GUITranslator.Instance.GetLocalisedText(StorySequence[i].StoryText);
                            }
                            if (AudioSource != null)
                            {
                                // PlayOneShot lets several voice clips overlap on the one source.
                                AudioSource.PlayOneShot(StorySequence[i].StoryClip);
                            }
                        }
                    }
                }
            }

            for (var i = 0; i < BlendShapes.Length; i++)
            {
                if (timeElapsed > BlendShapes[i].TimeInSeconds)
                {
                    // The weight grows 24 per second after the shape's time and is capped at 100;
                    // once it reaches 100 this check stops further writes. A shape starting at 10
                    // s is at 48 at 12 s.
                    if (BlendShapes[i].BlendShapeGO.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0) < 100)
                    {
                        BlendShapes[i].BlendShapeGO.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, (timeElapsed - BlendShapes[i].TimeInSeconds) * 24);
                        if (BlendShapes[i].BlendShapeGO.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0) > 100)
                        {
                            BlendShapes[i].BlendShapeGO.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);
                        }
                    }
                }
            }

            // The clock advances after this frame's evaluation, so entries are compared with the
            // time at the start of the frame.
            timeElapsed += Time.deltaTime;

            if (timeElapsed > End3DTextTime)
            {
                TextGO.SetActive(false);
                TextGO2.SetActive(false);
                TextGO3.SetActive(false);
            }

            // Escape skips the rest of the cutscene.
            if (timeElapsed > EndTime || Input.GetKeyDown(KeyCode.Escape))
            {
                CutsceneInGameManager.Instance.EndCutScene();
            }
        }
        catch (System.Exception e)
        {
            // Advancing the clock here keeps a frame that throws from stalling the timeline, since
            // the increment above may not have run.
            timeElapsed += Time.deltaTime;
            Debug.LogError("Error in TimelineCamera Update: " + e.ToString());
            return;
        }
    }

    public void OpenConfig()
    {
    }
}
