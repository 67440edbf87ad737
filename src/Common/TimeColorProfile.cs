using System;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// The colours of the day: each gradient runs over one day (0 midnight, 0.5 noon, 1 the next
    /// midnight), and SunIntensity gives the sun's intensity by the hour (0 to 24).
    /// </summary>
    [Serializable]
    public class TimeColorProfile
    {
        public Gradient SkyColorTop = new Gradient();
        public Gradient HazeFogColor = new Gradient();
        public Gradient CloudColor = new Gradient();
        public Gradient CloudColorTop = new Gradient();
        public Gradient CloudColorBottom = new Gradient();
        public Gradient SunLightColor = new Gradient();
        public Gradient AmbientLightColor = new Gradient();
        public AnimationCurve SunIntensity = new AnimationCurve();
    }
}
