/*
 * Collects the active OptionItem components into one list and fills their controls from
 * options.ini under Application.persistentDataPath through SimpleIni. It then applies them, the
 * global quality dropdown first and every other item's ApplyOption after. The public SetGFX,
 * SetAudio and SetUI handlers take an OptionItem, read its control as text through GetOptionValue,
 * and map labels such as Low to Ultra, numbers or booleans onto QualitySettings, the audio mixer,
 * post-processing profiles, cameras, terrains and Globals. Startup runs Awake, then a delayed
 * StartGameOptions that Update waits for. Key rebinding is armed by SetAwaitingInputKey and
 * completed by Update polling every KeyCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Enviro;
using System.Collections;

public class GameOptions : MonoBehaviour
{
    /// <summary>
    /// Only SetGFXEnviroCloudQuality reads these four assets, one per quality label, and it returns
    /// early when the asset for the chosen label is unassigned or no EnviroManager instance exists.
    /// </summary>
    [HeaderAttribute("Enviro Cloud Qualities")]
    public EnviroVolumetricCloudsQuality cloudsLow;
    public EnviroVolumetricCloudsQuality cloudsNormal;
    public EnviroVolumetricCloudsQuality cloudsHigh;
    public EnviroVolumetricCloudsQuality cloudsUltra;

    /// <summary>
    /// Every post-processing handler walks this whole list and changes the effect in each profile
    /// that has it, so several profiles stay in step. The toggles for Bloom, Chromatic Aberration,
    /// Vignette, AutoExposure, AmbientOcclusion, ScreenSpaceReflections and DepthOfField, and the
    /// gamma, gain, contrast and saturation sliders, log a message for each profile lacking the
    /// effect. The motion blur handlers and the bloom, AO and temperature sliders skip such
    /// profiles silently.
    /// </summary>
    [HeaderAttribute("PostProcessing Profiles")]
    public List<PostProcessProfile> postProcessing;
    /// <summary>
    /// Depth-of-field settings that SetDepthOfFieldTime blends. When left unassigned it is looked
    /// up at run time, taking the DepthOfField of the last profile in postProcessing that has one.
    /// </summary>
    public DepthOfField DOFSetting;

    [HeaderAttribute("Use Show/Hide Key")]
    public KeyCode showMenuKey = KeyCode.Tab;


    [SerializeField]
    private bool useInputBlocker = true;

    [HeaderAttribute("Controls/Objects")]
    [SerializeField]
    private Transform optionsWindow;
    [SerializeField]
    private Dropdown ResolutionsList;
    [SerializeField]
    private Dropdown MonitorList;
    [HideInInspector]
    private Dropdown RefreshRateList;
    [SerializeField]
    private Toggle WindowedToggle;
    [SerializeField]
    private Dropdown GlobalQualities;
    [SerializeField]
    private GameObject firstButton;
    [SerializeField]
    private ScrollRect scrollView;
    [SerializeField]
    public AudioMixer mainMixer;
    [SerializeField]
    public AudioMixerGroup footstepMixer;
    [SerializeField]
    public AudioMixerGroup combatMixer;
    [SerializeField]
    public AudioMixerGroup sfxMixer;

    [SerializeField]
    public GameObject tooltipWindow;
    [SerializeField]
    private GameObject AwaitingWindow;
    [SerializeField]
    private Text errorMsg;
    [SerializeField]
    private Text WaitKeyMsg;
    [SerializeField]
    public List<Transform> Forms;
    [SerializeField]
    private GameObject inputBlocker;

    [SerializeField]
    [HeaderAttribute("Unity Project Quality Names")]
    public string globalQualityLowName = "Low";
    [SerializeField]
    public string globalQualityNormalName = "Normal";
    [SerializeField]
    public string globalQualityHighName = "High";
    [SerializeField]
    public string globalQualityUltraName = "Ultra";

    [SerializeField]
    [HeaderAttribute("Sound Mixer Parameters")]
    public string masterVolMixerParam = "masterVol";
    [SerializeField]
    public string musicVolMixerParam = "musicVol";
    [SerializeField]
    public string sfxVolMixerParam = "sfxVol";
    [SerializeField]
    public string ambientVolMixerParam = "ambientVol";
    [SerializeField]
    public string combatVolMixerParam = "combatVol";
    [SerializeField]
    public string footstepsVolMixerParam = "footstepsVol";
    [SerializeField]
    public string reverbVolMixerParam = "reverbAmount";
    [SerializeField]
    public string bassVolMixerParam = "paramEQgain";
    [SerializeField]
    public string voiceVolMixerParam = "voiceVol";

    /// <summary>
    /// ShowOptionsWindow shows it only when the GameManager state is neither Game nor GameOver.
    /// </summary>
    public Button BenchmarkButton;

    [SerializeField]
    [HeaderAttribute("Unallowed Input Keys")]
    public List<KeyCode> UnallowedKeys;

    [SerializeField]
    [HeaderAttribute("Microphones")]
    public string chosenMicrophone;
    [SerializeField]
    private Dropdown microphoneList;

    [SerializeField]
    [HeaderAttribute("VR")]
    public bool vrFollowEnabled = false;
    [SerializeField]
    public GameObject vrFollowObject = null;
    [SerializeField]
    public bool vrFollowRotation = false;

    [SerializeField]
    [HeaderAttribute("Misc")]
    public bool EnableMonitorSettings = true;
    [SerializeField]
    public bool EnableDebugging = false;
    [SerializeField]
    public StartGOMethod startMethod = StartGOMethod.Method1;

    /// <summary>
    /// Set true by ShowOptionsWindow, and false by HideOptionsWindow and MoveHideOptionsWindow.
    /// </summary>
    public bool isOptionsWindowShown = false;
    /// <summary>
    /// Registry filled by GetOptionsList. Indices returned by GetOptionIndexByName are positions in
    /// this list and stay valid only until the list is rebuilt. Lookups match the names of the
    /// item's control GameObjects, not the OptionItem's own object.
    /// </summary>
    public List<OptionItem> optionsList;

    [HideInInspector]
    public int currentForm = 0;
    private string lastScene;
    private string screenResolution;
    private bool isFullScreen = true;
    [HideInInspector]
    public KeyCode[] keyList;
    /// <summary>
    /// Arms the key capture in Update, together with awaitingInputOption. SetAwaitingInputKey sets
    /// it, and a successful capture, ShowOptionsWindow and HideOptionsWindow clear it.
    /// </summary>
    private bool isAwaitingInput = false;
    private OptionItem awaitingInputOption;

    private List<Button> menuButtons;

    private static GameOptions _Instance = null;

    public static GameOptions Instance
    {
        get
        {
            // Lazy lookup of the first GameOptions found in the scene, cached afterwards.
            // StartGameOptions destroys any other instance, detected because it is not this cached
            // one.
            if (_Instance == null) _Instance = FindObjectOfType(typeof(GameOptions)) as GameOptions;
            return _Instance;
        }
    }

    /// <summary>
    /// Set at the end of StartGameOptions. Until then Update returns at once, so neither VR
    /// following nor key capture happens.
    /// </summary>
    public bool isStarted = false;

    /// <summary>
    /// Cleared in StartGameOptions. When true, the monitor methods return early and
    /// GetNewMonitorInfo skips applying a resolution.
    /// </summary>
    private bool isEditor = false;
    /// <summary>
    /// Scale the window had before MoveHideOptionsWindow flattened it. ShowOptionsWindow restores
    /// it.
    /// </summary>
    private Vector3 windowOrigScale;

    #region "EnviroCloudQuality"  
    public void SetGFXEnviroCloudQuality(OptionItem item)
    {
        string value = GetOptionValue(item);
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Set Enviro Cloud Quality: " + value);
        }
        if (value == "Low")
        {
            if (cloudsLow == null)
            {
                return;
            }
            if (EnviroManager.instance == null)
            {
                return;
            }

        }
        if (value == "Normal")
        {
            if (cloudsNormal == null)
            {
                return;
            }
            if (EnviroManager.instance == null)
            {
                return;
            }
        }
        if (value == "High")
        {
            if (cloudsHigh == null)
            {
                return;
            }
            if (EnviroManager.instance == null)
            {
                return;
            }
        }
        if (value == "Ultra")
        {
            if (cloudsUltra == null)
            {
                return;
            }
            if (EnviroManager.instance == null)
            {
                return;
            }
        }
    }
    #endregion
    // ********  Audio *********

    #region "Audio Settings"
    public void SetAudioSpeakerMode(OptionItem item)
    {
        // Maps the dropdown label to an AudioSpeakerMode. The label must match one of the seven
        // strings exactly, otherwise the mode is left as it is. Each assignment is guarded, so the
        // mode is written only when it actually changes.
        string val = GetOptionValue(item);
        if (EnableDebugging) { Debug.Log("[GameOptions] Set Speaker Mode: " + val); }

        if (val == "Mono" && AudioSettings.speakerMode != AudioSpeakerMode.Mono) { AudioSettings.speakerMode = AudioSpeakerMode.Mono; }
        if (val == "Stereo" && AudioSettings.speakerMode != AudioSpeakerMode.Stereo) { AudioSettings.speakerMode = AudioSpeakerMode.Stereo; }
        if (val == "Quad Speakers" && AudioSettings.speakerMode != AudioSpeakerMode.Quad) { AudioSettings.speakerMode = AudioSpeakerMode.Quad; }
        if (val == "5.0 Surround Sound" && AudioSettings.speakerMode != AudioSpeakerMode.Surround) { AudioSettings.speakerMode = AudioSpeakerMode.Surround; }
        if (val == "5.1 SubWoofer" && AudioSettings.speakerMode != AudioSpeakerMode.Mode5point1) { AudioSettings.speakerMode = AudioSpeakerMode.Mode5point1; }
        if (val == "7.1 Surround Sound" && AudioSettings.speakerMode != AudioSpeakerMode.Mode7point1) { AudioSettings.speakerMode = AudioSpeakerMode.Mode7point1; }
        if (val == "Prologic" && AudioSettings.speakerMode != AudioSpeakerMode.Prologic) { AudioSettings.speakerMode = AudioSpeakerMode.Prologic; }
    }

    private IEnumerator SetVolume(string param, float volume)
    {
        // Waits one frame before writing, so the mixer parameter changes on the next frame rather
        // than inside the caller. When several volume handlers run in one frame, each starts its
        // own coroutine and all of them land together on the next frame.
        yield return 0;
        mainMixer.SetFloat(param, volume);
        if (EnableDebugging) { Debug.Log("[GameOptions] Set " + param + " Vol: " + volume); }
    }

    public void SetAudioGlobalVolume(OptionItem item)
    {
        float val = 0;
        // GetOptionValue turns the slider value into text with the current culture, and
        // float.TryParse reads it back with the same culture, so the round trip holds. Text that
        // does not parse leaves the mixer untouched. Each handler below repeats this pattern with
        // its own parameter name.
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(masterVolMixerParam, val));
        }
    }

    public void SetAudioMusicVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(musicVolMixerParam, val));
        }
    }

    public void SetAudioCombatVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(combatVolMixerParam, val));
        }
    }

    public void SetAudioFootstepsVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(footstepsVolMixerParam, val));
        }
    }

    public void SetAudioReverbVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(reverbVolMixerParam, val));
        }
    }

    public void SetAudioBassVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(bassVolMixerParam, val));
        }
    }

    public void SetAudioSFXVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(sfxVolMixerParam, val));
        }
    }

    public void SetAudioAmbientVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(ambientVolMixerParam, val));
        }
    }

    public void SetAudioVoiceVolume(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            StartCoroutine(SetVolume(voiceVolMixerParam, val));
        }
    }

    public float CalculateSliderPercent(Slider slider1)
    {
        // Returns the absolute fraction of the way the slider value sits between its minimum and
        // maximum. Zero bounds or a zero value are first nudged to 0.000001. Example: min -80, max
        // 20 and value -30 give (-30 + 80) / (20 + 80) = 0.5. With min 0, max 100 and value 25,
        // the nudged min gives 24.999999 / 99.999999, about 0.25.
        float minV = slider1.minValue;
        float maxV = slider1.maxValue;
        float currV = slider1.value;
        if (minV == 0)
        {
            minV = 0.000001f;
        }

        if (currV == 0)
        {
            currV = 0.000001f;
        }
        if (maxV == 0)
        {
            maxV = 0.000001f;
        }

        float temp1 = maxV - minV;
        return Math.Abs((currV - minV) / temp1);

    }
    #endregion

    // ******** Graphics *********
    #region "Graphics Settings"
    #region "Project Quality"
    public void SetGFXProjectQuality(OptionItem item)
    {

        // A null item returns at once. The label handling lives in SetGFXProjectQualityIntern, so
        // callers holding only a label can use it too.
        if (item == null) return;

        SetGFXProjectQualityIntern(GetOptionValue(item));

    }


    public void SetGFXProjectQualityIntern(string value)
    {
        if (EnableDebugging) { Debug.Log("[GameOptions] Set GFX Project Quality: " + value); }

        // Only the four labels Low, Normal, High and Ultra are recognised. Anything else leaves
        // the project quality level unchanged.
        if (value == "Low") { ProjectQualtiy(this.globalQualityLowName); }
        if (value == "Normal") { ProjectQualtiy(this.globalQualityNormalName); }
        if (value == "High") { ProjectQualtiy(this.globalQualityHighName); }
        if (value == "Ultra") { ProjectQualtiy(this.globalQualityUltraName); }
    }
    #endregion

    #region "Model Quality"
    public void SetGFXModelQuality(OptionItem item)
    {
        string val = GetOptionValue(item);

        // A maximumLODLevel of 1 keeps LOD0 meshes out, so Low and Normal render from LOD1 down.
        // High and Ultra set 0 and allow full-detail meshes. Unrecognised labels change nothing.
        if (val == "Low" && QualitySettings.maximumLODLevel != 1) { QualitySettings.maximumLODLevel = 1; }
        if (val == "Normal" && QualitySettings.maximumLODLevel != 1) { QualitySettings.maximumLODLevel = 1; }
        if (val == "High" && QualitySettings.maximumLODLevel != 0) { QualitySettings.maximumLODLevel = 0; }
        if (val == "Ultra" && QualitySettings.maximumLODLevel != 0) { QualitySettings.maximumLODLevel = 0; }
    }
    #endregion

    #region "Texture Quality"
    public void SetGFXTextureQuality(OptionItem item)
    {
        string val = GetOptionValue(item);
        // globalTextureMipmapLimit drops that many top mip levels, halving each side per level. A
        // 2048 texture is therefore drawn at 512 on Low (limit 2), at 1024 on Normal (limit 1),
        // and at 2048 on High and Ultra (limit 0).
        if (val == "Low" && QualitySettings.globalTextureMipmapLimit != 2) { QualitySettings.globalTextureMipmapLimit = 2; }
        if (val == "Normal" && QualitySettings.globalTextureMipmapLimit != 1) { QualitySettings.globalTextureMipmapLimit = 1; }
        if (val == "High" && QualitySettings.globalTextureMipmapLimit != 0) { QualitySettings.globalTextureMipmapLimit = 0; }
        if (val == "Ultra" && QualitySettings.globalTextureMipmapLimit != 0) { QualitySettings.globalTextureMipmapLimit = 0; }
    }
    #endregion

    #region "Shadows"
    public void SetGFXShadowDistance(OptionItem item)
    {
        string val = GetOptionValue(item);

        // Shadow distance in world units from the camera, from 0 for Off up to 500 for Ultra. Off
        // is accepted here but not by the other quality handlers.
        if (val == "Off" && QualitySettings.shadowDistance != 0f) { QualitySettings.shadowDistance = 0f; }
        if (val == "Low" && QualitySettings.shadowDistance != 50f) { QualitySettings.shadowDistance = 50f; }
        if (val == "Normal" && QualitySettings.shadowDistance != 100f) { QualitySettings.shadowDistance = 100f; }
        if (val == "High" && QualitySettings.shadowDistance != 250f) { QualitySettings.shadowDistance = 250f; }
        if (val == "Ultra" && QualitySettings.shadowDistance != 500f) { QualitySettings.shadowDistance = 500f; }
    }

    public void SetGFXShadowResolution(OptionItem item)
    {
        string val = GetOptionValue(item);
        // Low to Ultra map in order onto the four ShadowResolution steps: Low, Medium, High and
        // VeryHigh.
        if (val == "Low" && QualitySettings.shadowResolution != ShadowResolution.Low) { QualitySettings.shadowResolution = ShadowResolution.Low; }
        if (val == "Normal" && QualitySettings.shadowResolution != ShadowResolution.Medium) { QualitySettings.shadowResolution = ShadowResolution.Medium; }
        if (val == "High" && QualitySettings.shadowResolution != ShadowResolution.High) { QualitySettings.shadowResolution = ShadowResolution.High; }
        if (val == "Ultra" && QualitySettings.shadowResolution != ShadowResolution.VeryHigh) { QualitySettings.shadowResolution = ShadowResolution.VeryHigh; }
    }
    #endregion

    #region "LOD Bias"
    public void SetGFXLodBiasScaling(OptionItem item)
    {
        string val = GetOptionValue(item);

        // lodBias scales the distances at which LOD groups switch. Normal keeps 1. Low, at 0.4,
        // switches to coarser meshes sooner. High and Ultra, at 2 and 3, keep detailed meshes two
        // or three times farther out.
        if (val == "Low" && QualitySettings.lodBias != 0.4f) { QualitySettings.lodBias = 0.4f; }
        if (val == "Normal" && QualitySettings.lodBias != 1f) { QualitySettings.lodBias = 1f; }
        if (val == "High" && QualitySettings.lodBias != 2f) { QualitySettings.lodBias = 2f; }
        if (val == "Ultra" && QualitySettings.lodBias != 3f) { QualitySettings.lodBias = 3f; }
    }
    #endregion

    #region "V-Sync Count"
    public void SetGFXVSync(OptionItem item)
    {
        string val = GetOptionValue(item);

        // Accepts both the quality labels and the Off/x1/x2/x3 labels, so one handler serves
        // either dropdown wording. vSyncCount is the number of vertical blanks waited per frame,
        // so on a 60 Hz display x2 caps the frame rate at 30.
        if (val == "Low" || val == "Off") { if (QualitySettings.vSyncCount != 0) { QualitySettings.vSyncCount = 0; } }
        if (val == "Normal" || val == "x1") { if (QualitySettings.vSyncCount != 1) { QualitySettings.vSyncCount = 1; } }
        if (val == "High" || val == "x2") { if (QualitySettings.vSyncCount != 2) { QualitySettings.vSyncCount = 2; } }
        if (val == "Ultra" || val == "x3") { if (QualitySettings.vSyncCount != 3) { QualitySettings.vSyncCount = 3; } }
    }
    #endregion

    #region "Skin Weights"
    public void SetGFXSkinAnimQuality(OptionItem item)
    {
        string val = GetOptionValue(item);
        // Sets how many bones may influence each skinned vertex: one for Low, two for Normal, four
        // for High, and unlimited for Ultra.
        if (val == "Low" && QualitySettings.skinWeights != SkinWeights.OneBone) { QualitySettings.skinWeights = SkinWeights.OneBone; }
        if (val == "Normal" && QualitySettings.skinWeights != SkinWeights.TwoBones) { QualitySettings.skinWeights = SkinWeights.TwoBones; }
        if (val == "High" && QualitySettings.skinWeights != SkinWeights.FourBones) { QualitySettings.skinWeights = SkinWeights.FourBones; }
        if (val == "Ultra" && QualitySettings.skinWeights != SkinWeights.Unlimited) { QualitySettings.skinWeights = SkinWeights.Unlimited; }
    }
    #endregion

    #region "Vegetation Quality"
    public void SetGFXVegetationQuality(OptionItem item)
    {
        string val = GetOptionValue(item);
        if (val == "Low")
        {

            // Only terrains present and active at the moment of the call are changed. Terrains
            // loaded later keep their own values until this handler runs again. Each tier sets
            // detail density, detail distance, tree distance and billboard distance together.
            Terrain[] terrains = FindObjectsOfType<Terrain>();
            for (int i = 0; i < terrains.Length; i++)
            {
                terrains[i].detailObjectDensity = 0.5f;
                terrains[i].detailObjectDistance = 70f;
                terrains[i].treeDistance = 400f;
                terrains[i].treeBillboardDistance = 50f;
            }
        }
        if (val == "Normal")
        {
            Terrain[] terrains = FindObjectsOfType<Terrain>();
            for (int i = 0; i < terrains.Length; i++)
            {
                terrains[i].detailObjectDensity = 0.7f;
                terrains[i].detailObjectDistance = 150f;
                terrains[i].treeDistance = 700f;
                terrains[i].treeBillboardDistance = 100f;
            }
        }
        if (val == "High")
        {
            Terrain[] terrains = FindObjectsOfType<Terrain>();
            for (int i = 0; i < terrains.Length; i++)
            {
                terrains[i].detailObjectDensity = 0.8f;
                terrains[i].detailObjectDistance = 200f;
                terrains[i].treeDistance = 1000f;
                terrains[i].treeBillboardDistance = 150f;
            }
        }
        if (val == "Ultra")
        {
            Terrain[] terrains = FindObjectsOfType<Terrain>();
            for (int i = 0; i < terrains.Length; i++)
            {
                terrains[i].detailObjectDensity = 1f;
                terrains[i].detailObjectDistance = 250f;
                terrains[i].treeDistance = 1500f;
                terrains[i].treeBillboardDistance = 250f;
            }
        }
    }
    #endregion

    #region "Texture Memory Alloc"
    public void SetGFXTextureMemoryAlloc(OptionItem item)
    {
        string val = GetOptionValue(item);

        if (val == "Low" && QualitySettings.streamingMipmapsMemoryBudget != 512f) { QualitySettings.streamingMipmapsMemoryBudget = 512f; }
        if (val == "Normal" && QualitySettings.streamingMipmapsMemoryBudget != 1024f) { QualitySettings.streamingMipmapsMemoryBudget = 1024f; }
        if (val == "High" && QualitySettings.streamingMipmapsMemoryBudget != 2048f) { QualitySettings.streamingMipmapsMemoryBudget = 2048f; }
        // Streaming texture budget in megabytes: 512, 1024 and 2048 for Low to High. Ultra uses
        // the whole reported video memory, for example 8192 on a card that reports 8192 MB.
        if (val == "Ultra" && QualitySettings.streamingMipmapsMemoryBudget != SystemInfo.graphicsMemorySize) { QualitySettings.streamingMipmapsMemoryBudget = SystemInfo.graphicsMemorySize; }
    }
    #endregion

    #region "Render Distance"
    public void SetGFXRenderDistance(OptionItem item)
    {
        string val = GetOptionValue(item);
        // 1000 is the fallback for any label not listed below, so an unrecognised value still
        // resets the far plane rather than leaving it as it was.
        float renderDistance = 1000f;
        if (val == "Low") renderDistance = 800f;
        if (val == "Normal") renderDistance = 1500f;
        if (val == "High") renderDistance = 2500f;
        if (val == "Ultra") renderDistance = 5000f;

        // Every active camera gets the same far clip plane, including UI or utility cameras.
        // Cameras created afterwards keep their own value.
        Camera[] cams = FindObjectsOfType<Camera>();
        for (int i = 0; i < cams.Length; i++)
        {
            cams[i].farClipPlane = renderDistance;
        }
    }
    #endregion

    #region "Anisotropic Filtering"
    public void SetGFXAnisotropicFiltering(OptionItem item)
    {
        string val = GetOptionValue(item);
        // Low and Normal disable anisotropic filtering, High enables it for textures that request
        // it, and Ultra forces it on for all textures.
        if (val == "Low" && QualitySettings.anisotropicFiltering != AnisotropicFiltering.Disable) { QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable; }
        if (val == "Normal" && QualitySettings.anisotropicFiltering != AnisotropicFiltering.Disable) { QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable; }
        if (val == "High" && QualitySettings.anisotropicFiltering != AnisotropicFiltering.Enable) { QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable; }
        if (val == "Ultra" && QualitySettings.anisotropicFiltering != AnisotropicFiltering.ForceEnable) { QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable; }
    }
    #endregion

    #region "Pixel Light Count"
    public void SetGFXPixelLightCount(OptionItem item)
    {
        string val = GetOptionValue(item);

        // Pixel lights per object in forward rendering: none on Low, one on Normal, two on High
        // and four on Ultra.
        if (val == "Low" && QualitySettings.pixelLightCount != 0) { QualitySettings.pixelLightCount = 0; }
        if (val == "Normal" && QualitySettings.pixelLightCount != 1) { QualitySettings.pixelLightCount = 1; }
        if (val == "High" && QualitySettings.pixelLightCount != 2) { QualitySettings.pixelLightCount = 2; }
        if (val == "Ultra" && QualitySettings.pixelLightCount != 4) { QualitySettings.pixelLightCount = 4; }
    }
    #endregion

    #region "Use Reflection Probes"
    public void SetGFXReflectionProbes(OptionItem item)
    {
        string val = GetOptionValue(item);
        // Realtime reflection probes are off for Low and Normal and on for High and Ultra. The
        // equality checks skip redundant writes.
        if (val == "Low" && QualitySettings.realtimeReflectionProbes == true) { QualitySettings.realtimeReflectionProbes = false; }
        if (val == "Normal" && QualitySettings.realtimeReflectionProbes == true) { QualitySettings.realtimeReflectionProbes = false; }
        if (val == "High" && QualitySettings.realtimeReflectionProbes == false) { QualitySettings.realtimeReflectionProbes = true; }
        if (val == "Ultra" && QualitySettings.realtimeReflectionProbes == false) { QualitySettings.realtimeReflectionProbes = true; }
    }
    #endregion

    #region "Brightness"
    public void SetGFXBrightness(OptionItem item)
    {
        float val = 0;
        // The slider value is written to Screen.brightness unchanged when it parses. Other text is
        // ignored.
        if (float.TryParse(GetOptionValue(item), out val))
        {
            Screen.brightness = val;
        }
    }
    #endregion

    #region "Monitor Settings"
    public void SetInputLocked(bool isLocked)
    {
        // Locks or unlocks a FlyCam on the main camera, so camera movement stops while the window
        // is open. Without a main camera or a FlyCam, nothing happens.
        if (Camera.main != null)
        {
            if (Camera.main.GetComponent<FlyCam>() != null)
            {
                Camera.main.GetComponent<FlyCam>().isLocked = isLocked;
            }
        }
    }

    public void SetGFXMonitorSettings()
    {
        // Applies the selected resolution, monitor and windowed flag. Returns at once when
        // isEditor is set or monitor settings are disabled. Any exception in the body, such as one
        // from a malformed resolution string, is caught and logged rather than thrown.
        if (isEditor || !EnableMonitorSettings)
        {
            return;
        }

        #region "Start Resolutions and Monitors"
        int iMonitor = 0;
        // Fixed at 60 and compared below with the display's current refresh rate. The shortcut
        // that skips SetResolution therefore only fires when the display reports exactly 60 Hz.
        int imRefreshRate = 60;
        string sResolution = "";
        bool bWindowed = false;


        int rWidth = 0;
        int rHeight = 0;


        try
        {
            if (ResolutionsList != null)
            {
                if (ResolutionsList.gameObject != null)
                {
                    // Reads the dropdown's text through the option registry, using the control's
                    // object name. "1920x1080" splits into "1920" and "1080". A string without 'x'
                    // makes newRes[1] throw, and the catch below logs it.
                    sResolution = GetOptionValueByName(ResolutionsList.gameObject.name);
                    var newRes = sResolution.Split('x');
                    rWidth = int.Parse(newRes[0]);
                    rHeight = int.Parse(newRes[1]);
                }
            }
            else
            {
                // With no resolution dropdown, the desktop's current resolution is used, so only
                // the windowed flag and the monitor can change.
                sResolution = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString();
                rWidth = Screen.currentResolution.width;
                rHeight = Screen.currentResolution.height;
            }

            if (WindowedToggle.gameObject != null)
            {
                // A missing or unparseable value leaves bWindowed false, so full screen is the
                // fallback.
                bool.TryParse(GetOptionValueByName(WindowedToggle.gameObject.name), out bWindowed);
            }
            else
            {
                bWindowed = false;
            }
            if (MonitorList != null)
            {
                if (MonitorList.gameObject != null)
                {
                    // An unparseable monitor entry leaves iMonitor at 0, the first display.
                    int.TryParse(GetOptionValueByName(MonitorList.gameObject.name), out iMonitor);
                }
                else
                {
                    iMonitor = 0;
                }
            }

            #endregion

            // Only indices of connected displays go on. For example, iMonitor 1 with a single
            // display falls through to the log below.
            if (iMonitor < Display.displays.Length)
            {
                #region "Save Monitor Setting"
                if (MonitorList != null && MonitorList.gameObject != null)
                {
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Setup Monitor to: " + iMonitor + ", Resolution: " + sResolution + ", RefreshRate: " + imRefreshRate.ToString() + ", windowed: " + bWindowed);
                    }
                    // The chosen display index is stored in PlayerPrefs under UnitySelectMonitor,
                    // and is written only when it differs from the stored one.
                    if (PlayerPrefs.GetInt("UnitySelectMonitor") != iMonitor) { PlayerPrefs.SetInt("UnitySelectMonitor", iMonitor); }
                }
                #endregion

                #region "Apply Resolution Setting"
                // Full-screen branch. If the window already has this size, the display reports the
                // 60 Hz compared above and the screen is full screen, nothing is applied.
                if (!bWindowed)
                {
                    if ((Screen.width == rWidth) && (Screen.height == rHeight))
                    {
                        if ((Screen.currentResolution.refreshRate == imRefreshRate) && Screen.fullScreen)
                        {
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Monitor settings already in place, not applying.");
                            }
                            return;
                        }
                    }

                    // The boolean overload of SetResolution requests full screen in the player's
                    // default full-screen mode. LoadMonitorInfoDelayed then rebuilds the dropdowns
                    // two frames and 0.4 s later.
                    Screen.SetResolution(rWidth, rHeight, true);
                    StartCoroutine(LoadMonitorInfoDelayed());
                    isFullScreen = true;
                    if (EnableDebugging && isFullScreen)
                    {
                        Debug.Log("[GameOptions] Success Setting Resolution/RefreshRate Full Screen.");
                    }
                }
                else
                {

                    // The windowed branch mirrors the one above. It skips only when the size and
                    // the 60 Hz already match and the screen is not full screen.
                    if ((Screen.width == rWidth) && (Screen.height == rHeight))
                    {
                        if ((Screen.currentResolution.refreshRate == imRefreshRate) && !Screen.fullScreen)
                        {
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Monitor settings already in place, not applying.");
                            }
                            return;
                        }
                    }

                    Screen.SetResolution(rWidth, rHeight, false);
                    StartCoroutine(LoadMonitorInfoDelayed());
                    isFullScreen = false;
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Success Setting Resolution/RefreshRate Windowed.");
                    }

                }

                #endregion
            }
            else
            {
                // Reached when the chosen monitor index is not a connected display. Nothing is
                // applied.
                Debug.Log("[GameOptions] Couldnt Change Monitor to: " + iMonitor + " Resolution: " + sResolution + ", RefreshRate: " + imRefreshRate.ToString());
            }

        }
        catch (System.Exception e)
        {
            Debug.Log("[GameOptions] Couldnt Change Monitor to: " + iMonitor + ". " + e.Message);
        }
    }

    // This changes the monitor to opional new resolutions and is called on "Selct monitor"
    public void SetGFXMonitorChange()
    {
        // Stores the newly chosen monitor index and starts GetNewMonitorInfo, which after a short
        // wait may resize the screen to that display's native resolution.
        if (isEditor || !EnableMonitorSettings)
        {
            return;
        }

        int iMonitor = 0;

        if (MonitorList != null)
        {
            if (MonitorList.gameObject != null)
            {
                int.TryParse(GetOptionValueByName(MonitorList.gameObject.name), out iMonitor);
            }
            else
            {
                iMonitor = 0;
            }
        }



        // Only a changed index is written to PlayerPrefs. The coroutine starts either way.
        if (PlayerPrefs.GetInt("UnitySelectMonitor") != iMonitor)
        {
            PlayerPrefs.SetInt("UnitySelectMonitor", iMonitor);
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Changing Monitor to: " + iMonitor);
            }
        }

        StartCoroutine(GetNewMonitorInfo(iMonitor));



    }
    // This resets the monitor without resetting the saved resolutions or refreshrates. It is very important to keep the defaults fixed
    public void SetMonitorDefaults()
    {
        // Resets the stored monitor to display 0 and the windowed toggle to off, then lets
        // GetNewMonitorInfo apply display 0's native resolution. Unlike the other monitor methods,
        // it does not check EnableMonitorSettings itself.
        if (Display.displays.Length > 0)
        {
            if (PlayerPrefs.GetInt("UnitySelectMonitor") != 0)
            {
                PlayerPrefs.SetInt("UnitySelectMonitor", 0);
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Changing Monitor to Default: " + "0");
                }
            }
        }


        if (WindowedToggle != null)
        {
            if (WindowedToggle.gameObject != null)
            {
                // Setting isOn also fires the toggle's onValueChanged listeners, so anything bound
                // to the toggle reacts to this reset.
                WindowedToggle.isOn = false;
            }
        }

        StartCoroutine(GetNewMonitorInfo(0));
    }

    private IEnumerator GetNewMonitorInfo(int newMonitor)
    {
        // Waits one frame plus 0.3 s before reading display information, then applies the
        // display's native size. currMonitor is a local set to 0, so the block below runs when
        // newMonitor is 0.
        bool isWindowed = false;
        int currMonitor = 0;
        yield return 0;
        yield return new WaitForSeconds(0.3f);


        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Check if monitor changed to: " + newMonitor + ", Current Monitor: " + currMonitor);
        }

        if (currMonitor == newMonitor)
        {

            #region "Set Defaults"
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Monitor found after switching, Set to Default Resolutions/RefreshRates.");
            }

            #region "Windowed or Fullscreen"
            if (WindowedToggle != null)
            {
                if (WindowedToggle.gameObject != null)
                {
                    // The windowed flag is read after the wait, so a toggle reset made by
                    // SetMonitorDefaults just before is already seen here.
                    bool.TryParse(GetOptionValueByName(WindowedToggle.gameObject.name), out isWindowed);
                }
                else
                {
                    isWindowed = false;
                }
            }
            else
            {
                isWindowed = false;
            }
            #endregion

            // Native size of the target display from systemWidth and systemHeight, for example
            // 2560x1440. It is paired with the refresh rate the screen reports now, so the checks
            // below compare against the live rate.
            int rRefreshRate = Screen.currentResolution.refreshRate;
            int rWidth = Display.displays[newMonitor].systemWidth;
            int rHeight = Display.displays[newMonitor].systemHeight;
            string sResolution = rWidth.ToString() + "x" + rHeight.ToString();

            if (isEditor)
            {
            }
            else
            {
                #region "Apply Settings"
                #region "Full Screen"
                if (!isWindowed)
                {
                    if ((Screen.width == rWidth) && (Screen.height == rHeight))
                    {
                        if ((Screen.currentResolution.refreshRate == rRefreshRate) && Screen.fullScreen)
                        {
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Monitor settings already in place, not applying." + rWidth + "x" + rHeight);
                            }
                            yield break;
                        }
                    }

                    // Exclusive full screen at the display's native size. The yield break above
                    // ends the coroutine instead when size, rate and mode already match.
                    Screen.SetResolution(rWidth, rHeight, FullScreenMode.ExclusiveFullScreen);
                    StartCoroutine(LoadMonitorInfoDelayed());
                    isFullScreen = true;

                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Changed Monitor to: " + newMonitor + " Resolution: " + sResolution + ", RefreshRate: " + rRefreshRate.ToString() + ", FullScreen.");
                    }
                }
                #endregion
                #region "Windowed"
                else
                {

                    if ((Screen.width == rWidth) && (Screen.height == rHeight))
                    {
                        if ((Screen.currentResolution.refreshRate == rRefreshRate) && !Screen.fullScreen)
                        {
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Monitor settings already in place, not applying." + rWidth + "x" + rHeight);
                            }
                            yield break;
                        }
                    }

                    // A window at the display's native size. It is skipped above when the screen
                    // is already windowed at that size and rate.
                    Screen.SetResolution(rWidth, rHeight, FullScreenMode.Windowed);
                    StartCoroutine(LoadMonitorInfoDelayed());
                    isFullScreen = false;
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Changed Monitor to: " + newMonitor + " Resolution: " + sResolution + ", RefreshRate: " + rRefreshRate.ToString() + ", Windowed.");
                    }
                }
                #endregion
                #endregion
            }

            #endregion
        }



    }
    // This finds the current monitors and resolutions. Useful for "Default" button in options menu as well as when the game boots
    public void LoadMonitorsInfo()
    {
        try
        {

            // Rebuilds the monitor and resolution dropdowns from the current hardware, then
            // selects the entries matching the active display and the current window size. Any
            // exception is swallowed with a generic error log.
            if (!EnableMonitorSettings)
            {
                return;
            }

            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Loading Resolutions & Monitor Info.");
            }

            #region "Monitors"
            if (MonitorList != null && MonitorList.gameObject != null)
            {

                MonitorList.ClearOptions();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Display Count: " + Display.displays.Length);
                }

                // One entry per connected display, labelled with its index, for example "0" and
                // "1" for two monitors. ClearOptions runs first so repeated calls do not stack
                // entries.
                List<string> monitors = new List<string>();
                for (int i = 0; i < Display.displays.Length; i++)
                {
                    monitors.Add(i.ToString());
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Add monitor to list: " + i);
                    }
                }
                MonitorList.AddOptions(monitors);
            }
            #endregion

            #region "Resolution Results"
            if (ResolutionsList != null && ResolutionsList.gameObject != null)
            {
                var resolutions = Screen.resolutions;
                var resolutionList = new List<string>();


                #region "resolutions"
                ResolutionsList.ClearOptions();

                if (RefreshRateList != null)
                {
                    RefreshRateList.ClearOptions();
                }


                foreach (var resolution in resolutions)
                {
                    // Resolution.ToString gives text such as "1920 x 1080 @ 60Hz". Removing the
                    // spaces gives "1920x1080@60Hz", and cutting at '@' leaves "1920x1080".
                    // Without an '@', IndexOf returns -1, Math.Max clamps it to 0, and the entry
                    // becomes an empty string.
                    var resolutionString = resolution.ToString().Replace(" ", "");
                    resolutionString = resolutionString.Substring(0, Math.Max(resolutionString.IndexOf('@'), 0));
                    resolutionList.Add(resolutionString);
                }

                // Screen.resolutions repeats a size once per refresh rate, so Distinct keeps one
                // entry per size, in first-seen order.
                var duplicatesRemoved = resolutionList.Distinct().ToList();
                ResolutionsList.AddOptions(duplicatesRemoved);
                resolutionList.Clear();
                duplicatesRemoved.Clear();
                resolutions = null;
                #endregion
            }
            #endregion

            #region "Set currently chosen resolution in list"
            int testMon = 0;

            // Picks the first display flagged active, defaulting to 0, and below selects the
            // monitor entry with that index as its text.
            for (int i = 0; i < Display.displays.Length; i++)
            {
                if (Display.displays[i].active)
                {
                    testMon = i;
                    break;
                }
            }


            if (MonitorList != null && MonitorList.gameObject != null)
            {
                for (int i = 0; i < MonitorList.options.Count; i++)
                {
                    if (MonitorList.options[i].text == testMon.ToString())
                    {
                        // Assigning Dropdown.value fires onValueChanged, so handlers bound to
                        // these dropdowns run during this refresh.
                        MonitorList.value = i;
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Current Monitor Found: " + MonitorList.options[i].text);
                        }
                        break;
                    }
                }
            }

            if (ResolutionsList != null && ResolutionsList.gameObject != null)
            {
                // Matches the window's current size in the same WIDTHxHEIGHT form. If that size is
                // not in the list, the previous selection stays.
                string res = Screen.width.ToString() + "x" + Screen.height.ToString();
                for (int i = 0; i < ResolutionsList.options.Count; i++)
                {
                    if (ResolutionsList.options[i].text == res)
                    {
                        ResolutionsList.value = i;
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Current Resolution Found: " + ResolutionsList.options[i].text);
                        }
                        break;
                    }
                }
            }


            #endregion
        }
        catch (Exception)
        {
            Debug.LogError("Error load monitor info");
        }
    }

    // Call this when resolution changes to choose the current refresh rate
    public void LoadRefreshRates()
    {
        // Lists the distinct refresh rates available for the resolution currently selected, as
        // text such as "60 Hz", and selects the rate the display reports now. Both dropdowns are
        // required, and ResolutionsList must hold at least one option or the indexer below throws.
        if (ResolutionsList != null && RefreshRateList != null)
        {
            if (ResolutionsList.gameObject != null && RefreshRateList.gameObject != null)
            {

                string currResolution = ResolutionsList.options[ResolutionsList.value].text;

                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Loading RefreshRates for Resolution: " + currResolution);
                }
                var refreshRates = Screen.resolutions;
                var refreshRateList = new List<string>();

                if (RefreshRateList != null)
                {
                    RefreshRateList.ClearOptions();
                }

                foreach (var refreshRate in refreshRates)
                {
                    // Keeps the Screen.resolutions entries whose WIDTHxHEIGHT equals the selected
                    // text. For "1920x1080" with modes at 60 and 144 Hz, the list becomes "60 Hz"
                    // and "144 Hz".
                    if (refreshRate.width.ToString() + "x" + refreshRate.height.ToString() == currResolution)
                    {
                        refreshRateList.Add(refreshRate.refreshRate.ToString() + " Hz");
                    }
                }

                var duplicatesRemoved = refreshRateList.Distinct().ToList();
                if (RefreshRateList != null)
                {
                    RefreshRateList.AddOptions(duplicatesRemoved);
                }
                refreshRateList.Clear();
                duplicatesRemoved.Clear();


                Debug.Log("Curr Refresh Rate: " + Screen.currentResolution.refreshRate + " Hz");
                for (int i = 0; i < RefreshRateList.options.Count; i++)
                {
                    Debug.Log("Check Versus: " + RefreshRateList.options[i].text);
                    if (RefreshRateList.options[i].text == Screen.currentResolution.refreshRate + " Hz")
                    {
                        RefreshRateList.value = i;
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Current RefreshRate in List: " + RefreshRateList.options[i].text);
                        }
                        break;
                    }
                }
            }
        }
    }


    private IEnumerator LoadMonitorInfoDelayed()
    {
        // Two frames and 0.4 s pass before the dropdowns are rebuilt, so the lists and the
        // selected size reflect the screen after a SetResolution call rather than before it.
        yield return 0;
        yield return 0;
        yield return new WaitForSeconds(0.4f);
        LoadMonitorsInfo();
    }

    #endregion

    #region "Post Processing"
    public void SetGFXMotionBlur(OptionItem item)
    {

        // Parses the toggle text ("True" or "False", read case-insensitively) and sets the
        // MotionBlur effect's active flag in every profile that has it. Text that is not a boolean
        // is logged as an error.
        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<MotionBlur>() != null)
                {
                    if (postProcessing[i].GetSetting<MotionBlur>().active != val)
                    {
                        postProcessing[i].GetSetting<MotionBlur>().active = val;
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Enable Motion Blur: " + val);
                        }
                    }
                }
            }
        }
        else
        {
            // val is false here because a failed TryParse writes the default value, so the log
            // shows false rather than the rejected text.
            Debug.LogError("[GameOptions] cannot set: " + val);
        }
    }

    public void SetGFXMotionBlurSlider(OptionItem item)
    {
        float val = 0f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<MotionBlur>() != null)
                {
                    FloatParameter tempFloat = new FloatParameter { value = val, overrideState = true };
                    if (postProcessing[i].GetSetting<MotionBlur>().shutterAngle != tempFloat)
                    {
                        // Override writes the shutter angle and marks the parameter as overridden,
                        // so the profile's value is used instead of the effect default.
                        postProcessing[i].GetSetting<MotionBlur>().shutterAngle.Override(val);
                    }
                }
            }
        }
    }


    public void SetGFXBloom(OptionItem item)
    {

        // Same toggle pattern for Bloom, but a profile without Bloom is reported as an error
        // rather than a warning.
        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<Bloom>() != null)
                {
                    if (postProcessing[i].GetSetting<Bloom>().active != val)
                    {
                        postProcessing[i].GetSetting<Bloom>().active = val;
                    }
                }
                else
                {
                    Debug.LogError("[GameOptions] Couldn't set Bloom, it's not added to the post processing.");
                }
            }
        }
    }

    public void EnableDisableBloomSlider()
    {
        bool val = false;
        // Reads the Bloom toggle by name and enables or disables the BloomAmount control to match.
        // Nothing changes when the toggle text does not parse.
        if (bool.TryParse(GetOptionValueByName("Bloom"), out val))
        {
            EnableDisableOptionByName("BloomAmount", val);
        }
    }

    public void SetGFXBloomSlider(OptionItem item)
    {
        float val = 0f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<Bloom>() != null)
                {
                    FloatParameter tempFloat = new FloatParameter { value = val, overrideState = false };
                    if (postProcessing[i].GetSetting<Bloom>().intensity != tempFloat)
                    {
                        // Bloom intensity takes the slider value directly. Profiles without Bloom
                        // are skipped silently.
                        postProcessing[i].GetSetting<Bloom>().intensity.Override(val);
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Set Bloom intensity: " + val);
                        }
                    }
                }
            }
        }
    }

    public void SetGFXChromaticAbberation(OptionItem item)
    {

        bool val = false;
        // Chromatic Aberration, Vignette, AutoExposure, AmbientOcclusion, ScreenSpaceReflections
        // and DepthOfField below share one pattern: parse the toggle, set active in each profile
        // that has the effect, and warn for each profile that lacks it.
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ChromaticAberration>() != null)
                {
                    if (postProcessing[i].GetSetting<ChromaticAberration>().active != val)
                    {
                        postProcessing[i].GetSetting<ChromaticAberration>().active = val;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set Chromatic Aberration, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXVignette(OptionItem item)
    {

        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<Vignette>() != null)
                {
                    if (postProcessing[i].GetSetting<Vignette>().active != val)
                    {
                        postProcessing[i].GetSetting<Vignette>().active = val;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set Vignette, it's not added to the post processing.");
                }
            }
        }

    }

    public void SetGFXAutoExposure(OptionItem item)
    {

        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<AutoExposure>() != null)
                {
                    if (postProcessing[i].GetSetting<AutoExposure>().active != val)
                    {
                        postProcessing[i].GetSetting<AutoExposure>().active = val;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set AutoExposure, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXScorePopups(OptionItem item)
    {
        float val = 0f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            // The cast truncates toward zero, so a slider at 2.7 stores 2 in
            // Globals.ScorePopupValue.
            Globals.ScorePopupValue = (int)val;
        }
    }

    public void SetGFXGamma(OptionItem item)
    {
        float val = 0f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ColorGrading>() != null)
                {
                    // Only the w component carries the slider value. x, y and z stay 0, so the
                    // colour part of the gamma setting is cleared on each change.
                    Vector4 newVector = new Vector4(0, 0, 0, val);
                    if (postProcessing[i].GetSetting<ColorGrading>().gamma.value != newVector)
                    {
                        postProcessing[i].GetSetting<ColorGrading>().gamma.value = newVector;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set ColorGrading: Gamma, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXEffectStrength(OptionItem item)
    {
        float val = 0.5f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            // Sets the weight of the GameManager's global post-process volume to the slider value.
            // For example, 0.5 blends its effects at half strength.
            GameManager.Instance.GlobalsPostProcess.weight = val;
        }
    }

    public void SetGFXTargetFPS(OptionItem item)
    {
        float val = 0.5f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            // Truncated to whole frames per second, so 59.9 becomes 59. On desktop platforms Unity
            // ignores targetFrameRate while vSyncCount is non-zero, so SetGFXVSync decides which
            // cap applies.
            Application.targetFrameRate = (int)val;
        }
    }

    public void SetGFXGain(OptionItem item)
    {

        float val = 0f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ColorGrading>() != null)
                {
                    // Gain gets the slider value on all four components: 1.2 gives (1.2, 1.2, 1.2,
                    // 1.2).
                    Vector4 newVector = new Vector4(val, val, val, val);
                    if (postProcessing[i].GetSetting<ColorGrading>().gain.value != newVector)
                    {
                        postProcessing[i].GetSetting<ColorGrading>().gain.value = newVector;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set ColorGrading: Gain, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXContrast(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ColorGrading>() != null)
                {
                    // Contrast, saturation and temperature share this Override pattern. The value
                    // is written and flagged as overridden in every profile that has colour
                    // grading.
                    FloatParameter newVal = new FloatParameter { value = val, overrideState = true };
                    if (postProcessing[i].GetSetting<ColorGrading>().contrast != newVal)
                    {
                        postProcessing[i].GetSetting<ColorGrading>().contrast.Override(val);
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set ColorGrading: Contrast, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXSaturation(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ColorGrading>() != null)
                {
                    FloatParameter newVal = new FloatParameter { value = val, overrideState = true };
                    if (postProcessing[i].GetSetting<ColorGrading>().saturation != newVal)
                    {
                        postProcessing[i].GetSetting<ColorGrading>().saturation.Override(val);
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set ColorGrading: Saturation, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXTemperatureSlider(OptionItem item)
    {
        float val = 0;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ColorGrading>() != null)
                {
                    FloatParameter newVal = new FloatParameter { value = val, overrideState = true };
                    if (postProcessing[i].GetSetting<ColorGrading>().temperature != newVal)
                    {
                        postProcessing[i].GetSetting<ColorGrading>().temperature.Override(val);
                        // Logged as a warning on every change, whatever EnableDebugging is set to.
                        Debug.LogWarning("[GameOptions] Set ColorGrading Temperature: " + val);
                    }
                }
            }
        }
    }

    public void SetGFXAmbientOcclusion(OptionItem item)
    {
        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<AmbientOcclusion>() != null)
                {
                    if (postProcessing[i].GetSetting<AmbientOcclusion>().active != val)
                    {
                        postProcessing[i].GetSetting<AmbientOcclusion>().active = val;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set AmbientOcclusion, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXAmbientOcclusionSlider(OptionItem item)
    {
        float val = 0f;
        if (float.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<AmbientOcclusion>() != null)
                {
                    FloatParameter tempFloat = new FloatParameter { value = val, overrideState = false };
                    if (postProcessing[i].GetSetting<AmbientOcclusion>().intensity != tempFloat)
                    {
                        // AO intensity follows the slider. Profiles without ambient occlusion are
                        // skipped silently.
                        postProcessing[i].GetSetting<AmbientOcclusion>().intensity.Override(val);
                    }
                }
            }
        }
    }

    public void SetGFXScreenSpaceReflections(OptionItem item)
    {
        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<ScreenSpaceReflections>() != null)
                {
                    if (postProcessing[i].GetSetting<ScreenSpaceReflections>().active != val)
                    {
                        postProcessing[i].GetSetting<ScreenSpaceReflections>().active = val;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set ScreenSpaceReflections, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXDepthOfField(OptionItem item)
    {
        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            for (int i = 0; i < postProcessing.Count; i++)
            {
                if (postProcessing[i].GetSetting<DepthOfField>() != null)
                {
                    if (postProcessing[i].GetSetting<DepthOfField>().active != val)
                    {
                        postProcessing[i].GetSetting<DepthOfField>().active = val;
                    }
                }
                else
                {
                    Debug.LogWarning("[GameOptions] Couldn't set DepthOfField, it's not added to the post processing.");
                }
            }
        }
    }

    public void SetGFXDepthOfField(float dist, float aperture, float length)
    {
        // When Globals.UseDepthOfField is on, starts a blend of the depth-of-field settings toward
        // Globals.DepthOfFieldDistance, DepthOfFieldAperture and DepthOfFieldLength. Resetting the
        // shared timer to 1 restarts a running blend, and each call adds another coroutine working
        // on that same timer.
        if (Globals.UseDepthOfField)
        {
            Globals.DepthOfFieldTime = 1f;
            StartCoroutine(SetDepthOfFieldTime());
        }
    }

    private IEnumerator SetDepthOfFieldTime()
    {
        yield return new WaitForEndOfFrame();
        // The loop counts Globals.DepthOfFieldTime down from 1 by the frame's deltaTime. When
        // deltaTime is 0, as with a zero time scale, the extra 0.1 step keeps the count falling so
        // the loop ends.
        while (Globals.DepthOfFieldTime > 0f)
        {
            Globals.DepthOfFieldTime -= Time.deltaTime;
            if (Time.deltaTime == 0f)
            {
                Globals.DepthOfFieldTime -= 0.1f;
            }

            if (DOFSetting == null)
            {
                for (int i = 0; i < postProcessing.Count; i++)
                {
                    if (postProcessing[i].GetSetting<DepthOfField>() != null)
                    {
                        DOFSetting = postProcessing[i].GetSetting<DepthOfField>();
                    }
                }
            }

            // The interpolation factor is 1 minus the remaining time. At DepthOfFieldTime 0.75,
            // each setting moves a quarter of the way from its current value toward the target. At
            // 0 or below, it reaches the target.
            DOFSetting.focusDistance.value = Mathf.Lerp(DOFSetting.focusDistance.value, Globals.DepthOfFieldDistance, (1 - Globals.DepthOfFieldTime));
            DOFSetting.aperture.value = Mathf.Lerp(DOFSetting.aperture.value, Globals.DepthOfFieldAperture, (1 - Globals.DepthOfFieldTime));
            DOFSetting.focalLength.value = Mathf.Lerp(DOFSetting.focalLength.value, Globals.DepthOfFieldLength, (1 - Globals.DepthOfFieldTime));
        }
    }

    public void SetGFXAntiAliasingType(OptionItem item)
    {
        string val = GetOptionValue(item);

        // Applies to every active camera that carries a PostProcessLayer. The checks are separate
        // ifs, so a later match overrides an earlier one. "Normal" first selects SMAA and then
        // TXAA, ending on temporal anti-aliasing. "MSAA" selects SMAA, and unknown labels change
        // nothing.
        Camera[] cams = FindObjectsOfType<Camera>();
        for (int i = 0; i < cams.Length; i++)
        {
            if (cams[i] != null)
            {
                if (cams[i].GetComponent<PostProcessLayer>() != null)
                {
                    if (val == "None")
                    {
                        cams[i].GetComponent<PostProcessLayer>().antialiasingMode = PostProcessLayer.Antialiasing.None;
                    }
                    if (val == "MSAA" || val == "Normal")
                    {
                        cams[i].GetComponent<PostProcessLayer>().antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                    }
                    if (val == "TXAA" || val == "Ultra" || val == "Normal")
                    {
                        cams[i].GetComponent<PostProcessLayer>().antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
                    }
                    if (val == "FAA" || val == "Low")
                    {
                        cams[i].GetComponent<PostProcessLayer>().antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                    }
                }
            }
        }
    }

    #endregion
    #endregion

    // ******** UI *********
    #region "UI Settings"
    public void SetUIAllowOnlineHigh(OptionItem item)
    {
        bool val = false;
        bool.TryParse(GetOptionValue(item), out val);
    }
    public void SetUIShowPilotPortraits(OptionItem item)
    {
        bool val = false;
        bool.TryParse(GetOptionValue(item), out val);
    }

    public void SetUIShowSubtitles(OptionItem item)
    {
        bool val = false;
        // The UI handlers copy the parsed toggle state into Globals flags. A value that does not
        // parse leaves the flag as it was.
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            Globals.ShowSubtitles = val;
        }
    }
    public void SetUIShowFPS(OptionItem item)
    {
        bool val = false;
        if (bool.TryParse(GetOptionValue(item), out val))
        {
            Globals.ShowFPS = val;
        }
    }

    public void SetUIShowSimpleActionUI(OptionItem item)
    {
        bool val = false;

        if (bool.TryParse(GetOptionValue(item), out val))
        {
            Globals.ShowSimpleActionUI = val;
        }
    }
    public void SetUIAutoLootEpics(OptionItem item)
    {
        bool val = false;
        bool.TryParse(GetOptionValue(item), out val);
    }
    #endregion
    #region Startup and Scene Loading
    private void Awake()
    {
        // Forces Method3: the window is hidden now, and StartGameOptions runs 0.1 s later through
        // Invoke, by which time the scene's active objects have run Awake and Start.
        startMethod = StartGOMethod.Method3;
        if (startMethod == StartGOMethod.Method2)
        {

            Debug.Log(startMethod);
            MoveHideOptionsWindow();
            StartGameOptions();
        }
        else if (startMethod == StartGOMethod.Method3)
        {
            Debug.Log(startMethod);
            MoveHideOptionsWindow();
            Invoke("StartGameOptions", 0.1f);
        }
    }
    private void Start()
    {
        // This Start path runs only when startMethod is Method1 at this point.
        if (startMethod == StartGOMethod.Method1)
        {
            Debug.Log(startMethod);
            MoveHideOptionsWindow();
            StartGameOptions();
        }
    }
    public void Init()
    {
    }
    private void StartGameOptions()
    {
        try
        {
            // Singleton guard. A second GameOptions destroys its own GameObject and stops, leaving
            // the instance found by Instance in charge.
            if (Instance != this)
            {
                Destroy(gameObject);
                Debug.LogError("[GameOptions] Duplicate.");
                return;
            }
            if (EnableDebugging) { Debug.Log("[GameOptions] Start."); }

            isEditor = false;
            keyList = (KeyCode[])Enum.GetValues(typeof(KeyCode));
            // The order matters. The option list must exist before loading. The monitor and
            // resolution dropdowns are filled before LoadOptions, so saved WIDTHxHEIGHT and
            // monitor text can be matched. Items are applied at start only when flagged
            // ApplyOnStart. Forms are hidden only after GetOptionsList, because FindObjectsOfType
            // skips inactive objects. isStarted then lets Update run.
            GetOptionsList();

            LoadMonitorsInfo();
            LoadOptions(true);
            ApplyOptions(true);
            HideOptionForms();
            HideOptionsWindow();
            isStarted = true;

            ApplyOptionsSceneChange();
        }
        catch (Exception ex)
        {
            // A failure anywhere in the sequence is logged here, and isStarted stays false, so
            // Update does nothing.
            Debug.LogError("[GameOptions] Start Exception: " + ex);
        }
    }

    #endregion

    #region "Options Window"

    public void ShowOptionsWindow()
    {
        // Reloads values from the INI file each time the window opens, so edits that were never
        // saved are discarded and the controls show the stored state.
        LoadOptions(false);
        ShowHideAwaitingKey(false);
        HideOptionForms();
        // The benchmark button is offered only outside gameplay and game over.
        BenchmarkButton.gameObject.SetActive(GameManager.Instance.State != GameManager.States.Game && GameManager.Instance.State != GameManager.States.GameOver);

        if (Forms.Count > 0)
        {
            ShowOptionsForm(0);
        }

        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Show Options Window!");
        }

        if (optionsWindow == null)
        {
            Debug.Log("[GameOptions] Options window is not set!");
        }
        else
        {
            optionsWindow.gameObject.SetActive(true);
        }
        isOptionsWindowShown = true;

        // Restores the scale saved by MoveHideOptionsWindow. Activating the object above is not
        // enough while its Y scale is 0.
        optionsWindow.localScale = new Vector3(windowOrigScale.x, windowOrigScale.y, windowOrigScale.z);
        if (inputBlocker != null)
        {
            if (useInputBlocker)
            {
                inputBlocker.SetActive(true);
            }
        }
        SetInputLocked(true);
        isAwaitingInput = false;
        // The first control is selected 0.1 s later by SelectFirstButton.
        Invoke("SelectFirstButton", 0.1f);
    }

    public void HideOptionsWindow()
    {
        try
        {
            // Whether the window was visible before hiding feeds the panel-restore choice below.
            bool wasActive = optionsWindow.gameObject.activeInHierarchy;
            if (optionsWindow == null)
            {
                Debug.Log("[GameOptions] Options window is not set!");
            }
            else
            {
                optionsWindow.gameObject.SetActive(false);
            }

            if (inputBlocker != null)
            {
                inputBlocker.SetActive(false);
            }


            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Hide Options Window!");
            }

            SetInputLocked(false);
            isAwaitingInput = false;
            isOptionsWindowShown = false;

            // After hiding, the panel behind the options is brought back. During cut scenes that
            // is the cutscene root, and in the map state it is the options panel. Otherwise it is
            // Globals.LastPanel, when it is set, the state is neither Game nor Map, and either the
            // panel differs from StartPanel or the window had been visible.
            if (GameManager.Instance.State == GameManager.States.CutScene)
            {
                CutsceneInGameManager.ParentInstance.gameObject.SetActive(true);
            }
            else if (GameManager.Instance.State == GameManager.States.Map)
            {
                Globals.GameOptionsPanel.SetActive(true);
            }
            else if (Globals.LastPanel != null && ((Globals.LastPanel != Globals.StartPanel) || wasActive) && GameManager.Instance.State != GameManager.States.Game && GameManager.Instance.State != GameManager.States.Map)
            {
                // CutScene is already handled by the first branch, so this condition in practice
                // catches GameOver with a last panel other than the two start-config panels. In
                // that case the GUI is left as it is.
                if ((GameManager.Instance.State == GameManager.States.CutScene || GameManager.Instance.State == GameManager.States.GameOver) && Globals.LastPanel != Globals.StartConfigPanel1 && Globals.LastPanel != Globals.StartConfigPanel2)
                {
                    //Globals.StartPanel = Game Over Panel, ignore it...
                }
                else
                {
                    Globals.SetGUI(Globals.LastPanel);
                }
            }

            // Lets the GameManager update its pause label after the window closes.
            GameManager.Instance.RefreshPauseLabel();
        }
        catch (Exception e)
        {
            Debug.LogError("Error in HideOptionsWindow" + e);
        }
    }

    private void MoveHideOptionsWindow()
    {
        // Flattening the Y scale to 0 hides the window without deactivating it. The original scale
        // is kept for ShowOptionsWindow.
        windowOrigScale = optionsWindow.localScale;
        optionsWindow.localScale = new Vector3(1, 0, 1);
        if (inputBlocker != null)
        {
            inputBlocker.SetActive(false);
        }
        isOptionsWindowShown = false;
    }


    public void CancelAndHide()
    {
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Cancel & Hide Window.");
        }

        // Cancel discards edits by reloading the file and re-applying it, then hides the window.
        LoadOptions(false);
        ApplyOptions(false);
        HideOptionsWindow();
    }

    public void ApplyAndSaveOptions()
    {
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Apply & Save Options.");
        }

        // Apply runs before save, so the written file matches what is active. The window stays
        // open.
        ApplyOptions(false);
        SaveOptions();
    }

    public void ApplySaveAndHideWinow()
    {
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Save Options & Hide Window.");
        }

        ApplyOptions(false);
        SaveOptions();
        HideOptionsWindow();
    }

    public void SaveOptionsHideWindow()
    {
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Save Options & Hide Window.");
        }

        // Writes the controls' current values without applying them first.
        SaveOptions();
        HideOptionsWindow();
    }

    public void ResetOptions()
    {
        Debug.Log("[GameOptions] Reset Options.");
        // Resets every registered control to its default and applies the result, but does not save
        // it, so a later cancel reloads the saved file.
        SetToDefaults();
        ApplyOptions(false);
    }

    public void ResetCurrentFormOptions()
    {
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Reset Current Form Options.");
        }
        // Only the items on the visible form are reset, because SetCurrentFormToDefaults finds
        // active objects only.
        SetCurrentFormToDefaults();
        ApplyOptions(false);
    }

    #endregion
    #region "Options Forms"
    public void ShowOptionsForm(int index = 0)
    {
        HideOptionForms();
        // index must lie within Forms. An out-of-range index throws.
        if (Forms[index].gameObject == null)
        {
            Debug.Log("[GameOptions] Form not set!");
        }

        Forms[index].gameObject.SetActive(true);
        currentForm = index;

        if (scrollView != null)
        {
            // normalizedPosition (1, 1) scrolls to the top and the right end. ResetScrollView2
            // sets it again one frame later, after the new form has been active for a frame.
            scrollView.normalizedPosition = new Vector2(1, 1);

            if (scrollView.gameObject.GetComponent<ScrollViewHideBar>())
            {
                scrollView.gameObject.GetComponent<ScrollViewHideBar>().UpdateScrollBars();
            }

        }

        StartCoroutine(ResetScrollView2());
    }

    private IEnumerator ResetScrollView2()
    {
        yield return null;
        scrollView.normalizedPosition = new Vector2(1, 1);
    }
    public void HideOptionForms()
    {
        for (int i = 0; i < Forms.Count; i++)
        {
            Forms[i].gameObject.SetActive(false);
        }
    }

    #endregion



    #region "System"
    private void Update()
    {
        // Nothing runs until StartGameOptions has finished.
        if (!isStarted) return;

        FollowVRObject();

        if (isAwaitingInput)
        {
            // While a key is awaited, each KeyCode is polled. The first key pressed this frame
            // that passes the checks is stored, shown and passed to the option's callBack, and
            // capture then ends.
            for (int i = 0; i < keyList.Length; i++)
            {
                if (Input.GetKeyDown(keyList[i]))
                {


                    // A key already bound to another option, and not shared by this one, shows an
                    // error and ends the check for this frame. Capture stays armed for another
                    // press.
                    if (CheckIfKeyAlreadyUsed(keyList[i], awaitingInputOption.gameObject.name))
                    {
                        ShowError("Key already used.");
                        return;
                    }

                    if (awaitingInputOption.inputKeyButton1.isKeyAllowed(keyList[i]) && CheckIfGlobalKeyAllowed(keyList[i]))
                    {
                        // The menu key and Escape are never bound. They fall through to the log
                        // below, and capture continues.
                        if (keyList[i] != showMenuKey && keyList[i] != KeyCode.Escape)
                        {
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Got Input Key: " + KeyCodeToString(keyList[i]));
                            }
                            awaitingInputOption.currentValue = KeyCodeToString(keyList[i]);
                            awaitingInputOption.inputKeyButton1.shownKey.text = KeyCodeToString(keyList[i]);
                            // The callback receives the option after currentValue and the shown
                            // text have both been set to the display form, so KeyCode.Alpha1
                            // arrives as "1".
                            awaitingInputOption.callBack.Invoke(awaitingInputOption);
                            ShowHideAwaitingKey(false);
                            isAwaitingInput = false;
                            return;
                        }
                    }


                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Key was not allowed: " + keyList[i]);
                    }
                }
            }
        }
    }

    public bool CheckIfGlobalKeyAllowed(KeyCode key)
    {
        // Linear scan of UnallowedKeys. An empty list allows every key.
        bool isAllowed = true;
        for (int i = 0; i < UnallowedKeys.Count; i++)
        {
            if (UnallowedKeys[i] == key)
            {
                isAllowed = false;
                break;
            }
        }
        return isAllowed;
    }

    private void FollowVRObject()
    {
        if (vrFollowEnabled && vrFollowObject != null)
        {
            // Runs every frame from Update. Rotation follows only when vrFollowRotation is set.
            optionsWindow.position = vrFollowObject.transform.position;
            if (vrFollowRotation)
            {
                optionsWindow.rotation = vrFollowObject.transform.rotation;
            }
        }
    }

    private void SelectFirstButton()
    {
        // Selection is cleared and then set, so firstButton ends up selected even if it already
        // was. If it carries a Toggle, that toggle is switched on, which fires its listeners.
        EventSystem.current.SetSelectedGameObject(null);
        if (firstButton != null)
        {
            EventSystem.current.SetSelectedGameObject(firstButton);
            if (firstButton.GetComponent<Toggle>() != null)
            {
                firstButton.GetComponent<Toggle>().isOn = true;
            }
        }
    }

    private IEnumerator SetInputLockedWait(bool isLocked)
    {
        // Applies SetInputLocked one frame later.
        yield return 0;
        SetInputLocked(isLocked);
    }

    #endregion
    #region "Input Keys"
    public void SetAwaitingInputKey(string OptionName, GameObject from)
    {
        // Arms key capture for the option whose control has this object name. Unknown names return
        // without arming.
        int index = GetOptionIndexByName(OptionName);
        if (index == -1)
        {
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Couldn't find option" + OptionName);
            }

            return;
        }

        awaitingInputOption = optionsList[index];
        isAwaitingInput = true;
        ShowHideAwaitingKey(true);
        // The prompt shows the input button's own description text.
        WaitKeyMsg.text = "Waiting for key: " + awaitingInputOption.inputKeyButton1.description.text;
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Awaiting Input Key: " + OptionName);
        }
    }

    private void ShowHideAwaitingKey(bool show)
    {
        AwaitingWindow.SetActive(show);
    }

    public void ShowError(string errorMsg2)
    {
        // Each call starts its own fade coroutine.
        errorMsg.gameObject.SetActive(true);
        errorMsg.text = errorMsg2;
        StartCoroutine(FadeError());
    }

    private IEnumerator FadeError()
    {

        // Alpha runs from 2 down to 0 in steps of deltaTime. Colour channels above 1, the red here
        // and the alpha at first, saturate when drawn, so the message stays solid for about a
        // second, fades over the next, and is then hidden.
        for (float f = 2f; f >= 0; f -= Time.deltaTime)
        {
            errorMsg.color = new Color(164f, 0f, 0f, f);
            yield return null;
        }
        errorMsg.gameObject.SetActive(false);
    }
    private bool CheckIfKeyAlreadyUsed(KeyCode key, string currOptionName)
    {



        // Returns false when the option being rebound marks this key as shared. Otherwise it
        // returns true when any other input-key option currently shows the same display text, such
        // as "Left Mouse" for Mouse0.
        int currIndex = GetOptionIndexByName(currOptionName);
        if (currIndex == -1)
        {
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] CheckIfKeyAlreadyUsed - Couldn't find option: " + currOptionName);
            }
        }
        else
        {
            if (optionsList[currIndex].inputKeyButton1.isKeyShared(key))
            {
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Allowed shared key: " + KeyCodeToString(key));
                }
                return false;
            }
        }
        // The comparison uses the shown text, so the display forms from KeyCodeToString must stay
        // consistent with what LoadOptions and SetToDefaults put into shownKey.
        for (int i = 0; i < optionsList.Count; i++)
        {
            if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject.name != currOptionName)
            {
                if (optionsList[i].inputKeyButton1.shownKey.text == KeyCodeToString(key))
                {
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOtions] Key " + KeyCodeToString(key) + " is already in use with " + optionsList[i].inputKeyButton1.gameObject.name);
                    }
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region "Options Storage"

    private void GetOptionsList()
    {
        try
        {
            float timeStart = Time.realtimeSinceStartup;
            // Rebuilds the registry from scratch. FindObjectsOfType returns only active objects,
            // so items on forms that are inactive at that moment are not registered.
            // StartGameOptions calls this before hiding the forms.
            optionsList.Clear();
            OptionItem[] optionsarray = FindObjectsOfType<OptionItem>();
            for (int i = 0; i < optionsarray.Length; i++)
            {
                optionsList.Add(optionsarray[i]);
                if (EnableDebugging) Debug.Log("[GameOptions] Found Option: " + optionsarray[i].gameObject.name);
            }
            float timeEnd = Time.realtimeSinceStartup;
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] GetOptionsList Time: " + (timeEnd - timeStart).ToString("0.00000") + "s. Total options: " + optionsarray.Length);
            }
        }
        catch (Exception e)
        {
            Debug.Log("[GameOptions] GetOptionsList error " + e);
        }

    }

    private bool IsLoading = false;

    public void LoadOptions(bool isStart)
    {
        try
        {
            if (IsLoading) return;
            IsLoading = false;

            float timeStart = Time.realtimeSinceStartup;

            // With no file, LoadAsDefaults sets, applies and writes out the defaults, which
            // creates the file.
            string path = GetSettingFilePath();
            Debug.Log("LoadOptions from file: " + path);

            if (!File.Exists(path))
            {
                Debug.Log("LoadOptions file not found!: " + path);
                LoadAsDefaults(isStart);
            }
            else
            {
                if (EnableDebugging) { Debug.Log("[GameOptions] Loading Options File: " + path); }
                SimpleIni simpleIni = new SimpleIni();
                simpleIni.LoadIniFile(path, true);
                int optionCount = optionsList.Count;

                #region "Global Quality"
                int globalQualityOptionsIndex = -1;
                if (GlobalQualities != null)
                {
                    globalQualityOptionsIndex = GetOptionIndexByName(GlobalQualities.gameObject.name);
                    // The global quality is read under a fixed key in the Graphics section.
                    // SaveOptions writes it as the control's name plus -Dropdown under its type's
                    // section, so the two meet only when that dropdown object is named
                    // GlobalQuality and its type is Graphics.
                    string GlobalQualityValueLoaded = simpleIni.GetStringValue("Graphics", "GlobalQuality-Dropdown");
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Loaded Global Value: " + GlobalQualityValueLoaded + " index: " + globalQualityOptionsIndex + " name: " + GlobalQualities.gameObject.name);
                    }
                    if (globalQualityOptionsIndex > -1)
                    {
                        LoadSpecificDropdown(globalQualityOptionsIndex, GlobalQualityValueLoaded);
                    }
                }
                #endregion

                // Each item is read from the section named after its OptionType, under a key made
                // of its control's object name plus a suffix for the control kind. The first
                // assigned control kind, in the order below, decides. Each item has its own try,
                // so one failure does not stop the rest.
                for (int i = 0; i < optionCount; i++)
                {
                    try
                    {
                        if (optionsList[i].slider1 != null && optionsList[i].slider1.gameObject != null)
                        {

                            string optionname = optionsList[i].slider1.gameObject.name;
                            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                            // For example, a slider named Foo of type Audio reads [Audio] Foo-Bar.
                            // A missing or unparseable value falls back to defaultValue, which is
                            // replaced by NormalValue when the item uses quality presets.
                            string optionval = simpleIni.GetStringValue(optiontype, optionname + "-Bar");
                            optionval = CleanUpStr(optionval);
                            float f = 0;
                            if (!float.TryParse(optionval, out f))
                            {
                                float.TryParse(optionsList[i].defaultValue, out f);
                                if (optionsList[i].usesQuality)
                                {
                                    float.TryParse(optionsList[i].NormalValue, out f);
                                }
                            }

                            optionsList[i].slider1.value = f;
                            // currentValue keeps four decimals in the current culture, so 0.75
                            // becomes "0.7500".
                            optionsList[i].currentValue = f.ToString("0.0000");

                            // A SliderPercent on the item refreshes its label from the new value.
                            if (optionsList[i].GetComponent<SliderPercent>() != null)
                            {
                                optionsList[i].GetComponent<SliderPercent>().UpdatePercentText();
                            }
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Loaded Slider option: " + optionname);
                            }
                            continue;
                        }
                        else if (optionsList[i].toggle1 != null && optionsList[i].toggle1.gameObject != null)
                        {
                            string optionname = optionsList[i].toggle1.gameObject.name;
                            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                            string optionval = simpleIni.GetStringValue(optiontype, optionname + "-Check");
                            optionval = CleanUpStr(optionval);
                            bool b = false;
                            // Empty text becomes "false", so a missing toggle key loads as off
                            // rather than taking the default. The default is used only for text
                            // that is present but not a boolean, such as "yes".
                            if (optionval == "")
                            {
                                optionval = "false";
                            }

                            if (!bool.TryParse(optionval, out b))
                            {
                                bool.TryParse(optionsList[i].defaultValue, out b);
                                if (optionsList[i].usesQuality)
                                {
                                    bool.TryParse(optionsList[i].NormalValue, out b);
                                }
                            }

                            optionsList[i].toggle1.isOn = b;
                            optionsList[i].currentValue = b.ToString();
                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Loaded Toggle option: " + optionname + "-Check, value: " + optionval);
                            }
                            continue;
                        }
                        else if (optionsList[i].text1 != null && optionsList[i].text1.gameObject != null)
                        {
                            string optionname = optionsList[i].text1.gameObject.name;
                            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                            string optionval = simpleIni.GetStringValue(optiontype, optionname + "-Text");
                            optionval = CleanUpStr(optionval);
                            // Text-like controls take the stored string. An empty string takes
                            // defaultValue, or NormalValue for quality-driven items even when
                            // NormalValue is empty.
                            if (optionval == "")
                            {
                                optionval = optionsList[i].defaultValue;
                                if (optionsList[i].usesQuality)
                                {
                                    optionval = optionsList[i].NormalValue;
                                }
                            }
                            optionsList[i].text1.text = optionval;
                            optionsList[i].currentValue = optionval.ToString();

                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Loaded Text option: " + optionname);
                            }
                            continue;
                        }
                        else if (optionsList[i].textMeshPro1 != null && optionsList[i].textMeshPro1.gameObject != null)
                        {
                            string optionname = optionsList[i].textMeshPro1.gameObject.name;
                            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                            string optionval = simpleIni.GetStringValue(optiontype, optionname + "-TextMeshPro");
                            optionval = CleanUpStr(optionval);
                            if (optionval == "")
                            {
                                optionval = optionsList[i].defaultValue;
                                if (optionsList[i].usesQuality)
                                {
                                    optionval = optionsList[i].NormalValue;
                                }
                            }
                            optionsList[i].textMeshPro1.text = optionval;
                            optionsList[i].currentValue = optionval.ToString();

                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Loaded TextMeshPro option: " + optionname);
                            }
                            continue;
                        }
                        else if (optionsList[i].inputfield1 != null && optionsList[i].inputfield1.gameObject != null)
                        {
                            string optionname = optionsList[i].inputfield1.gameObject.name;
                            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                            string optionval = simpleIni.GetStringValue(optiontype, optionname + "-InputText");
                            optionval = CleanUpStr(optionval);
                            if (optionval == "")
                            {
                                optionval = optionsList[i].defaultValue;
                                if (optionsList[i].usesQuality)
                                {
                                    optionval = optionsList[i].NormalValue;
                                }
                            }
                            optionsList[i].inputfield1.text = optionval;
                            optionsList[i].currentValue = optionval.ToString();

                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions]  Loaded InputField option: " + optionname);
                            }
                            continue;
                        }
                        else if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject != null)
                        {
                            string optionname = optionsList[i].inputKeyButton1.gameObject.name;
                            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                            string optionval = simpleIni.GetStringValue(optiontype, optionname + "-InputKey");
                            optionval = CleanUpStr(optionval);
                            if (optionval == "")
                            {
                                optionval = optionsList[i].defaultValue;
                                if (optionsList[i].usesQuality)
                                {
                                    optionval = optionsList[i].NormalValue;
                                }
                            }
                            // The stored key text is already in display form and is shown without
                            // TranslateKeyName.
                            optionsList[i].inputKeyButton1.shownKey.text = optionval;
                            optionsList[i].currentValue = optionval.ToString();

                            if (EnableDebugging)
                            {
                                Debug.Log("[GameOptions] Loaded InputKey option: " + optionname);
                            }
                            continue;
                        }
                        else if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject != null)
                        {
                            // The global quality dropdown was loaded above and is skipped here.
                            if (i != globalQualityOptionsIndex)
                            {

                                string optionname = optionsList[i].dropdown1.gameObject.name;
                                string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                                string optionval = simpleIni.GetStringValue(optiontype, optionname + "-Dropdown");
                                optionval = CleanUpStr(optionval);
                                if (optionval == "")
                                {
                                    optionval = optionsList[i].defaultValue;
                                    if (optionsList[i].usesQuality)
                                    {
                                        optionval = optionsList[i].NormalValue;
                                    }
                                }
                                for (int j = 0; j < optionsList[i].dropdown1.options.Count; j++)
                                {
                                    // Matching is case-insensitive. When no option matches, the
                                    // selection and currentValue keep their previous state. If
                                    // several options match, the last one wins.
                                    if (optionsList[i].dropdown1.options[j].text.ToLower() == optionval.ToLower())
                                    {
                                        optionsList[i].dropdown1.value = j;
                                        optionsList[i].currentValue = optionval;
                                    }
                                }


                                if (EnableDebugging)
                                {
                                    Debug.Log("[GameOptions] Loaded Dropdown option: " + optionname);
                                }
                            }
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[GameOptions] Loading item exception!" + e);
                    }
                }

            }
            float timeEnd = Time.realtimeSinceStartup;
            if (EnableDebugging) { Debug.Log("[GameOptions] Load Options Time: " + (timeEnd - timeStart).ToString("0.00000") + "s"); }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in LoadOptions: " + e);
        }

        IsLoading = false;

    }

    public void LoadAsDefaults(bool isStart)
    {
        string path = GetSettingFilePath();

        // Defaults are applied and then saved, so the next start finds a file.
        SetToDefaults();
        ApplyOptions(isStart);
        SaveOptions();

        Debug.Log("[GameOptions] Create Default Options File: " + path);
    }

    public void LoadSpecificDropdown(int i, string value)
    {
        // Same matching as the dropdown branch of LoadOptions, for one item given by index. An
        // empty value takes the default, or NormalValue for quality-driven items.
        if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject != null)
        {
            string optionname = optionsList[i].dropdown1.gameObject.name;

            string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
            value = CleanUpStr(value);
            if (value == "")
            {
                value = optionsList[i].defaultValue;
                if (optionsList[i].usesQuality)
                {
                    value = optionsList[i].NormalValue;
                }
            }
            for (int j = 0; j < optionsList[i].dropdown1.options.Count; j++)
            {
                if (optionsList[i].dropdown1.options[j].text.ToLower() == value.ToLower())
                {
                    optionsList[i].dropdown1.value = j;
                    optionsList[i].currentValue = value;
                }
            }


            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Loaded Dropdown option: " + optionname);
            }
        }
    }

    public void SaveOptions()
    {
        try
        {
            float timeStart = Time.realtimeSinceStartup;
            string path = GetSettingFilePath();

            Debug.Log("SaveOptions from file: " + path);
            SimpleIni simpleIni = new SimpleIni();
            // A fresh document is built each time, so the whole file is rewritten and keys of
            // options no longer registered disappear.
            simpleIni.Initialize();

            simpleIni.AddCategory("UI");
            simpleIni.AddCategory("Graphics");
            simpleIni.AddCategory("Input");
            simpleIni.AddCategory("Audio");

            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Save Options count: " + optionsList.Count);
            }

            // The suffix for each control kind matches what LoadOptions reads: -Bar, -Dropdown,
            // -Check, -Text, -TextMeshPro, -InputText and -InputKey.
            for (int i = 0; i < optionsList.Count; i++)
            {
                if (optionsList[i].slider1 != null && optionsList[i].slider1.gameObject != null)
                {
                    string optionname = optionsList[i].slider1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    // Slider values are written with four decimals in the current culture, which
                    // matches how LoadOptions parses them back.
                    string optionval = optionsList[i].slider1.value.ToString("0.0000");
                    simpleIni.AddSetStringValue(optiontype, optionname + "-Bar", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save Slider Option: " + optionname + " section: " + optiontype);
                    }
                }
                else if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject != null)
                {
                    string optionname = optionsList[i].dropdown1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    int val = optionsList[i].dropdown1.value;
                    string optionval = "";
                    // The selected option's text is stored, not its index, so reordering the
                    // options does not break saved files. An empty dropdown saves an empty string.
                    if (optionsList[i].dropdown1.options.Count != 0)
                    {
                        optionval = optionsList[i].dropdown1.options[val].text;
                    }
                    simpleIni.AddSetStringValue(optiontype, optionname + "-Dropdown", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save Dropdown Option: " + optionname + " section: " + optiontype);
                    }
                }
                else if (optionsList[i].toggle1 != null && optionsList[i].toggle1.gameObject != null)
                {
                    string optionname = optionsList[i].toggle1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    string optionval = optionsList[i].toggle1.isOn.ToString();
                    simpleIni.AddSetStringValue(optiontype, optionname + "-Check", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save Toggle Option: " + optionname + " section: " + optiontype);
                    }
                }
                else if (optionsList[i].text1 != null && optionsList[i].text1.gameObject != null)
                {
                    string optionname = optionsList[i].text1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    string optionval = optionsList[i].text1.text;
                    simpleIni.AddSetStringValue(optiontype, optionname + "-Text", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save Text Option: " + optionname + " section: " + optiontype);
                    }
                }
                else if (optionsList[i].textMeshPro1 != null && optionsList[i].textMeshPro1.gameObject != null)
                {
                    string optionname = optionsList[i].textMeshPro1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    string optionval = optionsList[i].textMeshPro1.text;
                    simpleIni.AddSetStringValue(optiontype, optionname + "-TextMeshPro", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save TextMeshPro Option: " + optionname + " section: " + optiontype);
                    }
                }
                else if (optionsList[i].inputfield1 != null && optionsList[i].inputfield1.gameObject != null)
                {
                    string optionname = optionsList[i].inputfield1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    string optionval = optionsList[i].inputfield1.text;
                    simpleIni.AddSetStringValue(optiontype, optionname + "-InputText", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save InputText Option: " + optionname + " section: " + optiontype);
                    }
                }
                else if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject != null)
                {
                    string optionname = optionsList[i].inputKeyButton1.gameObject.name;
                    string optiontype = Enum.GetName(typeof(OptionType), optionsList[i].type1);
                    string optionval = optionsList[i].inputKeyButton1.shownKey.text;
                    simpleIni.AddSetStringValue(optiontype, optionname + "-InputKey", optionval);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Save InputKey Option: " + optionname + " section: " + optiontype);
                    }
                }
            }

            // Nothing is written until every item has been collected, so an exception before this
            // line leaves the existing file untouched.
            simpleIni.WriteIniFile(path);
            float timeEnd = Time.realtimeSinceStartup;

            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Save Options Time: " + (timeEnd - timeStart).ToString("0.00000") + "s");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error saving options: " + e);
        }
    }

    private void ApplyOptions(bool isStart)
    {
        try
        {
            float timeStart = Time.realtimeSinceStartup;
            bool globalReset = false;
            int currIndex = 0;
            // Monitor settings go first, then the project quality level. Switching the level with
            // SetQualityLevel resets the QualitySettings values that level defines, so per-item
            // settings must be applied after it to stick.
            SetGFXMonitorSettings();

            #region "Global Quality"
            int globalQualityOptionsIndex = -1;
            if (GlobalQualities != null)
            {
                globalQualityOptionsIndex = GetOptionIndexByName(GlobalQualities.gameObject.name);
                if (globalQualityOptionsIndex > -1)
                {
                    SetGFXProjectQuality(optionsList[globalQualityOptionsIndex]);
                }
            }
            #endregion

            for (int i = 0; i < optionsList.Count; i++)
            {
                try
                {
                    // At start, only items flagged ApplyOnStart are applied; otherwise every item
                    // is. The global quality item is skipped in both cases because it was applied
                    // above.
                    if (isStart)
                    {
                        if (optionsList[i].ApplyOnStart)
                        {
                            if (i != globalQualityOptionsIndex)
                            {
                                if (EnableDebugging) { Debug.Log("[GameOptions] Apply Option: " + optionsList[i].gameObject.name); }
                                optionsList[i].ApplyOption();
                                currIndex++;
                                // Any applied item flagged RequiresRestart triggers one restart
                                // notice after the loop.
                                if (optionsList[i].RequiresRestart)
                                {
                                    globalReset = true;
                                }
                            }
                        }
                    }

                    if (!isStart)
                    {
                        if (i != globalQualityOptionsIndex)
                        {
                            if (EnableDebugging) { Debug.Log("[GameOptions] Apply Option: " + optionsList[i].gameObject.name); }
                            optionsList[i].ApplyOption();
                            currIndex++;
                            if (optionsList[i].RequiresRestart)
                            {
                                globalReset = true;
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError("[GameOptions] Exception Apply Option Item: " + e);
                }

            }
            // The dropdowns are refreshed after a delay, and the GameManager then reapplies its
            // global and HDR options.
            StartCoroutine(LoadMonitorInfoDelayed());
            if (globalReset)
            {
                ShowError("Some settings require you to restart the game.");
            }
            float timeEnd = Time.realtimeSinceStartup;
            if (EnableDebugging) { Debug.Log("[GameOptions] Apply Options Time: " + (timeEnd - timeStart).ToString("0.00000") + "s. "); }

            GameManager.Instance.SetGlobalOptionsAndHDR();
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in LoadOptions: " + e);
        }
    }

    private void ApplyOptionsSceneChange()
    {
    }


    private void SetToDefaults()
    {
        Debug.Log("[GameOptions] Set to Default Settings.");

        // Resets every registered control. Sliders and toggles use defaultValue, replaced by
        // NormalValue only when the item uses quality presets and that value is non-empty.
        // Text-like kinds, keys and dropdowns take NormalValue whenever usesQuality is set.
        // Nothing is applied or saved here.
        for (int i = 0; i < optionsList.Count; i++)
        {
            if (optionsList[i].slider1 != null && optionsList[i].slider1.gameObject != null)
            {
                float f = 0;

                if (!String.IsNullOrEmpty(optionsList[i].defaultValue))
                {
                    float.TryParse(optionsList[i].defaultValue, out f);
                }

                if (optionsList[i].usesQuality && !String.IsNullOrEmpty(optionsList[i].NormalValue))
                {
                    float.TryParse(optionsList[i].NormalValue, out f);
                }

                optionsList[i].slider1.value = f;
                optionsList[i].currentValue = f.ToString("0.0000");
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Slider: " + optionsList[i].slider1.gameObject.name + " value: " + f.ToString("0.0000"));
                }
            }
            else if (optionsList[i].toggle1 != null && optionsList[i].toggle1.gameObject != null)
            {
                bool b = false;

                if (!String.IsNullOrEmpty(optionsList[i].defaultValue))
                {
                    bool.TryParse(optionsList[i].defaultValue, out b);
                }

                if (optionsList[i].usesQuality && !String.IsNullOrEmpty(optionsList[i].NormalValue))
                {
                    bool.TryParse(optionsList[i].NormalValue, out b);
                }

                optionsList[i].toggle1.isOn = b;
                optionsList[i].currentValue = b.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Toggle: " + optionsList[i].toggle1.gameObject.name + " value: " + b.ToString());
                }
            }
            else if (optionsList[i].text1 != null && optionsList[i].text1.gameObject != null)
            {
                string s = "";

                s = optionsList[i].defaultValue;


                if (optionsList[i].usesQuality)
                {
                    s = optionsList[i].NormalValue;
                }

                optionsList[i].text1.text = s;
                optionsList[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Text: " + optionsList[i].text1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (optionsList[i].textMeshPro1 != null && optionsList[i].textMeshPro1.gameObject != null)
            {
                string s = "";

                s = optionsList[i].defaultValue;


                if (optionsList[i].usesQuality)
                {
                    s = optionsList[i].NormalValue;
                }

                optionsList[i].textMeshPro1.text = s;
                optionsList[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default TextMeshPro: " + optionsList[i].textMeshPro1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (optionsList[i].inputfield1 != null && optionsList[i].inputfield1.gameObject != null)
            {
                string s = "";
                s = optionsList[i].defaultValue;
                if (optionsList[i].usesQuality)
                {
                    s = optionsList[i].NormalValue;
                }

                optionsList[i].inputfield1.text = s;
                optionsList[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Input Text: " + optionsList[i].inputfield1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject != null)
            {
                string s = "";

                s = optionsList[i].defaultValue;


                if (optionsList[i].usesQuality)
                {
                    s = optionsList[i].NormalValue;
                }

                // Defaults may be stored as KeyCode names, so TranslateKeyName turns "Alpha1" into
                // "1" for display, while currentValue keeps the raw string.
                optionsList[i].inputKeyButton1.shownKey.text = TranslateKeyName(s);
                optionsList[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Input Key: " + optionsList[i].inputKeyButton1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject != null)
            {
                string s = "";

                s = optionsList[i].defaultValue;


                if (optionsList[i].usesQuality)
                {
                    s = optionsList[i].NormalValue;
                }
                for (int j = 0; j < optionsList[i].dropdown1.options.Count; j++)
                {
                    // Exact, case-sensitive match. A default that is not among the options leaves
                    // the dropdown as it was.
                    if (optionsList[i].dropdown1.options[j].text == s)
                    {
                        optionsList[i].dropdown1.value = j;
                        optionsList[i].currentValue = s;
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Set Default Dropdown: " + optionsList[i].dropdown1.gameObject.name + " value: " + s);
                        }
                    }
                }
            }
        }

        // Monitor defaults follow only when monitor settings are enabled.
        if (EnableMonitorSettings)
        {
            SetMonitorDefaults();
        }

        GameManager.Instance.SetGlobalOptionsAndHDR();
    }

    public void SetQualitySettings(OptionQuality quality)
    {
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Set Global Quality to: " + Enum.GetName(typeof(OptionQuality), quality));
        }
        // Moves every quality-driven control to its preset for the chosen tier without applying
        // anything. Items with usesQuality off fall through every check and stay as they are.
        // Preset text that does not parse gives 0 or false, because TryParse writes its default.
        for (int i = 0; i < optionsList.Count; i++)
        {

            if (optionsList[i].slider1 != null && optionsList[i].slider1.gameObject != null)
            {
                float f = 0;
                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        float.TryParse(optionsList[i].LowValue, out f);
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        float.TryParse(optionsList[i].NormalValue, out f);
                    }
                    if (quality == OptionQuality.High)
                    {
                        float.TryParse(optionsList[i].HighValue, out f);
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        float.TryParse(optionsList[i].UltraValue, out f);
                    }

                    optionsList[i].slider1.value = f;
                    optionsList[i].currentValue = f.ToString("0.0000");
                    continue;
                }
            }
            if (optionsList[i].toggle1 != null && optionsList[i].toggle1.gameObject != null)
            {
                bool b = false;
                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        bool.TryParse(optionsList[i].LowValue, out b);
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        bool.TryParse(optionsList[i].NormalValue, out b);
                    }
                    if (quality == OptionQuality.High)
                    {
                        bool.TryParse(optionsList[i].HighValue, out b);
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        bool.TryParse(optionsList[i].UltraValue, out b);
                    }

                    optionsList[i].toggle1.isOn = b;
                    optionsList[i].currentValue = b.ToString();
                    continue;
                }
            }
            if (optionsList[i].text1 != null && optionsList[i].text1.gameObject != null)
            {
                string s = "";

                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        s = optionsList[i].LowValue;
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        s = optionsList[i].NormalValue;
                    }
                    if (quality == OptionQuality.High)
                    {
                        s = optionsList[i].HighValue;
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        s = optionsList[i].UltraValue;
                    }
                    optionsList[i].text1.text = s;
                    optionsList[i].currentValue = s.ToString();
                    continue;
                }
            }
            if (optionsList[i].textMeshPro1 != null && optionsList[i].textMeshPro1.gameObject != null)
            {
                string s = "";

                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        s = optionsList[i].LowValue;
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        s = optionsList[i].NormalValue;
                    }
                    if (quality == OptionQuality.High)
                    {
                        s = optionsList[i].HighValue;
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        s = optionsList[i].UltraValue;
                    }
                    optionsList[i].textMeshPro1.text = s;
                    optionsList[i].currentValue = s.ToString();
                    continue;
                }
            }
            if (optionsList[i].inputfield1 != null && optionsList[i].inputfield1.gameObject != null)
            {
                string s = "";
                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        s = optionsList[i].LowValue;
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        s = optionsList[i].NormalValue;
                    }
                    if (quality == OptionQuality.High)
                    {
                        s = optionsList[i].HighValue;
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        s = optionsList[i].UltraValue;
                    }
                    optionsList[i].inputfield1.text = s;
                    optionsList[i].currentValue = s.ToString();
                    continue;
                }
            }
            if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject != null)
            {
                string s = "";

                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        s = optionsList[i].LowValue;
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        s = optionsList[i].NormalValue;
                    }
                    if (quality == OptionQuality.High)
                    {
                        s = optionsList[i].HighValue;
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        s = optionsList[i].UltraValue;
                    }

                    optionsList[i].inputKeyButton1.shownKey.text = TranslateKeyName(s);
                    optionsList[i].currentValue = s.ToString();
                    continue;
                }
            }
            if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject != null)
            {

                string s = "";

                if (optionsList[i].usesQuality)
                {
                    if (quality == OptionQuality.Low)
                    {
                        s = optionsList[i].LowValue;
                    }
                    if (quality == OptionQuality.Normal)
                    {
                        s = optionsList[i].NormalValue;
                    }
                    if (quality == OptionQuality.High)
                    {
                        s = optionsList[i].HighValue;
                    }
                    if (quality == OptionQuality.Ultra)
                    {
                        s = optionsList[i].UltraValue;
                    }
                    // Exact text match. No match keeps the current selection.
                    for (int j = 0; j < optionsList[i].dropdown1.options.Count; j++)
                    {
                        if (optionsList[i].dropdown1.options[j].text == s)
                        {
                            optionsList[i].dropdown1.value = j;
                            optionsList[i].currentValue = s;
                        }
                    }
                }
            }
        }
    }




    private void ProjectQualtiy(string quality)
    {
        // Scans the project's quality level names and switches to the matching index, but only
        // when that level is not already current. With names Low, Normal, High and Ultra, "High"
        // selects level 2.
        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            if (QualitySettings.names[i].ToString() == quality)
            {
                if (QualitySettings.GetQualityLevel() != i)
                {
                    QualitySettings.SetQualityLevel(i);
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Set Project Quality to: " + quality);
                        Debug.Log("[GameOptions] Current Project Quality Level: " + QualitySettings.GetQualityLevel());
                    }
                }
            }
        }
    }

    #region "File & Path"

    private void CreateOptionsFile()
    {
        // File.Create makes an empty file, truncating any existing one, and the stream is closed
        // at once.
        FileStream file = File.Create(GetSettingFilePath());
        file.Close();
    }

    private string GetSettingFilePath()
    {
        // The options file sits directly in Application.persistentDataPath as options.ini.
        return Application.persistentDataPath + Path.DirectorySeparatorChar + "options.ini";
    }

    #endregion
    #endregion
    #region "Quality Dropdown"

    public void SetQualityDropDown(Dropdown change)
    {
        // The selected label must equal an OptionQuality name exactly, because Enum.TryParse is
        // case-sensitive here. The presets are set but not applied.
        string str = GlobalQualities.options[GlobalQualities.value].text;
        OptionQuality chosenQuality = OptionQuality.Normal;
        Enum.TryParse<OptionQuality>(str, out chosenQuality);
        SetQualitySettings(chosenQuality);
    }

    public void SetQualityDropDownFromStartConfig(Dropdown change)
    {
        // The changed dropdown's index picks the label from GlobalQualities, so both dropdowns
        // must list the same tiers in the same order. The presets are applied at once, and the
        // benchmark panel, when shown, is told about the new level.
        string str = GlobalQualities.options[change.value].text;
        OptionQuality chosenQuality = OptionQuality.Normal;
        Enum.TryParse<OptionQuality>(str, out chosenQuality);
        SetQualitySettings(chosenQuality);
        Instance.ApplyOptions(false);

        if (Globals.BenchmarkPanel.activeInHierarchy)
        {
            BenchmarkManager.Instance.UpdateQualityLevel();
        }
    }

    #endregion
    #region "Misc"

    private void SetCurrentFormToDefaults()
    {
        // Finds only active OptionItems, which is how the reset is limited to the visible form.
        // Unlike SetToDefaults, defaultValue is parsed even when empty, giving 0 or false, and
        // NormalValue replaces it whenever usesQuality is set.
        OptionItem[] items = FindObjectsOfType<OptionItem>();
        if (EnableDebugging)
        {
            Debug.Log("[GameOptions] Setting Current Form to Defaults, Count: " + items.Length);
        }
        for (int i = 0; i < items.Length; i++)
        {

            if (items[i].slider1 != null && items[i].slider1.gameObject != null)
            {
                float f = 0;

                float.TryParse(items[i].defaultValue, out f);


                if (items[i].usesQuality)
                {
                    float.TryParse(items[i].NormalValue, out f);
                }

                items[i].slider1.value = f;
                items[i].currentValue = f.ToString("0.0000");
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Slider: " + items[i].slider1.gameObject.name + " value: " + f.ToString("0.0000"));
                }
            }
            else if (items[i].toggle1 != null && items[i].toggle1.gameObject != null)
            {
                bool b = false;


                bool.TryParse(items[i].defaultValue, out b);


                if (items[i].usesQuality)
                {
                    bool.TryParse(items[i].NormalValue, out b);
                }

                items[i].toggle1.isOn = b;
                items[i].currentValue = b.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Toggle: " + items[i].toggle1.gameObject.name + " value: " + b.ToString());
                }
            }
            else if (items[i].text1 != null && items[i].text1.gameObject != null)
            {
                string s = "";

                s = items[i].defaultValue;


                if (items[i].usesQuality)
                {
                    s = items[i].NormalValue;
                }

                items[i].text1.text = s;
                items[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Text: " + items[i].text1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (items[i].textMeshPro1 != null && items[i].textMeshPro1.gameObject != null)
            {
                string s = "";

                s = items[i].defaultValue;


                if (items[i].usesQuality)
                {
                    s = items[i].NormalValue;
                }

                items[i].textMeshPro1.text = s;
                items[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default TextMeshPro: " + items[i].textMeshPro1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (items[i].inputfield1 != null && items[i].inputfield1.gameObject != null)
            {
                string s = "";
                s = items[i].defaultValue;
                if (items[i].usesQuality)
                {
                    s = items[i].NormalValue;
                }

                items[i].inputfield1.text = s;
                items[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Input Text: " + items[i].inputfield1.gameObject.name + " value: " + s.ToString());
                }
            }
            else if (items[i].inputKeyButton1 != null && items[i].inputKeyButton1.gameObject != null)
            {
                string s = "";

                s = items[i].defaultValue;


                if (items[i].usesQuality)
                {
                    s = items[i].NormalValue;
                }

                items[i].inputKeyButton1.shownKey.text = TranslateKeyName(s);
                items[i].currentValue = s.ToString();
                if (EnableDebugging)
                {
                    Debug.Log("[GameOptions] Set Default Input Key: " + items[i].inputKeyButton1.gameObject.name + " value: " + s.ToString());
                }

            }
            else if (items[i].dropdown1 != null && items[i].dropdown1.gameObject != null)
            {
                string s = "";

                s = items[i].defaultValue;


                if (items[i].usesQuality)
                {
                    s = items[i].NormalValue;
                }
                for (int j = 0; j < items[i].dropdown1.options.Count; j++)
                {
                    if (items[i].dropdown1.options[j].text == s)
                    {
                        items[i].dropdown1.value = j;
                        items[i].currentValue = s;
                        if (EnableDebugging)
                        {
                            Debug.Log("[GameOptions] Set Default Dropdown: " + items[i].dropdown1.gameObject.name + " value: " + s);
                        }
                    }
                }
            }

        }
    }
    #endregion

    #region "Active Scene Load Events"

    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
    }

    private void OnDisable()
    {
        // Detaches OnLevelFinishedLoading from sceneLoaded. Removing a handler that is not
        // attached leaves the event unchanged.
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    #endregion
    #region "Dispose"

    private void Dispose()
    {
    }

    public void QuitGame()
    {
        // Application.Quit has no effect while running inside the editor.
        Application.Quit();
    }
    #endregion

    #region "Query Options"

    public string CleanUpStr(string input)
    {
        // Trims trailing spaces only. Leading spaces and other whitespace stay, and a null input
        // throws.
        char[] charsToTrim = { ' ' };
        return input.TrimEnd(charsToTrim);
    }

    public string GetOptionValue(OptionItem item)
    {
        // Reads an item's current control as text, using the first assigned kind in the order
        // below. A null item, a dropdown with no options or an item with no control gives an empty
        // string.
        if (item == null) return "";

        if (item.slider1 != null && item.slider1.gameObject != null)
        {
            // Slider values use the current culture's default format, for example "0.75" or
            // "0,75".
            return item.slider1.value.ToString();
        }
        else if (item.dropdown1 != null && item.dropdown1.gameObject != null)
        {
            if (item.dropdown1.options.Count > 0)
            {
                int val = item.dropdown1.value;
                return item.dropdown1.options[val].text;
            }
            else
            {
                return "";
            }
        }
        else if (item.toggle1 != null && item.toggle1.gameObject != null)
        {
            // Toggles give "True" or "False", which bool.TryParse reads back case-insensitively.
            return item.toggle1.isOn.ToString();
        }
        else if (item.text1 != null && item.text1.gameObject != null)
        {
            return item.text1.text;
        }
        else if (item.inputfield1 != null && item.inputfield1.gameObject != null)
        {
            return item.inputfield1.text;
        }
        else if (item.inputKeyButton1 != null && item.inputKeyButton1.gameObject != null)
        {
            return item.inputKeyButton1.shownKey.text;
        }
        else if (item.textMeshPro1 != null && item.textMeshPro1.gameObject != null)
        {
            return item.textMeshPro1.text;
        }
        else
        {
            return "";
        }
    }

    public OptionItem GetOptionByName(string name)
    {
        try
        {

            // Returns the first item whose control of any kind has this GameObject name.
            // Exceptions in the scan are logged, and null is returned.
            for (int i = 0; i < optionsList.Count; i++)
            {
                if (optionsList[i].slider1 != null && optionsList[i].slider1.gameObject.name == name)
                {
                    return optionsList[i];
                }
                else if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject.name == name)
                {
                    return optionsList[i];
                }
                else if (optionsList[i].toggle1 != null && optionsList[i].toggle1.gameObject.name == name)
                {
                    return optionsList[i];
                }
                else if (optionsList[i].text1 != null && optionsList[i].text1.gameObject.name == name)
                {
                    return optionsList[i];
                }
                else if (optionsList[i].inputfield1 != null && optionsList[i].inputfield1.gameObject.name == name)
                {
                    return optionsList[i];
                }
                else if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject.name == name)
                {
                    return optionsList[i];
                }
                else if (optionsList[i].textMeshPro1 != null && optionsList[i].textMeshPro1.gameObject.name == name)
                {
                    return optionsList[i];
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogWarning("Error in GetOptionbyname: " + name + "\n" + e);
        }
        return null;
    }

    public string GetOptionValueByName(string name)
    {
        // A name that matches nothing passes null to GetOptionValue and therefore yields an empty
        // string.
        return GetOptionValue(GetOptionByName(name));
    }

    public void SetOptionValueByName(string name, string value)
    {
        // Sets a control by name without applying it. Use ApplyOptionByName to apply it.
        OptionItem item = GetOptionByName(name);
        if (item == null)
        {
            Debug.Log("[GameOptions] Couldn't find option by name: " + name);
            return;
        }

        if (item.slider1 != null && item.slider1.gameObject != null)
        {
            float f = 0;

            // An empty or unparseable value sets the slider to 0. The same way, a toggle becomes
            // off.
            if (!String.IsNullOrEmpty(value))
            {
                float.TryParse(value, out f);
            }


            item.slider1.value = f;
            item.currentValue = f.ToString("0.0000");
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Slider: " + item.slider1.gameObject.name + " to value: " + f.ToString("0.0000"));
            }
        }
        else if (item.toggle1 != null && item.toggle1.gameObject != null)
        {
            bool b = false;


            if (!String.IsNullOrEmpty(value))
            {
                bool.TryParse(value, out b);
            }


            item.toggle1.isOn = b;
            item.currentValue = b.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Toggle: " + item.toggle1.gameObject.name + " to value: " + b.ToString());
            }
        }
        else if (item.text1 != null && item.text1.gameObject != null)
        {
            item.text1.text = value;
            item.currentValue = value.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default Text: " + item.text1.gameObject.name + " value: " + value.ToString());
            }
        }
        else if (item.textMeshPro1 != null && item.textMeshPro1.gameObject != null)
        {
            item.textMeshPro1.text = value;
            item.currentValue = value.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set TextMeshPro: " + item.textMeshPro1.gameObject.name + " to value: " + value.ToString());
            }
        }
        else if (item.inputfield1 != null && item.inputfield1.gameObject != null)
        {
            item.inputfield1.text = value;
            item.currentValue = value.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Input Text: " + item.inputfield1.gameObject.name + " value: " + value.ToString());
            }
        }
        else if (item.inputKeyButton1 != null && item.inputKeyButton1.gameObject != null)
        {
            // Key values are shown through TranslateKeyName, so a KeyCode name such as "Mouse1"
            // appears as "Right Mouse".
            item.inputKeyButton1.shownKey.text = TranslateKeyName(value);
            item.currentValue = value.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Input Key: " + item.inputKeyButton1.gameObject.name + " to value: " + value.ToString());
            }
        }
        else if (item.dropdown1 != null && item.dropdown1.gameObject != null)
        {
            for (int j = 0; j < item.dropdown1.options.Count; j++)
            {
                // Exact, case-sensitive match. An unlisted value changes nothing.
                if (item.dropdown1.options[j].text == value)
                {
                    item.dropdown1.value = j;
                    item.currentValue = value;
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Set Default Dropdown: " + item.dropdown1.gameObject.name + " value: " + value);
                    }
                }
            }
        }
    }

    public void ApplyOptionByName(string name)
    {
        OptionItem item = GetOptionByName(name);
        if (item == null)
        {
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Couldn't find option by name: " + name);
            }
            return;
        }

        // Delegates to the item's own ApplyOption. Unknown names return quietly.
        item.ApplyOption();
    }

    public void SetOptionToDefaultByName(string name)
    {
        // Resets one item with the same default rules as SetToDefaults, without applying it.
        OptionItem item = GetOptionByName(name);
        if (item == null)
        {
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Couldn't find option by name: " + name);
            }
            return;
        }


        if (item.slider1 != null && item.slider1.gameObject != null)
        {
            float f = 0;

            if (!String.IsNullOrEmpty(item.defaultValue))
            {
                float.TryParse(item.defaultValue, out f);
            }

            if (item.usesQuality && !String.IsNullOrEmpty(item.NormalValue))
            {
                float.TryParse(item.NormalValue, out f);
            }

            item.slider1.value = f;
            item.currentValue = f.ToString("0.0000");
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default Slider: " + item.slider1.gameObject.name + " value: " + f.ToString("0.0000"));
            }
        }
        else if (item.toggle1 != null && item.toggle1.gameObject != null)
        {
            bool b = false;

            if (!String.IsNullOrEmpty(item.defaultValue))
            {
                bool.TryParse(item.defaultValue, out b);
            }

            if (item.usesQuality && !String.IsNullOrEmpty(item.NormalValue))
            {
                bool.TryParse(item.NormalValue, out b);
            }

            item.toggle1.isOn = b;
            item.currentValue = b.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default Toggle: " + item.toggle1.gameObject.name + " value: " + b.ToString());
            }
        }
        else if (item.text1 != null && item.text1.gameObject != null)
        {
            string s = "";

            s = item.defaultValue;


            if (item.usesQuality)
            {
                s = item.NormalValue;
            }

            item.text1.text = s;
            item.currentValue = s.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default Text: " + item.text1.gameObject.name + " value: " + s.ToString());
            }
        }
        else if (item.textMeshPro1 != null && item.textMeshPro1.gameObject != null)
        {
            string s = "";

            s = item.defaultValue;


            if (item.usesQuality)
            {
                s = item.NormalValue;
            }

            item.textMeshPro1.text = s;
            item.currentValue = s.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default TextMeshPro: " + item.textMeshPro1.gameObject.name + " value: " + s.ToString());
            }
        }
        else if (item.inputfield1 != null && item.inputfield1.gameObject != null)
        {
            string s = "";
            s = item.defaultValue;
            if (item.usesQuality)
            {
                s = item.NormalValue;
            }

            item.inputfield1.text = s;
            item.currentValue = s.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default Input Text: " + item.inputfield1.gameObject.name + " value: " + s.ToString());
            }
        }
        else if (item.inputKeyButton1 != null && item.inputKeyButton1.gameObject != null)
        {
            string s = "";

            s = item.defaultValue;


            if (item.usesQuality)
            {
                s = item.NormalValue;
            }

            item.inputKeyButton1.shownKey.text = TranslateKeyName(s);
            item.currentValue = s.ToString();
            if (EnableDebugging)
            {
                Debug.Log("[GameOptions] Set Default Input Key: " + item.inputKeyButton1.gameObject.name + " value: " + s.ToString());
            }
        }
        else if (item.dropdown1 != null && item.dropdown1.gameObject != null)
        {
            string s = "";

            s = item.defaultValue;


            if (item.usesQuality)
            {
                s = item.NormalValue;
            }
            for (int j = 0; j < item.dropdown1.options.Count; j++)
            {
                if (item.dropdown1.options[j].text == s)
                {
                    item.dropdown1.value = j;
                    item.currentValue = s;
                    if (EnableDebugging)
                    {
                        Debug.Log("[GameOptions] Set Default Dropdown: " + item.dropdown1.gameObject.name + " value: " + s);
                    }
                }
            }
        }
    }

    public string GetOptionsNameByIndex(int index)
    {
        // Negative indices give an empty string. An index at or past the list's count throws.
        if (index < 0) { return ""; }

        if (optionsList[index].slider1 != null && optionsList[index].slider1.gameObject != null)
        {
            return optionsList[index].slider1.gameObject.name;
        }
        else if (optionsList[index].dropdown1 != null && optionsList[index].dropdown1.gameObject != null)
        {
            return optionsList[index].dropdown1.gameObject.name;
        }
        else if (optionsList[index].toggle1 != null && optionsList[index].toggle1.gameObject != null)
        {
            return optionsList[index].toggle1.gameObject.name;
        }
        else if (optionsList[index].text1 != null && optionsList[index].text1.gameObject != null)
        {
            return optionsList[index].text1.gameObject.name;
        }
        else if (optionsList[index].inputfield1 != null && optionsList[index].inputfield1.gameObject != null)
        {
            return optionsList[index].inputfield1.gameObject.name;
        }
        else if (optionsList[index].inputKeyButton1 != null && optionsList[index].inputKeyButton1.gameObject != null)
        {
            return optionsList[index].inputKeyButton1.gameObject.name;
        }
        else if (optionsList[index].textMeshPro1 != null && optionsList[index].textMeshPro1.gameObject != null)
        {
            return optionsList[index].textMeshPro1.gameObject.name;
        }
        else
        {
            return "";
        }
    }

    public int GetOptionIndexByName(string name)
    {
        // Linear search by control object name that returns the list position, or -1 when nothing
        // matches. When names repeat, the first matching item wins.
        for (int i = 0; i < optionsList.Count; i++)
        {
            if (optionsList[i].slider1 != null && optionsList[i].slider1.gameObject.name == name)
            {
                return i;
            }
            else if (optionsList[i].dropdown1 != null && optionsList[i].dropdown1.gameObject.name == name)
            {
                return i;
            }
            else if (optionsList[i].toggle1 != null && optionsList[i].toggle1.gameObject.name == name)
            {
                return i;
            }
            else if (optionsList[i].text1 != null && optionsList[i].text1.gameObject.name == name)
            {
                return i;
            }
            else if (optionsList[i].inputfield1 != null && optionsList[i].inputfield1.gameObject.name == name)
            {
                return i;
            }
            else if (optionsList[i].inputKeyButton1 != null && optionsList[i].inputKeyButton1.gameObject.name == name)
            {
                return i;
            }
            else if (optionsList[i].textMeshPro1 != null && optionsList[i].textMeshPro1.gameObject.name == name)
            {
                return i;
            }
        }
        return -1;
    }

    public void EnableDisableOptionByName(string name, bool isEnabled)
    {
        // Every assigned control kind is switched, not only the first, and input-key buttons go
        // through their own SetEnabled. A disabled Selectable stops reacting to input, and a
        // disabled text component is not drawn.
        int index = GetOptionIndexByName(name);
        if (index == -1) { return; }

        if (optionsList[index].slider1 != null && optionsList[index].slider1.gameObject != null)
        {
            optionsList[index].slider1.enabled = (isEnabled);
        }
        if (optionsList[index].dropdown1 != null && optionsList[index].dropdown1.gameObject != null)
        {
            optionsList[index].dropdown1.enabled = (isEnabled);
        }
        if (optionsList[index].toggle1 != null && optionsList[index].toggle1.gameObject != null)
        {
            optionsList[index].toggle1.enabled = (isEnabled);
        }
        if (optionsList[index].text1 != null && optionsList[index].text1.gameObject != null)
        {
            optionsList[index].text1.enabled = (isEnabled);
        }
        if (optionsList[index].inputfield1 != null && optionsList[index].inputfield1.gameObject != null)
        {
            optionsList[index].inputfield1.enabled = (isEnabled);
        }
        if (optionsList[index].inputKeyButton1 != null && optionsList[index].inputKeyButton1.gameObject != null)
        {
            optionsList[index].inputKeyButton1.SetEnabled(isEnabled);
        }
        if (optionsList[index].textMeshPro1 != null && optionsList[index].textMeshPro1.gameObject != null)
        {
            optionsList[index].textMeshPro1.enabled = (isEnabled);
        }
    }


    public string KeyCodeToString(KeyCode key)
    {
        // Turns a KeyCode into the text shown on input buttons. Mouse buttons 0 to 2 get readable
        // names, digit keys lose the Alpha prefix, and named symbols become their character, so
        // Alpha7 gives "7" and Hash gives "#". Other keys keep their enum name, so Space stays
        // "Space".
        string val = "";
        val = key.ToString();

        val = val.Replace("Mouse0", "Left Mouse");
        val = val.Replace("Mouse1", "Right Mouse");
        val = val.Replace("Mouse2", "Middle Mouse");

        if (val == "Alpha0") { val = "0"; }
        if (val == "Alpha1") { val = "1"; }
        if (val == "Alpha2") { val = "2"; }
        if (val == "Alpha3") { val = "3"; }
        if (val == "Alpha4") { val = "4"; }
        if (val == "Alpha5") { val = "5"; }
        if (val == "Alpha6") { val = "6"; }
        if (val == "Alpha7") { val = "7"; }
        if (val == "Alpha8") { val = "8"; }
        if (val == "Alpha9") { val = "9"; }
        if (val == "Exclaim") { val = "!"; }
        if (val == "DoubleQuote") { val = "\""; }
        if (val == "Hash") { val = "#"; }
        if (val == "Dollar") { val = "$"; }
        if (val == "Percent") { val = "%"; }
        if (val == "Ampersand") { val = "&"; }
        if (val == "Quote") { val = "'"; }
        if (val == "LeftParen") { val = "("; }
        if (val == "RightParen") { val = ")"; }
        if (val == "Asterisk") { val = "*"; }
        if (val == "Plus") { val = "+"; }
        if (val == "Minus") { val = "-"; }
        if (val == "Slash") { val = "/"; }
        if (val == "Colon") { val = ":"; }
        if (val == "Semicolon") { val = ";"; }
        if (val == "Less") { val = "<"; }
        if (val == "Greater") { val = ">"; }
        if (val == "Equals") { val = "="; }
        if (val == "Question") { val = "?"; }
        if (val == "At") { val = "@"; }
        if (val == "LeftBracket") { val = "["; }
        if (val == "RightBracket") { val = "]"; }
        if (val == "Backslash") { val = "\\"; }
        if (val == "Caret") { val = "^"; }
        if (val == "Underscore") { val = "_"; }
        if (val == "Backquote") { val = "`"; }
        if (val == "LeftCurlyBracket") { val = "{"; }
        if (val == "RightCurlyBracket") { val = "}"; }
        if (val == "Tilde") { val = "~"; }
        if (val == "Pipe") { val = "|"; }

        return val;
    }

    public KeyCode StringToKeyCode(string key)
    {
        // Turns display text back into a KeyCode: "Left Mouse" gives Mouse0, "7" gives Alpha7 and
        // "," gives Comma. The result must be an exact KeyCode name; otherwise TryParse yields
        // default(KeyCode), which is KeyCode.None.
        string val = "";
        val = key;

        val = val.Replace("Left Mouse", "Mouse0");
        val = val.Replace("Right Mouse", "Mouse1");
        val = val.Replace("Middle Mouse", "Mouse2");

        if (val == "0") { val = "Alpha0"; }
        if (val == "1") { val = "Alpha1"; }
        if (val == "2") { val = "Alpha2"; }
        if (val == "3") { val = "Alpha3"; }
        if (val == "4") { val = "Alpha4"; }
        if (val == "5") { val = "Alpha5"; }
        if (val == "6") { val = "Alpha6"; }
        if (val == "7") { val = "Alpha7"; }
        if (val == "8") { val = "Alpha8"; }
        if (val == "9") { val = "Alpha9"; }
        if (val == "!") { val = "Exclaim"; }
        if (val == "\"") { val = "DoubleQuote"; }
        if (val == "#") { val = "Hash"; }
        if (val == "$") { val = "Dollar"; }
        if (val == "%") { val = "Percent"; }
        if (val == "&") { val = "Ampersand"; }
        if (val == "'") { val = "Quote"; }
        if (val == "(") { val = "LeftParen"; }
        if (val == ")") { val = "RightParen"; }
        if (val == "*") { val = "Asterisk"; }
        if (val == "+") { val = "Plus"; }
        if (val == "-") { val = "Minus"; }
        if (val == ",") { val = "Comma"; }
        if (val == ".") { val = "Period"; }
        if (val == "/") { val = "Slash"; }
        if (val == ":") { val = "Colon"; }
        if (val == ";") { val = "Semicolon"; }
        if (val == "<") { val = "Less"; }
        if (val == ">") { val = "Greater"; }
        if (val == "?") { val = "Question"; }
        if (val == "@") { val = "At"; }
        if (val == "[") { val = "LeftBracket"; }
        if (val == "]") { val = "RightBracket"; }
        if (val == "\\") { val = "Backslash"; }
        if (val == "^") { val = "Caret"; }
        if (val == "_") { val = "Underscore"; }
        if (val == "`") { val = "Backquote"; }
        if (val == "{") { val = "LeftCurlyBracket"; }
        if (val == "}") { val = "RightCurlyBracket"; }
        if (val == "~") { val = "Tilde"; }
        if (val == "|") { val = "Pipe"; }

        KeyCode k = KeyCode.None;

        Enum.TryParse<KeyCode>(val, out k);

        return k;
    }

    public string TranslateKeyName(string key)
    {
        string val = "";
        // Same display mapping as KeyCodeToString, but for a string. It is used where defaults or
        // set values may be stored as KeyCode names.
        val = key.ToString();

        val = val.Replace("Mouse0", "Left Mouse");
        val = val.Replace("Mouse1", "Right Mouse");
        val = val.Replace("Mouse2", "Middle Mouse");

        if (val == "Alpha0") { val = "0"; }
        if (val == "Alpha1") { val = "1"; }
        if (val == "Alpha2") { val = "2"; }
        if (val == "Alpha3") { val = "3"; }
        if (val == "Alpha4") { val = "4"; }
        if (val == "Alpha5") { val = "5"; }
        if (val == "Alpha6") { val = "6"; }
        if (val == "Alpha7") { val = "7"; }
        if (val == "Alpha8") { val = "8"; }
        if (val == "Alpha9") { val = "9"; }
        if (val == "Exclaim") { val = "!"; }
        if (val == "DoubleQuote") { val = "\""; }
        if (val == "Hash") { val = "#"; }
        if (val == "Dollar") { val = "$"; }
        if (val == "Percent") { val = "%"; }
        if (val == "Ampersand") { val = "&"; }
        if (val == "Quote") { val = "'"; }
        if (val == "LeftParen") { val = "("; }
        if (val == "RightParen") { val = ")"; }
        if (val == "Asterisk") { val = "*"; }
        if (val == "Plus") { val = "+"; }
        if (val == "Minus") { val = "-"; }
        if (val == "Slash") { val = "/"; }
        if (val == "Colon") { val = ":"; }
        if (val == "Semicolon") { val = ";"; }
        if (val == "Less") { val = "<"; }
        if (val == "Greater") { val = ">"; }
        if (val == "Question") { val = "?"; }
        if (val == "At") { val = "@"; }
        if (val == "LeftBracket") { val = "["; }
        if (val == "RightBracket") { val = "]"; }
        if (val == "Backslash") { val = "\\"; }
        if (val == "Caret") { val = "^"; }
        if (val == "Underscore") { val = "_"; }
        if (val == "Backquote") { val = "`"; }
        if (val == "LeftCurlyBracket") { val = "{"; }
        if (val == "RightCurlyBracket") { val = "}"; }
        if (val == "Tilde") { val = "~"; }
        if (val == "Pipe") { val = "|"; }

        return val;
    }

    public string GetKeyStringFromOption(string name)
    {
        // Converts an input option's shown text back to the KeyCode enum name, so "Left Mouse"
        // gives "Mouse0". Text that names no key gives "None".
        string keyStr = "";
        keyStr = GetOptionValueByName(name);
        keyStr = StringToKeyCode(keyStr).ToString();
        return keyStr;
    }

    #endregion
}
