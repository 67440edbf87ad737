/*
 * Runs a lock's opening. TryToUnlock passes the interaction info and an animation action to the
 * unlocking manager, Open starts a coroutine that swings one or two parts open and records the
 * found chest, and ResetLock returns it to closed. Under ExecuteAlways, the steps guarded by
 * Application.isPlaying skip the interaction, collider, object and statistics changes outside play
 * mode.
 */
using System.Collections;
using UnityEngine;

[ExecuteAlways]
public class UnlockSystemForItems : MonoBehaviour
{
    public enum UnlockingAnimType { None, Ground, StandUp }

    [Header("Referances")]
    [SerializeField] private InteractionInfo info;
    [SerializeField] private Collider mainCollider;
    [SerializeField] private GameObject activeAfterOpened;
    [SerializeField] private GameObject passiveAfterOpened;

    [Header("Animation")]
    [SerializeField] private Transform mainRotatingPart;
    [SerializeField] private Transform secondaryRotatingPart;
    [SerializeField] private UnlockingAnimType animationType = UnlockingAnimType.None;
    [Header("Settings")]
    [SerializeField] private float openingSpeed;
    [SerializeField] private float maxOpeningAngle;
    [SerializeField] private Vector3 rotationAxis = new Vector3(1f, 0f, 0f);
    [SerializeField] private AudioClip openingSound;
    [SerializeField, Range(0f, 1f)] private float openingSoundVolume = 0.5f;

    [Header("Info")]
    [SerializeField] private bool isOpened;
    [SerializeField, Range(0f, 1f)] private float openedPerc;

    [Header("Debug")]
    [SerializeField] private bool testOpen;

    private Coroutine openingCoroutine;
    private float openingSpeedVelocity;

    /// <summary>
    /// Swimming yields no action whatever animation type is set.
    /// </summary>
    Common.ActionType GetActionType(UnlockingAnimType _animationType)
    {
        //Swimming
        if (Player.instance.isSwimming) return Common.ActionType.None;

        //Crouching
        if (_animationType.Equals(UnlockingAnimType.Ground)) 
            return Common.ActionType.UnlockingCrouch;

        //Standing
        if (_animationType.Equals(UnlockingAnimType.StandUp))
            return Common.ActionType.UnlockingStandUp;

        return Common.ActionType.None;
    }
    IEnumerator Opening()
    {
        // Interaction and collider are switched off first, so the lock stops taking interactions
        // once opening starts.
        if (info != null && Application.isPlaying) info.isDisabled = true;
        if (mainCollider != null && Application.isPlaying) mainCollider.enabled = false;
        if (Application.isPlaying) 
        {
            if (activeAfterOpened != null) activeAfterOpened.SetActive(true);
            if (passiveAfterOpened != null) passiveAfterOpened.SetActive(false);
        }
        PlayOpeningSound();

        while (!isOpened)
        {
            // SmoothDamp eases openedPerc toward 1; its smooth time is openingSpeed times the
            // frame time, so a larger openingSpeed opens more slowly.
            openedPerc = Mathf.SmoothDamp(openedPerc, 1f, ref openingSpeedVelocity, openingSpeed * Time.deltaTime);
            UpdateRotatinParts();

            // SmoothDamp approaches 1 without reaching it, so the lock counts as open above 0.95
            // and the parts stay near that angle; for example, 0.96 of a 90° maximum is 86.4°.
            if (openedPerc > 0.95f) Opened();

            // Waits in real time, regardless of Time.timeScale.
            yield return new WaitForSecondsRealtime(0.01f);
        }
    }
    void PlayOpeningSound()
    {
        SoundManager.instance.GameAudioPlayer.audioSource.clip = openingSound;
        SoundManager.instance.GameAudioPlayer.audioSource.volume = openingSoundVolume;
        SoundManager.instance.GameAudioPlayer.audioSource.Play();
    }
    void Opened()
    {
        isOpened = true;
        // Stopping the stored coroutine ends the opening loop. The 100th found chest unlocks the
        // GoldTooth achievement.
        StopCoroutine(openingCoroutine);

        if (Application.isPlaying) 
        {
            PlayerData.instance.FoundChestNumber++;
            if (PlayerData.instance.FoundChestNumber >= 100) AchievementManager.instance.UnlockAchievement(Common.AchievementId.GoldTooth);
            PlayerData.instance.HasBeenUnlockedAnyChest = true;
        }
    }
    void UpdateRotatinParts()
    {
        // Both parts get axis × maxOpeningAngle × openedPerc, so axis (1,0,0) with 90° and 0.5
        // turns them 45° about local X; the secondary part is optional.
        mainRotatingPart.localRotation = 
            Quaternion.Euler(rotationAxis * maxOpeningAngle * openedPerc);

        if (secondaryRotatingPart != null)
        secondaryRotatingPart.localRotation = 
            Quaternion.Euler(rotationAxis * maxOpeningAngle * openedPerc);
    }
    public void TryToUnlock() => UnlockingManager.instance.StartTheGame(info, GetActionType(animationType));
    public void Open()
    {
        openedPerc = 0f;
        isOpened = false;
        // Starting again from zero replays the whole animation, and Opened then counts the chest
        // again.
        openingCoroutine = StartCoroutine(Opening());
    }
    /// <summary>
    /// Undoes what Open changed, in edit mode too, because these steps are not guarded by
    /// Application.isPlaying; the found-chest count is not reduced.
    /// </summary>
    public void ResetLock()
    {
        isOpened = false;
        openedPerc = 0f;
        UpdateRotatinParts();

        if (info != null) info.isDisabled = false;
        if (mainCollider != null) mainCollider.enabled = true;
        if (activeAfterOpened != null) activeAfterOpened.SetActive(false);
        if (passiveAfterOpened != null) passiveAfterOpened.SetActive(true); 
    }
}
