// Stand-in for the post-processing package: a volume holds a profile, a profile holds effect settings
// (Vignette, LensDistortion) whose parameters keep their values, and the camera's layer keeps its
// anti-aliasing mode. No image is processed; `show` tells a volume's lens distortion while it bends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public abstract class ParameterOverride
    {
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() : this(default) { }

        public ParameterOverride(T value) { this.value = value; }
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float> { }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color> { }

    public class PostProcessEffectSettings : Object { }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public ColorParameter color = new ColorParameter { value = Color.black };
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    public sealed class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter intensityX = new FloatParameter { value = 1f };
        public FloatParameter intensityY = new FloatParameter { value = 1f };
    }

    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>The profile's settings of type T, if it has them.</summary>
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour, StandIn.IShown
    {
        public PostProcessProfile profile { get; set; }

        string StandIn.IShown.Shown => profile != null && profile.TryGetSettings(out LensDistortion lens) && lens.intensity.value != 0
            ? "lens distortion " + lens.intensity.value.ToString("0.#", CultureInfo.InvariantCulture)
            : null;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }
}
