using System;
using Common;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// A playlist entry: the clip, the situation it plays in, its volume and looping. isPlayed
    /// marks it as played in the current round; name is set from the clip when it starts.
    /// </summary>
    [Serializable]
    public class MusicClip
    {
        public string name;
        public GameMusicType musicType;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlayed;
    }

}
