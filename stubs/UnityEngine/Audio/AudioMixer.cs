// Stand-in for UnityEngine.Audio's mixer: an AudioMixer keeps the values set on its exposed parameters by
// name. Nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter; true, as every name is taken for an exposed parameter here.</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>The value last set on a parameter; false if none was set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
