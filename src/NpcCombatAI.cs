/*
 * Runs an NPC's combat behaviour each frame. Update skips work until the game is loaded, refreshes
 * the target's position, then runs one mode chosen by aiType; on Easy difficulty Aggressive runs
 * as Natural. Each mode decides whether to shoot, close in for melee, chase the target's last
 * known position or give up. UpdatePerSecond, started in OnEnable, caches visibility once a
 * second, and the modes only re-check visibility live while that cache is true. FixedUpdate counts
 * down the attack, urgent-attack, aim and reload timers that gate attacks, while GetDamaged turns
 * outside hits into a new target, a surrender or lost health.
 */
using UnityEngine;

public class NpcCombatAI : MonoBehaviour
{
    #region INSPECTOR
    [Header("Referances")]
    public NpcBehaviour behaviour;
    public bool isNavalUnit;

    [Header("Censors & Settings")]
    public TargetScanner targetScanner;
    public AreaScanner notificationArea;
    public AreaScanner scareArea;
    public CombatSetting settings;

    [Header("Info")]
    [Tooltip("Aktif Olduğunda Mürettebat Üyelerinide Görür Ve Hedef Olarak Algılar")]
    [SerializeField] private bool searchForNpcEnemies = false;
    [SerializeField] private bool isPhysicallyAttacked = false;
    /// <summary>
    /// Delay before a shot can fire. It counts down in FixedUpdate only while the gun is held, and
    /// is re-rolled between the settings' min and max after each shot.
    /// </summary>
    [SerializeField] private float aimWaitTime = 0f;
    /// <summary>
    /// Set to settings.gunReloadWaitTimeSecDef after each shot. Func_IsAbleToShoot refuses to shoot
    /// until FixedUpdate has brought it back to exactly 0.
    /// </summary>
    [SerializeField] private float gunReloadTime = 0f;
    [HideInInspector] public MeleeWeapon meleeWeapon;
    [HideInInspector] public RangedWeapon rangedWeapon;

    [Header("General")]
    public Common.CombatAIType aiType = Common.CombatAIType.Aggressive;

    [Header("Gizmos")]
    public bool DrawAlways = true;
    #endregion

    #region PRIVATES
    [HideInInspector]
    public Common.AttackType attackDecision = Common.AttackType.Defend;
    [HideInInspector]
    public TargetData target = new TargetData();

    private float _waitTime = 0;
    /// <summary>
    /// Clamped at 0 so the FixedUpdate countdown ends on exactly 0, which Func_IsWaitTimeIsUp tests
    /// with ==. For example, 0.01 minus a 0.02 step gives -0.01, which is stored as 0.
    /// </summary>
    private float waitTime { get { return _waitTime; } set { _waitTime = value; if (_waitTime < 0) { _waitTime = 0; } } }
    private bool isInCombatAction = false;
    private bool isAttacked = false;
    private bool isRunning = false;
    private bool isHoldingSword = false;
    private bool isHoldingGun = false;
    /// <summary>
    /// Refreshed once per second by RefreshCache. The run modes call IsTargetInVisual themselves
    /// only when this is already true.
    /// </summary>
    private bool Cache_IsTargetInVisual = false;
    private float _tempDist;
    private float _requiredDistance;
    private float _oldValue;
    private float _newValue;
    private float _distance;
    private float _urgentAttackWaitTime = 0;
    /// <summary>
    /// Cooldown for the out-of-turn melee strike in Logic_GoToMeleeAttack. It is clamped at 0 for
    /// the same == 0 test.
    /// </summary>
    private float urgentAttackWaitTime { get { return _urgentAttackWaitTime; } set { _urgentAttackWaitTime = value; if (_urgentAttackWaitTime < 0) { _urgentAttackWaitTime = 0; } } }
    /// <summary>
    /// Always true for a non-player target. For the player it is true only when they are not
    /// damaged, dead, playing dead, swimming, rolling or attacking.
    /// </summary>
    private bool isTargetReadyForHit { get { return (target.isPlayer.Equals(false) || (Player.instance.actionType != Common.ActionType.Damaged && Player.instance.actionType != Common.ActionType.Death && Player.instance.isDead.Equals(false) && Player.instance.isDeadTricking.Equals(false) && Player.instance.isSwimming.Equals(false) && Player.instance.isRolling.Equals(false) && Player.instance.isAttacking.Equals(false))); } }
    private float _min, _max;
    private System.Collections.Generic.List<NpcBehaviour> _npcBehaviourList;
    private System.Collections.Generic.List<NpcCombatAI> _npcCombatAIList;
    private Vector3 _unit;
    private Vector3 _dest;
    private Common.AttackType _attackTypeResult;
    private float _notMovedTime;
    private float _chasingTime;
    /// <summary>
    /// Captured at the end of OnEnable, after a possible switch to Passive. Death restores aiType
    /// from it, so the Natural-to-Aggressive switch made by GetDamaged does not outlive the NPC.
    /// </summary>
    private Common.CombatAIType aiTypeDefault;
    #endregion

