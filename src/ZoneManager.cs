using System.Collections.Generic;
using System.Linq;
using Common;
using UnityEngine;

/// <summary>
/// One zone of the world, a child of GameManager placed at the zone's centre. GameManager calls
/// ManuelUpdate once a second: it measures the player's distance, tells whether the player is
/// inside the zone's area, and loads the zone's island when the player comes within loadDistance.
/// Loading finds the zone's IslandManager (kept inactive until then), applies the zone's
/// environment save to the objects under it, and activates it. Islands stay loaded for the rest of
/// the scene. When the game data has been read and no zone is active yet, the zone the player
/// starts in (the saved one; with no experience, the start point's) loads at once and becomes the
/// player's first active zone.
/// </summary>
public class ZoneManager : MonoBehaviour
{
    [Header("Settings")]
    public ZoneId zoneId;
    public bool isIslandZone = true;

    [Tooltip("Inside this distance from the zone's centre the player is in the zone's area, not on the ocean")]
    [SerializeField] private float zoneAreaRadius = 250f;

    [Tooltip("Inside this distance the player has fully arrived: GetArrivingPerc is 1")]
    [SerializeField] private float arrivedRadius = 100f;

    [Tooltip("Inside this distance the zone's island is loaded")]
    [SerializeField] private float loadDistance = 600f;

    /// <summary>
    /// The loaded island, null until the zone is loaded. Not serialized: the zone finds its island
    /// by zoneId when it loads.
    /// </summary>
    [System.NonSerialized] public IslandManager islandManager;

    [Header("Info")]
    public bool isDirty;
    public bool isLoaded;
    public bool isPlayerInZoneArea;
    public float distanceToPlayer = float.MaxValue;

    private List<ItemBase> _insertedItemBases = new List<ItemBase>();

    public void ManuelUpdate()
    {
        if (Player.instance == null)
        {
            return;
        }

        distanceToPlayer = GetDistanceToPlayer();
        isPlayerInZoneArea = distanceToPlayer <= zoneAreaRadius;

        if (Player.instance.ActiveZoneManager == null)
        {
            // Before the first zone is active the player has not been placed yet, so only the
            // start zone loads.
            if (GetStartZone() == this)
            {
                Load(true);
            }
            return;
        }

        // Other islands wait until the game has loaded and the player stands where the save put
        // them.
        if (GameManager.instance.isLoaded && isIslandZone && !isLoaded && distanceToPlayer <= loadDistance)
        {
            Load(false);
        }
    }

    /// <summary>
    /// 0 at the edge of the zone's area (and outside it), rising to 1 at arrivedRadius from the
    /// centre.
    /// </summary>
    public float GetArrivingPerc()
    {
        if (Player.instance == null)
        {
            return 0;
        }

        return Mathf.InverseLerp(zoneAreaRadius, arrivedRadius, GetDistanceToPlayer());
    }

    private float GetDistanceToPlayer()
    {
        return Vector3.Distance(Player.instance.transform.position, transform.position);
    }

    #region Start Zone

    /// <summary>
    /// The island zone the game starts in, once the game data is read: the zone of the last save,
    /// or, when no zone with an island has that id, the island zone nearest to where the player
    /// will be placed. A player with no experience is placed at the start point, whatever zone the
    /// save names, so his start zone is the start point's.
    /// </summary>
    private ZoneManager GetStartZone()
    {
        if (GameManager.instance == null || !GameManager.instance.isGameDatasLoaded || PlayerData.instance == null)
        {
            return null;
        }

        var _zones = GameManager.instance.ZoneManagers.Where(x => x != null && x.isIslandZone && x.FindIsland() != null).ToList();

        var _savedZone = PlayerData.instance.Experience == 0 ? null : _zones.FirstOrDefault(x => x.zoneId == PlayerData.instance.LastZoneId);
        if (_savedZone != null)
        {
            return _savedZone;
        }

        // A player with no experience has already been moved to the start point, a loaded one goes
        // to its saved position.
        var _spawnPoint = PlayerData.instance.Experience == 0 ? Player.instance.transform.position : PlayerData.instance.Position.ToVector3();
        return _zones.OrderBy(x => Vector3.Distance(x.transform.position, _spawnPoint)).FirstOrDefault();
    }

    #endregion Start Zone

    #region Loading

    private IslandManager FindIsland()
    {
        return FindObjectsOfType<IslandManager>(true).FirstOrDefault(x => x.zoneId == zoneId);
    }

