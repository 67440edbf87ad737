// Stand-in for UnityEngine.Playables: PlayableAsset, PlayState, DirectorWrapMode and PlayableDirector.
// A director plays its asset for the asset's duration, advancing `time` with scaled time each frame after
// Update; at the end it stops (raising `stopped`), holds the last moment, or loops, by its wrap mode.
// Its asset's tracks are evaluated at each step; nothing is animated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
    }

    /// <summary>What a director plays. Its duration is in seconds; a scene builder sets it.</summary>
    public abstract class PlayableAsset : Object
    {
        public virtual double duration { get; set; }

        /// <summary>Sets what the asset's tracks drive at that time.</summary>
        internal virtual void Evaluate(double time) { }
    }

    public class PlayableDirector : Behaviour, IShown
    {
        static readonly List<PlayableDirector> directors = new List<PlayableDirector>();

        static PlayableDirector()
        {
            Host.AfterUpdate += StepAll;
        }

        public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; } = PlayState.Paused;
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
        public bool playOnAwake { get; set; } = true;

        /// <summary>The asset's duration (0 without one).</summary>
        public double duration => playableAsset != null ? playableAsset.duration : 0d;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        /// <summary>Plays from the current time (from the start after Stop).</summary>
        public void Play()
        {
            if (playableAsset == null || state == PlayState.Playing) return;
            state = PlayState.Playing;
            playableAsset.Evaluate(time);
            played?.Invoke(this);
        }

        /// <summary>Plays another asset from its start (the same asset goes on from the current time).</summary>
        public void Play(PlayableAsset asset)
        {
            if (asset != playableAsset)
            {
                state = PlayState.Paused;
                playableAsset = asset;
                time = 0d;
            }
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            extrapolationMode = mode;
            Play(asset);
        }

        /// <summary>Back to the start, not playing.</summary>
        public void Stop()
        {
            bool was = state == PlayState.Playing;
            state = PlayState.Paused;
            time = 0d;
            if (was) stopped?.Invoke(this);
        }

        internal override void OnAwakeInternal()
        {
            directors.Add(this);
            if (playOnAwake && enabledFlag) Play();
        }

        internal override void OnDestroyInternal() => directors.Remove(this);

        static void StepAll()
        {
            foreach (var d in directors.ToList())
                if (d.live && !d.destroyed && d.state == PlayState.Playing) d.Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            var asset = playableAsset;
            time += dt;
            double end = duration;
            if (time >= end)
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Hold:
                        time = end;
                        break;
                    case DirectorWrapMode.Loop:
                        time = end > 0d ? time % end : 0d;
                        break;
                    default:
                        Stop();
                        break;
                }
            asset.Evaluate(time);
        }

        string IShown.Shown => playableAsset == null ? null : string.Format(CultureInfo.InvariantCulture,
            "{0} {1} {2:0.00}/{3:0.00} s", playableAsset.name, state, time, duration);
    }
}
