/*
 * Gives a world object its game item identity and manages its life in the world. It builds its
 * Item lazily, records its state into SaveDataObject components and marks the active zone dirty.
 * It also takes damage until destroyed, freezes in place some time after being placed, and handles
 * pickup by the player. Damage, destruction and pickup each end in an UpdateSaveDataObject call,
 * so changes to the object reach a save record. Deletion records go on the island manager's object
 * because this object is about to disappear. Contacts with triggers whose tags are outside a small
 * allowed set are tracked in collidingTag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using MelraTo.ThirdPersonSystem;
using Models;
using UnityEngine;
using UnityEngine.AI;

[DisallowMultipleComponent]
public class ItemBase : MonoBehaviour
{
    #region Settings

    [Header("Settings")]
    [Tooltip("Bu Obje Eğer Başka Bir Objeyi Yansıtıyorsa Aktif Hale Getirilmelidir")]
    public bool isReferenceItemBase;

    [DrawIf("isReferenceItemBase", true)]
    public ItemBase referencingItemBase;

    [Tooltip("Bu Objenin Temsil Ettiği Nesneyi Belirler")]
    [DrawIf("isReferenceItemBase", false)]
    public ItemId itemId;

    [Tooltip("Oyunda Sadece Bir Tane Olan ve Hareket Eden Objenin Load Edildiğinde Bulunabilmesi İçin Kullanılır, Ör:JailKey")]
    [DrawIf("isReferenceItemBase", false)]
    public bool isUniqueMovingItem;

    [Tooltip("Eğer aktif ise, bu nesne alınırken çalma işlemlerini tetikler")]
    [DrawIf("isReferenceItemBase", false)]
    public bool isStealingWhenPickup;

    [Tooltip("Eğer aktif ise, pointer görmezden gelir")]
    [DrawIf("isReferenceItemBase", false)]
    [SerializeField]
    public bool hidenForPointer;

    [Tooltip("Aktifken Kulanım Ömrü Azalmaz (NPCler İçin Önerilir)")]
    [DrawIf("isReferenceItemBase", false)]
    [SerializeField]
    private bool isLifeTimeLocked;

    [Tooltip("Gerçekte Hangi Item'ı Temsil Ettiği Bilgisini Taşır. Stones İçin Stone, MoneyBag İçin Gold Gibi")]
    [DrawIf("isReferenceItemBase", false)]
    public ItemId subItemId;

    [Tooltip("Kaç Adet Olduğu Bilgisini Taşır")]
    [DrawIf("isReferenceItemBase", false)]
    [SerializeField]
    private int subAmount;

    [Tooltip("ViewBag İçi Boşaldığında Silinecek Başka Bir Obje Varsa Aktif Hale Getirilmelidir.")]
    [SerializeField]
    private bool useDifferentParentObject;

    [DrawIf("useDifferentParentObject", true)]
    [SerializeField]
    private GameObject referancedGameObject;

    [Tooltip("Aktif Olduğunda InteractionPointer Bu Nesnenin Merkezini Değil Referans Gösterilen Transform'un Position Bilgisini Hesaba Katar")]
    [SerializeField]
    private bool useDifferentTransForInteractionPoint;

    [DrawIf("useDifferentTransForInteractionPoint", true)]
    [SerializeField]
    private Transform referancedTransForInteractionPoint;

    #endregion Settings

    #region Info

    [Header("Info")]
    public bool isDead;

    public bool isSurrendering;

    public bool isBuilded;

    /// <summary>
    /// Cache for positionId; stays empty until the property is first read.
    /// </summary>
    private string _positionId;

    /// <summary>
    /// Built from the position on first read and kept afterwards, so later movement does not change
    /// the id; an empty result is recomputed on the next read.
    /// </summary>
    public string positionId
    {
        get
        {
            if (string.IsNullOrEmpty(_positionId))
            {
                _positionId = Converter.ToString(transform.position);
            }
            return _positionId;
        }
    }

    [HideInInspector]
    public bool isHanded;

    private Item _item;

    [HideInInspector]
    public Item item
    {
        get
        {
            if (_item == null || _item.Id == ItemId.None)
            {
                _item = new Item(itemId, 1);

                if (subAmount > 0)
                {
                    _item.Amount = subAmount;
                }
            }
            return _item;
        }
        set
        {
            _item = value;
        }
    }

    /// <summary>
    /// Handle of the pending SetKinematic coroutine, kept so Pickup can stop it before the object
    /// leaves the world.
    /// </summary>
    public Coroutine KinematicCoroutine { get; internal set; }
    [HideInInspector]
    public string collidingTag = string.Empty;

    #endregion Info

    [HideInInspector]
    public List<Item> DropItemList = new List<Item>();

    [HideInInspector]
    public List<ItemData> storageItemDatas = new List<ItemData>();

    [HideInInspector]
    public List<Item> storageItems = new List<Item>();

    /// <summary>
    /// Trigger tags that never change collidingTag.
    /// </summary>
    private List<string> AllowedTags = new List<string>
        {
            "Ground", "Wooden", "Water"
        };

    /// <summary>
    /// Restores state from a SaveDataObject on this object; nothing happens when there is none.
    /// </summary>
    public void ApplySaveData()
    {
        saveDataObjectForApply = GetComponent<SaveDataObject>();

        if (saveDataObjectForApply != null)
        {
            SaveDataItem.Load(saveDataObjectForApply.saveDataItem, this);
        }
    }

    /// <summary>
    /// Skipped for items whose Id is None. Each call adds a new SaveDataObject and copies the saved
    /// life into the item before marking the zone dirty.
    /// </summary>
    public void AddSaveDataObject(SaveDataItem _saveDataItem)
    {
        if (item.Id.Equals(ItemId.None))
        {
            return;
        }

        newSaveDataObject = gameObject.AddComponent<SaveDataObject>();
        newSaveDataObject.saveDataItem = _saveDataItem;
        item.CurrentLifeTime = _saveDataItem.Life;
        SetDirty();
    }


    /// <summary>
    /// Component references reused as scratch between calls rather than cached at startup.
    /// </summary>
    SaveDataObject currentDataobject;
    SaveDataObject saveDataObjectForUpdate;
    Rigidbody rb;
    NavMeshObstacle navMeshObstacle;
    SaveDataObject newSaveDataObject, saveDataObjectForApply;

    /// <summary>
    /// A Delete for a non-animal is stored on the IslandManager's object, because this object is
    /// being removed. The island comes from the argument, then the player's active zone, then a
    /// parent. A Delete for an animal falls through and writes nothing. Any other type reuses or
    /// adds a SaveDataObject on this object.
    /// </summary>
    public void UpdateSaveDataObject(ItemDataType _type, IslandManager islandManager = null)
    {
        if (_type == ItemDataType.Delete)
        {
            if (item.ItemType != ItemType.Animal)
            {
                if (islandManager == null)
                {
                    if (Player.instance.ActiveZoneManager?.islandManager != null)
                    {
                        islandManager = Player.instance.ActiveZoneManager.islandManager;
                    }
                    else
                    {
                        islandManager = GetComponentInParent<IslandManager>();
                    }
                }

                newDataObject = islandManager.gameObject.AddComponent<SaveDataObject>();
                SaveDataItem.Set(_type, newDataObject.saveDataItem, this, transform);
                SetDirty();

                return;
            }
        }
        else
        {
            currentDataobject = gameObject.GetComponent<SaveDataObject>();
            if (currentDataobject == null)
            {
                currentDataobject = gameObject.AddComponent<SaveDataObject>();
            }
            
            SaveDataItem.Set(_type, currentDataobject.saveDataItem, this, transform);
            SetDirty();
        }
    }

    /// <summary>
    /// Tells the player's active zone that its save data changed; does nothing when no zone is
    /// active.
    /// </summary>
    private void SetDirty()
    {
        if (Player.instance.ActiveZoneManager != null)
        {
            Player.instance.ActiveZoneManager.isDirty = true;
        }
    }

    /// <summary>
    /// Refreshes an existing record with current state while keeping its stored DataType; objects
    /// that were never recorded stay unrecorded.
    /// </summary>
    public void UpdateSaveDataObject()
    {
        saveDataObjectForUpdate = gameObject.GetComponent<SaveDataObject>();

        if (saveDataObjectForUpdate == null)
        {
            return;
        }

        SaveDataItem.Set(saveDataObjectForUpdate.saveDataItem.DataType, saveDataObjectForUpdate.saveDataItem, this, transform);
        SetDirty();
    }

    SaveDataObject newDataObject;

    public void SetKinematicAfter(int seconds, bool withSaveData = true)
    {
        KinematicCoroutine = StartCoroutine(SetKinematic(seconds, withSaveData));
    }

    /// <summary>
    /// After the delay it optionally records the object as an Insert. It then freezes the
    /// Rigidbody, except on structures, and turns on any NavMeshObstacle so agents path around the
    /// object.
    /// </summary>
    public IEnumerator SetKinematic(int seconds, bool withSaveData = true)
    {
        yield return new WaitForSeconds(seconds);

        if (withSaveData)
        {
            UpdateSaveDataObject(ItemDataType.Insert);
        }

        if (item.ItemType != ItemType.Structure)
        {
            rb = GetComponent<Rigidbody>();

            if (rb != null)
            {
                rb.isKinematic = true;
            }
        }

        navMeshObstacle = GetComponent<NavMeshObstacle>();

        if (navMeshObstacle != null)
        {
            navMeshObstacle.enabled = true;
        }
    }

    /// <summary>
    /// Returns at once when life is locked or the item is dead, skipping the save refresh at the
    /// end as well.
    /// </summary>
    public void GetDamaged(float damage)
    {
        if (isLifeTimeLocked)
        {
            return;
        }

        if (isDead)
        {
            return;
        }
        else
        {
            // Creatures with their own controllers handle damage themselves; the Fish and Crab
            // controllers are not given the amount.
            switch (itemId)
            {
                case ItemId.Player:
                    GetComponent<Player>().GetDamaged(damage);
                    break;
                case ItemId.Shark:
                    GetComponent<SharkBehaviour>().GetDamaged(damage);
                    break;
                case ItemId.Snake:
                    GetComponent<SnakeBehaviour>().GetDamaged(damage);
                    break;
                case ItemId.Fish:
                    GetComponent<FishController>().GetDamaged();
                    break;
                case ItemId.Crab:
                    GetComponent<CrabBehaviour>().GetDamaged();
                    break;
                case ItemId.NPC:
                    GetComponent<NpcCombatAI>().GetDamaged(damage);
                    break;
                default:
                    // Example: CurrentLifeTime 10 and damage 4 leaves 6; two more such hits reach
                    // -2, which is at or below zero and destroys the item.
                    item.CurrentLifeTime -= damage;

                    if (item.CurrentLifeTime <= 0)
                    {
                        switch (itemId)
                        {
                            // Only campfires announce their breaking with a sound and a translated
                            // hint.
                            case ItemId.CampFire:
                            case ItemId.FiringCampFire:
                                SoundManager.instance.GameAudioPlayer.Play(SoundType.ItemBroken, true);
                                HintManager.instance.Show(HintType.Center, string.Format(Helper.Translate(Keyword.ItemBrokenMessage),
                                    Helper.Translate(item.TitleKeywordId)));
                                break;
                        }
                        DestroyItemWithAll();
                    }
                    break;
            }
        }

        // Still runs after DestroyItemWithAll, because Destroy only takes effect after the current
        // frame.
        UpdateSaveDataObject();
    }

    /// <summary>
    /// Only NPCs receive the attacker; every other item goes through the single-argument overload,
    /// which repeats the locked and dead checks.
    /// </summary>
    public void GetDamaged(float damage, ItemBase attackerItemBase)
    {
        if (isLifeTimeLocked)
        {
            return;
        }

        if (isDead)
        {
            return;
        }
        else
        {
            if (itemId == ItemId.NPC)
            {
                GetComponent<NpcCombatAI>().GetDamaged(damage, attackerItemBase);
            }
            else
            {
                GetDamaged(damage);
            }
        }
    }

    /// <summary>
    /// Consumes the item from the inventory, removes the object and writes a Delete record. Destroy
    /// is deferred to the end of the frame, so the save call that follows can still read this
    /// object's transform and data.
    /// </summary>
    public void DestroyItemWithAll()
    {
        Inventory.instance?.UseItem(item);
        Destroy(gameObject);
        UpdateSaveDataObject(ItemDataType.Delete);
        switch (itemId)
        {
            case ItemId.PalmTree:
            case ItemId.AcaciaTree:
            case ItemId.BirchTree:
            case ItemId.PoplarTree:
            case ItemId.WalnutTree:
                // Each felled tree of the listed kinds raises a persistent counter; the unlock
                // call is made for the 100th tree and again for every later one.
                PlayerData.instance.CutDownTreesNumber++;
                if (PlayerData.instance.CutDownTreesNumber >= 100)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.ClimateChanger);
                }
                break;
        }
    }

    public void Interaction()
    {
        Pickup();
    }

    private void Pickup()
    {
        // Pickup only proceeds while the player is swimming or has the locomotion ability active;
        // otherwise the call does nothing.
        if (Player.instance.isSwimming || Player.instance.tps.ActiveAbility is Locomotion)
        {
            if (Player.instance.isSwimming)
            {
                Player.instance.LookAt(transform.position, true);
            }

            // Objects holding dropped items open the ViewBag panel instead of being picked up. The
            // list is passed by ref, and the panel also gets the object to remove once the list is
            // emptied: the referenced object when useDifferentParentObject is set, otherwise this
            // one.
            if (DropItemList.Count > 0)
            {
                ViewBag.instance.ShowPanel(ref DropItemList,
                    this, item.Title, useDifferentParentObject ? referancedGameObject : transform.gameObject);
            }
            else
            {
                // Stops a pending SetKinematic so it cannot freeze or re-insert the object after
                // it has been picked up.
                if (KinematicCoroutine != null)
                {
                    StopCoroutine(KinematicCoroutine);
                }

                Player.instance.Pickup(new PickupPackage
                {
                    obj = gameObject,
                    itemBase = this,
                    isStolen = isStealingWhenPickup
                });

                // Records the removal from the world after handing the object to the player.
                UpdateSaveDataObject(ItemDataType.Delete);
            }
        }
    }

    public bool IsUsingDifferentTransForInteractionPoint()
    {
        return useDifferentTransForInteractionPoint;
    }

    /// <summary>
    /// Meant for use when IsUsingDifferentTransForInteractionPoint returns true; it reads the
    /// referenced transform directly.
    /// </summary>
    public Vector3 GetReferancedTransformForInteractionPoint()
    {
        return referancedTransForInteractionPoint.position;
    }

    public bool IsHiddenForPointer()
    {
        return hidenForPointer;
    }

    public void BuyCrewMember()
    {
        // Passes twice the cached price of a crew item.
        PlayerShipsManager.instance.AddToCrewMembers(Cache.GetItem(ItemId.Crew).Price*2);
    }

    /// <summary>
    /// Remembers the tag of the most recently entered trigger outside AllowedTags.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!AllowedTags.Contains(other.tag))
        {
            collidingTag = other.tag;
        }
    }

    /// <summary>
    /// Leaving any such trigger clears the tag, whichever tag was remembered.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (!AllowedTags.Contains(other.tag))
        {
            collidingTag = string.Empty;
        }
    }
}