    /// <summary>
    /// The save is applied while the island is still inactive, so the island's objects wake with
    /// their saved state. The zone counts as loaded (and, for the start zone, active) before the
    /// island wakes, so the objects find their zone from their own OnEnable and Start.
    /// </summary>
    private void Load(bool isStartZone)
    {
        if (isLoaded)
        {
            return;
        }

        var _island = FindIsland();
        if (_island == null)
        {
            return;
        }

        ApplyEnvironmentSave(_island, SaveSystem.LoadEnvironment(zoneId));

        islandManager = _island;
        isLoaded = true;
        isDirty = false;

        if (isStartZone)
        {
            Player.instance.ActiveZoneManager = this;
            PlayerData.instance.LastZoneId = zoneId;
        }

        _island.gameObject.SetActive(true);

        // Items that were dropped come to rest as they did when they were saved.
        for (int i = 0; i < _insertedItemBases.Count; i++)
        {
            if (_insertedItemBases[i] != null)
            {
                StartCoroutine(_insertedItemBases[i].SetKinematic(0, false));
            }
        }
        _insertedItemBases.Clear();

        Helper.Log("Zone Loaded : " + zoneId);
    }

    /// <summary>
    /// Each record names its object by item id and by the position it had when saved (the
    /// ItemBase's positionId); a unique moving item is found by its id alone. Inserted objects
    /// are made first from the item's model, so later records can find them; updated objects get
    /// the record and its values; deleted objects are removed, and the Delete record is kept on the
    /// island, as ItemBase keeps it, so the next save still holds it. Every object that got a record
    /// keeps it in a SaveDataObject, which the next SaveZone collects.
    /// </summary>
    private void ApplyEnvironmentSave(IslandManager island, SaveDataItem[] saveDataItems)
    {
        _insertedItemBases.Clear();

        var _records = saveDataItems.Where(x => x != null).ToList();

        foreach (var _record in _records.Where(x => x.DataType == ItemDataType.Insert))
        {
            var _itemBase = InsertItem(island, _record);
            if (_itemBase != null)
            {
                ApplyRecord(_itemBase, _record);
            }
        }

        var _itemBases = island.GetComponentsInChildren<ItemBase>(true).ToList();

        foreach (var _record in _records.Where(x => x.DataType == ItemDataType.Update))
        {
            var _itemBase = FindItemBase(_itemBases, _record);
            if (_itemBase == null)
            {
                continue;
            }

            if (_itemBase.isUniqueMovingItem)
            {
                _itemBase.transform.SetPositionAndRotation(_record.Position.ToVector3(), _record.Rotation.ToQuaternion());
            }
            ApplyRecord(_itemBase, _record);
        }

        foreach (var _record in _records.Where(x => x.DataType == ItemDataType.Delete))
        {
            var _itemBase = FindItemBase(_itemBases, _record);
            if (_itemBase != null)
            {
                _itemBases.Remove(_itemBase);
                _insertedItemBases.Remove(_itemBase);

                // Deactivated first, so the object never wakes before it is gone.
                _itemBase.gameObject.SetActive(false);
                Destroy(_itemBase.gameObject);
            }

            island.gameObject.AddComponent<SaveDataObject>().saveDataItem = _record;
        }
    }

    /// <summary>
    /// A dropped item is made again as Player.DropItemNow made it: the item's model at the saved
    /// place under the island, solid and interactive. Structures keep their colliders as they are,
    /// their own components set them up from the record.
    /// </summary>
    private ItemBase InsertItem(IslandManager island, SaveDataItem record)
    {
        var _item = Cache.GetItem(record.Id);
        if (_item == null || _item.Model == null)
        {
            Helper.LogWarning("ZoneManager : no model for the saved item " + record.Id);
            return null;
        }

        var _obj = Instantiate(_item.Model, record.Position.ToVector3(), record.Rotation.ToQuaternion(), island.transform);
        var _itemBase = _obj.GetComponent<ItemBase>();
        if (_itemBase == null)
        {
            Destroy(_obj);
            return null;
        }

        _itemBase.isHanded = false;
        _itemBase.itemId = record.Id;
        _itemBase.item = _item;

        if (_item.ItemType != ItemType.Structure)
        {
            Helper.SetAllCollidersTriger(_obj, false);

            var _info = _obj.GetComponent<InteractionInfo>();
            if (_info != null)
            {
                _info.isDisabled = false;
            }

            _insertedItemBases.Add(_itemBase);
        }

        return _itemBase;
    }

    private ItemBase FindItemBase(List<ItemBase> itemBases, SaveDataItem record)
    {
        for (int i = 0; i < itemBases.Count; i++)
        {
            if (itemBases[i] == null || itemBases[i].itemId != record.Id)
            {
                continue;
            }

            if (itemBases[i].isUniqueMovingItem || itemBases[i].positionId == record.PositionId)
            {
                return itemBases[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The record goes into the object's SaveDataObject (a new one when it has none) and its values
    /// into the ItemBase.
    /// </summary>
    private void ApplyRecord(ItemBase itemBase, SaveDataItem record)
    {
        var _saveDataObject = itemBase.GetComponent<SaveDataObject>();
        if (_saveDataObject != null)
        {
            _saveDataObject.saveDataItem = record;
        }
        else
        {
            itemBase.AddSaveDataObject(record);
        }

        itemBase.ApplySaveData();
    }

    #endregion Loading
}