    #region MONO
    private void OnEnable()
    {
        // A weapon that is not enabled has its passive (holstered) object hidden. An enabled
        // weapon has its component read from the active object.
        if (settings.canMeleeAttack)
        {
            meleeWeapon = settings.MeleeWeaponActiveObj.GetComponent<MeleeWeapon>();
        }
        else if (settings.MeleeWeaponPassiveObj != null)
        {
            settings.MeleeWeaponPassiveObj.SetActive(false);
        }

        if (settings.canRangedAttack)
        {
            rangedWeapon = settings.RangedWeaponActiveObj.GetComponent<RangedWeapon>();
        }
        else if (settings.RangedWeaponPassiveObj != null)
        {
            settings.RangedWeaponPassiveObj.SetActive(false);
        }

        // If the active object carries no weapon component, the matching attack flag is cleared,
        // so later code can rely on the flag alone.
        if (meleeWeapon == null)
        {
            settings.canMeleeAttack = false;
        }

        if (rangedWeapon == null)
        {
            settings.canRangedAttack = false;
        }

        // An NPC with neither weapon can only flee or scare, so it is forced to Passive before
        // aiTypeDefault is captured.
        if (settings.canMeleeAttack.Equals(false) && settings.canRangedAttack.Equals(false))
        {
            aiType = Common.CombatAIType.Passive;
        }

        aimWaitTime = Common.Helper.GetRandomFloat(settings.aimWaitTimeSecMinDef, settings.aimWaitTimeSecMaxDef);

        // InvokeRepeating stacks, so any earlier schedule is cancelled first. Without this, each
        // re-enable would add another once-per-second call. The first call comes after 1 second.
        CancelInvoke(nameof(UpdatePerSecond));
        InvokeRepeating(nameof(UpdatePerSecond), 1, 1);

        aiTypeDefault = aiType;
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(UpdatePerSecond));

