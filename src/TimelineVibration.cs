/*
 * Drives gamepad vibration from power each frame, with negative values clamped to zero. Haptics
 * are reset once when power drops to zero from a nonzero value. The component disables itself in
 * Awake when no InputListener exists.
 */
using UnityEngine;

public class TimelineVibration : MonoBehaviour
{
    #region Variables
    [Header("Settings")]
        [SerializeField] float power;
        
        float powerPrev;
    #endregion

    #region MonoBehaviour & Unity Events
    void Awake()
    {
        if (InputListener.instance == null)
        {
            this.enabled = false;
        }
    }

    void Update()
    {
        if (gameObject.activeSelf)
        {
            if (power < 0)
            {
                power = 0;
            }

            InputListener.instance.VibrateGamePad(power, 0.5f);

            if (power == 0 && powerPrev != 0)
            {
                InputListener.instance.ResetHaptics();
            }

            powerPrev = power;
        }
    }
    #endregion
}
