/*
 * Drives a restricted-area warning: Activate starts or refreshes a countdown. While the countdown
 * runs, the mask's width grows towards maskMaxSize, and after it ends the width shrinks back to
 * zero. A warning sound plays once on each switch into the active state. Because of ExecuteAlways,
 * Update also runs in edit mode, and the most recently enabled instance becomes the static
 * instance.
 */
using UnityEngine;

[ExecuteAlways]
public class RestrictedAreaManager : MonoBehaviour
{
    public static RestrictedAreaManager instance;

    [Header("Settings")]
    [SerializeField] private float maskMaxSize = 410f;
    [SerializeField, Range(1f, 5f)] private float speed = 1f;

    [Header("Referances")]
    [SerializeField] private RectTransform maskTrans;

    [Header("Info")]
    [SerializeField, Range(0f, 1f)] private float maskPerc = 1f;

    // private
    private float timeLeft;
    private bool lastState;

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        Run();
    }

    private void Run()
    {
        if (timeLeft > 0)
        {
            // Every Update steps by Time.fixedDeltaTime instead of the frame time, so the change
            // per frame is fixed. For example, with a step of 0.02 and speed 1, the mask goes from
            // empty to full in 50 frames.
            timeLeft -= Time.fixedDeltaTime;
            
            if (maskPerc < 1f)
            {
                maskPerc = Mathf.Clamp(maskPerc + Time.fixedDeltaTime * speed,0f,1f);
                maskTrans.sizeDelta = new Vector2(maskMaxSize * maskPerc, maskTrans.sizeDelta.y);
            }
        }
        else
        {
            timeLeft = 0f;
            
            if (maskPerc > 0f)
            {
                maskPerc = Mathf.Clamp(maskPerc - Time.fixedDeltaTime * speed, 0f, 1f);
                maskTrans.sizeDelta = new Vector2(maskMaxSize * maskPerc, maskTrans.sizeDelta.y);
            }
        }

        if (IsActive())
        {
            if(!lastState)
            {
                // lastState makes the sound play only on the change from inactive to active, not
                // every frame.
                lastState = true;
                SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.RestrictedArea, true, false, false, 0, 0, 25);
            }
        }
        else
        {
            if(lastState)
            {
                lastState = false;
            }
        }
    }

    /// <summary>
    /// This replaces the remaining time rather than adding to it, so repeated calls hold the
    /// countdown at visibleTime.
    /// </summary>
    public void Activate(float visibleTime = 0.1f)
    {
        timeLeft = visibleTime;
    }

    public bool IsActive()
    {
        return timeLeft > 0;
    }
}
