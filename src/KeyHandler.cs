/*
 * Reads input each frame from the shared InputListener singleton and sends each button to
 * whichever panel or player action is active, using ordered chains of visibility checks on other
 * singletons. Update first treats the menu and back buttons as a stack that closes one panel per
 * press. It then blocks gameplay while the menu is open. Only when the player is alive and time is
 * running does it handle movement-driven map moves, shoulder buttons, aim, attack, jump and roll,
 * interaction, inventory, skeleton mode, map, UI confirm and side buttons, scrolling, number keys
 * and editor cheats. GetInputs turns the raw move vector into a camera-relative direction in
 * RelativeInput for other scripts to read. The static instance is assigned in OnEnable, so it can
 * only be reached after this component has been enabled.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class KeyHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable, so it points to whichever KeyHandler was enabled last.
    /// </summary>
    public static KeyHandler instance;
    /// <summary>
    /// Camera-relative movement direction written by GetInputs. It keeps its previous value on
    /// frames where neither the camera controller nor the fly cam supplies a direction, and on
    /// frames where the player is dead.
    /// </summary>
    [HideInInspector] public Vector3 RelativeInput;
    /// <summary>
    /// Raw move input for the current frame, or zero while the player's movement lock is on.
    /// </summary>
    [HideInInspector] public Vector3 Move;

    // VAR
    private Vector3 camForward;
    /// <summary>
    /// Copied from the listener's move vector at the end of every Update frame in which time scale
    /// is above zero.
    /// </summary>
    private Vector3 lastMove;
    /// <summary>
    /// Flipped by the editor-only F11 key; while it is true inside the editor, the scroll handling
    /// in Update is skipped.
    /// </summary>
    private bool isDebuging = false;

    /// <summary>
    /// Besides registering the singleton, it subscribes a lambda to the Input System's
    /// device-change event, which forwards each change to OnDeviceChange so a disconnected device
    /// opens the menu.
    /// </summary>
    private void OnEnable()
    {
        instance = this;
        InputSystem.onDeviceChange += (device, change) => OnDeviceChange(device, change);
    }
    private void Update()
    {
        // Nothing below runs while photo mode is visible, including the back-button chain.
        if (PhotoModeManager.instance.IsVisible()) return;

        // The back and menu handling runs only after the game has loaded. Before that, control
        // falls straight to the MenuHUD check below.
        if (GameManager.instance.isLoaded)
        {
            // The order of this chain is the closing priority. Each press acts on the first
            // visible panel only and then returns, so stacked panels close one press at a time.
            // For example, if both the storage box and the world map are open, the first press
            // hides the storage box and the second hides the map.
            if (InputListener.instance.menuButton.IsPressedDown || InputListener.instance.uiBackButton.IsPressedDown)
            {
                if (ViewBag.instance.IsVisible())
                {
                    ViewBag.instance.HidePanel();
                    return;
                }
                if (PhotoModeManager.instance.IsVisible())
                {
                    PhotoModeManager.instance.HidePanel();
                    return;
                }
                if (RepairPointManager.instance.IsVisible())
                {
                    RepairPointManager.instance.HidePanel();
                    return;
                }
                if (BuildingManager.instance.IsVisible())
                {
                    BuildingManager.instance.ExitButton_onClick();
                    return;
                }
                if (BuildingPlacer.instance.IsVisible())
                {
                    BuildingPlacer.instance.CancelBuilding();
                    return;
                }
                // An active craft is stopped before the crafting panel is hidden. The first press
                // stops crafting, and a later press, once isCrafting is false, hides the panel.
                if (Player.instance.isCrafting)
                {
                    CraftingManager.instance.Stop();
                    return;
                }
                if (CraftingManager.instance.IsVisible() && !Player.instance.isCrafting)
                {
                    CraftingManager.instance.HidePanel();
                    return;
                }
                if (PanelsManager.instance.IsVisible())
                {
                    PanelsManager.instance.HidePanels();
                    return;
                }
                if (QuestDetailManager.instance.IsVisible())
                {
                    QuestDetailManager.instance.HidePanel();
                    return;
                }
                if (QuestListManager.instance.IsVisible())
                {
                    QuestListManager.instance.HidePanel();
                    return;
                }
                if (TradeManager.instance.IsVisible())
                {
                    TradeManager.instance.HidePanel();
                    return;
                }
                if (StorageBoxManager.instance.IsVisible())
                {
                    StorageBoxManager.instance.HidePanel();
                    return;
                }
                // For the unlocking panel, backing out calls Lose instead of just hiding it.
                if (UnlockingManager.instance.IsVisible())
                {
                    UnlockingManager.instance.Lose();
                    return;
                }
                if (EndOfEarlyAccessMsg.instance.IsVisible())
                {
                    EndOfEarlyAccessMsg.instance.HidePanel();
                    return;
                }
                if (WorldMapManager.instance.IsVisible())
                {
                    WorldMapManager.instance.HidePanel();
                    return;
                }
                if (SubInventoryManager.instance.IsVisible())
                {
                    SubInventoryManager.instance.HidePanel();
                    return;
                }
                if (ShipPanelsManager.instance.IsVisible())
                {
                    ShipPanelsManager.instance.HidePanel();
                    return;
                }
                if (CCManager.instance.IsVisible())
                {
                    CCManager.instance.HidePanel();
                    return;
                }
                if (EndOfDemoMsg.instance.IsVisible())
                {
                    EndOfDemoMsg.instance.ClosePanel();
                    return;
                }
                // This is reached only when none of the panels above is visible. It steps back
                // inside an open menu, or otherwise opens the menu.
                if (MenuHUD.instance.IsVisible())
                {
                    MenuHUD.instance.BackButton();
                    return;
                }
                else
                {
                    // With a gamepad, the UI back button alone does not open the menu when nothing
                    // is open. Only the menu button, or a non-gamepad back press, opens it.
                    if (InputListener.instance.uiBackButton.IsPressedDown && InputListener.instance.inputMode.Equals(Common.InputMode.Gamepad))
                    {
                        return;
                    }
                    MenuHUD.instance.ShowMenu();
                    return;
                }
            }
        }
        // This is reached when the game is not loaded or no menu/back press was handled above.
        // While the menu is visible, only the UI back button is handled, and all gameplay input
        // below is skipped.
        if (MenuHUD.instance.IsVisible())
        {
            if (InputListener.instance.uiBackButton.IsPressedDown)
            {
                MenuHUD.instance.BackButton();
            }
            return;
        }
        // Once photo mode is shown, the early return at the top of Update stops all handling here
        // from the next frame.
        if (InputListener.instance.photoModeButton.IsPressedDown && !PhotoModeManager.instance.IsVisible())
        {
            PhotoModeManager.instance.ShowPanel();
        }

        // While the cursor is visible, the camera lock, and for gamepads the movement lock, is
        // requested again with 0.25f on every frame.
        if (CursorController.instance.IsVisible())
        {
            CameraController.instance.LockCamera(0.25f);

            if (InputListener.instance.inputMode.Equals(Common.InputMode.Gamepad))
            {
                Player.instance.LockMovement(0.25f);
            }
        }
        // A dead player gets no further input, and GetInputs is not called, so Move and
        // RelativeInput keep their last values.
        if (Player.instance.isDead) return;

        // This runs before the time-scale check, so Move and RelativeInput are still refreshed
        // while the game is paused.
        GetInputs();

        // All gameplay buttons below are ignored when Time.timeScale is zero.
        if (Time.timeScale > 0)
        {
            #region WORLD MAP MOVE

            // The thresholds apply to the normalized vector, so stick magnitude does not matter,
            // only direction. Input (1, 0.3) normalizes to about (0.958, 0.287) and sends only
            // Right. A diagonal (0.7, 0.7) normalizes to about (0.707, 0.707), so both Up and
            // Right are sent in the same frame. The map is moved on every frame the direction is
            // held.
            if (InputListener.instance.Move.normalized.y > 0.5f) 
            {
                if (WorldMapManager.instance.IsVisible())
                    WorldMapManager.instance.Move(Common.DirectionWay.Up);
            }
            else if (InputListener.instance.Move.normalized.y < -0.5f)
            {
                if (WorldMapManager.instance.IsVisible())
                    WorldMapManager.instance.Move(Common.DirectionWay.Down);
            }
            if (InputListener.instance.Move.normalized.x > 0.5f)
            {
                if (WorldMapManager.instance.IsVisible())
                    WorldMapManager.instance.Move(Common.DirectionWay.Right);
            }
            else if (InputListener.instance.Move.normalized.x < -0.5f)
            {
                if (WorldMapManager.instance.IsVisible())
                    WorldMapManager.instance.Move(Common.DirectionWay.Left);
            }
            #endregion

            #region RIGHT - LEFT BUTTONs

            #region RIGHT 
            // Holding the button (IsPressing) drives continuous actions such as building rotation
            // and character rotation on every held frame. Panel switching and slot changes also
            // check IsPressedDown so they fire once per press. The priority is panels, then
            // building placer, then CC, then hotbar slot.
            if (InputListener.instance.rightSwitchButton.IsPressing)
            {
                if (PanelsManager.instance.IsVisible())
                {
                    if (InputListener.instance.rightSwitchButton.IsPressedDown)
                    {
                        PanelsManager.instance.ShowNextPanel();
                    }
                }
                else
                {
                    if (BuildingPlacer.instance.IsVisible())
                    {
                        // The value 50f is passed on every held frame; the mouse wheel below
                        // passes 500 per scroll step instead.
                        BuildingPlacer.instance.RotateBuilding(1, 50f);
                    }
                    else
                    {
                        if (CCManager.instance.IsVisible())
                        {
                            CCManager.instance.RotatePlayer(1);
                        }
                        else
                        {
                            if (InputListener.instance.rightSwitchButton.IsPressedDown)
                            {
                                // This flag is set for shoulder-button and mouse-wheel slot
                                // changes, but not for the number keys below.
                                PlayerData.instance.HasBeenChangedSlot = true;
                                Player.instance.ChangeSlot(Player.instance.selectedSlotIndex + 1);
                            }
                        }
                    }
                }
            }
            #endregion

            #region LEFT
            // This mirrors the right-switch block with a direction of -1 and the previous panel or
            // slot.
            if (InputListener.instance.leftSwitchButton.IsPressing)
            {
                if (PanelsManager.instance.IsVisible())
                {
                    if (InputListener.instance.leftSwitchButton.IsPressedDown)
                    {
                        PanelsManager.instance.ShowPreviousPanel();
                    }
                }
                else
                {
                    if (BuildingPlacer.instance.IsVisible())
                    {
                        BuildingPlacer.instance.RotateBuilding(-1, 50f);
                    }
                    else
                    {
                        if (CCManager.instance.IsVisible())
                        {
                            CCManager.instance.RotatePlayer(-1);
                        }
                        else
                        {

                            if (InputListener.instance.leftSwitchButton.IsPressedDown)
                            {
                                PlayerData.instance.HasBeenChangedSlot = true;
                                Player.instance.ChangeSlot(Player.instance.selectedSlotIndex - 1);
                            }
                        }
                    }
                }
            }
            #endregion
            #endregion

            #region AIM
            // Aiming applies only when holding a spear, sword or gun, or when driving a ship or
            // cannon. If any of the listed panels or the cursor is visible, the empty branch
            // leaves all aiming flags at their previous values instead of clearing them.
            if (InputListener.instance.aimButton.IsPressing)
            {
                if (Player.instance.isHoldingSpear || Player.instance.isHoldingSword || Player.instance.isHoldingGun || Player.instance.drivingVehicleType.Equals(Common.VehicleType.Ship) || Player.instance.drivingVehicleType.Equals(Common.VehicleType.Cannon))
                {
                    if (PanelsManager.instance.IsVisible() || RepairPointManager.instance.IsVisible() || BuildingManager.instance.IsVisible() || BuildingPlacer.instance.IsVisible() || StorageBoxManager.instance.IsVisible() || TradeManager.instance.IsVisible() || ShipPanelsManager.instance.IsVisible() || QuestDetailManager.instance.IsVisible() || ViewBag.instance.IsVisible() || CursorController.instance.IsVisible())
                    {

                    }
                    else
                    {
                        // The curse-limit warning is shown once per press, not on every held
                        // frame.
                        if (InputListener.instance.aimButton.IsPressedDown)
                        {
                            if (!SkillTreePanelManager.instance.CheckCurseLimitForAttack())
                            {
                                SubTitleManager.instance.Show(Common.Keyword.CurseLimitWarning, true);
                            }
                        }
                        // Weapon aim flags are only set to true here while the curse-limit check
                        // passes. If the check fails, they are left unchanged in this branch.
                        if (SkillTreePanelManager.instance.CheckCurseLimitForAttack())
                        {
                            // Only one weapon flag is set, in the priority spear, then sword, then
                            // gun.
                            if (Player.instance.isHoldingSpear)
                            {
                                Player.instance.isSpearAiming = true;
                            }
                            else if (Player.instance.isHoldingSword)
                            {
                                Player.instance.isPressingFocusForSword = true;
                            }
                            else if (Player.instance.isHoldingGun)
                            {
                                Player.instance.isGunAiming = true;
                            }
                        }
                        // Vehicle aiming does not depend on the curse-limit check.
                        if (Player.instance.drivingVehicleType.Equals(Common.VehicleType.Ship))
                        {
                            Player.instance.isShipAiming = true;
                        }
                        else if (Player.instance.drivingVehicleType.Equals(Common.VehicleType.Cannon))
                        {
                            Player.instance.isCannonAiming = true;
                        }
                    }
                }
                else
                {
                    // Holding aim with no aimable weapon or vehicle clears all five aiming flags.
                    Player.instance.isGunAiming = false;
                    Player.instance.isSpearAiming = false;
                    Player.instance.isPressingFocusForSword = false;
                    Player.instance.isShipAiming = false;
                    Player.instance.isCannonAiming = false;
                }
            }
            else
            {
                // Releasing aim clears all five aiming flags on every frame.
                Player.instance.isGunAiming = false;
                Player.instance.isSpearAiming = false;
                Player.instance.isPressingFocusForSword = false;
                Player.instance.isShipAiming = false;
                Player.instance.isCannonAiming = false;
            }

            // In Toggle focus mode, each aim press also flips the sword focus state. This sits
            // outside the panel checks above, so it runs even while a listed panel or the cursor
            // is visible.
            if (InputListener.instance.aimButton.IsPressedDown && Player.instance.isHoldingSword)
            {
                if (SettingsManager.instance.gameSetting.focusLockingType.Equals(Common.FocusLockType.Toggle))
                {
                    Player.instance.ToggleSwordFocusState();
                }
            }
            #endregion

            #region ATTACK
            // Attack is only handled here for food, water, the fishing rod and the shovel.
            // IsValidForInteractionInfo rejects the press when the interaction pointer is
            // currently showing an Attack prompt.
            if (InputListener.instance.attackButton.IsPressedDown)
            {
                if (IsValidForInteractionInfo(Common.Buttons.Attack))
                {
                    if (!CursorController.instance.IsVisible())
                    {
                        // Eating is skipped while already eating or swimming, or when the
                        // interaction pointer's CheckInfoButton reports the Gameplay Attack
                        // action. In that case the chain falls through to the rod and shovel
                        // checks.
                        if (Player.instance.selectedItem.ItemType.Equals(Common.ItemType.Food) && !Player.instance.isEating && !Player.instance.isSwimming && !InteractionPointer.instace.CheckInfoButton(InputListener.instance.inputActions.Gameplay.Attack, true))
                        {
                            PlayerForGame.instance.Eat();
                        }
                        else if (Player.instance.selectedItem.ItemType.Equals(Common.ItemType.Water) && !Player.instance.isDrinking && !InteractionPointer.instace.CheckInfoButton(InputListener.instance.inputActions.Gameplay.Attack, true))
                        {
                            PlayerForGame.instance.Drink();
                        }
                        else if (Player.instance.selectedItem.Id.Equals(Common.ItemId.FishingRod))
                        {
                            // The static rod reference can be null, and fishing starts only when
                            // CanFishNow allows it.
                            if (FishingRod.instace != null)
                            {
                                if (FishingRod.instace.CanFishNow())
                                {
                                    FishingRod.instace.StartFishing();
                                }
                            }
                        }
                        else
                        {
                            // The shovel sets the Digging action only when not swimming and not
                            // already digging, so repeated presses do not re-set it.
                            if (!Player.instance.isSwimming)
                            {
                                if (Player.instance.selectedItem.Id.Equals(Common.ItemId.Shovel))
                                {
                                    if (!Player.instance.actionType.Equals(Common.ActionType.Digging))
                                    {
                                        Player.instance.SetActionType(Common.ActionType.Digging);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            #endregion

            #region PANELS
            // The panels button is ignored while the map button is held. Otherwise it toggles the
            // panels, opening them with PanelType.None.
            if (InputListener.instance.panelsButton.IsPressedDown && !InputListener.instance.mapButton.IsPressing)
            {
                if (PanelsManager.instance.IsVisible())
                {
                    PanelsManager.instance.HidePanels();
                }
                else
                {
                    PanelsManager.instance.ShowPanel(Common.PanelType.None);
                }
            }
            #endregion

            #region JUMP
            // On each jump press the button is locked first. It is unlocked only when none of the
            // listed panels is visible, the pointer is not showing an Interaction prompt,
            // MenuHUD.justPressedInteraction is false, and the repair point panel is hidden.
            if (InputListener.instance.jumpButton.IsPressing)
            {
                if (InputListener.instance.jumpButton.IsPressedDown)
                {
                    InputListener.instance.jumpButton.IsLocked = true;
                    if (!PanelsManager.instance.IsVisible() && !UnlockingManager.instance.IsVisible() && !QuestDetailManager.instance.IsVisible() && !BuildingPlacer.instance.IsVisible() && !BuildingManager.instance.IsVisible())
                    {
                        // The empty branch is how an Interaction prompt keeps the jump press
                        // locked.
                        if (InteractionPointer.instace.IsInfoVisible() && InteractionPointer.instace.GetInfo().Button.Equals(Common.Buttons.Interaction))
                        {
                            
                        }
                        else
                        {
                            if (!MenuHUD.instance.justPressedInteraction && !RepairPointManager.instance.IsVisible())
                            {
                                InputListener.instance.jumpButton.IsLocked = false;
                            }
                        }
                    }
                }

                // While underwater, holding jump calls SwimUpDown(true) on every frame, whatever
                // the lock state.
                if (Player.instance.isUnderwater)
                {
                    Player.instance.swimAbility.SwimUpDown(true);
                }
            }
            // Holding roll underwater calls SwimUpDown(false) on every frame. On the press itself,
            // the roll button is locked, and the first matching case is chosen: destroy in the
            // building manager, loot all in the view bag, or unlock the button when no blocking
            // panel or loading bar is visible.
            if (InputListener.instance.rollButton.IsPressing)
            {
                if (Player.instance.isUnderwater)
                {
                    Player.instance.swimAbility.SwimUpDown(false);
                }

                if (InputListener.instance.rollButton.IsPressedDown)
                {
                    InputListener.instance.rollButton.IsLocked = true;
                    if (BuildingManager.instance.IsVisible())
                    {
                        BuildingManager.instance.DestroyButton_onClick();
                    }
                    else if (ViewBag.instance.IsVisible())
                    {
                        ViewBag.instance.LootAll();
                    }
                    else if (!PanelsManager.instance.IsVisible() && !BuildingPlacer.instance.IsVisible() && !BuildingManager.instance.IsVisible() && !RepairPointManager.instance.IsVisible() && !GameLoadingBar.instance.IsVisible())
                    {
                        InputListener.instance.rollButton.IsLocked = false;

                        // The roll button is unlocked before Lose is called, so the press both
                        // ends the unlocking attempt and stays available.
                        if (UnlockingManager.instance.IsVisible())
                        {
                            UnlockingManager.instance.Lose();
                        }
                    }
                }
            }
            #endregion

            #region INTERACTION
            // Interaction is only handled when the pointer is not showing an Interaction prompt.
            // The priority is build, then repair, then placing an item for building.
            if (InputListener.instance.interactionButton.IsPressedDown)
            {
                if (IsValidForInteractionInfo(Common.Buttons.Interaction))
                {
                    if (BuildingManager.instance.IsVisible())
                    {
                        BuildingManager.instance.Build();
                    }
                    else if (RepairPointManager.instance.IsVisible())
                    {
                        RepairPointManager.instance.Repair();
                    }
                    else if (BuildingPlacer.instance.IsVisible())
                    {
                        BuildingPlacer.instance.PutItemHereToBuild();
                    }
                }
            }
            #endregion

            #region SECONDARY INTERACTION
            // Like attack, this is skipped while the interaction pointer shows a
            // SecondaryInteraction prompt.
            if (InputListener.instance.secondaryButton.IsPressedDown)
            {
                if (IsValidForInteractionInfo(Common.Buttons.SecondaryInteraction))
                {
                    if (!CursorController.instance.IsVisible())
                    {
                        // Surrendering needs the cursor hidden and isSurrendingAvaible set;
                        // otherwise the button drops the selected item.
                        if (Player.instance.isSurrendingAvaible)
                        {
                            PlayerForGame.instance.Arrested();
                        }
                        else
                        {
                            Player.instance.DropSelectedItem();
                        }
                    }
                }
            }
            #endregion

            #region INVENTORY
            // The inventory button toggles the sub-inventory panel on each press.
            if (InputListener.instance.inventoryButton.IsPressedDown)
            {
                if (SubInventoryManager.instance.IsVisible())
                {
                    SubInventoryManager.instance.HidePanel();
                }
                else
                {
                    SubInventoryManager.instance.ShowPanel();
                }
            }
            #endregion

            #region SKELETON MODE
            // Skeleton mode needs the FullTransformationControl skill. Each press toggles bone
            // mode and records the manual transformation flag in both directions.
            if (InputListener.instance.skeletonModeButton.IsPressedDown && SkillTreePanelManager.instance.IsSkillActive(Common.SkillId.FullTransformationControl))
            {
                if (Player.instance.isBoneModeActive)
                {
                    Player.instance.boneMode.StopNow();
                }
                else
                {
                    Player.instance.boneMode.StartNow(true);
                }

                PlayerData.instance.HasBeenUsedManuelTransformation = true;
            }
            // The death trick needs the DeathTrick skill and works only while bone mode is active.
            // Otherwise a subtitle says it can't be done.
            if (InputListener.instance.deathTrickButton.IsPressedDown && SkillTreePanelManager.instance.IsSkillActive(Common.SkillId.DeathTrick))
            {
                if (Player.instance.isBoneModeActive)
                {
                    Player.instance.DeadTrick();
                }
                else
                {
                    SubTitleManager.instance.Show(Common.Keyword.ICantDoThatRightNow, true);
                }
            }
            #endregion

            #region MAP
            // The map button toggles the world map, opening it with TreasureMapId.None.
            if (InputListener.instance.mapButton.IsPressedDown)
            {
                if (WorldMapManager.instance.IsVisible())
                {
                    WorldMapManager.instance.HidePanel();
                }
                else
                {
                    WorldMapManager.instance.ShowPanel(Common.TreasureMapId.None);
                }
            }
            #endregion

            #region UI A - B BUTTON
            // While the cursor is visible, a main-button press goes to the first visible panel in
            // this order with the argument false. The side button below reaches mostly the same
            // panels with true.
            if (CursorController.instance.IsVisible())
            {
                if (InputListener.instance.uiMainButton.IsPressedDown)
                {
                    if (CraftingManager.instance.IsVisible())
                    {
                        CraftingManager.instance.CraftItem(false);
                    }
                    else if (SubInventoryManager.instance.IsVisible())
                    {
                        SubInventoryManager.instance.DragAndDrop(false);
                    }
                    else if (StorageBoxManager.instance.IsVisible())
                    {
                        StorageBoxManager.instance.Transfer(false);
                    }
                    else if (TradeManager.instance.IsVisible())
                    {
                        TradeManager.instance.Trade(false);
                    }
                    else if (ShipTradeManager.instance.IsVisible())
                    {
                        ShipTradeManager.instance.Trade(false);
                    }
                    else if (ViewBag.instance.IsVisible())
                    {
                        ViewBag.instance.Take(false);
                    }
                    else if (QuestListManager.instance.IsVisible())
                    {
                        QuestListManager.instance.TrackTheQuest();
                    }
                    else if (SkillTreePanelManager.instance.IsVisible())
                    {
                        SkillTreePanelManager.instance.UsePoint();
                    }
                    else if (ShipUpgradePanel.instance.IsVisible())
                    {
                        ShipUpgradePanel.instance.TryUpgrade();
                    }
                }
                else if (InputListener.instance.uiMainButton.IsPressedUp)
                {
                    // Releasing the main button calls DragAndDrop(true), pairing with the
                    // DragAndDrop(false) made on the press.
                    if (SubInventoryManager.instance.IsVisible())
                    {
                        SubInventoryManager.instance.DragAndDrop(true);
                    }
                }

                // In the sub-inventory the side button moves the slot to the other side, and in
                // the quest list it cancels the tracked quest, instead of passing true.
                if (InputListener.instance.uiSideButton.IsPressedDown)
                {
                    if (CraftingManager.instance.IsVisible())
                    {
                        CraftingManager.instance.CraftItem(true);
                    }
                    else if (SubInventoryManager.instance.IsVisible())
                    {
                        SubInventoryManager.instance.MoveSlotToOtherSide();
                    }
                    else if (StorageBoxManager.instance.IsVisible())
                    {
                        StorageBoxManager.instance.Transfer(true);
                    }
                    else if (TradeManager.instance.IsVisible())
                    {
                        TradeManager.instance.Trade(true);
                    }
                    else if (ShipTradeManager.instance.IsVisible())
                    {
                        ShipTradeManager.instance.Trade(true);
                    }
                    else if (ViewBag.instance.IsVisible())
                    {
                        ViewBag.instance.Take(true);
                    }
                    else if (QuestListManager.instance.IsVisible())
                    {
                        QuestListManager.instance.CancelTheQuest();
                    }
                }
            }
            else
            {
                // Without a visible cursor, the main button is only used to attempt an unlock.
                if (InputListener.instance.uiMainButton.IsPressedDown)
                {
                    if (UnlockingManager.instance.IsVisible())
                    {
                        UnlockingManager.instance.Attempt();
                    }
                }
            }

            #endregion

            #region MOUSE - KEYBOARD
            // This is skipped only inside the editor after F11 has switched isDebuging on.
            if (!(Application.isEditor && isDebuging))
            {
                // Virtual scroll zooms the map by +1 or -1. The mouse wheel below uses the
                // opposite sign and a larger step: a positive wheel value zooms by -3.5 and
                // rotates a building by -1.
                if (InputListener.instance.VirtualScroll > 0f)
                {
                    if (WorldMapManager.instance.IsVisible())
                    {
                        WorldMapManager.instance.Zoom(1f);
                    }
                }
                else if (InputListener.instance.VirtualScroll < 0f)
                {
                    if (WorldMapManager.instance.IsVisible())
                    {
                        WorldMapManager.instance.Zoom(-1f);
                    }
                }

                if (InputListener.instance.MouseScroll > 0f)
                {
                    if (BuildingPlacer.instance.IsVisible())
                    {
                        BuildingPlacer.instance.RotateBuilding(-1, 500);
                    }
                    else
                    {
                        if (WorldMapManager.instance.IsVisible())
                        {
                            WorldMapManager.instance.Zoom(-3.5f);
                        }
                        else
                        {
                            // When no building or map is shown, a positive wheel value selects the
                            // previous slot and a negative one the next slot.
                            PlayerData.instance.HasBeenChangedSlot = true;
                            Player.instance.ChangeSlot(Player.instance.selectedSlotIndex - 1);
                        }
                    }
                }
                else if (InputListener.instance.MouseScroll < 0f)
                {
                    if (BuildingPlacer.instance.IsVisible())
                    {
                        BuildingPlacer.instance.RotateBuilding(1, 500);
                    }
                    else
                    {
                        if (WorldMapManager.instance.IsVisible())
                        {
                            WorldMapManager.instance.Zoom(3.5f);
                        }
                        else
                        {
                            PlayerData.instance.HasBeenChangedSlot = true;
                            Player.instance.ChangeSlot(Player.instance.selectedSlotIndex + 1);
                        }
                    }
                }
            }

            // The number keys use the legacy Input class on key release and pass slot numbers 1 to
            // 8 directly. Because of the else-if chain, only the first released key is handled per
            // frame. The legacy calls work only when the project's active input handling includes
            // the old input system.
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                Player.instance.ChangeSlot(1);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                Player.instance.ChangeSlot(2);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                Player.instance.ChangeSlot(3);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha4))
            {
                Player.instance.ChangeSlot(4);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha5))
            {
                Player.instance.ChangeSlot(5);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha6))
            {
                Player.instance.ChangeSlot(6);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha7))
            {
                Player.instance.ChangeSlot(7);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha8))
            {
                Player.instance.ChangeSlot(8);
            }

            // L opens the quest log panel, or hides all panels if the quest list is already
            // visible.
            if (Input.GetKeyUp(KeyCode.L))
            {
                if (QuestListManager.instance.IsVisible())
                {
                    PanelsManager.instance.HidePanels();
                }
                else
                {
                    PanelsManager.instance.ShowPanel(Common.PanelType.QuestLog);
                    PanelsManager.instance.ShowPanel(Common.PanelType.QuestLog);
                }
            }
            #endregion

            #region CHEATS

            // Editor-only shortcuts, active while LeftControl is held. Insert acts on the first
            // visible panel in this order, Home refills stats, PageUp saves, PageDown reloads the
            // last save with no penalty, and keypad plus/minus change the hour.
            if (Application.isEditor && Input.GetKey(KeyCode.LeftControl))
            {
                #region LEFT CONTROL + INSERT - HOME - PAGE UP - PAGE DOWN
                if (Input.GetKeyUp(KeyCode.Insert))
                {
                    if (CraftingManager.instance.IsVisible())
                    {
                        CraftingManager.instance._CheatCraftItem();
                    }
                    else if (TradeManager.instance.IsVisible())
                    {
                        // Trade and ship trade both add 250 gold per Insert release.
                        PlayerData.instance.Gold += 250;
                    }
                    else if (ShipTradeManager.instance.IsVisible())
                    {
                        PlayerData.instance.Gold += 250;
                    }
                    else if (PanelsManager.instance.IsVisible())
                    {
                        SkillTreePanelManager.instance._CheatAddRemoveSkills();
                    }
                    else if (BuildingManager.instance.IsVisible())
                    {
                        BuildingManager.instance._CheatAddAllRequirementItems();
                    }
                    else if (RepairPointManager.instance.IsVisible())
                    {
                        RepairPointManager.instance._CheatAddAllRequirementItems();
                    }
                    else if (ShipUpgradePanel.instance.IsVisible())
                    {
                        ShipUpgradePanel.instance._CheatAddAllRequirementItems();
                    }
                }
                else if (Input.GetKeyUp(KeyCode.Home))
                {
                    // Home sets health, thirst and hunger each to 100.
                    PlayerData.instance.SetHealth(100);
                    PlayerData.instance.SetThirst(100);
                    PlayerData.instance.SetHunger(100);
                }
                else if (Input.GetKeyUp(KeyCode.PageUp))
                {
                    GameManager.instance.SaveAll(false);
                }
                else if (Input.GetKeyUp(KeyCode.PageDown))
                {
                    GameManager.instance.LoadLastSavedScene(Common.PenaltyType.None);
                }
                #endregion

                #region LEFT CONTROL + KEYPAD PLUS - KEYPAD MINUS
                else if (Input.GetKeyUp(KeyCode.KeypadPlus))
                {
                    // Each release changes HourOfDay by exactly one; any range handling is left to
                    // TimeManager.
                    TimeManager.instance.HourOfDay += 1;
                }
                else if (Input.GetKeyUp(KeyCode.KeypadMinus))
                {
                    TimeManager.instance.HourOfDay -= 1;
                }
                #endregion

                #region LEFT CONTROL + F12
                // This is a separate if, not part of the else-if chain, so it can fire in the same
                // frame as another Ctrl shortcut. Entering fly cam disables the CameraController
                // on the fly cam's object before activating it, hides the canvas and sets UI
                // volume to 0. Leaving reverses this and sets UI volume to 5, not to its earlier
                // value.
                if (Input.GetKeyUp(KeyCode.F12))
                {
                    if (FlyCam.instance.IsActive())
                    {
                        FlyCam.instance.SetState(false);
                        FlyCam.instance.transform.GetComponent<CameraController>().enabled = true;
                        GameCanvasManager.instance.SetVisible(true);
                        SettingsManager.instance.gameSetting.uiVolume = 5;
                        SettingsManager.instance.UpdateUiVolume();
                    }
                    else
                    {
                        FlyCam.instance.transform.GetComponent<CameraController>().enabled = false;
                        FlyCam.instance.SetState(true);
                        GameCanvasManager.instance.SetVisible(false);
                        SettingsManager.instance.gameSetting.uiVolume = 0;
                        SettingsManager.instance.UpdateUiVolume();
                    }
                }
                #endregion
            }

            // F11 toggles the camera controller's working state and shows the cursor whenever the
            // camera stops. The developer console visibility follows the camera state, and
            // isDebuging flips so the scroll handling above is turned off or on.
            if (Application.isEditor && Input.GetKeyUp(KeyCode.F11))
            {
                CameraController.instance.SetIsWorking(!CameraController.instance.IsWorking());
                CursorController.instance.SetVisible(!CameraController.instance.IsWorking());
                Debug.developerConsoleVisible = CameraController.instance.IsWorking();
                isDebuging = !isDebuging;
            }
            // Requiring LeftControl to be up keeps these keys apart from the hour shortcuts above.
            // Game speed moves in steps of 1 within 1 to 5. For example, 5 + 1 = 6 clamps to 5,
            // and 1 - 1 = 0 clamps to 1.
            if (Application.isEditor && Input.GetKey(KeyCode.LeftShift))
            {
                if (!Input.GetKey(KeyCode.LeftControl))
                {
                    if (Input.GetKeyUp(KeyCode.KeypadPlus))
                    {
                        TimeManager.instance.SetGameSpeed(Mathf.Clamp(Time.timeScale + 1f, 1, 5));
                    }
                    else if (Input.GetKeyUp(KeyCode.KeypadMinus))
                    {
                        TimeManager.instance.SetGameSpeed(Mathf.Clamp(Time.timeScale - 1f, 1, 5));
                    }
                }
            }
            // F10 and F8 have no editor check, so they also work in builds. F10 toggles the stats
            // object, and F8 toggles the whole game canvas.
            if (Input.GetKeyUp(KeyCode.F10))
            {
                GameCanvasManager.instance.stats.SetActive(!GameCanvasManager.instance.stats.activeSelf);
            }
            if (Input.GetKeyUp(KeyCode.F8))
            {
                GameCanvasManager.instance.SetVisible(!GameCanvasManager.instance.IsVisible());
            }
            #endregion

            lastMove = InputListener.instance.Move;
        }
    }
    /// <summary>
    /// Forward input (Move.y) follows the camera's forward vector flattened onto the ground, and
    /// sideways input (Move.x) follows the camera's right vector unflattened. For example, a camera
    /// forward of (0, -0.6, 0.8) scales to (0, 0, 0.8) and normalizes to (0, 0, 1). If the camera
    /// looks straight down, the scaled vector is zero, normalized stays zero, and forward input
    /// adds nothing.
    /// </summary>
    public void GetInputs()
    {
        if (!Player.instance.GetMovementLock())
        {
            Move = InputListener.instance.Move;
        }
        else
        {
            Move = Vector3.zero;
        }
        // When the camera controller is disabled and the fly cam is not active, RelativeInput is
        // not written and keeps its previous value.
        if (CameraController.instance != null)
        {
            if (CameraController.instance.enabled == true)
            {
                camForward = Vector3.Scale(CameraController.forward, new Vector3(1, 0, 1)).normalized;
                RelativeInput = Move.y * camForward + Move.x * CameraController.right;
            }
            else
            {
                if (FlyCam.instance.IsActive())
                {
                    // In fly-cam mode the direction comes from the main camera's transform instead
                    // of the CameraController's static forward and right.
                    camForward = Vector3.Scale(CameraController.main.transform.forward, new Vector3(1, 0, 1)).normalized;
                    RelativeInput = Move.y * camForward + Move.x * CameraController.main.transform.right;
                }
            }
        }
    }
    /// <summary>
    /// Only Disconnected is handled, for any device type, and it opens the menu. Every other device
    /// change is ignored.
    /// </summary>
    private void OnDeviceChange(InputDevice device, InputDeviceChange change)
    {
        switch (change)
        {
            case InputDeviceChange.Disconnected:
                MenuHUD.instance.ShowMenu();
                break;
        }
    }

    /// <summary>
    /// Returns true when no info is visible, the info is null, or its button differs from btn.
    /// Buttons are compared by their enum names. For example, if the pointer shows an Interaction
    /// prompt and btn is Attack, "Interaction" != "Attack" gives true, so the attack handling
    /// proceeds. IsInfoVisible is checked first, so GetInfo is not consulted while the info is
    /// hidden.
    /// </summary>
    bool IsValidForInteractionInfo(Common.Buttons btn)
    {
        return InteractionPointer.instace.IsInfoVisible().Equals(false) || InteractionPointer.instace.GetInfo() == null || InteractionPointer.instace.GetInfo().Button.ToString() != btn.ToString();
    }
}
