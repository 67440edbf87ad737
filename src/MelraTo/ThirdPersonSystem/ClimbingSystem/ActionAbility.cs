/*
 * Runs the player's action animations as a third-person ability, chosen by
 * Player.instance.actionType: pickups, damage, death, crafting, cooking, fire making, fishing,
 * rafting, cannon handling, digging and more. TryEnterAbility starts the ability for any action
 * type other than None. OnEnterAbility then picks the first animation state and the physics setup.
 * UpdateAbility moves multi-stage sequences forward each frame and sets the action type to None
 * when the player moves or is hurt. TryExitAbility plays closing clips and decides when to leave,
 * and OnExitAbility restores physics. The isPlayerDamaged flag, set by OnPlayerDamaged, is read by
 * every stage and turns the exit into a Damaged action.
 */
using MelraTo.ThirdPersonSystem;
using System.Collections.Generic;
using UnityEngine;
namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    /// <summary>
    /// Code looks up states by comparing m_CurrentStatePlaying with the name of these AnimationData
    /// fields. Each field pairs an animator state name with a float: 0.2 for most states, and 0.6,
    /// 0.3 or 0.4 for the crafting, hammering and dig loops.
    /// </summary>
    public class ActionAbility : ThirdPersonAbility
    {
        /// <summary>
        /// Built from the animator's empty state. It is set on the RightHandWithHead layer when the
        /// stand-up cooking loop closes, which replaces the loop on that layer.
        /// </summary>
        AnimationData Default = new AnimationData(Keys.Animator.EmptyState, 0.2f);

        /// <summary>
        /// Used for both Rafting and Sailing, where the body is made kinematic and only this idle
        /// plays.
        /// </summary>
        AnimationData Idle = new AnimationData("Action.Idle", 0.2f);
        AnimationData Walk = new AnimationData("Action.Walk", 0.2f);

        AnimationData PickupDefault = new AnimationData("Pickup.PickupDefault", 0.2f);
        AnimationData PickupRunning = new AnimationData("Pickup.PickupRunning", 0.2f);
        AnimationData PickupSwimming = new AnimationData("Pickup.PickupSwimming", 0.2f);

        AnimationData DamagedDefault = new AnimationData("Damaged.DamagedDefault", 0.2f);

        AnimationData DeathDefault = new AnimationData("Death.DeathDefault", 0.2f);
        AnimationData DeathSwimming = new AnimationData("Death.DeathSwimming", 0.2f);
        AnimationData DeathSwordBT = new AnimationData("Death.DeathSwordBT", 0.2f);

        AnimationData ChopTree = new AnimationData("Action.ChopTree", 0.2f);

        /// <summary>
        /// The stand-up and ground craft loops are shared by crafting and by the UnlockingStandUp
        /// and UnlockingCrouch actions.
        /// </summary>
        AnimationData CraftStandUpLoop = new AnimationData("Action.CraftStandUpLoop", 0.6f);
        AnimationData CraftGroundLoop = new AnimationData("Action.CraftGroundLoop", 0.3f);
        AnimationData HammeringLowLoop = new AnimationData("Action.HammeringLowLoop", 0.3f);

        /// <summary>
        /// Cooking with a stick runs start, then loop, then end. UpdateAbility moves start to loop,
        /// and TryExitAbility plays end once the action type is None.
        /// </summary>
        AnimationData CookWithStickStart = new AnimationData("Action.CookWithStickStart", 0.2f);
        AnimationData CookWithStickLoop = new AnimationData("Action.CookWithStickLoop", 0.2f);
        AnimationData CookWithStickEnd = new AnimationData("Action.CookWithStickEnd", 0.2f);
        /// <summary>
        /// This state is played on the RightHandWithHead layer, not through this ability's own
        /// SetState like the others.
        /// </summary>
        AnimationData CookingStandUpLoop = new AnimationData("CookingStandUpLoop", 0.2f);

        AnimationData FireWithStickStart = new AnimationData("Action.FireWithStickStart", 0.2f);
        AnimationData FireWithStickLoop = new AnimationData("Action.FireWithStickLoop", 0.2f);
        AnimationData FireWithStickEnd = new AnimationData("Action.FireWithStickEnd", 0.2f);

        /// <summary>
        /// Fishing runs FishingStart, then FishingIdle, then FishingGoodEnd or FishingBadEnd.
        /// TryExitAbility treats all four as fishing states when it decides whether to close.
        /// </summary>
        AnimationData FishingStart = new AnimationData("Action.FishingStart", 0.2f);
        AnimationData FishingIdle = new AnimationData("Action.FishingIdle", 0.2f);
        AnimationData FishingGoodEnd = new AnimationData("Action.FishingGoodEnd", 0.2f);
        AnimationData FishingBadEnd = new AnimationData("Action.FishingBadEnd", 0.2f);

        /// <summary>
        /// The get-up clip plays only after the fall clip has finished and the player then moves or
        /// is damaged.
        /// </summary>
        AnimationData DeathTrickFall = new AnimationData("Action.DeathTrickFall", 0.2f);
        AnimationData DeathTrickGetUp = new AnimationData("Action.DeathTrickGetUp", 0.2f);

        /// <summary>
        /// The get-up state is reached only from UpdateAbility, when the action type is
        /// DrunkAndSleepGetUp while the fall state is still current.
        /// </summary>
        AnimationData DrunkAndSleepFall = new AnimationData("Action.DrunkAndSleepFall", 0.2f);
        AnimationData DrunkAndSleepGetUp = new AnimationData("Action.DrunkAndGetUp", 0.2f);

        AnimationData HoldingCannon = new AnimationData("Action.HoldingCannon", 0.2f);

        AnimationData Dig = new AnimationData("Action.Dig", 0.4f);

        /// <summary>
        /// The two shark-hit variants alternate between entries, controlled by sharkHitType.
        /// </summary>
        AnimationData HitSharkFromRaftV1 = new AnimationData("Action.HitSharkFromRaftV1", 0.2f);
        AnimationData HitSharkFromRaftV2 = new AnimationData("Action.HitSharkFromRaftV2", 0.2f);


        /// <summary>
        /// Set by OnPlayerDamaged and cleared on each entry. UpdateAbility and TryExitAbility use
        /// it to end loops early. If it is still true in OnExitAbility, the exit raises a Damaged
        /// action.
        /// </summary>
        bool isPlayerDamaged = false;

        /// <summary>
        /// Flips between 0 and 1 on each HitSharkFromRaft entry. The first hit plays V1 and sets 1,
        /// the second plays V2 and resets to 0, the third plays V1 again.
        /// </summary>
        int sharkHitType = 0;


        /// <summary>
        /// Holds the result of the nearby lookup done on entry. The lookup's non-null result is
        /// what lets the cooking action start.
        /// </summary>
        GameObject nearestFiringCampFire = null;
        GameObject nearestCookingGirll = null;


        /// <summary>
        /// Assigned when the stand-up cooking action starts at a nearby grill. TryExitAbility
        /// switches its cook state back off when that loop closes.
        /// </summary>
        private CookingGrill cookingGirll = null;
        /// <summary>
        /// Any pending action type starts the ability. An action of None never does.
        /// </summary>
        public override bool TryEnterAbility()
        {
            if (Player.instance.actionType != Common.ActionType.None)
            {
                return true;
            }

            return false;
        }

        public override void OnEnterAbility()
        {
            // The per-entry defaults come after the base call. Finishing on animation end is the
            // default, so one-shot clips end the ability by themselves. Looping cases below turn
            // it off and end through TryExitAbility instead.
            base.OnEnterAbility();

            isPlayerDamaged = false;
            m_FinishOnAnimationEnd = true;
            m_UseRootMotion = true;

            // UpdateAbility renews this same 0.25 lock every frame, except in the Damaged case,
            // which sets it to 0.
            Player.instance.LockSlot(0.25f);

            switch (Player.instance.actionType)
            {
                case Common.ActionType.HitSharkFromRaft:
                    // Each branch returns at once, so the pickup and other setup below never runs
                    // for shark hits.
                    if (sharkHitType == 0)
                    {
                        sharkHitType++;
                        SetState(HitSharkFromRaftV1); return;
                    }
                    else
                    {
                        sharkHitType = 0;
                        SetState(HitSharkFromRaftV2); return;
                    }
                case Common.ActionType.PickUp:
                    // Pickup turns root motion off by default. When swimming it also turns gravity
                    // off so the body does not sink during the clip. OnExitAbility turns gravity
                    // back on.
                    m_UseRootMotion = false;
                    if (Player.instance.isSwimming)
                    {
                        m_Engine.m_Rigidbody.useGravity = false;
                        SetState(PickupSwimming);
                    }
                    else if (m_AnimatorManager.GetForwardParameter() > 0.9f)
                    {
                        // With a forward parameter above 0.9, for example 0.95, the running pickup
                        // keeps forward root motion but drops rotation and vertical root motion. A
                        // value of 0.5 falls through to the default pickup.
                        m_UseRootMotion = true;
                        m_UseRotationRootMotion = false;
                        m_UseVerticalRootMotion = false;
                        SetState(PickupRunning);
                    }
                    else
                        SetState(PickupDefault);
                    break;
                case Common.ActionType.Damaged:
                    SetState(DamagedDefault);
                    break;
                case Common.ActionType.Death:
                    // Swimming is checked before the sword, so a swimming player holding a sword
                    // gets the swimming death.
                    if (Player.instance.isSwimming)
                    {
                        m_Engine.m_Rigidbody.useGravity = false;
                        SetState(DeathSwimming);
                    }
                    else
                    if (Player.instance.isHoldingSword)
                        SetState(DeathSwordBT);
                    else
                        SetState(DeathDefault);
                    break;
                case Common.ActionType.ChopTree:
                    SetState(ChopTree);
                    break;
                case Common.ActionType.CookWithStick:
                    // Cooking with a stick needs a firing campfire nearby. Without one the action
                    // type is set back to None, and TryExitAbility can then end the ability.
                    nearestFiringCampFire = Player.instance.GetNearObjectByIds(new List<Common.ItemId> { Common.ItemId.FiringCampFire });
                    if (nearestFiringCampFire != null)
                    {
                        // Here the ability must not end with the start clip. It ends only through
                        // the closing logic in TryExitAbility.
                        m_FinishOnAnimationEnd = false;
                        SetState(CookWithStickStart);
                        CraftingManager.instance.PlayAudio(Common.SoundType.Cooking);
                        Player.instance.LookAt(nearestFiringCampFire.transform.position, true);
                        Player.instance.isCooking = true;
                        m_CameraData = null;
                    }
                    else
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                    }
                    break;

                case Common.ActionType.CookingStandUpLoop:
                    // Stand-up cooking needs a cooking grill nearby. Without one the action type
                    // is cleared in the same way as for the campfire.
                    nearestCookingGirll = Player.instance.GetNearObjectByIds(new List<Common.ItemId> { Common.ItemId.CookingGrill });
                    if (nearestCookingGirll != null)
                    {
                        // The grill's cook state stays on until TryExitAbility closes the loop and
                        // switches it off.
                        m_FinishOnAnimationEnd = false;

                        Player.instance.tps.ActiveAbility.SetState(CookingStandUpLoop, Keys.Animator.Player.Layers.RightHandWithHead);
                        CraftingManager.instance.PlayAudio(Common.SoundType.Cooking);
                        this.cookingGirll = nearestCookingGirll.GetComponent<CookingGrill>();
                        this.cookingGirll.SetCookState(true);
                    }
                    else
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                    }
                    break;

                // The crafting sound started here is stopped in OnExitAbility, which has cases for
                // CraftGround, CraftStandUp and HammeringLow.
                case Common.ActionType.CraftGround:
                    SetState(CraftGroundLoop);
                    CraftingManager.instance.PlayAudio(Common.SoundType.Crafting);
                    break;

                case Common.ActionType.CraftStandUp:
                    SetState(CraftStandUpLoop);
                    CraftingManager.instance.PlayAudio(Common.SoundType.Crafting);
                    break;

                case Common.ActionType.HammeringLow:
                    SetState(HammeringLowLoop);
                    break;
                case Common.ActionType.FireWithStick:
                    SetState(FireWithStickStart);
                    break;

                case Common.ActionType.Walk:
                    SetState(Walk);
                    break;

                // Rafting and sailing freeze the body as kinematic, and rafting also zeroes its
                // velocity. OnExitAbility sets kinematic back to false.
                case Common.ActionType.Rafting:
                    SetState(Idle);
                    m_Engine.SetKinematic(true);
                    m_Engine.m_Rigidbody.velocity = Vector3.zero;
                    break;

                // The cannon keeps the ability running until the interaction button starts the
                // stop-control coroutine in UpdateAbility.
                case Common.ActionType.HoldingCannon:
                    SetState(HoldingCannon);
                    m_Engine.SetKinematic(true);
                    m_Engine.m_Rigidbody.velocity = Vector3.zero;
                    m_FinishOnAnimationEnd = false;
                    // Taken from the vehicle the player is driving. UpdateAbility reads it every
                    // frame to pin the player and to aim and fire.
                    holdedCannon = Player.instance.drivingVehicleTrans.GetComponent<CannonItem>();
                    break;
                case Common.ActionType.Sailing:
                    SetState(Idle);
                    m_Engine.SetKinematic(true);
                    break;
                // The interaction pointer stopped here is restarted in TryExitAbility when fishing
                // closes, and isFishing is cleared there too.
                case Common.ActionType.Fishing:
                    Player.instance.isFishing = true;
                    m_FinishOnAnimationEnd = false;
                    SetState(FishingStart);
                    InteractionPointer.instace.StopPointer();
                    break;

                case Common.ActionType.DeathTrickFall:
                    m_FinishOnAnimationEnd = false;
                    SetState(DeathTrickFall);
                    // Marks the death trick as used as soon as the fall starts, whether or not the
                    // get-up ever plays.
                    PlayerData.instance.HasBeenUsedDeathTrick = true;
                    break;


                // Unlocking reuses the crafting loops but starts no crafting sound. Damage makes
                // UnlockingManager report a loss.
                case Common.ActionType.UnlockingCrouch:
                    SetState(CraftGroundLoop);
                    break;

                case Common.ActionType.UnlockingStandUp:
                    SetState(CraftStandUpLoop);
                    break;

                case Common.ActionType.DrunkAndSleepFall:
                    m_FinishOnAnimationEnd = false;
                    SetState(DrunkAndSleepFall);
                    break;
                case Common.ActionType.Digging:
                    // Digging starts only if IsAbleToDig allows it. The selected item is fixed to
                    // the right hand for the clip, and OnExitAbility calls UseSelectedItem when
                    // the dig ends.
                    if (PlayerForGame.instance.IsAbleToDig())
                    {
                        SetState(Dig);
                        Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, true);
                    }
                    else Player.instance.SetActionType(Common.ActionType.None);
                    break;
            }
        }



        /// <summary>
        /// Holds last frame's aiming value, so the aiming toggles below run only on the frame
        /// aiming changes.
        /// </summary>
        bool isCannonAimingPrev = false;
        CannonItem holdedCannon = null;
        /// <summary>
        /// Runs each frame while the ability is active. Each case watches for the end of an intro
        /// clip, for movement or damage, and for input, and sets the action type to None to hand
        /// closing over to TryExitAbility.
        /// </summary>
        public override void UpdateAbility()
        {
            Player.instance.LockSlot(0.25f);
            switch (Player.instance.actionType)
            {
                case Common.ActionType.CookWithStick:
                    // The loop starts only after the start clip has finished. While the start clip
                    // is still playing, the loading bar value is held at 0.
                    if (m_AnimatorManager.HasFinishedAnimation(CookWithStickStart))
                        SetState(CookWithStickLoop);
                    else if (m_CurrentStatePlaying == CookWithStickStart.name)
                        GameLoadingBar.instance.Value = 0;

                    // This tip is shown every frame of stick cooking until photo mode has been
                    // used once.
                    if (!PlayerData.instance.HasBeenUsedPhotoMode)
                        HintManager.instance.Show(Common.HintType.Right, string.Format("<b>{0}</b><br><br>{1}<br><br>{2}", Common.Helper.Translate(Common.Keyword.PhotoMode), Common.Helper.Translate(Common.Keyword.TipForPhotoMode), Common.Helper.GetInteractionText(Common.Keyword.PressButtonToAction, Common.Keyword.TakePhotoInteraction, Common.Buttons.PhotoMode)), 1);
                    break;

                case Common.ActionType.CookingStandUpLoop:
                    // The loop is requested again every frame. Damage or movement ends stand-up
                    // cooking and stops crafting.
                    SetState(CookingStandUpLoop);
                    if (isPlayerDamaged || Player.instance.isMoving)
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                        CraftingManager.instance.Stop();
                    }
                    break;

                case Common.ActionType.FireWithStick:
                    // Once the start clip finishes, the loop starts along with the hand-rubbing
                    // sound. TryExitAbility stops that sound on every closing path.
                    if (m_AnimatorManager.HasFinishedAnimation(FireWithStickStart))
                    {
                        SetState(FireWithStickLoop);
                        SoundManager.instance.ItemAudioPlayer.Play(Common.SoundType.HandRubbingFireStick, true, true, true);
                    }

                    // Moving or damage cancels the action. The end clip and leaving are then
                    // handled by TryExitAbility.
                    if (Player.instance.isMoving || isPlayerDamaged)
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                    }
                    break;

                case Common.ActionType.CraftGround:
                    // The crafting loops end only on damage. Movement is not checked here, unlike
                    // fire making.
                    SetState(CraftGroundLoop);
                    if (isPlayerDamaged)
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                        CraftingManager.instance.Stop();
                    }
                    break;

                case Common.ActionType.CraftStandUp:
                    SetState(CraftStandUpLoop);
                    if (isPlayerDamaged)
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                        CraftingManager.instance.Stop();
                    }
                    break;

                case Common.ActionType.HammeringLow:
                    SetState(HammeringLowLoop);
                    if (isPlayerDamaged)
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                        // Damage stops only the first active task, checked in this order: the
                        // crafting panel, then the building panel, then a running repair.
                        if (CraftingManager.instance.IsVisible())
                            CraftingManager.instance.Stop();
                        else if (BuildingManager.instance.IsVisible())
                            BuildingManager.instance.HidePanel(true);
                        else if (RepairPointManager.instance.IsRepairingRunning())
                            RepairPointManager.instance.StopRepairingNow();
                    }
                    break;

                case Common.ActionType.Fishing:
                    // The game panel opens only when the start clip has finished and the loading
                    // bar is hidden. The abort check in the else branch runs only on frames where
                    // that condition is false, and it also fires when the player is not grounded.
                    if (m_AnimatorManager.HasFinishedAnimation(FishingStart) && !GameLoadingBar.instance.IsVisible())
                    {
                        SetState(FishingIdle);
                        FishingGameManager.instance.ShowPanel();
                    }
                    else if (Player.instance.isMoving || isPlayerDamaged || !m_Engine.IsGrounded)
                    {
                        Player.instance.SetActionType(Common.ActionType.None);
                        FishingGameManager.instance.HidePanel();
                    }

                    // While idling with the line out, moving or damage ends the catch with the bad
                    // end. Pressing attack while the game reports the right time to catch ends it
                    // with the good end.
                    if (m_CurrentStatePlaying == FishingIdle.name)
                    {
                        if (Player.instance.isMoving || isPlayerDamaged)
                        {
                            SetState(FishingBadEnd);
                            Player.instance.SetActionType(Common.ActionType.None);
                            FishingGameManager.instance.HidePanel();
                        }

                        if (FishingGameManager.instance.isRightTimeToCatch && InputListener.instance.attackButton.IsPressedDown)
                        {
                            FishingGameManager.instance.HidePanel();
                            SetState(FishingGoodEnd);
                            Player.instance.SetActionType(Common.ActionType.None);
                            SoundManager.instance.HumanAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? Common.SoundType.FemaleHumanRatching : Common.SoundType.MaleHumanRatching, true);
                        }

                        // The fishing tip keeps showing while no fish has been killed yet.
                        if (PlayerData.instance.KillFishNumber == 0)
                            HintManager.instance.Show(Common.HintType.Right, string.Format("<b>{0}</b><br><br>{1}", Common.Helper.Translate(Common.Keyword.Fishing), Common.Helper.Translate(Common.Keyword.TipForFishing)), 1);
                    }
                    break;

                case Common.ActionType.DeathTrickFall:
                    // The player stays down after the fall until they move or are damaged. The
                    // get-up then ends on its own clip. Switching to DeathTrickGetUp lets
                    // OnExitAbility clear isDeadTricking.
                    if (m_AnimatorManager.HasFinishedAnimation(DeathTrickFall) && (Player.instance.isMoving || isPlayerDamaged))
                    {
                        m_FinishOnAnimationEnd = true;
                        SetState(DeathTrickGetUp);
                        Player.instance.SetActionType(Common.ActionType.DeathTrickGetUp);
                    }
                    break;
                case Common.ActionType.UnlockingCrouch:
                case Common.ActionType.UnlockingStandUp:
                    if (isPlayerDamaged)
                    {
                        UnlockingManager.instance.Lose();
                        Player.instance.SetActionType(Common.ActionType.None);
                    }
                    break;

                case Common.ActionType.HitSharkFromRaft:
                    Player.instance.LockMovement(0.25f);
                    break;
                case Common.ActionType.Damaged:
                    // Lowers the slot lock set at the top of UpdateAbility to 0 while damaged. The
                    // damaged state ends once isDamaging is false, or straight away while
                    // swimming.
                    Player.instance.LockSlot(0);
                    if (!Player.instance.isDamaging)
                        Player.instance.SetActionType(Common.ActionType.None);
                    else
                    {
                        if (Player.instance.isSwimming)
                        {
                            Player.instance.SetActionType(Common.ActionType.None);
                        }
                    }
                    break;
                case Common.ActionType.HoldingCannon:
                    // The player is pinned to the cannon's hold point every frame, with gravity
                    // off and the body kinematic.
                    Player.instance.SetPosition(holdedCannon.holdPos.position, holdedCannon.holdPos.rotation);
                    m_Engine.m_Rigidbody.useGravity = false;
                    m_Engine.SetKinematic(true);
                    // Runs only on the frame aiming changes. For example, when aiming goes from
                    // false to true, prev becomes true and the ship's aiming obstacles are hidden.
                    // When aiming ends, they are shown again and the trajectory line is hidden.
                    if (Player.instance.isCannonAiming != isCannonAimingPrev)
                    {
                        isCannonAimingPrev = Player.instance.isCannonAiming;
                        PlayerShipsManager.instance.currentShipController.SetVisibilityOfAimingObstacles(!isCannonAimingPrev);
                        if (!Player.instance.isCannonAiming)
                            TrajectoryManager.instance.HideLine();
                    }

                    // While aiming, the trajectory is drawn each frame. Attack fires only if the
                    // cannon is loaded. Secondary reloads only when it is empty, and only on
                    // frames where attack is not pressed.
                    if (Player.instance.isCannonAiming)
                    {
                        holdedCannon.DrawTrajectory();

                        if (holdedCannon.IsLoaded())
                        {
                            if (!PlayerData.instance.HasBeenFireCannonManually)
                                HintManager.instance.Show(Common.HintType.Center, Common.Keyword.PressButtonToAction, Common.Keyword.AttackInteraction, Common.Buttons.Attack);
                        }
                        else
                            HintManager.instance.Show(Common.HintType.Center, Common.Keyword.PressButtonToAction, Common.Keyword.ReloadInteraction, Common.Buttons.SecondaryInteraction);

                        if (InputListener.instance.attackButton.IsPressedDown)
                        {
                            if (holdedCannon.IsLoaded())
                                holdedCannon.ManuelFire();
                        }
                        else
                        if (InputListener.instance.secondaryButton.IsPressedDown && !holdedCannon.IsLoaded())
                            holdedCannon.Reload();
                    }
                    else if (!PlayerData.instance.HasBeenFireCannonManually)
                        HintManager.instance.Show(Common.HintType.Center, Common.Keyword.PressButtonToAction, Common.Keyword.AimInteraction, Common.Buttons.Aim);

                    // Leaving the cannon goes through the cannon's own coroutine, started with
                    // 0.2f. The ability does not clear the action type here.
                    if (InputListener.instance.interactionButton.IsPressedDown)
                    {
                        StartCoroutine(holdedCannon.PreparingToStopControlAsync(0.2f));
                    }
                    break;

                case Common.ActionType.Digging:
                    // Digging keeps both movement and slot locked for the length of the clip.
                    Player.instance.LockMovement(0.25f);
                    Player.instance.LockSlot(0.25f);
                    break;

                case Common.ActionType.DrunkAndSleepGetUp:
                    // The get-up is started only while the fall state is current. Turning
                    // finishing on animation end back on lets the get-up clip end the ability.
                    if (m_CurrentStatePlaying == DrunkAndSleepFall.name)
                    {
                        m_FinishOnAnimationEnd = true;
                        SetState(DrunkAndSleepGetUp);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returning true ends the ability, and returning false keeps it running. Closing clips are
        /// played only after the action type is None. Otherwise the ability leaves only when the
        /// player is swimming, unless the action is a pickup.
        /// </summary>
        public override bool TryExitAbility()
        {
            if (Player.instance.actionType == Common.ActionType.None)
            {
                // Moving or damage leaves stick cooking at once. Otherwise the end clip is played
                // first, and the ability leaves on the first frame that clip has finished.
                if (m_CurrentStatePlaying == CookWithStickStart.name || m_CurrentStatePlaying == CookWithStickLoop.name || m_CurrentStatePlaying == CookWithStickEnd.name)
                {
                    if (Player.instance.isMoving || isPlayerDamaged)
                    {
                        CraftingManager.instance.HidePanel();
                        return true;
                    }

                    if (m_AnimatorManager.HasFinishedAnimation(CookWithStickEnd))
                    {
                        if (!CraftingManager.instance.IsVisible())
                            CraftingManager.instance.HidePanel();
                        return true;
                    }
                    else
                        SetState(CookWithStickEnd);
                }
                else
                if (m_CurrentStatePlaying == FireWithStickStart.name || m_CurrentStatePlaying == FireWithStickLoop.name || m_CurrentStatePlaying == FireWithStickEnd.name)
                {
                    // The rubbing sound is stopped on both paths. Without moving, damage or a
                    // finished end clip, the end clip is requested and the ability keeps running.
                    if (Player.instance.isMoving || m_AnimatorManager.HasFinishedAnimation(FireWithStickEnd) || isPlayerDamaged)
                    {
                        SoundManager.instance.ItemAudioPlayer.Stop(Common.SoundType.HandRubbingFireStick);
                        return true;
                    }
                    else
                    {
                        SoundManager.instance.ItemAudioPlayer.Stop(Common.SoundType.HandRubbingFireStick);
                        SetState(FireWithStickEnd);
                    }
                }

                else
                if (m_CurrentStatePlaying == FishingStart.name || m_CurrentStatePlaying == FishingIdle.name || m_CurrentStatePlaying == FishingGoodEnd.name || m_CurrentStatePlaying == FishingBadEnd.name)
                {
                    // These run every frame while a fishing state closes, keeping the loading bar
                    // hidden and the pointer's urgent text empty. Movement stays locked while the
                    // good end plays.
                    GameLoadingBar.instance.SetVisible(false);
                    InteractionPointer.instace.urgentInteraction = string.Empty;
                    if (m_CurrentStatePlaying == FishingGoodEnd.name)
                        Player.instance.LockMovement(0.25f);

                    if (m_AnimatorManager.HasFinishedAnimation(FishingGoodEnd) || m_AnimatorManager.HasFinishedAnimation(FishingBadEnd) || Player.instance.isMoving || isPlayerDamaged || !m_Engine.IsGrounded)
                    {
                        // The rod has UseSelectedItem called only above level 7, or when more than
                        // half its lifetime is left. For example, with total 100 and current 60 it
                        // is called at any level, but with current 40 at level 5 it is not.
                        if (PlayerData.instance.Level > 7 || Player.instance.selectedItem.CurrentLifeTime > Player.instance.selectedItem.TotalLifeTime / 2)
                            Player.instance.UseSelectedItem();
                        Player.instance.isFishing = false;
                        // The rod is fixed to the fishing rod object and its float is hidden
                        // before the pointer restarts, so the next action starts clean.
                        Player.instance.FixItemPositionRotation(Player.instance.selectedItem, FishingRod.instace.gameObject, true);
                        FishingRod.instace.HideFishingFloat();
                        m_FinishOnAnimationEnd = true;
                        InteractionPointer.instace.StartPointer();
                        return true;
                    }
                }
                else
                if (m_CurrentStatePlaying == Dig.name)
                {
                    // There is no return here, so while the dig state plays this falls through to
                    // the swimming check and otherwise returns false.
                    Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, true);
                }
                else
                if (m_CurrentStatePlaying == CookingStandUpLoop.name)
                {
                    // Stand-up cooking always leaves in a single step. The grill's cook state is
                    // turned off, the audio is stopped, and the RightHandWithHead layer is set
                    // back to the empty state.
                    if (isPlayerDamaged || Player.instance.isMoving)
                        CraftingManager.instance.HidePanel();
                    else if (!CraftingManager.instance.IsVisible())
                        CraftingManager.instance.HidePanel();

                    m_FinishOnAnimationEnd = true;
                    this.cookingGirll.SetCookState(false);
                    CraftingManager.instance.StopAudio();
                    SetState(Default, Keys.Animator.Player.Layers.RightHandWithHead);
                    return true;
                }
                else return true;
            }

            // Reached when the action type is not None, or when a closing state has not finished.
            // Swimming ends any action but a pickup and drops a pending damage flag, so no Damaged
            // action follows.
            if (Player.instance.isSwimming && Player.instance.actionType != Common.ActionType.PickUp)
            {
                isPlayerDamaged = false;
                return true;
            }

            return false;
        }

        public override void OnExitAbility()
        {
            // The switch runs before the action type is reset, so it still sees the action that is
            // ending.
            switch (Player.instance.actionType)
            {
                case Common.ActionType.Death:
                    Player.instance.StopRotating();
                    break;
                case Common.ActionType.CraftStandUp:
                case Common.ActionType.CraftGround:
                case Common.ActionType.HammeringLow:
                    CraftingManager.instance.StopAudio();
                    break;
                case Common.ActionType.DeathTrickGetUp:
                    Player.instance.isDeadTricking = false;
                    break;
                case Common.ActionType.Digging:
                    Player.instance.UseSelectedItem();
                    break;
            }

            // The resets come in this order: action type, rotation, physics back to non-kinematic
            // with gravity, finish on animation end, and isCooking.
            Player.instance.SetActionType(Common.ActionType.None);

            Player.instance.StopRotating();

            m_Engine.m_Rigidbody.useGravity = true;
            m_Engine.SetKinematic(false);
            m_FinishOnAnimationEnd = true;
            Player.instance.isCooking = false;
            base.OnExitAbility();

            // Runs after the base exit, so a damage taken during the action becomes a Damaged
            // action. TryEnterAbility then accepts it as a new entry.
            if (isPlayerDamaged)
            {
                isPlayerDamaged = false;
                Player.instance.SetActionType(Common.ActionType.Damaged);
            }
        }

        /// <summary>
        /// Called on damage. It only sets the flag, and the current stage reacts to it on its next
        /// check.
        /// </summary>
        public void OnPlayerDamaged()
        {
            isPlayerDamaged = true;
        }

        /// <summary>
        /// Enabling the component clears any pending action type, so the ability does not start
        /// straight away on enable.
        /// </summary>
        protected override void OnEnable()
        {
            Player.instance.SetActionType(Common.ActionType.None);
        }
    }
}
