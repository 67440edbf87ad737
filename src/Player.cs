/*
 * Runs the player's per-frame behaviour. Once GameManager reports loaded, Update turns toward a
 * LookAt target, refreshes the cached transform and water and run flags, counts down the movement
 * and slot locks, and derives climbing and animator-driven flags; the camera's manual update runs
 * every frame the player is alive. Items reach the hands through CarryItem and leave them through
 * EmptyHand, go to the ground through DropSelectedItem and DropItemNow, and are collected by
 * Pickup followed by the Animator_Pickup animation event. Several actions are split in two: a
 * public method records intent with SetActionType and a field, and an Animator_ method does the
 * work when the animation reaches its event. Damage flows through GetDamaged, which scales the
 * amount by game mode and then either passes the hit reaction to the active ability or ends in
 * Dead.
 */
using Common;
using MelraTo.ThirdPersonSystem;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using Models;
using RootMotion.FinalIK;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
/// <summary>
///  Adres: Assets/_DevProject/Scripts/Player
///  Bu sınıf oyun içerisindeki oyuncunun tüm özelliklerini(can, iplik, açlık, yön, canlandırma ve diğer) kontrol eder. Game Manager içerisindeki yükleme gerçekleştiğinde kullanılabilir hale gelir. Aynı zamanda tüm diğer yetenek sınıfları burada çağrılır.
/// </summary>
/// <seealso cref="Player.Properties.cs"/>
public partial class Player : MonoBehaviour
{
    /// <summary>
    /// Registers the singleton, caches sibling components, then takes a first transform snapshot.
    /// CachePlayerPosition reads KeyHandler.instance and PlayerData.instance, so PlayerData has to
    /// be available before that call.
    /// </summary>
    private void OnEnable()
    {
        instance = this;

        // if game has been run by clicking editor's play button , then
        // PlayerData.instance is null because of the PlayerData object doesn't instantiated.
        if (PlayerData.instance == null && Application.isEditor)
        {
            PlayerData.Load();
        }


        itemBase = GetComponent<ItemBase>();
        animator = GetComponent<Animator>();
        fx = GetComponent<PlayerFx>();
        ik = GetComponent<FullBodyBipedIK>();
        swordAbility = GetComponent<SwordAbility>();
        swimAbility = GetComponent<SwimAbility>();
        ragdollManager = GetComponent<RagdollManager>();
        rb = GetComponent<Rigidbody>();
        tps = GetComponent<ThirdPersonSystem>();
        boneMode = GetComponent<PlayerBoneModeManager>();
        customizer = GetComponent<PlayerCustomizer>();
        CachePlayerPosition();
        ResetRotationUp();
    }
    void Update()
    {
        // Returning here also skips CameraController.ManualUpdate and the debug triggers. After
        // death, this component no longer updates the camera.
        if(isDead)
        {
            return;
        }

        if(GameManager.instance.isLoaded)
        {
            // LookingAt rotates the transform before CachePlayerPosition snapshots it, so the
            // snapshot holds this frame's rotation. UpdateLocks counts down before
            // UpdateInformationDatas mirrors the timers into isSlotLocked and isMovingLocked.
            LookingAt();
            CachePlayerPosition();
            UpdateLocks();
            CheckActiveAbility();
            UpdateInformationDatas();
        }
        // Runs every frame while the player is alive, even before the game is loaded.
        CameraController.instance.ManualUpdate();


        // Each debug flag is cleared before its call, so ticking it in the Inspector applies the
        // damage exactly once.
        if (debugGetDamaged)
        {
            debugGetDamaged = false;
            GetDamaged(10, true);
        }
        if (debugInstantDeath)
        {
            debugInstantDeath = false;
            GetDamaged(1000, true);
        }
    }
    private void FixedUpdate()
    {
        if(GameManager.instance.isLoaded)
        {
            UpdateTempParent();
        }
        
    }

    /// <summary>
    /// Counts parentTimeLeft down by the physics step. Only on the step where it drops below zero
    /// does it reparent under the active zone's island and clear isInOurRaft and isInOurShip. For
    /// example, SetParentTemp(raft, 0.5f, ...) with a 0.02 s step releases the player after about
    /// 25 steps, unless another SetParentTemp call restarts the timer first.
    /// </summary>
    void UpdateTempParent()
    {
        if (parentTimeLeft > 0)
        {
            parentTimeLeft -= Time.fixedDeltaTime;
            if (parentTimeLeft < 0)
            {
                parentTimeLeft = 0;
                transform.SetParent(ActiveZoneManager.islandManager.transform);
                isInOurRaft = false;
                isInOurShip = false;
            }
        }
    }

    /// <summary>
    /// Refreshes the animator-driven flags again during the animator pass, so they also match the
    /// states evaluated in that frame's animation update.
    /// </summary>
    private void OnAnimatorMove()
    {
        UpdateInformationDatas();
    }

    public void RefreshCustomizer()
    {
        customizer.Refresh();
    }

    #region Climbing

    /// <summary>
    /// Sets isClimbing from the type of ThirdPersonSystem's active ability. Any other ability, or
    /// none, clears it.
    /// </summary>
    void CheckActiveAbility()
    {
        if (tps.ActiveAbility is ClimbingAbility || tps.ActiveAbility is LadderAbility || tps.ActiveAbility is WallClimb || tps.ActiveAbility is WallRun)
        {
            isClimbing = true;
        }
        else
        {
            isClimbing = false;
        }
    }
    #endregion