        // Leaves combat so this NPC is taken out of the player's attackers when it is disabled.
        Func_SetIsCombatAction(false);
    }

    private void Update()
    {
        if (GameManager.instance.isLoaded.Equals(false))
        {
            return;
        }

        // Keeps currentPosition fresh for looking, attacking and range checks this frame.
        if (target.isTargetFound)
        {
            target.UpdatePosition();
        }

        switch (aiType)
        {
            case Common.CombatAIType.Passive:
                RunPassive();
                break;
            case Common.CombatAIType.Natural:
                RunNatural();
                break;
            case Common.CombatAIType.Aggressive:
                if (GameMode.Difficulty.Equals(Common.GameDifficulty.Easy))
                {
                    RunNatural();
                }
                else
                {
                    RunAggressive();
                }
                break;
        }

        // Runs after the mode so the sword and gun bools reflect this frame's combat state and
        // attack decision.
        Func_UpdateAnimator();
    }

    private void FixedUpdate()
    {
        if (waitTime > 0)
        {
            waitTime -= Time.fixedDeltaTime;
        }

        if (urgentAttackWaitTime > 0)
        {
            urgentAttackWaitTime -= Time.fixedDeltaTime;
        }

        // The aim delay only runs down while the gun is drawn. A first shot therefore waits the
        // full aim time after Func_UpdateAnimator starts holding the gun.
        if (isHoldingGun)
        {
            if (aimWaitTime > 0)
            {
                aimWaitTime -= Time.fixedDeltaTime;
            }

            if (aimWaitTime < 0)
            {
                aimWaitTime = 0;
            }
        }

        if (gunReloadTime > 0)
        {
            gunReloadTime -= Time.fixedDeltaTime;
        }

        if (gunReloadTime < 0)
        {
            gunReloadTime = 0;
        }
    }
    #endregion

    #region RUN MODES / LOGIC
    /// <summary>
    /// Never fights. If it was attacked and sees a known target while not already scared, it only
    /// starts scaring.
    /// </summary>
    private void RunPassive()
    {
        Func_SetIsCombatAction(false);

        if (Cache_IsTargetInVisual)
        {
            if (target.isTargetFound && isAttacked && behaviour.isScared.Equals(false))
            {
                if (IsTargetInVisual())
                {
                    behaviour.StartScaring();
                }
            }
        }
    }
    private void RunAggressive()
    {
        if (Cache_IsTargetInVisual && IsTargetInVisual())
        {
            // With no stored target, what IsTargetInVisual just saw was the player, so the player
            // becomes the target. SetTargetSpotted does nothing if a target is already held.
            SetTargetSpotted(target.isTargetFound ? target.itemBase : Player.instance.itemBase);

            if (isInCombatAction.Equals(false))
            {
                Func_SetIsCombatAction(true);

                Action_Speak("I'll Kill You!");
            }

            if (Func_IsAbleToShoot())
            {
                Logic_Shoot();
            }
            else
            {
                Logic_GoToMeleeAttack();
            }

            return;
        }

        // Out of sight but still alive and not surrendering, so it keeps chasing the last known
        // position. Otherwise it drops out of combat below.
        if (target.isTargetFound && target.itemBase.isDead.Equals(false) && target.itemBase.isSurrendering.Equals(false)) //Target Is Not Yet Lost
        {
            if (isInCombatAction.Equals(false))
            {
                Func_SetIsCombatAction(true);

                Action_Speak("I'll Find You!");
            }

            Action_GoForTargetSpotted();

            return;
        }

        //***

        Func_SetIsCombatAction(false);
    }

    private void RunNatural()
    {
        if (Cache_IsTargetInVisual && IsTargetInVisual())
        {
            // Engages only if a restricted area is active, the player is wanted and this NPC is a
            // soldier, bone mode differs from this NPC's skeleton state while the player is not
            // playing dead, or this NPC was attacked. Otherwise a seen player is ignored.
            if (RestrictedAreaManager.instance.IsActive() || (PlayerData.instance.IsWanted && behaviour.NpcItem.Type.Equals(Common.NpcType.Soldier)) || ((CheckBoneMode() && Player.instance.isDeadTricking.Equals(false)) || isAttacked))
            {
                SetTargetSpotted(target.isTargetFound ? target.itemBase : Player.instance.itemBase);

                if (isInCombatAction.Equals(false))
                {
                    Func_SetIsCombatAction(true);

                    Action_Speak("I'll Kill You!");
                }

                if (Func_IsAbleToShoot())
                {
                    Logic_Shoot();
                }
                else
                {
                    Logic_GoToMeleeAttack();
                }

                return;
            }
        }

        if (target.isTargetFound) //Target Is Not Yet Lost
        {
            if (RestrictedAreaManager.instance.IsActive() || (PlayerData.instance.IsWanted && behaviour.NpcItem.Type.Equals(Common.NpcType.Soldier)) || ((CheckBoneMode() && Player.instance.isDeadTricking.Equals(false)) || isAttacked))
            {
                if (isInCombatAction.Equals(false))
                {
                    Func_SetIsCombatAction(true);

                    Action_Speak("I'll Find You!");
                }

                Action_GoForTargetSpotted();

                return;
            }
            else //Target Was Not Soldier, But Give Up & Go To Last Position
            {
                // Gives up without chasing: it leaves combat, turns to the last position and
                // forgets the target once facing it.
                Func_SetIsCombatAction(false);

                Action_LookForTargetSpotted();

                return;
            }
        }

        //***

        Func_SetIsCombatAction(false);
    }

    /// <summary>
    /// Returns true when the player's bone mode and this NPC's skeleton flag differ, and always
    /// returns false on Easy. For example, bone mode on with a human NPC gives true, and bone mode
    /// off with a skeleton also gives true.
    /// </summary>
    private bool CheckBoneMode()
    {
        if (SettingsManager.instance.gameSetting.gameDifficulty.Equals(Common.GameDifficulty.Easy))
        {
            return false;
        }

        if (Player.instance.isBoneModeActive)
        {
            if (behaviour.isSkeleton)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            if (behaviour.isSkeleton)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The decision only changes while the NPC's animation is Idle: Melee if it can melee,
    /// otherwise None. In any other animation the previous decision, such as Defend set by the
    /// urgent path, is kept.
    /// </summary>
    private void Logic_DecideAttackType()
    {
        switch (behaviour.AnimationType)
        {
            case Common.NpcAnimationType.Idle:

                _attackTypeResult = Common.AttackType.None;

                if (settings.canMeleeAttack)
                {
                    _attackTypeResult = Common.AttackType.Melee;
                }

                attackDecision = _attackTypeResult;

                break;
        }
    }

    private void Logic_GoToMeleeAttack()
    {
        Logic_DecideAttackType();

        // The normal attack runs only after the between-attack wait ends and the target is ready
        // to be hit. Otherwise the urgent or defensive branch below runs.
        if (Func_IsWaitTimeIsUp())
        {
            // For None, the distance helper's open band returns 0, so Logic_Combat runs. It only
            // restarts the timer without attacking.
            _requiredDistance = Func_GetRequiredDistanceFor(attackDecision);

            if (_requiredDistance <= behaviour.currentArrivingDist)
            {
                behaviour.ResetArrivingDistance();

                Logic_Combat();
            }
            else
            {
                Action_GoToDistance(_requiredDistance);
            }
        }
        else //Urgent Attack
        {
            // Urgent strike: while waiting between attacks, a defending NPC already inside its
            // melee band may attack anyway, unless the player is mid-attack. It then waits 5
            // seconds before another urgent strike.
            if (settings.canMeleeAttack && attackDecision.Equals(Common.AttackType.Defend) && Func_GetRequiredDistanceFor(Common.AttackType.Melee) == 0 && urgentAttackWaitTime == 0)
            {
                if (target.isPlayer.Equals(false) || Player.instance.isAttacking.Equals(false))
                {
                    urgentAttackWaitTime = 5f;

                    attackDecision = Common.AttackType.Melee;

                    Logic_Combat();
                    return;
                }
            }

            behaviour.Pause(1.5f);

            // Outside an attack turn the NPC holds a defensive stance, so a pending Melee decision
            // falls back to Defend.
            if (attackDecision.Equals(Common.AttackType.Melee))
            {
                attackDecision = Common.AttackType.Defend;
            }

            // Example: DefenceDistance 2 with depth 1 and the target at 5 gives 2, so the NPC
            // advances. The target at 1.5 gives -0.5, so it backs off. The absolute value lets
            // either direction count as arrived.
            _tempDist = Func_GetRequiredDistanceFor(Common.AttackType.Defend);

            if (Mathf.Abs(_tempDist) <= behaviour.currentArrivingDist)
            {
                Action_StopWalking();
                Action_LookAt(target.currentPosition);
            }
            else
            {
                Action_LookAt(target.currentPosition);
                Action_GoToDistance(_tempDist);
            }
        }
    }

    private bool Func_IsAbleToShoot()
    {
        // Only weapon ability and reload are checked, so a shot can be chosen at any range the
        // scanner saw the target.
        if (settings.canRangedAttack && gunReloadTime == 0)
        {
            return true;
        }

        return false;
    }

    private void Logic_Shoot()
    {
        attackDecision = Common.AttackType.Ranged;

        // Fires only once the aim delay reaches 0. Until then it just stands still and faces the
        // target.
        if (aimWaitTime == 0)
        {
            Logic_Combat();
        }

        Action_StopWalking();
        Action_LookAt(target.currentPosition);
    }

    private void Logic_Combat()
    {
        // Restarts the random between-attack wait for every decision, including Defend and None,
        // which trigger no animation.
        Func_RestartAttackTimer();

        switch (attackDecision)
        {
            case Common.AttackType.Melee:
                Action_MeleeAttack();
                break;
            case Common.AttackType.Ranged:
                Action_RangedAttack();
                break;
        }
    }
    #endregion

    #region ACTIONS
    public void Death()
    {
        // Leaves combat and clears the target before disabling. Setting enabled to false then runs
        // OnDisable, which cancels UpdatePerSecond and repeats the now-ineffective combat exit.
        Func_SetIsCombatAction(false);

        ResetTargetSpot();

        urgentAttackWaitTime = 0f;

        if (meleeWeapon != null)
        {
            meleeWeapon.SetSharpCollidersActive(false, false);
        }

        enabled = false;

        behaviour.Death();

        aiType = aiTypeDefault;

        isRunning = false;
    }

    public void Action_NotifyForces()
    {
        if (GameMode.Difficulty.Equals(Common.GameDifficulty.Easy))
            return;

        if (target.isTargetFound)
        {
            if (IsTargetInVisual())
            {
                // Each non-passive, awake, non-crew NPC in the notification area is handed this
                // target. SetTargetSpotted ignores the call on those that already hold one.
                _npcCombatAIList = notificationArea.GetComponents<NpcCombatAI>(behaviour.position, LayerMask.GetMask("Npc"));

                foreach (NpcCombatAI _comp in _npcCombatAIList)
                {
                    if (_comp.aiType.Equals(Common.CombatAIType.Passive).Equals(false))
                    {
                        if (_comp.behaviour.isSleeping.Equals(false) && _comp.behaviour.NpcItem.Type.Equals(Common.NpcType.Crew).Equals(false))
                        {
                            _comp.SetTargetSpotted(target.itemBase);
                        }
                    }
                }
            }
        }
    }

    private void Action_StopWalking()
    {
        behaviour.Pause(1.5f);
        behaviour.StopWalking();
    }

    private void Action_RangedAttack()
    {
        Common.Helper.Log("Action_RangedAttack()");

        // Re-rolls the aim delay and starts the reload, so the next shot needs both timers back at
        // 0.
        aimWaitTime = Common.Helper.GetRandomFloat(settings.aimWaitTimeSecMinDef, settings.aimWaitTimeSecMaxDef);
        gunReloadTime = settings.gunReloadWaitTimeSecDef;

        behaviour.referances.animator.SetTrigger(Keys.Animator.NPC.Attack);
    }

    private void Action_MeleeAttack()
    {
        // Reads the current attack variant and passes it, truncated to int, with the range 0 to 3
        // to RandomUnique to pick the next variant.
        _oldValue = behaviour.referances.animator.GetFloat(Keys.Animator.NPC.CombatHorizontal);
        _newValue = Common.Helper.RandomUnique(0, 3, (int)_oldValue);

        Action_StopWalking();

        behaviour.referances.animator.SetFloat(Keys.Animator.NPC.CombatHorizontal, _newValue);

        behaviour.referances.animator.SetTrigger(Keys.Animator.NPC.Attack);
    }

    /// <summary>
    /// A positive distance walks to the target itself, running when more than 3 units short. A
    /// negative distance retreats along the line away from the target. Example: NPC at origin,
    /// target at (4,0,0), distance -0.5 gives a destination of (-0.5,0,0). A distance of 0 moves
    /// nothing and only clears isRunning.
    /// </summary>
    private void Action_GoToDistance(float distance)
    {
        behaviour.Pause(1.5f);

        _unit = (target.currentPosition - behaviour.position).normalized;
        _dest = behaviour.position + _unit * distance;

        isRunning = false;

        if (distance.Equals(0).Equals(false))
        {
            if (distance > 0)
            {
                if (distance > 3)
                {
                    isRunning = true;
                }

                behaviour.GoTo(target.currentPosition, true, isRunning, true, false);
            }
            else
            {
                behaviour.GoTo(_dest, false, false, false, false);
            }
        }
    }

    private void Action_GoTo(Vector3 destination)
    {
        behaviour.Pause(1.5f);

        behaviour.GoTo(destination, true, false, true, true);
    }

    private void Action_LookAt(Vector3 viewPoint)
    {
        behaviour.TurnTowards(viewPoint, true);
        behaviour.Pause(1.5f);
    }

    private void Action_Speak(string message)
    {
        Common.Helper.Log(gameObject.name + " : " + message);
    }

    private void Action_LookForTargetSpotted()
    {
        Action_StopWalking();

        Action_LookAt(target.lastPosition);

        // Once the NPC faces the last position within the 0.9 threshold, the target is forgotten
        // and the NPC pauses for 5 seconds.
        if (Common.Helper.IsLookingThat(transform, target.lastPosition, false, 0.9f))
        {
            ResetTargetSpot();

            behaviour.Pause(5f);
        }
    }

    private void Action_GoForTargetSpotted()
    {
        // lastPosition is set when the target is spotted; Update refreshes only currentPosition,
        // so the chase heads to where the target was first seen.
        Action_GoTo(target.lastPosition);

        _distance = Common.Helper.GetDistance(behaviour.position, behaviour.destination);

        // The chase ends when the NPC is within 0.5 of its destination, has been stuck for 5
        // seconds or has chased for 120 seconds. The target is dropped only if it is still out of
        // sight, and the counters reset either way.
        if (_distance < 0.5f || _notMovedTime > 5f || _chasingTime > 120f)
        {
            if (IsTargetInVisual().Equals(false))
            {
                ResetTargetSpot();

                behaviour.Pause(5f);

                SetIsAttacked(false);
            }

            Action_StopWalking();

            _notMovedTime = 0f;
            _chasingTime = 0f;

            return;
        }

        _distance = Common.Helper.GetDistance(behaviour.previousPosition, behaviour.position);

        // Moving less than 0.002 between positions in a frame counts as standing still toward the
        // 5-second stuck limit.
        if (_distance < 0.002f)
        {
            _notMovedTime += Time.deltaTime;
        }

        _chasingTime += Time.deltaTime;
    }
    #endregion

    #region FUNCTIONS
    private void Func_RestartAttackTimer()
    {
        waitTime = Random.Range(settings.MinWaitTime, settings.MaxWaitTime);
    }

    private bool Func_IsWaitTimeIsUp()
    {
        // Both the between-attack timer must have reached 0 and the target must be in a hittable
        // state.
        return waitTime == 0 && isTargetReadyForHit;
    }

    /// <summary>
    /// Get Required Distance For The Attack Type
    /// </summary>
    /// <param name="type"></param>
    /// <param name="tolerance"> Karakter Saldırı Yapmadığı Durumlarda Gitmesi Gereken Mesafe Hatası Tolerans Derecesi </param>
    /// <returns></returns>
    private float Func_GetRequiredDistanceFor(Common.AttackType type, float tolerance = 0.1f)
    {
        _min = 0;
        _max = float.MaxValue;

        switch (type)
        {
            case Common.AttackType.Melee:
                _min = settings.MeleeAttackDistance;
                _max = settings.MeleeAttackDistance + settings.MeleeAttackDistanceDepth;
                break;
            case Common.AttackType.Ranged:
                _min = 0;
                // Ranged attacks accept any distance up to 95% of the scanner's visual range.
                _max = targetScanner.visualDistance * 0.95f;
                break;
            case Common.AttackType.Defend:
                _min = settings.DefenceDistance;
                _max = settings.DefenceDistance + settings.DefenceDistanceDepth;
                break;
        }

        _distance = targetScanner.targetDistance;

        // Signed result: a positive value is how far to advance to reach the band's far edge, a
        // negative value is how far to retreat to its near edge, and 0 means the target is inside
        // the band or within tolerance. Example: melee distance 0.8 with depth 0.7 gives a band of
        // 0.8 to 1.5. A target at 2 returns 0.5, at 0.5 returns -0.3, and at 1.55 returns 0.
        if (_distance > _max && _distance - _max > tolerance)
        {
            return _distance - _max;
        }
        else if (_distance < _min && _min - _distance > tolerance)
        {
            return _distance - _min;
        }

        return 0f;
    }

    private void Func_UpdateAnimator()
    {
        isHoldingSword = isHoldingGun = false;

        if (isInCombatAction)
        {
            // Defend also shows the sword. Outside combat, or with a None decision, neither weapon
            // is held.
            isHoldingSword = attackDecision == Common.AttackType.Melee || attackDecision == Common.AttackType.Defend;
            isHoldingGun = attackDecision == Common.AttackType.Ranged;
        }

        behaviour.referances.animator.SetBool(Keys.Animator.NPC.IsHoldingSword, isHoldingSword);
        behaviour.referances.animator.SetBool(Keys.Animator.NPC.IsHoldingGun, isHoldingGun);
    }

    private void Func_SetIsCombatAction(bool newState)
    {
        // Acts only on a real change, so repeated calls each frame do not add or remove attackers
        // twice. The NPC is added only when its target is the player, but removal happens whatever
        // the target is.
        if (newState != isInCombatAction)
        {
            isInCombatAction = newState;

            if (newState)
            {
                if (target.isPlayer)
                {
                    Player.instance.attackers.Add(transform, behaviour.NpcItem.Type);
                }
            }
            else
            {
                Player.instance.attackers.Remove(transform);
            }
        }
    }

    private bool Func_IsCrewMember()
    {
        return (behaviour.NpcItem.Type.Equals(Common.NpcType.Crew));
    }
    #endregion

    #region PUBLIC FUNCS
    private void UpdatePerSecond()
    {
        // A surrendering NPC skips the per-second work, so its visibility cache keeps its last
        // value.
        if (behaviour.referances.itemBase.isSurrendering.Equals(false))
        {
            RefreshCache();
            ScareViligers();
            SearchForNpcEnemies();
        }
    }

    /// <summary>
    /// Update All Cache Values
    /// </summary>
    private void RefreshCache()
    {
        Cache_IsTargetInVisual = IsTargetInVisual();
    }

    /// <summary>
    /// Çevredeki Villagerları Korkutur
    /// </summary>
    private void ScareViligers()
    {
        if (isInCombatAction)
        {
            // Only while in combat, every villager NPC inside scareArea's radius other than this
            // one starts scaring.
            _npcBehaviourList = Common.Helper.GetComponents<NpcBehaviour>(behaviour.position, scareArea.radius, LayerMask.GetMask("Npc"));

            foreach (NpcBehaviour comp in _npcBehaviourList)
            {
                if (comp.NpcItem.Type.Equals(Common.NpcType.Villager))
                {
                    if (comp.Equals(behaviour).Equals(false))
                    {
                        comp.StartScaring();
                    }
                }
            }
        }
    }

    internal void Restore()
    {
        // Holsters each enabled weapon by hiding the active object and showing the passive one,
        // then clears the attacked flag, the target and the combat state.
        if (settings.canMeleeAttack)
        {
            if (settings.MeleeWeaponActiveObj != null)
            {
                settings.MeleeWeaponActiveObj.SetActive(false);
            }

            if (settings.MeleeWeaponPassiveObj != null)
            {
                settings.MeleeWeaponPassiveObj.SetActive(true);
            }
        }

        if (settings.canRangedAttack)
        {
            if (settings.RangedWeaponActiveObj != null)
            {
                settings.RangedWeaponActiveObj.SetActive(false);
            }

            if (settings.RangedWeaponPassiveObj != null)
            {
                settings.RangedWeaponPassiveObj.SetActive(true);
            }
        }

        SetIsAttacked(false);
        ResetTargetSpot();
        Func_SetIsCombatAction(false);
    }

    private void SearchForNpcEnemies()
    {
        if (searchForNpcEnemies)
        {
            // Looks for an enemy only when it has no live, non-surrendering target. Candidates are
            // NPCs with a different NpcType, so this NPC and its own kind are skipped, and the
            // nearest one becomes the target.
            if (target.isTargetFound.Equals(false) || target.itemBase.isDead || target.itemBase.isSurrendering)
            {
                //Search NpcItems In Radius
                System.Collections.Generic.List<NpcCombatAI> foundNpcList = new System.Collections.Generic.List<NpcCombatAI>();

                Collider[] _foundColliders = Physics.OverlapSphere(behaviour.position, targetScanner.searchForEnemiesRadius, targetScanner.searchForEnemiesLayers);
                NpcCombatAI _foundNpcCombatAI;

                for (int i = 0; i < _foundColliders.Length; i++)
                {
                    _foundNpcCombatAI = _foundColliders[i].GetComponent<NpcCombatAI>();

                    if (_foundNpcCombatAI != null)
                    {
                        if (_foundNpcCombatAI.behaviour.referances.itemBase.isDead.Equals(false) && _foundNpcCombatAI.behaviour.referances.itemBase.isSurrendering.Equals(false))
                        {
                            if (_foundNpcCombatAI.behaviour.NpcItem.Type.Equals(behaviour.NpcItem.Type).Equals(false))
                            {
                                foundNpcList.Add(_foundNpcCombatAI);
                            }
                        }
                    }
                }

                //Search Closest Enemy
                float maxDistance = float.MaxValue;
                NpcCombatAI closestNpc = null;

                foreach (NpcCombatAI comp in foundNpcList)
                {
                    _distance = Common.Helper.GetDistance(behaviour.position, comp.behaviour.position);

                    if (_distance < maxDistance)
                    {
                        maxDistance = _distance;
                        closestNpc = comp;
                    }
                }

                if (closestNpc != null)
                {
                    SetTargetSpotted(closestNpc.behaviour.referances.itemBase);
                }

                // The search switches itself off once the player is more than 50 units away. That
                // check only runs while there is no current target.
                if (Common.Helper.GetDistance(Player.instance.position, behaviour.position) > 50)
                {
                    SetSearchForEnemies(false);
                }
            }
        }
    }

    public void SetIsAttacked(bool newState)
    {
        isAttacked = newState;
    }

    public void ResetTargetSpot()
    {
        target = new TargetData();
    }

    /// <summary>
    /// Hedefi Rastladığında
    /// </summary>
    /// <param name="_targetItemBase"> Hedef </param>
    public void SetTargetSpotted(ItemBase _targetItemBase)
    {
        // A new target is accepted only while none is held. Callers that want to switch targets,
        // like GetDamaged, must call ResetTargetSpot first.
        if (target.isTargetFound.Equals(false) && _targetItemBase.transform.GetInstanceID() != target.instanceId)
        {
            target = new TargetData(_targetItemBase);

            if (target.isPlayer)
            {
                // A player who is plundering away from their own ship is dropped at once. The
                // attacked flag below is still set.
                if (Player.instance.isPlundering && Player.instance.isInOurShip.Equals(false))
                {
                    ResetTargetSpot();
                }
            }

            SetIsAttacked(true);

            Common.Helper.Log("SetTargetSpotted Source: " + transform.name + ", Target: " + _targetItemBase.transform.name);
        }
    }

    public bool IsTargetInVisual()
    {
        // A sleeping NPC that is not paused sees nothing.
        if (behaviour.pausedTime == 0f && behaviour.isSleeping.Equals(true))
        {
            return false;
        }

        // Has side effects: a dead or surrendering target, or this NPC surrendering, clears the
        // stored target before returning false.
        if (target.isTargetFound)
        {
            if (target.itemBase.isDead || target.itemBase.isSurrendering)
            {
                ResetTargetSpot();

                return false;
            }
        }

        if (behaviour.referances.itemBase.isSurrendering)
        {
            ResetTargetSpot();

            return false;
        }

        if (target.isTargetFound)
        {
            return targetScanner.Detect(target.currentPosition, behaviour.position, behaviour.forward);
        }

        // With no stored target only the player is tested, and only when this NPC is not crew and
        // the player is not driving a vehicle.
        return Func_IsCrewMember().Equals(false) && Player.instance.drivingVehicleType.Equals(Common.VehicleType.None) && targetScanner.Detect(Player.instance.position, behaviour.position, behaviour.forward);
    }

    /// <summary>
    /// Dışardan Damage Aldığında --> Surrender Can Be Updated Here
    /// </summary>
    /// <param name="damage"></param>
    /// <param name="attackerItemBase"></param>
    public void GetDamaged(float damage, ItemBase attackerItemBase)
    {
        if (behaviour.referances.itemBase.isDead)
        {
            return;
        }

        // A first hit on a non-pirate while bone mode is off marks the NPC as physically attacked,
        // and makes the player wanted unless this NPC is a skeleton.
        if (behaviour.NpcItem.Type.Equals(Common.NpcType.Pirate).Equals(false))
        {
            if (Player.instance.isBoneModeActive.Equals(false) && isPhysicallyAttacked.Equals(false))
            {
                isPhysicallyAttacked = true;

                if (behaviour.isSkeleton.Equals(false))
                {
                    WantedManager.instance.SetWanted();
                }
            }
        }

        if (aiType.Equals(Common.CombatAIType.Natural))
        {
            aiType = Common.CombatAIType.Aggressive;
        }

        // Reset first, because SetTargetSpotted ignores new targets while one is held. This forces
        // the attacker to become the target.
        ResetTargetSpot();
        SetTargetSpotted(attackerItemBase);

        if (aiType.Equals(Common.CombatAIType.Passive))
        {
            behaviour.StartScaring();
        }

        // ************************************** AFTER TARGET FOUND
        if (settings.CanSurrender && (behaviour.Health - damage) <= 20)
        {
            Action_NotifyForces();

            Func_SetIsCombatAction(false);

            ResetTargetSpot();

            settings.CanSurrender = false;

            if (settings.canMeleeAttack)
            {
                settings.MeleeWeaponActiveObj.SetActive(false);
                settings.MeleeWeaponPassiveObj.SetActive(true);
            }

            if (settings.canRangedAttack)
            {
                settings.RangedWeaponActiveObj.SetActive(false);
                settings.RangedWeaponPassiveObj.SetActive(true);
            }

            SetIsAttacked(false);

            aiType = Common.CombatAIType.Natural;

            behaviour.Surrender();
            behaviour.Health = 20f;

            behaviour.referances.audioPlayer.Play(behaviour.isFemale ? Common.SoundType.FemaleDamage : Common.SoundType.MaleDamage, true, false, false, 0f, 0f, 25f);

            return;
        }

        // Any later hit cancels a surrender before the damage is applied and nearby forces are
        // alerted.
        behaviour.referances.itemBase.isSurrendering = false;

        GetDamaged(damage);
        Action_NotifyForces();
    }

    public void GetDamaged(float damage)
    {
        if (behaviour.referances.itemBase.isDead)
        {
            return;
        }

        if (behaviour.isImmortal.Equals(true))
        {
            return;
        }

        SetIsAttacked(true);

        behaviour.isSleeping = false;

        // Hits that land while the Damage animation is playing are ignored, so health drops at
        // most once per damage animation.
        if (behaviour.AnimationType.Equals(Common.NpcAnimationType.Damage).Equals(false))
        {
            behaviour.referances.animator.SetBool(Keys.Animator.NPC.IsDamaged, true);

            behaviour.Health -= damage;

            if (behaviour.pausedTime.Equals(0f))
            {
                behaviour.referances.animator.SetTrigger(Keys.Animator.NPC.Damaged);
            }

            // Health at or below 0 runs Death, which disables this component.
            if (behaviour.Health <= 0)
            {
                Death();
            }
            else
            {
                behaviour.referances.audioPlayer.Play(behaviour.isFemale ? Common.SoundType.FemaleDamage : Common.SoundType.MaleDamage, true, true, false, 0f, 0f, 25f);
            }

            if (meleeWeapon != null)
            {
                meleeWeapon.SetSharpCollidersActive(false, false);
            }
        }
    }

    public void ComingAttackSignal(Common.BodyType body, Common.DirectionSide direction)
    {
        // A parry pose is set from the incoming body part and side unless the NPC is already
        // attacking or reeling. Zeroing waitTime lets the next ready check answer at once.
        if (behaviour.AnimationType.Equals(Common.NpcAnimationType.Attack).Equals(false) && behaviour.AnimationType.Equals(Common.NpcAnimationType.Damage).Equals(false))
        {
            Action_StopWalking();

            behaviour.referances.animator.SetFloat(Keys.Animator.NPC.CombatVertical, (float)body);
            behaviour.referances.animator.SetFloat(Keys.Animator.NPC.CombatHorizontal, (float)direction);
            behaviour.referances.animator.SetBool(Keys.Animator.NPC.IsUnderAttack, true);

            waitTime = 0;
        }
    }

    public void SetSearchForEnemies(bool newState)
    {
        searchForNpcEnemies = newState;
    }

    public bool IsCrewAbleToFight()
    {
        return (behaviour.NpcItem.Type.Equals(Common.NpcType.Crew) && behaviour.referances.crewState.IsAbleToFight());
    }

    public bool IsInCombatAction()
    {
        return isInCombatAction;
    }

    public void EnableGunIfAvaible()
    {
        // Enables ranged attacks only when a holstered gun object exists. The weapon component is
        // read from the active gun object.
        if (settings.RangedWeaponPassiveObj != null)
        {
            settings.canRangedAttack = true;
            settings.RangedWeaponPassiveObj.SetActive(true);
            rangedWeapon = settings.RangedWeaponActiveObj.GetComponent<RangedWeapon>();
        }
    }
    #endregion

    #region CLASSES
    /// <summary>
    /// Holds the current target. An empty instance means no target, and the class is replaced with
    /// a new instance rather than cleared. Every field is set together, so when isTargetFound is
    /// true, trans and itemBase are set.
    /// </summary>
    public class TargetData
    {
        #region GETTERS
        //TargetItemBase Has Value
        public bool isTargetFound { get; private set; } = false;

        //TargetItemBase Has Player Tag
        public bool isPlayer { get; private set; } = false;

        public Vector3 currentPosition { get; private set; } = Vector3.zero;
        public Vector3 lastPosition { get; set; } = Vector3.zero;
        public ItemBase itemBase { get; private set; } = null;
        public int instanceId { get; private set; } = 0;
        public Transform trans { get; private set; } = null;
        #endregion

        #region CLASS BUILDER
        public TargetData() { }

        /// <summary>
        /// If Has Value, 100% No Null
        /// </summary>
        /// <param name="_targetItemBase"></param>
        public TargetData(ItemBase _targetItemBase)
        {
            // The assignment happens inside the test. A target standing exactly at Vector3.zero
            // leaves the data not found, although currentPosition is still written.
            if ((currentPosition = _targetItemBase.transform.position) != Vector3.zero)
            {
                trans = _targetItemBase.transform;

                instanceId = trans.GetInstanceID();

                lastPosition = currentPosition;

                isTargetFound = true;

                itemBase = _targetItemBase;

                isPlayer = (trans.CompareTag("Player"));
            }
        }
        #endregion

        #region PUBLIC FUNCS
        /// <summary>
        /// Only called by Update while isTargetFound is true, when trans is set.
        /// </summary>
        public void UpdatePosition()
        {
            currentPosition = trans.position;
        }
        #endregion
    }
    #endregion
}
