// Stand-in for the Enviro 3 sky and weather package: the manager's modules as plain holders of the values set on them.
using UnityEngine;

namespace Enviro
{
    public class EnviroWeatherType : Object { }
    public class EnviroVolumetricCloudsQuality : Object { }
    public class EnviroRenderer : MonoBehaviour { }

    public class EnviroReflectionProbe : MonoBehaviour
    {
        public bool standalone, customRendering;
        public ReflectionProbe myProbe = new ReflectionProbe();
    }

    public class EnviroManager : MonoBehaviour
    {
        public static EnviroManager instance { get; private set; }
        void Awake() { instance = this; }

        UnityEngine.Camera _camera;
        public UnityEngine.Camera Camera { get => _camera != null ? _camera : UnityEngine.Camera.main; set => _camera = value; }
        public EnviroAudio Audio = new EnviroAudio();
        public EnviroAurora Aurora = new EnviroAurora();
        public EnviroEnvironment Environment = new EnviroEnvironment();
        public EnviroFlatClouds FlatClouds = new EnviroFlatClouds();
        public EnviroFog Fog = new EnviroFog();
        public EnviroObjects Objects = new EnviroObjects();
        public EnviroReflections Reflections = new EnviroReflections();
        public EnviroSky Sky = new EnviroSky();
        public EnviroTime Time = new EnviroTime();
        public EnviroVolumetricClouds VolumetricClouds = new EnviroVolumetricClouds();
        public EnviroWeather Weather = new EnviroWeather();
    }

    public class EnviroAudio
    {
        public class AudioSettings { public float ambientMasterVolume = 1, thunderMasterVolume = 1, weatherMasterVolume = 1; }
        public AudioSettings Settings = new AudioSettings();
        public bool active = true;
        public void Disable() => active = false;
    }

    public class EnviroAurora
    {
        public class AuroraSettings { public float auroraBrightness, auroraIntensityModifier = 1; public int auroraSteps; }
        public AuroraSettings Settings = new AuroraSettings();
        public bool active;
    }

    public class EnviroEnvironment
    {
        public enum Seasons { Spring, Summer, Autumn, Winter }
        public class EnvironmentSettings { public bool changeSeason = true; public Seasons season; }
        public EnvironmentSettings Settings = new EnvironmentSettings();
        public void ChangeSeason(Seasons season) => Settings.season = season;
    }

    public class EnviroFlatClouds
    {
        public class FlatCloudsSettings { public bool useCirrusClouds, useFlatClouds; public float cirrusCloudsCoverage, flatCloudsCoverage; }
        public FlatCloudsSettings settings = new FlatCloudsSettings();
    }

    public class EnviroFogSettings
    {
        public enum Quality { Low, Medium, High }
        public bool fog = true, volumetrics;
        public float fogDensity, fogDensity2, fogMaxOpacity;
        public Quality quality;
    }

    public class EnviroFog { public EnviroFogSettings Settings = new EnviroFogSettings(); }

    public class EnviroObjects { public EnviroReflectionProbe globalReflectionProbe = new EnviroReflectionProbe(); }

    public class EnviroReflections
    {
        public enum GlobalReflectionResolution { x16, x32, x64, x128, x256, x512, x1024, x2048 }
        public class ReflectionsSettings
        {
            public int globalReflectionLayers = -1;
            public GlobalReflectionResolution globalReflectionResolution = GlobalReflectionResolution.x256;
            public float globalReflectionsIntensity = 1, globalReflectionsPositionTreshold, globalReflectionsTimeTreshold;
            public bool globalReflectionsUpdateOnGameTime, globalReflectionsUpdateOnPosition;
        }
        public ReflectionsSettings Settings = new ReflectionsSettings();
        /// <summary>
        /// UpdateModule has an empty body in this stub, so calling it refreshes nothing; in Enviro
        /// it runs the reflections module's update with its current settings.
        /// </summary>
        public void UpdateModule() { }
    }

    public class EnviroSky
    {
        public enum MoonMode { None, Simple, SmallMoons }
        public class SkySettings { public float intensity = 1, moonPhase; public MoonMode moonMode; }
        public SkySettings Settings = new SkySettings();
        public Material mySkyboxMat;
    }

    public class EnviroTime
    {
        public System.DateTime dateTime = new System.DateTime(2077, 6, 1);
        public void SetDateTime(int seconds, int minutes, int hours, int days, int months, int years) =>
            dateTime = new System.DateTime(years, months, days, hours, minutes, seconds);
    }

    public class EnviroVolumetricClouds
    {
        public class GlobalSettings { public bool cloudShadows, depthBlending, dualLayer; }
        public class QualitySettings { public bool volumetricClouds; }
        public GlobalSettings settingsGlobal = new GlobalSettings();
        public QualitySettings settingsQuality = new QualitySettings();
    }

    public class EnviroWeather
    {
        public EnviroWeatherType currentWeatherType;
        /// <summary>
        /// ChangeWeatherInstant only stores the type in this stub, unlike Enviro, which also
        /// applies that weather's settings to the sky, clouds and effects at once.
        /// </summary>
        public void ChangeWeatherInstant(EnviroWeatherType type) => currentWeatherType = type;
    }
}
