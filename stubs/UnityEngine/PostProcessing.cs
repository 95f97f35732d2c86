// Stand-in for the Post Processing v2 package (UnityEngine.Rendering.PostProcessing): volumes, layers,
// profiles and effect settings that hold the values set on them.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Profiles hold their settings objects in a list, and each parameter keeps a value and an
    /// override flag that Override sets together.
    /// </summary>
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public float weight = 1;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }
        public Antialiasing antialiasingMode;
    }

    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (var s in settings) if (s is T t) return t;
            return null;
        }
        /// <summary>
        /// Adds a second effect of a type already in the profile, where the package throws instead.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var t = new T();
            settings.Add(t);
            return t;
        }
    }

    public class PostProcessEffectSettings : Object
    {
        public bool active = true;
    }

    public class ParameterOverride<T>
    {
        public T value;
        public bool overrideState;
        public static implicit operator T(ParameterOverride<T> p) => p.value;
        public void Override(T x) { overrideState = true; value = x; }
    }

    public sealed class FloatParameter : ParameterOverride<float> { }
    public sealed class Vector4Parameter : ParameterOverride<Vector4> { }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10 };
        public FloatParameter aperture = new FloatParameter { value = 5.6f };
        public FloatParameter focalLength = new FloatParameter { value = 50 };
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter temperature = new FloatParameter(), saturation = new FloatParameter(), contrast = new FloatParameter();
        public Vector4Parameter gamma = new Vector4Parameter(), gain = new Vector4Parameter();
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public sealed class MotionBlur : PostProcessEffectSettings
    {
        public FloatParameter shutterAngle = new FloatParameter { value = 270 };
    }

    public sealed class Vignette : PostProcessEffectSettings { }
    public sealed class AutoExposure : PostProcessEffectSettings { }
    public sealed class ScreenSpaceReflections : PostProcessEffectSettings { }
    public sealed class ChromaticAberration : PostProcessEffectSettings { }
}