    public void SetVisible(bool newState)
    {
        for (int i = 0; i < ModelsArray.Length; i++)
        {
            ModelsArray[i].SetActive(newState);
        }
    }

    #region ScareNpc
    /// <summary>
    /// NPCs on the Npc layer within alertRadius are sorted by type, and dead ones are skipped.
    /// Villagers other than NatureWoman that see the player start scaring. Every soldier or pirate
    /// is collected, whether or not it sees. If any of them saw the player, every collected soldier
    /// gets the player as its spotted target, so one witness alerts every armed NPC in range.
    /// </summary>
    public void ScareVilliagersAndNotifySoliders(bool isStealed = false)
    {
        _isPlayerSeen = false;
        _nearNpcsWithCombatAI = Helper.GetComponents<NpcCombatAI>(position, alertRadius,  LayerMask.GetMask("Npc"));
        _foundSoliders = new List<NpcCombatAI>();
        foreach (NpcCombatAI _npc in _nearNpcsWithCombatAI)
        {
            if (!_npc.behaviour.referances.itemBase.isDead)
            {
                switch (_npc.behaviour.NpcItem.Type)
                {
                    case NpcType.Villager:
                        if (_npc.behaviour.NpcId != NpcId.NatureWoman && _npc.IsTargetInVisual())
                        {
                            _isPlayerSeen = true;
                            _npc.behaviour.StartScaring();
                        }

                        break;
                    case NpcType.Soldier:
                    case NpcType.Pirate:
                        if (_npc.IsTargetInVisual())
                        {
                            _isPlayerSeen = true;
                        }
                        _foundSoliders.Add(_npc);
                        break;
                }
            }
        }

        if (_isPlayerSeen && _foundSoliders.Count > 0)
        {
            foreach (NpcCombatAI _npc in _foundSoliders)
            {
                _npc.SetTargetSpotted(itemBase);

                // With isStealed set and bone mode off, each soldier that itself sees the player
                // calls SetWanted. Several such soldiers call it several times.
                if (isStealed && _npc.IsTargetInVisual() && !isBoneModeActive)
                {
                    WantedManager.instance.SetWanted();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless isUnderwater is set. Only skeleton NPCs can see the player here. There
    /// is no NatureWoman exception and no wanted check.
    /// </summary>
    public void ScareUnderwaterVilliagersAndNotifySoliders()
    {
        if (isUnderwater.Equals(false))
        {
            return;
        }

        _isPlayerSeen = false;
        _nearNpcsWithCombatAI = Helper.GetComponents<NpcCombatAI>(position, alertRadius, LayerMask.GetMask("Npc"));
        _foundSoliders = new List<NpcCombatAI>();
        foreach (NpcCombatAI _npc in _nearNpcsWithCombatAI)
        {
            if (!_npc.behaviour.referances.itemBase.isDead)
            {
                switch (_npc.behaviour.NpcItem.Type)
                {
                    case NpcType.Villager:
                        if (_npc.behaviour.isSkeleton && _npc.IsTargetInVisual())
                        {
                            _isPlayerSeen = true;
                            _npc.behaviour.StartScaring();
                        }

                        break;
                    case NpcType.Soldier:
                    case NpcType.Pirate:
                        if ((_npc.behaviour.isSkeleton) && _npc.IsTargetInVisual())
                        {
                            _isPlayerSeen = true;
                        }
                        _foundSoliders.Add(_npc);
                        break;
                }
            }
        }

        if (_isPlayerSeen && _foundSoliders.Count > 0)
        {
            foreach (NpcCombatAI _npc in _foundSoliders)
            {
                _npc.SetTargetSpotted(itemBase);
            }
        }
    }
    #endregion

    /// <summary>
    /// Check player is available for crafting , building 
    /// </summary>
    public bool IsSuitableForCraftingOrBuilding(bool isCrafting)
    {
        // The parameter isCrafting hides the field of the same name, so the swimming test depends
        // on the caller's argument: swimming blocks crafting but not building. Any other listed
        // state, or an active ActionAbility, makes the answer false.
        if (isFalling || 
            isSpearAiming || 
            isGunAiming || 
            drivingVehicleType != VehicleType.None ||
            (isCrafting && isSwimming) || 
            isCombating || 
            isFishing || 
            isMoving || 
            isDead || 
            isDeadTricking || 
            isClimbing || 
            isEating || 
            isDrinking || 
            isBuildingPlacing ||
            tps.ActiveAbility is ActionAbility)
        {
            return false;
        }
        return true;
    }

    #region Parents

    /// <summary>
    /// The transform is reparented only while the player is not driving, but the timer and the raft
    /// or ship flag are set in every case. Each call restarts the countdown, so the parent is kept
    /// only while calls keep arriving within _parentTimeLeft seconds. Other ParentAreaType values
    /// set no flag.
    /// </summary>
    public void SetParentTemp(Transform parentObj, float _parentTimeLeft , ParentAreaType playerAreaType)
    {
        if (drivingVehicleType.Equals(VehicleType.None))
            transform.SetParent(parentObj);

        parentTimeLeft = _parentTimeLeft;
        switch (playerAreaType)
        {
            case ParentAreaType.Raft:
                isInOurRaft = true;
                break;
            case ParentAreaType.PlayerShip:
                isInOurShip = true;
                break;
        }
    }

    internal void SetParent(Transform newParent)
    {
        transform.SetParent(newParent);
    }
    #endregion

    #region Item

    public void DropSelectedItem(Item dropItem = null)
    {
        // Both tests use ?., so a missing InteractionPointer makes each comparison false and
        // nothing is dropped. Otherwise the drop proceeds when no interaction info is visible, or
        // when the visible info fails the CheckInfoButton test for SecondaryInteraction.
        if (InteractionPointer.instace?.IsInfoVisible() == false || InteractionPointer.instace?.CheckInfoButton(InputListener.instance.inputActions.Gameplay.SecondaryInteraction) == false)
        {
            if (!GetSlotLock())
            {
                if (InteractionPointer.instace?.enabled == true)
                {
                    // Without an argument the selected item is dropped. A null item, or one with
                    // no Model, is ignored without a message.
                    if (dropItem == null)
                        dropItem = selectedItem;

                    if (dropItem == null || dropItem.Model == null)
                    {
                        return;
                    }

                    if (isCombating || isSpearAiming || isGunAiming || dropItem.IsDropLocked)
                    {
                        SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
                        return;
                    }

                    // The drop point is one unit ahead of the player and two units up; standing at
                    // (0,0,0) facing +z gives (0,2,1). Anything on dropPointObstacles within 0.3
                    // of that point blocks the drop with a subtitle.
                    _dropPoint = position + forward + (Vector3.up * 2);
                    _OverlapSphereColliders = Physics.OverlapSphere(_dropPoint, 0.3f, (int)dropPointObstacles);
                    if (_OverlapSphereColliders.Length > 0)
                    {
                        SubTitleManager.instance.Show(Keyword.ThereIsNoSpaceInFrontOfMe, true);
                        return;
                    }
                    // The world object is spawned first, then the one-based selection is turned
                    // into the inventory index selectedSlotIndex - 1 and that slot is used. With
                    // no Inventory, the hand is simply emptied.
                    DropItemNow(dropItem, _dropPoint, false, true);
                    if (Inventory.instance != null)
                    {
                        Inventory.instance.UseSlot(selectedSlotIndex - 1);
                    }
                    else
                    {
                        EmptyHand();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Focus needs both isSwordFocusAvaible and a sword in hand. The focusLockingType setting then
    /// chooses between the toggle state and the held-button state.
    /// </summary>
    public bool IsSwordFocusing()
    {
        if (isSwordFocusAvaible && isHoldingSword)
        {
            if (SettingsManager.instance.gameSetting.focusLockingType.Equals(FocusLockType.Toggle))
            {
                return currentSwordFocusToggleState;
            }
            else
            {
                return isPressingFocusForSword;
            }
        }
        return false;
    }

    public void ToggleSwordFocusState()
    {
        currentSwordFocusToggleState = !currentSwordFocusToggleState;
    }

    /// <summary>
    /// Player yada Npclerin eline bir nesne elde etmesini sağlar. oyuncu isRightHand true ile sağ elini kullanmakta false ile de sol elini kullanır.  Tüm bu işlemleri tamamladıktan sonra <see cref="EventsManager.OnSelectedItemChanged"/> tetiklenecektir.
    /// </summary>
    /// <remarks>
    /// Bu method bir oyuncu yada npcinin uzvagnlarına (eğer mevcutsa sağ eline sol eline vs..) bir nesneyi ekledikten sonra bu uzvanlarına eklenen nesnenin pozisyon ve eksen değerlerini fixlemek durumundadır bunun için <see cref="Player.FixItemPositionRotation"/> methodunu ve NPC'ler için <see cref="NpcBehaviour.FixItemPositionRotation(Item , Transform , bool)"/> methodunu kullanınız.
    /// </remarks>
    public void CarryItem(Item item, bool isRightHand = true , bool emptyHandBefore = true)
    {
        // Emptying happens before the swimming test. A swimmer asked to carry a non-Water item
        // with emptyHandBefore set therefore ends up with empty hands.
        if(emptyHandBefore)
            EmptyHand();

        if (isSwimming && item.ItemType != ItemType.Water)
            return;

        // Items with Id 0 or below are not spawned and do not raise OnSelectedItemChanged.
        if (item.Id > 0)
        {
            // The item is spawned at the hand with identity world rotation and parented to it;
            // FixItemPositionRotation then applies the item's local offsets.
            _go = Instantiate(item.Model, isRightHand ? RightHand.position : LeftHand.position, Quaternion.identity, isRightHand ? RightHand : LeftHand);
            if (isRightHand)
            {
                RightHandObject = _go;
            }
            else
            {
                LeftHandObject = _go;
            }
            _itemBase = _go.GetComponent<ItemBase>();
            // The held copy is made kinematic, its colliders are disabled and any NavMeshObstacle
            // is turned off. It then follows the hand without physics contact and without
            // affecting navigation.
            _itemBase.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            _itemBase.isHanded = true;
            _itemBase.item = item;
            Helper.SetAllCollidersEnable(_itemBase.gameObject, false);
            _navMeshObs = _itemBase.gameObject.GetComponent<NavMeshObstacle>();
            if (_navMeshObs != null)
            {
                _navMeshObs.enabled = false;
            }
            FixItemPositionRotation(item, _go, isRightHand);


            // The weapon flags are set only here, and EmptyHand clears all three when it clears
            // the right hand. A sword also gives its MeleeWeapon to swordAbility.
            switch (item.WeaponType)
            {
                case WeaponType.Spear:
                    isHoldingSpear = true;
                    break;
                case WeaponType.Sword:
                    isHoldingSword = true;
                    if (swordAbility != null)
                    {
                        swordAbility.meleeWeapon = _itemBase.GetComponent<MeleeWeapon>();
                    }
                    break;
                case WeaponType.Gun:
                    isHoldingGun = true;
                    break;
            }
            if (item.Id == ItemId.FishingRod)
            {
                _itemBase.gameObject.AddComponent<FishingRod>();
            }
            EventsManager.instance.OnSelectedItemChanged.Invoke();
        }

    }

    public void CarryActiveItem()
    {
        CarryItem(selectedItem);
    }

    /// <summary>
    /// Each offset is applied only when its string is non-empty, so an item without data keeps the
    /// spawn placement. Converter.ToVector3 parses the strings, and rotations are local Euler
    /// angles.
    /// </summary>
    public void FixItemPositionRotation(Item item , GameObject go , bool isRightHand)
    {
        if(go == null)
        {
            return;
        }

        if(isRightHand)
        {
            if (!string.IsNullOrEmpty(item.RightHandPosition))
            {
                go.transform.localPosition = Converter.ToVector3(item.RightHandPosition);
            }

            if (!string.IsNullOrEmpty(item.RightHandRotation))
            {
                go.transform.localEulerAngles = Converter.ToVector3(item.RightHandRotation);
            }

        }else
        {
            if (!string.IsNullOrEmpty(item.LeftHandPosition))
            {
                go.transform.localPosition = Converter.ToVector3(item.LeftHandPosition);
            }

            if (!string.IsNullOrEmpty(item.LeftHandRotation))
            {
                go.transform.localEulerAngles = Converter.ToVector3(item.LeftHandRotation);
            }
        }

    }

    /// <summary>
    /// Nothing is removed while selectedSlotIndex is 0, yet OnSelectedItemChanged is raised in
    /// every case. The current slot is saved first so that GetLastSelectedSlot can restore it.
    /// </summary>
    public void EmptyHand(bool updateSlot = false , bool rightHand = true , bool leftHand = true)
    {
        if (selectedSlotIndex > 0)
        {
            lastSelectedSlot = selectedSlotIndex;

            if(rightHand)
            {
                _childCount = RightHand.childCount;
                // Unity defers Destroy until the end of the frame, so the children stay in place
                // and GetChild(i) keeps indexing the same list during this loop.
                for (int i = 0; i < _childCount; i++)
                {
                    Destroy(RightHand.GetChild(i).gameObject);
                    RightHandObject = null;
                }
                    
                isHoldingGun = false;
                isHoldingSpear = false;
                isHoldingSword = false;
                swordAbility.meleeWeapon = null;
            }

            if(leftHand)
            {
                _childCount = LeftHand.childCount;
                for (int i = 0; i < _childCount; i++)
                {
                    Destroy(LeftHand.GetChild(i).gameObject);
                    LeftHandObject = null;
                }
            }

            // Only updateSlot resets the selection to 0, which means nothing is selected.
            if (updateSlot)
                selectedSlotIndex = 0;
        }

        EventsManager.instance.OnSelectedItemChanged.Invoke();
    }

    public void GetLastSelectedSlot()
    {
        selectedSlotIndex = lastSelectedSlot;
    }


    /// <summary>
    /// Eger envanterinde specific bir eşya varsa da true. Bu method yalnızca belirli bir eşyayı isteyecek ve true yada false sonuç döndürecektir.
    /// </summary>
    /// <param name="itemId">bu parametre <see cref="ItemId.None"/> olduğunda <paramref name="itemTypeId"/> türündeki eşyalar, aksi halde itemId parametresine uygun eşya aranır.</param>
    public bool IsHaveOrNearThatItem(ItemId itemId , int? itemTypeId , int totalCraftedAmount, bool acceptInventory = false )
    {
        // Returns true at once when neither an id nor a type is requested.
        if(itemId == ItemId.None && (Converter.ToInt32(itemTypeId) == 0))
        {
            return true;
        }

        _requestingItemIdList = new List<ItemId>();
        if (itemId != ItemId.None)
        {
            _requestingItemIdList.Add(itemId);
        }
        else
        {
            _requestingItemIdList.AddRange(Cache.GetAllItemIdsByType((ItemType)itemTypeId));
        }

        // Sources are checked in this order: the selected item, then the inventory when
        // acceptInventory is set, then a nearby built structure.
        if (_requestingItemIdList.Contains(selectedItem.Id))
        {
            return true;
        }

        if(acceptInventory)
        {
            if (Inventory.instance.ContainsAny(_requestingItemIdList))
            {
                return true;
            }
        }   

        // By C# precedence this reads (structure && nearby) || totalCraftedAmount > 0, so any
        // positive totalCraftedAmount returns true even when no item was found. For example,
        // itemId None, type Structure, nothing nearby and totalCraftedAmount 1 returns true.
        if ((itemId != ItemId.None ? Cache.GetItem(itemId).ItemType : (ItemType)itemTypeId) == ItemType.Structure && GetNearObjectByIds(_requestingItemIdList) != null || totalCraftedAmount > 0)
        {
            return true;
        }
        

        return false;
    }

    public GameObject GetNearObjectByIds(List<ItemId> requestingItemIdList)
    {
        // Only the object currently targeted by PlayerInteractionManager is considered, and only
        // once it is built. That object must carry an ItemBase.
        if (PlayerInteractionManager.instance.activeObject != null)
        {
            _itemBase = PlayerInteractionManager.instance.activeObject.GetComponent<ItemBase>();
            if (requestingItemIdList.Contains(_itemBase.itemId) && _itemBase.isBuilded)
            {
                return PlayerInteractionManager.instance.activeObject;
            }   
        }

        return null;
    }


    /// <summary>
    /// Bu method oyuncunun envanterindeki nesneyi yere bırakmakta kullanılır.
    /// </summary>
    public void DropItemNow(Item item , Vector3? dropPoint = null, bool dropLeft = false , bool useRandomRotation = false , bool updateSaveData = true)
    {
        // The default point is two units up and either one unit ahead or, with dropLeft set, one
        // unit to the left.
        if (!dropPoint.HasValue)
        {
            dropPoint = position + (dropLeft ? -transform.right : forward) + (Vector3.up * 2);
        }

        // The object is spawned under the player's own parent, so an item dropped while parented
        // to a raft or ship is parented to that same transform.
        _dropedObj = Instantiate(item.Model, dropPoint.Value, useRandomRotation ? UnityEngine.Random.rotation : Quaternion.identity , transform.parent);
        SoundManager.instance.GameAudioPlayer.Play(SoundType.DropItem);
        _dropedObjRb = _dropedObj.GetComponent<Rigidbody>();
        // The dropped copy gets physics back with drag 10 and solid colliders, and holds a new
        // Item built from the original with 1. updateSaveData records it as an Insert in the save
        // data.
        _dropedObjRb.isKinematic = false;
        _dropedObjRb.drag = 10;
        Helper.SetAllCollidersTriger(_dropedObj.gameObject, false);
        _itemBase = _dropedObj.GetComponent<ItemBase>();
        _itemBase.isHanded = false;
        _itemBase.item = new Item(item, 1);
        _itemBase.itemId = item.Id;
        _info = _dropedObj.GetComponent<InteractionInfo>();
        if(_info != null)
        {
            _info.isDisabled = false;
        }
        if (updateSaveData)
            _itemBase.UpdateSaveDataObject(ItemDataType.Insert , null); 
        _itemBase.SetKinematicAfter(10 , true);

    }

    #endregion

    #region Slot & Using Item
    /// <summary>
    /// Selecting item from the inventory panel
    /// </summary>
    /// <param name="index"></param>
    public void ChangeSlot(int index)
    {
        // Requests are ignored while the slot lock runs. Out-of-range indexes wrap: with
        // MainSlotCapacity 5, index 0 selects slot 5 and index 6 selects slot 1.
        if(!GetSlotLock())
        {
            if (index > 0 &&  index <= PlayerData.instance.MainSlotCapacity)
            {
                selectedSlotIndex = index;
            }
            else if (index <= 0 && PlayerData.instance != null)
            {
                selectedSlotIndex = PlayerData.instance.MainSlotCapacity;
            }
            else
            {
                selectedSlotIndex = 1;
            }
        }
    }
    /// <summary>
    /// Builds a fresh Item with 1 for the hand, from the inventory entry if one exists and
    /// otherwise from the id alone. The inventory entry itself is never placed in the hand.
    /// </summary>
    public void HoldItemInHands(ItemId itemId , bool isRightHand , bool emptyHandBefore)
    {
        if (itemId != ItemId.None)
        {
            _item = Inventory.instance.GetItemById(itemId);
            if (_item == null)
                _item = new Item(itemId , 1);
            else
                _item = new Item(_item, 1);

            CarryItem(_item , isRightHand , emptyHandBefore);

        }
    }
    #region Slot Lock

    /// <param name="timeLong">second</param>
    public void LockSlot(float timeLong = 0.25f)
    {
        // Overwrites the lock rather than extending it, so LockSlot(0.1f) during a 0.25 s lock
        // shortens it. LockMovement behaves the same way.
        slotLocked = timeLong;
    }
    public bool GetSlotLock()
    {
        return slotLocked > 0;
    }

    #endregion
    public void UseSelectedItem()
    {
        // When object lifetime is switched off in settings, items never wear out.
        if (SettingsManager.instance.gameSetting.objectLifetime.Equals(OnOffNull.Off))
        {
            return;
        }

        // Each use costs one lifetime point. At 0 or below the item breaks: items with a life bar
        // play a sound and show a message, and the selected slot is used up.
        selectedItem.CurrentLifeTime--;
        if (selectedItem.CurrentLifeTime <= 0)
        {
            if (selectedItem.ShowLifeBar)
            {
                SoundManager.instance.GameAudioPlayer.Play(SoundType.ItemBroken);
                HintManager.instance.Show(HintType.Center, string.Format(Helper.Translate(Keyword.ItemBrokenMessage), Helper.Translate(selectedItem.TitleKeywordId)));
            }
            Inventory.instance.UseSlot(selectedSlotIndex - 1);
        }
    }

    public void UseItemById(int itemId)
    {
        UseItem(Inventory.instance.GetItemById((ItemId)itemId));
    }

    public void UseItemByTypeId(int itemTypeId)
    {
        UseItem(Inventory.instance.GetItemByTypeId((ItemType)Converter.ToInt32(itemTypeId)));
    }

    /// <summary>
    /// Applies the same wear rule to an inventory item found by id or type, and a null result does
    /// nothing. Breaking also stops an ongoing craft, but only for items that show a life bar.
    /// </summary>
    void UseItem(Item input)
    {
        if(input != null)
        {
            input.CurrentLifeTime--;
            if (input.CurrentLifeTime <= 0)
            {
                Inventory.instance.UseItem(input.Id);
                if (input.ShowLifeBar)
                {
                    SoundManager.instance.GameAudioPlayer.Play(SoundType.ItemBroken);
                    HintManager.instance.Show(HintType.Center, string.Format(Helper.Translate(Keyword.ItemBrokenMessage), Helper.Translate(input.TitleKeywordId)));
                    if(isCrafting)
                    {
                        CraftingManager.instance.Stop();
                    }
                }
            }
        }
    }
    #endregion

    #region Movement Lock
    /// <param name="timeLong">second</param>
    public void LockMovement(float timeLong = 0.25f)
    {
        movementLocked = timeLong;
    }
    public bool GetMovementLock()
    {
        return movementLocked > 0;
    }
    #endregion

    /// <summary>
    /// Both timers drop by Time.fixedDeltaTime on each call from Update and are clamped at 0. When
    /// the slot timer crosses from positive to 0, GetLastSelectedSlot restores the slot saved by
    /// EmptyHand; slotLockedPrev exists only to detect that crossing.
    /// </summary>
    void UpdateLocks()
    {
        movementLocked -= Time.fixedDeltaTime;
        if (movementLocked < 0)
        {
            movementLocked = 0;
        }

        slotLockedPrev = slotLocked;
        slotLocked -= Time.fixedDeltaTime;
        if (slotLocked < 0)
        {
            slotLocked = 0;
        }

        if (slotLocked == 0 && slotLockedPrev > 0)
        {
            GetLastSelectedSlot();
        }
    }


    /// <summary>
    /// Copies the lock timers and root-motion state into the public flags. Both Update and
    /// OnAnimatorMove call it.
    /// </summary>
    void UpdateInformationDatas()
    {
        isSlotLocked = slotLocked > 0;
        isMovingLocked = movementLocked > 0;
        isRootMotionEnabled = animator.applyRootMotion;
        // The fight's flags follow the tags of the states the controller plays.
        isAttacking = animator.GetCurrentAnimatorStateInfo(Keys.Animator.Player.Layers.UpperBody).IsTag("Attack");
        isBlockingSwordAttack = animator.GetCurrentAnimatorStateInfo(Keys.Animator.Player.Layers.BothHands).IsTag("Block");
        isRolling = animator.GetCurrentAnimatorStateInfo(Keys.Animator.Player.Layers.Base).IsTag("Roll");
        isDamaging = animator.GetCurrentAnimatorStateInfo(Keys.Animator.Player.Layers.Base).IsTag("Damaged");
    }
    #region Position and Rotation

    /// <summary>
    /// Calls in each frame
    /// </summary>
    public void CachePlayerPosition()
    {
        trans = transform;
        positionPrev = position;
        position = trans.position;
        rotation = trans.rotation;
        forward = trans.forward;
        up = trans.up;
        // isMoving reflects the movement input, not actual displacement.
        isMoving = !KeyHandler.instance.Move.Equals(Vector3.zero);
        // Water level is taken as y = 0. For example, position.y of -0.1 counts as feet in water,
        // which also turns canRun off.
        isFeetsInsideWater = position.y < 0;
        canRun = (!isFeetsInsideWater && !isDying && PlayerData.instance.Alcohol < 65);
        WaterWaves.SetActive(!isUnderwater && (isSwimming || isFeetsInsideWater));
    }
    /// <summary>
    /// Moves the player instantly, snaps the camera to the new spot and re-caches, so positionPrev
    /// records the jump.
    /// </summary>
    public void SetPosition(Vector3 _pos, Quaternion _qua)
    {
        transform.SetPositionAndRotation(_pos, _qua);
        CameraController.instance.MoveCameraNow(transform.position);
        CachePlayerPosition();
    }

    /// <summary>
    /// Returns false while the player is farther than _distance, turning toward the destination and
    /// walking meanwhile. A caller can poll it until it reports true, at which point rotation stops
    /// and the action is cleared.
    /// </summary>
    public bool WalkHere(Vector3 _destination , float _distance = 1)
    {
        Debug.DrawLine(transform.position,_destination);
        if (!Common.Helper.CheckDistance(position, _destination, _distance))
        {
            LookAt(_destination);
            SetActionType(ActionType.Walk);
            return false;
        }
        else
        {
            StopRotating();
            SetActionType(ActionType.None);
            return true;
        }
    }

    /// <summary>
    /// Player karakteri belki bir eğimde bulunur ve haliyle bu eğimde fakat size rotationlarda bir duruş meydana gelebilr. bu duruş the third person system'ı bozabilir. Dolayısıyla bu duruşu normalleştirmek için bu method kullanılacaktır.
    /// </summary>
    public void ResetRotationUp()
    {
        // Keeps only the yaw; a rotation of (10, 90, 5) becomes (0, 90, 0).
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// Only records the target; LookingAt performs the turn during Update. onlyVectical zeroes the
    /// x and z parts of the target quaternion so the turn stays about the vertical axis.
    /// </summary>
    public void LookAt(Vector3 viewPoint, bool onlyVectical = true, float _rotationMaxDuration = 1f)
    {
        _vector3 = viewPoint - position;
        targetRotation = Quaternion.LookRotation(_vector3, Vector3.up);
        if (onlyVectical)
        {
            targetRotation.x = 0;
            targetRotation.z = 0;
        }

        rotationMaxDuration = _rotationMaxDuration;
        rotateStartTime = Time.time;
        isRotating = true;
    }

    void LookingAt()
    {
        if (isRotating && Time.timeScale > 0)
        {
            // Speed starts at 5, is doubled in combat and divided by timeScale. At timeScale 0.5
            // out of combat it becomes 10, which offsets the halved deltaTime so the turn keeps a
            // similar real-time pace.
            _rotationSpeed = 5f;
            if (isCombating)
                _rotationSpeed *= 2;
            _rotationSpeed *= 1 / Time.timeScale;
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, _rotationSpeed * Time.deltaTime);
            // A turn ends on an exact Euler match, when spear or gun aiming starts, when movement
            // input appears, or at the timeout below.
            if (transform.rotation.eulerAngles == targetRotation.eulerAngles || isSpearAiming || isGunAiming || isMoving)
            {
                isRotating = false;
            }
        }

        // The timeout check runs whether or not a turn is in progress.
        if (Time.time - rotateStartTime >= rotationMaxDuration)
        {
            rotateStartTime = 0;
            isRotating = false;
        }
    }

    public void StopRotating()
    {
        isRotating = false;
    }
    #endregion

    #region Vehicle Driving
    /// <summary>
    /// Zeroes the locomotion speed parameters and makes the capsule a trigger and the body
    /// kinematic, so the player no longer collides physically while driving.
    /// </summary>
    public void StartDrivingVehicle(Transform _controlingVehicle , VehicleType vehicleType)
    {
        drivingVehicleTrans = _controlingVehicle;
        drivingVehicleType = vehicleType;
        isRotating = false;

        animator.SetFloat(Keys.Animator.Player.SpeedVertical, 0);
        animator.SetFloat(Keys.Animator.Player.SpeedHorizontal, 0);

        tps.m_Capsule.isTrigger = true;
        tps.m_Rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Clears the vehicle type and makes the capsule solid again.
    /// </summary>
    public void StopDrivingVehicle()
    {
        drivingVehicleType = VehicleType.None;
        tps.m_Capsule.isTrigger = false;
    }
    #endregion

    public void SetActionType(ActionType newType)
    {
        actionType = newType;
    }

    #region Pickup
    /// <param name="package">Eşyayı saklamak için paket format</param>
    /// <remarks>This method will be called when the player or npc is entering the itemPickupArea(Trigger type) of the Item</remarks>
    public void Pickup(Models.PickupPackage package)
    {
        // Gold is always accepted, as is any item when there is no Inventory. Otherwise free space
        // is checked; for a sub-item, the check uses an Item built from the ItemBase.
        if(package.itemBase.item.ItemType == Common.ItemType.Gold || Inventory.instance == null || Inventory.instance.IsThereEnoughSpaceFor(package.itemBase.subItemId != ItemId.None ? new Item(package.itemBase, true) : package.itemBase.item))
        {
            // A package that arrives while a pickup action is already running is ignored.
            // Animator_Pickup consumes the stored package.
            if (actionType != ActionType.PickUp)
            {
                SetActionType(ActionType.PickUp);
                waitingPickupPackage = package;
            }
        }else
        {
            SubTitleManager.instance.Show(Keyword.CantCarryAnyMore);
            StopRotating();
        }
    }
     #endregion

    #region Get Damage
    /// <summary>
    /// HitSharkFromRaft starts the action and remembers the shark. The hit lands in
    /// Animator_HitSharkFromRaft, which needs that shark to still be set.
    /// </summary>
    public void HitSharkFromRaft(SharkBehaviour shark)
    {
        SetActionType(ActionType.HitSharkFromRaft);
        sharkWillBeHitFromRaft = shark;
    }

    public void Animator_HitSharkFromRaft()
    {
        sharkWillBeHitFromRaft.Animator_GetHitFromRaft();
    }
    #endregion

    #region Animation Events

    /// <summary>
    /// Animation event; it does nothing unless a BasicStoneAxe is under the right hand.
    /// </summary>
    public void Animator_WoodCut()
    {
        _basicStoneAxe = RightHand.GetComponentInChildren<BasicStoneAxe>();
        if(_basicStoneAxe != null)
            _basicStoneAxe.PlayWoodExpotionEffect();
    }

    /// <summary>
    /// Finishes the pickup started by Pickup when the animation reaches its event.
    /// waitingPickupPackage must still be set at that point.
    /// </summary>
    public void Animator_Pickup()
    {
        _newItem = new Item();
        if(waitingPickupPackage.itemBase.subItemId != ItemId.None)
        {
            _newItem = new Item(waitingPickupPackage.itemBase , true);
        }else
        {
            _newItem = waitingPickupPackage.itemBase.item;
        }

        if (Inventory.instance != null)
        {
            _addedItemSlot = Inventory.instance.AddItem(_newItem , true);
            // Slot 0 means the inventory did not take the item. Returning here keeps both the
            // world object and the waiting package.
            if(_addedItemSlot == 0)
            {
                return;
            }

            // A new item that lands in a main slot other than the current one becomes the
            // selection, after the hands are emptied. Gold never changes the selection.
            if (_addedItemSlot <= PlayerData.instance.MainSlotCapacity && selectedSlotIndex != _addedItemSlot && _newItem.Id != ItemId.Gold)
            {
                EmptyHand();
                selectedSlotIndex = _addedItemSlot;
            }
        }
        else
        {
            // Without an Inventory, the item goes straight to the right hand as slot 1.
            CarryItem(_newItem , true , true);
            selectedSlotIndex = 1;
            selectedItem = _newItem;
        }
        
        
        // A stolen pickup notifies the quest system and raises both alert passes. The underwater
        // pass returns at once unless the player is underwater.
        if(waitingPickupPackage.isStolen)
        {
            QuestManager.instance.Steal(_newItem.Id);
            Helper.Log("Stealed!");
            ScareVilliagersAndNotifySoliders(true);
            ScareUnderwaterVilliagersAndNotifySoliders();
        }
        Destroy(waitingPickupPackage.obj);
        waitingPickupPackage = null;
        SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem);
    }
    #region Fish Events

    /// <summary>
    /// The fish appears in the left hand without emptying it. Animator_TakeFish later clears that
    /// hand.
    /// </summary>
    public void Animator_CatchFish()
    {
        CarryItem(new Item(ItemId.RawFish, 1), false, false);
        QuestManager.instance.Catch(ItemId.Fish);
    }
    public void Animator_TakeFish()
    {
        // If AddItem reports 0, the fish is dropped to the left with a random rotation. In both
        // cases EmptyHand(false, false) clears only the left hand, and only while a slot is
        // selected.
        if (Inventory.instance.AddItem(new Item(ItemId.RawFish, 1)) > 0)
        {
            SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem);
        }else
        {
            DropItemNow(new Item(ItemId.RawFish, 1), null , true, true);
        }
        EmptyHand(false , false);
    }

    /// <summary>
    /// These fishing events depend on FishingRod.instace being set when they fire.
    /// </summary>
    public void Animator_AddFishingFloat()
    {
        FishingRod.instace.AddFishingFloat();
    }

    public void Animator_DestroyFishingFloat()
    {
        FishingRod.instace.HideFishingFloat();
    }


    public void Animator_FishingRod_Pulling()
    {
        SoundManager.instance.GameAudioPlayer.Play(SoundType.FishingRodPulling);
    }

    public void Animator_FishingRodThrow()
    {
        SoundManager.instance.GameAudioPlayer.Play(SoundType.FishingRodThrowing);
    }
    public void Animator_WaterSplash()
    {
        SoundManager.instance.GameAudioPlayer.Play(SoundType.FishingRodFloatSplash);
    }
    #endregion

    #endregion

    #region Crafting
    public void Animator_HammeringLowHits()
    {
        CraftingManager.instance.PlayAudio(SoundType.HammeringLowHits, false , false);
    }
    #endregion
    #region Internal Calls
    #region GetDamage
    /// <summary>
    /// Ignored when dead or when player damage is off in settings. Otherwise the amount is scaled
    /// by GameMode.GetDamageAmount, aiming is cancelled and health is reduced. Above 0, the hurt
    /// effect plays, a sleeper is woken, and the hit reaction goes to the first matching active
    /// ability (action, swim, sword) or else to the Damaged action. At 0 or below, Dead is called.
    /// </summary>
    public void GetDamaged(float damage, bool playAudio = true ,bool FxHurt = true, bool DamageAnimation = true , float vibrationTime = 1)
    {
        if (isDead)
        {
            return;
        }

        if (SettingsManager.instance.gameSetting.playerDamage.Equals(OnOffNull.Off))
        {
            return;
        }

        damage = GameMode.GetDamageAmount(damage);

        isSpearAiming = isGunAiming = false;
        PlayerData.instance?.SetHealth(PlayerData.instance.Health - damage);

        if (PlayerData.instance.Health > 0)
        {
            if (FxHurt)
            {
                fx.Hurt(playAudio, vibrationTime);
            }

            if (isSleeping)
            {
                PlayerForGame.instance.WakeUp();
                // This return also skips OnPlayerDamagedEvent, so a hit that wakes a sleeper does
                // not raise that event.
                return;
            }

            // Hit reactions are skipped entirely while driving.
            if(DamageAnimation && drivingVehicleType.Equals(VehicleType.None))
            {
                ActionAbility _ability = tps.ActiveAbility as ActionAbility;
                if (_ability != null)
                {
                    _ability.OnPlayerDamaged();
                }
                else
                {
                    SwimAbility _swimAbility = tps.ActiveAbility as SwimAbility;
                    if (_swimAbility != null)
                    {
                        _swimAbility.OnPlayerDamaged();
                    }else
                    {
                        SwordAbility _swordAbility = tps.ActiveAbility as SwordAbility;
                        if (_swordAbility != null)
                        {
                            _swordAbility.OnPlayerDamaged();
                        }else
                        {
                            SetActionType(ActionType.Damaged);
                        }
                    }
                }
            }
        }
        else
        {
            Dead();
        }
        EventsManager.instance.OnPlayerDamagedEvent.Invoke();
    }
    public void Dead()
    {
        // On Easy, death never happens and health is set back to 1.
        if (GameMode.Difficulty.Equals(GameDifficulty.Easy))
        {
            PlayerData.instance.Health = 1;
            return;
        }

        // The guard makes this run once. The ragdoll is used only on land, and then the last saved
        // scene is reloaded with the Dead penalty.
        if (isDead == false)
        {
            isDead = true;
            SetActionType(ActionType.Death);
            SoundManager.instance.HumanAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? SoundType.FemaleDeath : SoundType.MaleDeath);
            fx.SetMouthBubbles(false);
            if (!isSwimming)
                ragdollManager.Activate();
            GameManager.instance.LoadLastSavedScene(PenaltyType.Dead, 3);
        }
    }
    /// <summary>
    /// Works only on land, and only while isDeadTricking is still false. This method never clears
    /// that flag.
    /// </summary>
    public void DeadTrick()
    {
        if (!isSwimming)
        {
            if (!isDeadTricking)
            {
                isDeadTricking = true;
                SetActionType(ActionType.DeathTrickFall);
            }
        }
    }
    #endregion
    #endregion
}
