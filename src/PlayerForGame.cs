/*
 * Runs the player's upkeep on top of the shared Player, PlayerData, SoundManager and HintManager
 * singletons. Update waits until the game is loaded and no loading screen is visible, then
 * refreshes the held item, whether surrender is possible, the left-side input hints and the sleep
 * state, in that order. Update10PerSecond is scheduled in OnEnable and cancelled in OnDisable. On
 * each tick it lowers hunger and thirst, applies starvation damage or health recovery, decays
 * alcohol and plays heartbeat or need sounds. FixedUpdate can cap rigidbody speed. The digging
 * helpers cast a ray down from a point in front of the player, and Sleep and WakeUp speed game
 * time up and then restore it.
 */
using UnityEngine;
using MelraTo.ThirdPersonSystem;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using Common;

public class PlayerForGame : MonoBehaviour
{
    /// <summary>
    /// Set in both Awake and OnEnable, so it points at the most recently enabled component;
    /// PlayerFx reaches the digging helpers through it.
    /// </summary>
    public static PlayerForGame instance;

    [Header("Player Health Settings")]
    public float ThirstLimit = 25f;
    public float HungerLimit = 25f;
    /// <summary>
    /// Health below this allows passive recovery on Easy and Normal, while isDying uses this value
    /// minus 10; with 35, dying starts at 25.
    /// </summary>
    public float HealthDyingLimit = 35f;

    [Header("States Settings")]
    [SerializeField] private float hungerSpeed = 0.07f;
    [SerializeField] private float thirstSpeed = 0.08f;
    [SerializeField] private float starvingHealthSpeed = 0.4f;
    [SerializeField] private float recoveryHealthSpeed = 1;
    [SerializeField] private float recoveryAlcoholSpeed = 1;

    /// <summary>
    /// When on, FixedUpdate caps the rigidbody speed to unityBugMaxSpeed on every physics step,
    /// whatever caused the motion.
    /// </summary>
    [SerializeField] private bool preventUnityBug = true;
    [SerializeField] private float unityBugMaxSpeed = 4f;

    [Header("Digging Settings")]
    [SerializeField] private Vector3 digPointOffset;
    [SerializeField] private LayerMask diggingMask;

    [Header("Info")]
    [SerializeField] private int lastNotifyForHungerAlert;
    [SerializeField] private int lastNotifyForThirstAlert;

    [Header("Debug")]
    [SerializeField] private bool testGetDamaged;
    [SerializeField] private bool testCollisionJumpForce;
    [SerializeField] private float CollisionJumpForceFactor;
    [SerializeField] private ForceMode CollisionJumpForceMode;
    [SerializeField] private bool showDiggingPoint;

    AnimationData EatAnim = new AnimationData("Eat", 0.2f);
    AnimationData DrinkAnim = new AnimationData("Drink", 0.2f);

    /// <summary>
    /// Hour-of-day window written by SleepAsync; CheckForSleeping wakes the player while the clock
    /// is inside it.
    /// </summary>
    float wakeUpTimeStart, wakeUpTimeEnd;

    /// <summary>
    /// Scratch values overwritten by IsAbleToDig and GetDigPointHitInfo; callers must read them
    /// right after the call.
    /// </summary>
    private float _heightDiff;
    private RaycastHit _hitInfo;

