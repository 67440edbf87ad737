/*
 * Picks background music each physics tick from the player's situation and plays it from a
 * playlist through one AudioSource. FixedUpdate runs SelectMusic, then RunMusicPlayer, then
 * UpdateMuteTime. SelectMusic passes the wanted GameMusicType to Play. When the type changes, Play
 * fades the volume out and only then stops the source and switches targetMusicType. RunMusicPlayer
 * then loads an unplayed clip of that type in the same tick. Each clip's isPlayed flag makes a
 * type cycle through all its clips before any repeats.
 */
using Common;
using Models;
using System.Linq;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, so it points at the most recently enabled instance.
    /// </summary>
    public static MusicManager instance;

    [Header("Referances")]
    [SerializeField] AudioSource audioSource;
    [SerializeField] System.Collections.Generic.List<MusicClip> playlist;

    [Header("Info")]
    [SerializeField] float targetVolume;
    /// <summary>
    /// Fade multiplier kept in 0..1 by RunMusicPlayer; Play only switches tracks once it has
    /// reached 0.
    /// </summary>
    [SerializeField] float volumeFactor;   
    /// <summary>
    /// Seconds of mute left. While above zero, Play holds targetVolume at 0 for the current type.
    /// </summary>
    [SerializeField] float muteTimeLeft;

    [Header("Debug")]
    [SerializeField] bool debugSelectMusic = false;
    [SerializeField] bool debugMusicPlayer = false;
    [SerializeField] bool testMute = false;

    MusicClip avaibleMusicClip;
    MusicClip currentMusicClip;
    /// <summary>
    /// The type RunMusicPlayer draws its next clip from. It only changes in Play, after a fade-out
    /// has finished.
    /// </summary>
    GameMusicType targetMusicType;

    [Header("Settings")]
    [SerializeField] float musicChangeSpeed = 2f;

    private void OnEnable()
    {
        instance = this;
        // Only starts the first IdleNormal clip when nothing has played yet, so re-enabling keeps
        // the current track.
        if (currentMusicClip == null)
        {
            targetMusicType = GameMusicType.IdleNormal;
            SetMusicClip(playlist.Where(x => x.musicType == targetMusicType).FirstOrDefault());
        }
    }

    private void FixedUpdate()
    {
        if (debugMusicPlayer || debugSelectMusic)
        {
            VisibleConsole.instance.Clear();
        }

        // SelectMusic runs before RunMusicPlayer. A Stop issued in Play is therefore followed by a
        // new clip in the same tick, with no silent tick in between.
        SelectMusic();
        RunMusicPlayer();
        UpdateMuteTime();
    }

    private void UpdateMuteTime()
    {
        if (muteTimeLeft>0f)
        {
            muteTimeLeft -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Checks in priority order, and the first match wins. Combat outranks bones mode, then the
    /// restricted area, underwater, raft or ship, and IdleNormal last. IdleNormal is also used
    /// before the game is loaded.
    /// </summary>
    private void SelectMusic()
    {
        if(debugSelectMusic)
        {
            VisibleConsole.instance.Write("SelectMusic 01");
        }

        if (GameManager.instance.isLoaded)
        {
            if (Player.instance.attackers.isUnderattack)
            {
                // A shark attacker picks sea combat wherever the player stands; other attackers
                // use the player's location.
                if (Player.instance.attackers.HasAnyTypeOf(NpcType.Shark))
                {
                    Play(GameMusicType.CombatInTheSea);
                }
                else
                {
                    if (Player.instance.isInOurRaft)
                    {
                        Play(GameMusicType.CombatOnTheRaft);
                    }
                    else if(Player.instance.isInOurShip)
                    {
                        Play(GameMusicType.CombatOnTheShip);
                    }
                    else
                    {
                        Play(GameMusicType.CombatOnTheGround);
                    }
                }
            }
            else if(Player.instance.isBoneModeActive)
            {
                Play(GameMusicType.IdleBonesMode);
            }
            else if(RestrictedAreaManager.instance.IsActive())
            {
                Play(GameMusicType.RestrictedArea);
            }
            else
            {
                if (debugSelectMusic)
                {
                    VisibleConsole.instance.Write("SelectMusic 02");
                }

                // Underwater music needs the breath bar to be visible as well as the player being
                // underwater.
                if (Player.instance.isUnderwater && BreathBar.instance.loadingBar.IsVisible())
                {
                    Play(GameMusicType.IdleUnderwater);
                }
                else
                {
                    if (Player.instance.isInOurRaft || Player.instance.isInOurShip)
                    {
                        Play(GameMusicType.IdleRaftOrShip);
                    }
                    else
                    {
                        
                        if (debugSelectMusic)
                        {
                            VisibleConsole.instance.Write("SelectMusic 03");
                        }
                        Play(GameMusicType.IdleNormal);
                    }
                }
            }
        }
        else
        {
            if (debugSelectMusic)
            {
                VisibleConsole.instance.Write("SelectMusic 04");
            }

            Play(GameMusicType.IdleNormal);
        }
    }

    private void Play(GameMusicType newMusicType)
    {
        if (debugSelectMusic)
        {
            VisibleConsole.instance.Write("Play 01");
        }

        // A change takes two steps: first fade to zero, then on a later tick stop and retarget.
        if (newMusicType != currentMusicClip.musicType)
        {            
            if (debugSelectMusic)
            {
                VisibleConsole.instance.Write("Play 02");
            }

            if (volumeFactor > 0)
            {
                if (debugSelectMusic)
                {
                    VisibleConsole.instance.Write("Play 03");
                }
                targetVolume = 0f;
            }
            else
            {
                if (debugSelectMusic)
                {
                    VisibleConsole.instance.Write("Play 04");
                }
                // volumeFactor is 0 here, so stopping is silent. The stopped source makes
                // RunMusicPlayer load a clip of the new type right away.
                audioSource.Stop();

                targetMusicType = newMusicType;
                currentMusicClip.name = currentMusicClip.clip.name;
            }
        }
        else
        {
            // Same type: the mute timer alone decides whether to fade out or back in.
            if(muteTimeLeft>0f)
            {
                if (debugSelectMusic)
                {
                    VisibleConsole.instance.Write("Play 05");
                }
                targetVolume = 0f;
            }
            else
            {
                if (debugSelectMusic)
                {
                    VisibleConsole.instance.Write("Play 06");
                }
                targetVolume = 1f;
            }
            
        }
    }

    private void RunMusicPlayer()
    {
        if (debugMusicPlayer)
        {
            VisibleConsole.instance.Write("RunMusicPlayer 01");
        }

        
        if (debugMusicPlayer)
        {
            VisibleConsole.instance.Write("RunMusicPlayer 02");
        }
        
        // Only the sign of targetVolume matters. For example, with musicChangeSpeed 2 and a 0.02 s
        // fixed step, each tick moves the factor by 0.04, so a full fade takes 25 ticks, or 0.5 s.
        volumeFactor = Mathf.Clamp(volumeFactor + (musicChangeSpeed * Time.fixedDeltaTime * (targetVolume > 0f ? 1 : -1)), 0f, 1f);
        // Per-clip volume scaled by the fade factor.
        audioSource.volume = currentMusicClip.volume * volumeFactor;

        // True after Play's Stop and also when a non-looping clip ends, so the playlist advances
        // on either.
        if (!audioSource.isPlaying)
        {
            if (debugMusicPlayer)
            {
                VisibleConsole.instance.Write("RunMusicPlayer 03");
            }
            
            // Takes the first unplayed clip of the target type in playlist order.
            avaibleMusicClip = playlist.Where(x => x.musicType == targetMusicType && !x.isPlayed).FirstOrDefault();

            if (avaibleMusicClip != null)
            {
                if (debugMusicPlayer)
                {
                    VisibleConsole.instance.Write("RunMusicPlayer 04");
                }
                
                SetMusicClip(avaibleMusicClip);
            }
            else
            {
                if (debugMusicPlayer)
                {
                    VisibleConsole.instance.Write("RunMusicPlayer 05");
                }

                // All clips of this type have played, so every flag is cleared and the next tick
                // picks again from the start.
                foreach (MusicClip _musicClip in playlist)
                {
                    _musicClip.isPlayed = false;
                }
            }
        }
    }

    /// <summary>
    /// Marks the clip played, starts it, and requests a fade-in. The factor starts from wherever it
    /// is, which is 0 after a switch.
    /// </summary>
    private void SetMusicClip(MusicClip avaibleMusicClip)
    {
        currentMusicClip = avaibleMusicClip;
        currentMusicClip.isPlayed = true;

        audioSource.clip = currentMusicClip.clip;
        audioSource.loop = currentMusicClip.loop;
        audioSource.Play();

        targetVolume = 1f;
    }

    /// <summary>
    /// Rewrites each entry's name as a label: type, clip name, volume and a played mark. A
    /// "&gt;&gt;" prefix marks the entry whose clip name matches the AudioSource's clip.
    /// </summary>
    private void UpdateForEditor()
    {
        foreach (MusicClip _musicClip in playlist)
        {
            if(audioSource != null && audioSource.clip != null && audioSource.clip.name == _musicClip.clip.name)
            {
                _musicClip.name = $"{">>"} {_musicClip.musicType.ToString()} {_musicClip.clip.name} {_musicClip.volume} {(_musicClip.isPlayed ? "Played" : "")}";
            }
            else
            {
                _musicClip.name = $"{""} {_musicClip.musicType.ToString()} {_musicClip.clip.name} {_musicClip.volume} {(_musicClip.isPlayed ? "Played" : "")}";
            }
        }
    }

    /// <summary>
    /// Replaces any remaining mute time rather than adding to it; passing 0 ends the mute on the
    /// next tick.
    /// </summary>
    public void MuteMusic(float muteDurationSec)
    {
        muteTimeLeft = muteDurationSec;
    }
}
