/*
 * Runs the player's breath meter on the physics tick, draining a LoadingBar underwater and
 * refilling it out of water, and triggers drowning sounds and damage once breath runs low. Nothing
 * happens until GameManager reports loaded, or while health is zero. In bone mode the bar is held
 * full with mouth bubbles off. The drain rate depends on difficulty through
 * GetBreathDecreaseFactor, and FullBreathBar lets other code refill and hide the bar at once.
 */
using UnityEngine;
using Common;

[RequireComponent(typeof(LoadingBar))]
public class BreathBar : MonoBehaviour
{
    public static BreathBar instance;

    [Header("Referances")]
    public LoadingBar loadingBar;

    [Header("Settings")]
    [SerializeField] private float breathDecreseSpeed = 2.5f;
    [SerializeField] private float breathIncreseSpeed = 3.6f;
    [SerializeField] private float barVisibleStage = 90f;
    [SerializeField] private float drowingPerMiliSeconds = 4f;
    [SerializeField] private float drowingPercLimitPerc = 25f;

    private float timer;

    void OnEnable()
    {
        instance = this;
        // The bar runs from 0 to 100 and starts full. The timer starts at its threshold, so the
        // first drowning event fires on the first tick below the limit.
        loadingBar.Total = loadingBar.Value = 100;
        timer = drowingPerMiliSeconds;
    }

    void FixedUpdate()
    {
        CheckPlayerUnderwater();
    }

    void CheckPlayerUnderwater()
    {
        if (GameManager.instance.isLoaded.Equals(false))
        {
            return;
        }
        else if (PlayerData.instance.Health.Equals(0))
        {
            return;
        }
        else if (Player.instance.isBoneModeActive)
        {
            loadingBar.Value = 100;

            if (Player.instance.isUnderwater)
            {
                loadingBar.SetVisible(true);
            }
            else
            {
                loadingBar.SetVisible(false);
            }

            Player.instance.fx.SetMouthBubbles(false);
        }
        else
        {
            if (Player.instance.isUnderwater)
            {
                Player.instance.fx.SetMouthBubbles(!Player.instance.isBoneModeActive);

                // If breath has fallen under barVisibleStage while the bar is hidden, the bar is
                // reset to 100 and shown, so the visible drain starts from full.
                if (loadingBar.Value < barVisibleStage && !loadingBar.IsVisible())
                {
                    loadingBar.Value = 100;
                    loadingBar.SetVisible(true);
                }

                // Below drowingPercLimitPerc (25 by default), a black border is shown and drowning
                // events fire periodically; the 15 damage applies only when the value equals 0.
                if (loadingBar.Value < drowingPercLimitPerc)
                {
                    loadingBar.Value -= breathDecreseSpeed * GetBreathDecreaseFactor() * Time.fixedDeltaTime;
                    CameraEffectHelper.instance.ShowBlackBorder(1);

                    timer += Time.fixedDeltaTime;

                    // The timer accumulates fixed time, so with the default 4 and a 0.02 step, 200
                    // ticks pass between drowning events.
                    if (timer >= drowingPerMiliSeconds)
                    {
                        timer = 0;

                        Player.instance.isDrowning = true;
                        SoundManager.instance.HumanAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? SoundType.FemaleDrowning : SoundType.Drowning);
                        
                        if (loadingBar.Value == 0) { Player.instance.GetDamaged(15); }

                        if (PlayerData.instance.Health.Equals(0))
                        {
                            Destroy(this);
                            return;
                        }
                    }
                }
                else
                {
                    loadingBar.Value -= breathDecreseSpeed * GetBreathDecreaseFactor() * Time.fixedDeltaTime;
                }
            }
            else
            {
                if (Player.instance.isDrowning && loadingBar.Value < 50)
                {
                    SoundManager.instance.HumanAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? SoundType.FemaleMouthClosing : SoundType.MouthClosing);
                    Player.instance.isDrowning = false;
                }

                // Refilling ignores difficulty: at 3.6 per second, going from 0 to 100 takes about
                // 28 seconds. The bar is hidden once full.
                if (loadingBar.Value < 100)
                {
                    loadingBar.Value += Time.fixedDeltaTime * breathIncreseSpeed;
                }
                else if (loadingBar.IsVisible())
                {
                    loadingBar.Value = 100;
                    loadingBar.SetVisible(false);
                }

                Player.instance.fx.SetMouthBubbles(false);
            }
        }
    }

    public void FullBreathBar()
    {
        loadingBar.Value = 100;
        loadingBar.SetVisible(false);
    }

    /// <summary>
    /// On Easy this returns 0, so breath never drains; Hard returns 1, Impossible 2, and any other
    /// difficulty 0.5. With the default speed of 2.5, Hard empties a full bar in 40 seconds.
    /// </summary>
    float GetBreathDecreaseFactor()
    {
        switch (GameMode.Difficulty)
        {
            case GameDifficulty.Easy: return 0;
            case GameDifficulty.Hard: return 1;
            case GameDifficulty.Impossible: return 2;
            default: return 0.5f;
        }
    }
}