    private void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        instance = this;
        // The tick starts immediately and repeats every 0.1 s; OnDisable cancels it so that
        // re-enabling does not stack a second schedule.
        InvokeRepeating("Update10PerSecond", 0f, 0.1f);
    }

    void OnDisable()
    {
        CancelInvoke("Update10PerSecond");
    }

    void Update()
    {
        // Await For Load or another UI is active
        if (!GameManager.instance.isLoaded || SceneLoader.instance.IsVisible())
        {
            // Runs every frame while loading, so the body stays asleep and movement stays locked
            // until loading ends.
            Player.instance.rb.Sleep();
            Player.instance.LockMovement(0.25f); // Anti Gap Fall
            return;
        }
        // Undoes the sleeping set during loading as soon as play can continue.
        if (Player.instance.rb.IsSleeping()) { Player.instance.rb.WakeUp(); }

        // Only the per-frame refreshes stop for a dead player; Update10PerSecond keeps running on
        // its own schedule.
        if (Player.instance.isDead) { return; }

        // The order matters: RefreshLeftHints reads the selectedItem and isSurrendingAvaible
        // values that the two calls before it set this frame.
        RefreshItemSelection();

        RefreshForSurrenderOption();

        RefreshLeftHints();

        // Reads isDying, isThirsty and isHungry, which are written by the 10 Hz tick and can lag
        // by up to 0.1 s.
        CheckForSleeping();

        // DebugInfo
        if (testGetDamaged)
        {
            testGetDamaged = false;
            Player.instance.GetDamaged(10f, true, true, true, 1f);
        }
        if (testCollisionJumpForce)
        {
            testCollisionJumpForce = false;
            Player.instance.rb.AddForce(Player.instance.up * CollisionJumpForceFactor, CollisionJumpForceMode);
        }
    }

    private void FixedUpdate()
    {
        if (preventUnityBug)
        {
            // ClampMagnitude keeps the direction; a fall of (0, -6, 0) with a limit of 4 becomes
            // (0, -4, 0).
            if (Player.instance.rb.velocity.magnitude > unityBugMaxSpeed)
            {
                Player.instance.rb.velocity = Vector3.ClampMagnitude(Player.instance.rb.velocity, unityBugMaxSpeed);
            }
        }
    }

    void Update10PerSecond()
    {
        if (PlayerData.instance.Health > 0)
        {
            // Written before the drain below, so each flag reflects values from the start of this
            // tick.
            Player.instance.isDying = PlayerData.instance.Health <= HealthDyingLimit - 10;
            Player.instance.isThirsty = PlayerData.instance.Thirst < ThirstLimit;
            Player.instance.isHungry = PlayerData.instance.Hunger < HungerLimit;

            // Player With Level 4 (Camp Built) Needs Water And Food Too
            if (PlayerData.instance.Level >= 4 && !Player.instance.isBoneModeActive && SettingsManager.instance.gameSetting.hungerThirst.Equals(OnOffNull.On))
            {
                // Easy's factor of 0 stops the drain entirely; on Normal at timeScale 1 thirst
                // falls 0.08 per tick, or 0.8 per second.
                PlayerData.instance.SetHunger(PlayerData.instance.Hunger - hungerSpeed * GetGameModeFactor() * Time.timeScale);
                PlayerData.instance.SetThirst(PlayerData.instance.Thirst - thirstSpeed * GetGameModeFactor() * Time.timeScale);
            }

            // Decrease Health IF Player Has No Food Or Water
            if (PlayerData.instance.Hunger == 0 || PlayerData.instance.Thirst == 0)
            {
                // Fires only when hunger or thirst is exactly 0. On Easy the factor of 0 means
                // starvation does no damage.
                PlayerData.instance.SetHealth(PlayerData.instance.Health - starvingHealthSpeed * GetGameModeFactor() * Time.timeScale);
            }
            //Increase Health IF Is Not In Dying Mode
            else if (!Player.instance.isDrowning && PlayerData.instance.Health < HealthDyingLimit && (GameMode.Difficulty.Equals(GameDifficulty.Easy) || GameMode.Difficulty.Equals(GameDifficulty.Normal)))
            {
                // Not scaled by difficulty; at 1 per tick health climbs 10 per second but stops
                // once it reaches HealthDyingLimit, so passive recovery tops out near 35.
                PlayerData.instance.SetHealth(PlayerData.instance.Health + recoveryHealthSpeed * Time.timeScale);
            }

            // Alcohol decays on every tick, regardless of difficulty or the hunger setting.
            PlayerData.instance.SetAlcohol(PlayerData.instance.Alcohol - recoveryAlcoholSpeed * Time.timeScale);

            // ############# HeartbeatSfx With Screen Pressing
            if (Player.instance.isDying && !Player.instance.isDrowning)
            {
                SoundManager.instance.HumanCondintionAudioPlayer.Play(SoundType.Heartbeat, true, true, false, 0, 0, 25f);
                // PlayerFx fades the overlay by 0.2 per second, so resetting it below 0.5 makes it
                // pulse about every 2.5 seconds while the player is dying.
                if (Player.instance.fx.hurtImageCanvas.alpha < 0.5f)
                {
                    Player.instance.fx.hurtImageCanvas.alpha = 1;
                }
            }
            else
            {
                // A leftover heartbeat is stopped first, and need alerts wait until a later tick
                // because this branch does nothing else.
                if (SoundManager.instance.HumanCondintionAudioPlayer.GetPlayingSoundType().Equals(SoundType.Heartbeat))
                {
                    SoundManager.instance.HumanCondintionAudioPlayer.audioSource.Stop();
                }
                else
                {
                    // ########### PlayerIsThirst
                    if (Helper.CheckForBetween(PlayerData.instance.Thirst, ThirstLimit * 1, ThirstLimit * 0.8f) && lastNotifyForThirstAlert != (int)(ThirstLimit * 1))
                    {
                        lastNotifyForThirstAlert = (int)(ThirstLimit * 1);
                        PlayThirstCondition(false);
                        return;
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Thirst, ThirstLimit * 0.8f, ThirstLimit * 0.6f) && lastNotifyForThirstAlert != (int)(ThirstLimit * 0.8f))
                    {
                        lastNotifyForThirstAlert = (int)(ThirstLimit * 0.8f);
                        PlayThirstCondition(false);
                        return;
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Thirst, ThirstLimit * 0.6f, ThirstLimit * 0.4f) && lastNotifyForThirstAlert != (int)(ThirstLimit * 0.6f))
                    {
                        lastNotifyForThirstAlert = (int)(ThirstLimit * 0.6f);
                        PlayThirstCondition(false);
                        return;
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Thirst, ThirstLimit * 0.4f, ThirstLimit * 0.2f) && lastNotifyForThirstAlert != (int)(ThirstLimit * 0.4f))
                    {
                        lastNotifyForThirstAlert = (int)(ThirstLimit * 0.4f);
                        PlayThirstCondition(false);
                        return;
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Thirst, ThirstLimit * 0.2f, ThirstLimit * 0))
                    {
                        lastNotifyForThirstAlert = 0;
                        PlayThirstCondition(true);
                        return;
                    }
                    else if (PlayerData.instance.Thirst > ThirstLimit && SoundManager.instance.HumanCondintionAudioPlayer.GetPlayingSoundType().Equals(SettingsManager.instance.gameSetting.IsFemale ? SoundType.ThirstConditionF : SoundType.ThirstConditionM))
                    {
                        SoundManager.instance.HumanCondintionAudioPlayer.audioSource.Stop();
                        return;
                    }

                    // ########### PlayerIsHungry
                    if (Helper.CheckForBetween(PlayerData.instance.Hunger, HungerLimit * 1, HungerLimit * 0.8f) && lastNotifyForHungerAlert != (int)(HungerLimit * 1))
                    {
                        lastNotifyForHungerAlert = (int)(HungerLimit * 1);
                        PlayHungerCondition(false);
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Hunger, HungerLimit * 0.8f, HungerLimit * 0.6f) && lastNotifyForHungerAlert != (int)(HungerLimit * 0.8f))
                    {
                        lastNotifyForHungerAlert = (int)(HungerLimit * 0.8f);
                        PlayHungerCondition(false);
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Hunger, HungerLimit * 0.6f, HungerLimit * 0.4f) && lastNotifyForHungerAlert != (int)(HungerLimit * 0.6f))
                    {
                        lastNotifyForHungerAlert = (int)(HungerLimit * 0.6f);
                        PlayHungerCondition(false);
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Hunger, HungerLimit * 0.4f, HungerLimit * 0.2f) && lastNotifyForHungerAlert != (int)(HungerLimit * 0.4f))
                    {
                        lastNotifyForHungerAlert = (int)(HungerLimit * 0.4f);
                        PlayHungerCondition(false);
                    }
                    else if (Helper.CheckForBetween(PlayerData.instance.Hunger, HungerLimit * 0.2f, HungerLimit * 0))
                    {
                        lastNotifyForHungerAlert = 0;
                        PlayHungerCondition(true);
                    }
                    else if (PlayerData.instance.Hunger > HungerLimit && SoundManager.instance.HumanCondintionAudioPlayer.GetPlayingSoundType().Equals(SoundType.HungerCondition))
                    {
                        SoundManager.instance.HumanCondintionAudioPlayer.audioSource.Stop();
                    }
                }
            }
        }
        else
        {
            Player.instance.Dead();
        }
    }

    /// <summary>
    /// Recomputed every frame from false; it turns true only while under attack by a soldier, with
    /// sword focus available, not swimming and not driving.
    /// </summary>
    void RefreshForSurrenderOption()
    {
        Player.instance.isSurrendingAvaible = false;
        if (Player.instance.attackers.isUnderattack && Player.instance.attackers.HasAnyTypeOf(NpcType.Soldier))
        {
            if (Player.instance.isSwordFocusAvaible)
            {
                if (!Player.instance.isSwimming && Player.instance.drivingVehicleType.Equals(VehicleType.None))
                {
                    Player.instance.isSurrendingAvaible = true;
                }
            }
        }
    }

    /// <summary>
    /// Slot index 0 means an empty hand; slot n maps to inventory index n - 1, so slot 3 selects
    /// item 2.
    /// </summary>
    void RefreshItemSelection()
    {
        // Select right Item For Player
        if (Player.instance.selectedSlotIndex > 0) // Player Selected Item From Inventory
        {
            Player.instance.selectedItem = Inventory.instance.GetItemByIndex(Player.instance.selectedSlotIndex - 1);
        }
        else if (Player.instance.selectedItem.Id != ItemId.None)
        {
            // After the reset the Id is None, so this clearing branch runs only once per return to
            // an empty hand.
            Player.instance.selectedItem = new();
            Player.instance.EmptyHand();
        }

        // The side box updates only when no interaction pointer is shown and the player is not
        // driving; it gets 0.01 for an empty hand and 2 otherwise.
        if (InteractionPointer.instace.IsPointerVisible().Equals(false) && Player.instance.drivingVehicleType.Equals(VehicleType.None))
        {
            SideInfoBox.instance.Set(Player.instance.selectedItem, Player.instance.selectedItem.Id == ItemId.None ? 0.01f : 2);
        }
    }

    /// <summary>
    /// Multiplier for the need drain and starvation damage: Easy 0, Hard 2, Impossible 3, and
    /// Normal or any other value 1.
    /// </summary>
    float GetGameModeFactor()
    {
        switch (GameMode.Difficulty)
        {
            case GameDifficulty.Easy:
                return 0;
            case GameDifficulty.Hard:
                return 2;
            case GameDifficulty.Impossible:
                return 3;
            default:
                return 1;
        }
    }

    private void PlayThirstCondition(bool _isLoop)
    {
        // Plays whatever is on the condition player at the time, unlike PlayHungerCondition.
        SoundManager.instance.HumanCondintionAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? SoundType.ThirstConditionF : SoundType.ThirstConditionM, true, true, _isLoop, 0, 0, 25f);
    }
    private void PlayHungerCondition(bool _isLoop)
    {
        // Hunger sounds never interrupt other condition audio, such as a thirst alert or
        // heartbeat.
        if (!SoundManager.instance.HumanCondintionAudioPlayer.IsPlaying())
        {
            SoundManager.instance.HumanCondintionAudioPlayer.Play(SoundType.HungerCondition, true, true, _isLoop, 0, 0, 25f);
        }
    }

    /// <summary>
    /// Picks the first matching context in priority order: climbing, raft, ship, cannon, swimming,
    /// then the held item type; each match returns after showing its hint.
    /// </summary>
    void RefreshLeftHints()
    {
        // At level 0 no hint call is made at all.
        if (PlayerData.instance.Level == 0)
        {
            return;
        }

        if (Player.instance.isClimbing)
        {
            HintManager.instance.Show(HintType.Left, Keyword.PressButtonToAction, Keyword.DropInteraction, Buttons.Roll);
            return;
        }

        if (Player.instance.drivingVehicleType.Equals(VehicleType.Raft))
        {
            HintManager.instance.Show(HintType.Left, $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Sails, Buttons.HorizontalScroll)}\n{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.DropInteraction, Buttons.Interaction)}");
            return;
        }

        if (Player.instance.drivingVehicleType.Equals(VehicleType.Ship))
        {
            // The second hint on the first line switches between rolling up and opening sails,
            // based on whether the current ship's masts are open.
            HintManager.instance.Show(HintType.Left,
                $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.RotateSailInteraction, Buttons.HorizontalScroll)}    {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, PlayerShipsManager.instance.currentShipController.isMastsOpen ? Keyword.RollupSailsInteraction : Keyword.OpenSailsInteraction, Buttons.Roll)}\n" +
                $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.AimInteraction, Buttons.Aim)}    {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.AttackInteraction, Buttons.Attack)}");
            return;
        }

        if (Player.instance.drivingVehicleType.Equals(VehicleType.Cannon))
        {
            HintManager.instance.Show(HintType.Left,
                $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.StopInteraction, Buttons.Interaction)}    {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.ReloadInteraction, Buttons.SecondaryInteraction)}\n" +
                $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.AimInteraction, Buttons.Aim)}    {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.AttackInteraction, Buttons.Attack)}");
            return;
        }

        if (Player.instance.isSwimming)
        {
            HintManager.instance.Show(HintType.Left, $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.DownInteraction, Buttons.Roll)}    {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.UpInteraction, Buttons.Jump)}\n" +
                                                     $"{(Player.instance.selectedItem.Id != ItemId.None && Player.instance.selectedItem.ItemType == ItemType.Water ? Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.DrinkInteraction, Buttons.Attack) : "")}");
            return;
        }

        switch (Player.instance.selectedItem.ItemType)
        {
            // Spear, the listed ranged weapons and sword focus each get aim or attack hints; any
            // other weapon falls back to the default hints.
            case ItemType.Weapon:

                if (Player.instance.selectedItem.Id == ItemId.BasicSpear)
                {
                    if (Player.instance.isSpearAiming)
                    {
                        HintManager.instance.Show(HintType.Left, Keyword.PressButtonToAction, Keyword.AttackInteraction, Buttons.Attack);
                    }
                    else
                    {
                        HintManager.instance.Show(HintType.Left, Keyword.HoldButtonToAction, Keyword.AimInteraction, Buttons.Aim);
                    }
                }
                else if (Player.instance.selectedItem.Id == ItemId.Longbow || Player.instance.selectedItem.Id == ItemId.Handgun
                    || Player.instance.selectedItem.Id == ItemId.AnviLemit || Player.instance.selectedItem.Id == ItemId.BasicGun
                    || Player.instance.selectedItem.Id == ItemId.Blunderbuss || Player.instance.selectedItem.Id == ItemId.ChiaoGun
                    || Player.instance.selectedItem.Id == ItemId.TacticalRiffle)
                {
                    if (Player.instance.isGunAiming)
                    {
                        HintManager.instance.Show(HintType.Left, Keyword.PressButtonToAction, Keyword.ShootInteraction, Buttons.Attack);
                    }
                    else
                    {
                        HintManager.instance.Show(HintType.Left, Keyword.HoldButtonToAction, Keyword.AimInteraction, Buttons.Aim);
                    }
                }
                else if (Player.instance.isSwordFocusAvaible)
                {
                    if (Player.instance.IsSwordFocusing())
                    {
                        HintManager.instance.Show(HintType.Left, $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.AttackInteraction, Buttons.Attack)}  {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.BlockInteraction, Buttons.Jump)}<br>" +
                                                    $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.InputMapRoll, Buttons.Roll)}  {(Player.instance.isSurrendingAvaible ? Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.SurrenderInteraction, Buttons.SecondaryInteraction) : "")}");
                    }
                    else
                    {
                        HintManager.instance.Show(HintType.Left, $"{Helper.GetInteractionText(Keyword.HoldButtonToAction, Keyword.FocusInteraction, Buttons.Aim)}{(Player.instance.isSurrendingAvaible ? "<br>" + Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.SurrenderInteraction, Buttons.SecondaryInteraction) : "")}");
                    }
                }
                else
                {
                    HintManager.instance.ShowDefault();
                }
                break;

            case ItemType.Food:
                HintManager.instance.Show(HintType.Left, Keyword.PressButtonToAction, Keyword.EatInteraction, Buttons.Attack);
                break;

            case ItemType.Water:
                HintManager.instance.Show(HintType.Left, Keyword.PressButtonToAction, Keyword.DrinkInteraction, Buttons.Attack);
                break;

            case ItemType.Tool:
                // Tools other than the shovel make no hint call, so HintManager receives nothing
                // this frame.
                if (Player.instance.selectedItem.Id == ItemId.Shovel)
                {
                    HintManager.instance.Show(HintType.Left, Keyword.PressButtonToAction, Keyword.DigInteraction, Buttons.Attack);
                }
                break;

            default:
                HintManager.instance.ShowDefault();
                break;
        }
    }

    /// <summary>
    /// Reloads the last saved scene with the arrest penalty, unless bone mode is active, in which
    /// case only a refusal subtitle is shown.
    /// </summary>
    public void Arrested()
    {
        if (!Player.instance.isBoneModeActive)
        {
            GameManager.instance.LoadLastSavedScene(PenaltyType.Arrasted, 0, 0);
        }
        else
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true, 0);
        }
    }

    /// <summary>
    /// Digging needs a ground-tagged hit within 0.35 vertically of the player's position; a hit at
    /// y 10.2 with the player at 10.0 passes. A missed ray leaves the collider null and returns
    /// false.
    /// </summary>
    public bool IsAbleToDig()
    {
        _hitInfo = GetDigPointHitInfo();
        _heightDiff = Mathf.Abs(_hitInfo.point.y - Player.instance.position.y);
        if (_hitInfo.collider != null && _hitInfo.collider.CompareTag("Ground") && _heightDiff < 0.35f)
        {
            return true;
        }
        return false;
    }

    public RaycastHit GetDigPointHitInfo()
    {
        // Casts 10 units straight down against diggingMask; on a miss the out value is default, so
        // point is zero and collider is null.
        Physics.Raycast(GetDiggingPoint(), -Vector3.up, out _hitInfo, 10, diggingMask);

        return _hitInfo;
    }

    /// <summary>
    /// The ray starts 2 above the player and reaches 10, so it finds ground from 2 units above the
    /// player down to 8 units below.
    /// </summary>
    public Vector3 GetDiggingPoint()
    {
        // 2 is just up modifier for GetDiggingPoint, For Better Position For Digging Arm
        return Player.instance.position + Player.instance.trans.right * digPointOffset.x + Player.instance.up * 2 + Player.instance.forward * digPointOffset.z;
    }

    public void Eat()
    {
        // Eating plays only while the Locomotion ability is active; in any other ability the call
        // does nothing.
        if (Player.instance.tps.ActiveAbility is Locomotion)
        {
            Player.instance.tps.ActiveAbility.SetState(EatAnim, Keys.Animator.Player.Layers.RightHandWithHead);
        }
    }

    public void Drink()
    {
        // Drinking is also allowed while swimming, which matches the swimming drink hint.
        if (Player.instance.tps.ActiveAbility is Locomotion || Player.instance.tps.ActiveAbility is SwimAbility)
        {
            Player.instance.tps.ActiveAbility.SetState(DrinkAnim, Keys.Animator.Player.Layers.RightHandWithHead);
        }
    }

    /// <summary>
    /// Wakes the sleeper once the clock reaches the wake window, or right away if the player
    /// becomes dying, thirsty or hungry.
    /// </summary>
    void CheckForSleeping()
    {
        if (Application.isPlaying)
        {
            if (Player.instance.isSleeping)
            {
                // Because of death preventing
                if (TimeManager.instance.HourOfDay >= wakeUpTimeStart && TimeManager.instance.HourOfDay <= wakeUpTimeEnd ||
                    (Player.instance.isDying || Player.instance.isThirsty || Player.instance.isHungry))
                {
                    WakeUp();
                }
            }
        }
    }
    /// <summary>
    /// After the delay, a player who is already sleeping is left alone. Otherwise the wake window
    /// starts sleepTime hours later, wrapped past midnight, and lasts one hour; sleeping at 22 for
    /// 8 hours gives a window of 6 to 7.
    /// </summary>
    System.Collections.IEnumerator SleepAsync(float delay, float sleepTime)
    {
        yield return new WaitForSeconds(delay);

        if (Player.instance.isSleeping.Equals(false))
        {
            Player.instance.isSleeping = true;
            // Time is sped up to the skip-day speed until WakeUp sets it back to 1.
            TimeManager.instance.SetGameSpeed(TimeManager.instance.SkipDaySpeed);

            wakeUpTimeStart = TimeManager.instance.HourOfDay + sleepTime;
            if (wakeUpTimeStart >= 24)
            {
                wakeUpTimeStart -= 24;
            }
            wakeUpTimeEnd = wakeUpTimeStart + 1;

            Helper.Log("SkipDayToAsync - Started");
        }
    }
    public void Sleep(float delay, float sleepTime)
    {
        StartCoroutine(SleepAsync(delay, sleepTime));
    }

    /// <summary>
    /// Also called from CheckForSleeping; a drunk fall is turned into a get-up action before normal
    /// speed returns.
    /// </summary>
    public void WakeUp()
    {
        if (Player.instance.actionType.Equals(ActionType.DrunkAndSleepFall))
        {
            Player.instance.SetActionType(ActionType.DrunkAndSleepGetUp);
        }
        TimeManager.instance.SetGameSpeed(1f);
        Player.instance.isSleeping = false;
    }

    private void OnDrawGizmos()
    {
        if (showDiggingPoint)
        {
            // Draws the same ray the digging checks use, from its start point to where it hits.
            RaycastHit _hitInfo = GetDigPointHitInfo();
            Gizmos.DrawLine(GetDiggingPoint(), _hitInfo.point); // Digging Ray Info
            Gizmos.DrawSphere(_hitInfo.point, 0.02f); // Digging Ray HitPoint Info
        }
    }
}
