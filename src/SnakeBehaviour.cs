/*
 * Drives a snake enemy through a loop of refresh, AI, optimisation and collider steps. The loop
 * runs every physics step while the player is within visibleRange and every slowRefreshRate
 * seconds otherwise. Nearness makes the snake alert, turn towards the player, play an idle sound
 * and attack on a cooldown, and touching an alerted snake's trigger damages the player. GetDamaged
 * turns it into a lootable dead snake and stops the loop. When the snakes setting is Off, only
 * visibility is recomputed, and it is kept true only while Quest20 is tracked.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Snake AI runs on a coroutine, not Update. The range flags are nested, so an inner flag is
/// refreshed only while the outer one holds; otherwise it keeps its last value, except the
/// attack flag, which is cleared whenever the notify flag is refreshed to false.
/// </summary>
public class SnakeBehaviour : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private InteractionInfo info;
    [SerializeField] private Animator animator;
    [SerializeField] private RandomAudioPlayer audioPlayer;
    [SerializeField] private Transform root;
    [SerializeField] private SkinnedMeshRenderer render;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private BoxCollider mainCollider;

    [Header("General Settings")]
    [SerializeField] private float slowRefreshRate = 2f;
    [SerializeField] private float turningSpeed = 1f;

    [Header("AI Settings")]
    [SerializeField] private float attackRange = 1f;
    [SerializeField] private float notifyRange = 3f;
    [SerializeField] private float relaxRange = 5f;
    [SerializeField] private float visibleRange = 30f;
    /// <summary>
    /// Cooldown after each attack. It drops by Time.fixedDeltaTime once per loop iteration, so it
    /// runs down far more slowly in slow-refresh mode.
    /// </summary>
    [SerializeField] private float defaultWaitTime = 2f;

    [Header("Collider Settings")]
    [SerializeField] private Vector3 colliderSizeIdle;
    [SerializeField] private Vector3 colliderCenterIdle;
    [SerializeField] private Vector3 colliderSizeAlerted;
    [SerializeField] private Vector3 colliderCenterAlerted;

    [Header("Info")]
    [SerializeField] private float refreshRate;
    [SerializeField] private float waitingTime;
    [SerializeField] private bool isAlerted;
    [SerializeField] private bool isPlayerInVisibleRange;
    [SerializeField] private bool isPlayerInVisualRange;
    [SerializeField] private bool isPlayerInNotifyRange;
    [SerializeField] private bool isPlayerInAttackRange;

    [Header("Debug")]
    [SerializeField] private bool isDebuging;
    [SerializeField] private Transform debugPlayer;

    [Header("Gizmo")]
    [SerializeField] private bool drawAlways;
    [SerializeField] private bool drawRanges;
    [SerializeField] private bool drawUpLine;

    // private
    private Vector3 position, _lookPos, playerPosition;
    /// <summary>
    /// Makes the first Optimizations call apply its settings even when visibility already matches
    /// render.enabled, so refreshRate is always set before the first wait.
    /// </summary>
    private bool isOptimizedOnce = false;

    private void OnEnable()
    {
        if (!Application.isEditor)
        {
            // Debug mode is forced off in builds, so debugPlayer is used only in the editor.
            isDebuging = false;
        }
        // Caches the position. After this it is re-read only while the player is within
        // relaxRange.
        position = transform.position;
        // Stopping first means re-enabling never leaves two loops running.
        StopAllCoroutines();
        StartCoroutine(UpdateAsync());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator UpdateAsync()
    {
        while (true)
        {
            RefreshCache();
            AI();
            Optimizations();
            UpdateCollider();


            yield return new WaitForSeconds(refreshRate);
        }
    }

    private void UpdateCollider()
    {
        if (mainCollider.enabled)
        {
            if (isAlerted)
            {
                mainCollider.size = colliderSizeAlerted;
                mainCollider.center = colliderCenterAlerted;
            }
            else
            {
                mainCollider.size = colliderSizeIdle;
                mainCollider.center = colliderCenterIdle;
            }
        }
    }

    private void RefreshCache()
    {
        if (SettingsManager.instance.gameSetting.snakes == Common.OnOffNull.Off)
        {
            // In Off mode visibility comes from the last cached player position, and the inner
            // range flags and the cooldown are left untouched.
            isPlayerInVisibleRange = Common.Helper.CheckDistance(playerPosition, position, visibleRange);
            if (!PlayerData.instance.TrackingQuestId.Equals(Common.QuestId.Quest20)) isPlayerInVisibleRange = false;
        }
        
        else
        {
            // get player
            playerPosition = GetPlayerPosition();

            // set ranges
            isPlayerInVisibleRange = Common.Helper.CheckDistance(playerPosition, position, visibleRange);
            if (isPlayerInVisibleRange)
            {
                // With the defaults, a player 4 units away is visible and within relaxRange but
                // not in notify or attack range; at 0.8 units all four flags hold.
                isPlayerInVisualRange = Common.Helper.CheckDistance(playerPosition, position, relaxRange);
                if (isPlayerInVisualRange)
                {
                    // The position is refreshed here, so the snake's own movement is picked up
                    // only while the player is close.
                    position = transform.position;
                    isPlayerInNotifyRange = Common.Helper.CheckDistance(playerPosition, position, notifyRange);
                    isPlayerInAttackRange = isPlayerInNotifyRange && Common.Helper.CheckDistance(playerPosition, position, attackRange);
                }
            }

            // Update cooldown time
            SetWaitingTime(GetWaitingTime() - Time.fixedDeltaTime);
        }
    }

    private void Optimizations()
    {
        // Acts only when visibility changes, as tracked through render.enabled, or on the first
        // call. It switches the renderer, animator, audio source and collider together and sets
        // the loop rate.
        if (isPlayerInVisibleRange != render.enabled || !isOptimizedOnce)
        {
            isOptimizedOnce = true;
            refreshRate = (isPlayerInVisibleRange ? Time.fixedDeltaTime : slowRefreshRate);
            render.enabled = isPlayerInVisibleRange;
            animator.enabled = isPlayerInVisibleRange;
            audioSource.enabled = isPlayerInVisibleRange;
            mainCollider.enabled = isPlayerInVisibleRange;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Contact damages the player only if debug mode is off, the snake is alerted and alive,
        // and the player is not in bone mode.
        if (!isDebuging && isAlerted && !itemBase.isDead && !Player.instance.isBoneModeActive && collider.CompareTag("Player"))
        {
            Player.instance.GetDamaged(itemBase.item.Damage, true, true);
        }
    }

    /// <summary>
    /// The alert state updates whenever the player is visible. Turning, sound and attacks also need
    /// the player within relaxRange.
    /// </summary>
    private void AI()
    {
        if (isPlayerInVisibleRange)
        {
            UpdateAlertedState();
            if (isPlayerInVisualRange)
            {
                TurnToPlayer();
                UpdateSounds();
                if (isPlayerInAttackRange && !Player.instance.isBoneModeActive)AttackNow();
            }
        }
    }

    private void AttackNow()
    {
        // While the cooldown is running this does nothing, so attacks come at most once per
        // defaultWaitTime of cooldown.
        if (!IsWaiting())
        {
            audioPlayer.Play(Common.SoundType.SnakeAttack, true, false, false, 0f, 0f, 25f);
            animator.SetTrigger("Attack");
            SetWaitingTime(defaultWaitTime);
        }
    }


    private void TurnToPlayer()
    {
        // Turning is skipped while the attack clip plays. The check reads the first clip on layer
        // 0, so that layer must have a clip playing.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Snake_Attack")
        {
            _lookPos = playerPosition - position;
            // Zeroing y keeps the rotation around the vertical axis only.
            _lookPos.y = 0;
            // Each iteration covers a fraction of the remaining angle. For example, a step of 0.02
            // with turningSpeed 1 closes 2% of it.
            root.rotation = Quaternion.Slerp(root.rotation, Quaternion.LookRotation(_lookPos), Time.fixedDeltaTime * turningSpeed);
        }
    }

    private void SetWaitingTime(float newValue)
    {
        waitingTime = newValue;
    }

    private void UpdateAlertedState()
    {
        // The snake becomes alert inside notifyRange and calms only outside relaxRange. Between
        // those two distances the current state is kept.
        if (isAlerted)
        {
            if (!isPlayerInVisualRange)
                isAlerted = false;
        }
        else if (isPlayerInNotifyRange)
            isAlerted = true;

        animator.SetBool("IsAlerted", isAlerted);
    }

    private void UpdateSounds()
    {
        if (isAlerted && !Player.instance.isBoneModeActive)
        {
            // The sound starts only when the source is silent, so it is not restarted every
            // iteration.
            if (!audioPlayer.audioSource.isPlaying)
                audioPlayer.Play(Common.SoundType.SnakeIdle, true, false, true, 0f, 1f, relaxRange);
        }
        else
            audioPlayer.Stop(Common.SoundType.SnakeIdle);
    }

    /// <summary>
    /// Any call on a living snake kills it: it plays the death sound and animation and, outside
    /// debug mode, turns the item into a dead snake.
    /// </summary>
    public void GetDamaged(float damageValue)
    {
        if (itemBase.isDead)
            return;

        audioPlayer.Play(Common.SoundType.SnakeDeath, true, false, false, 0f, 0f, 25f);
        animator.SetTrigger("Dead");

        if (!isDebuging)
        {
            itemBase.itemId = Common.ItemId.DeadSnake;
            itemBase.item = new Item(Common.ItemId.DeadSnake, 1);
            itemBase.isDead = true;
            if (Common.Helper.PrepareLootItems(itemBase, transform))
                info.isDisabled = false;

            // Reports the kill under the live snake's id, not the dead-snake id it now carries.
            QuestManager.instance.Death(Common.ItemId.Snake);
        }

        // Unity still sends trigger messages to disabled components. The isDead and debug checks
        // in OnTriggerEnter are what stop further damage.
        StopAllCoroutines();
        enabled = false;
    }

    private bool IsWaiting()
    {
        return GetWaitingTime() > 0f;
    }

    private Vector3 GetPlayerPosition()
    {
        if (isDebuging)
            return debugPlayer.position;
        else
            return Player.instance.position;
    }

    private float GetWaitingTime()
    {
        return waitingTime;
    }
}
