/*
 * Serializable record of one placed item's saved state, plus a MonoBehaviour that carries one such
 * record on a GameObject. Set copies identity, transform and item state from an ItemBase into a
 * record before saving. Load writes the changeable part back onto an ItemBase after loading, and
 * leaves identity and placement to the caller.
 */
using System.Collections.Generic;
using Common;
using Models;
using UnityEngine;

[System.Serializable]
public class SaveDataItem
{
    public string                   PositionId;
    public ItemDataType             DataType;
    public ItemId                   Id;
    public Vector3Data              Position;
    public QuaternionData           Rotation;
    public int                      Amount;
    public float                    Life;
    public bool                     IsBuilded;
    public List<ItemData>           GatheredItems;
    public List<ItemData>           StorageItemDatas;
    public List<ItemData>           StorageItems;

    public static void Set(ItemDataType _dataType, SaveDataItem _itemData, ItemBase _itemBase, Transform _transform)
    {
        _itemData.DataType          = _dataType;
        _itemData.Id                = _itemBase.itemId;
        
        _itemData.Position          = Converter.ToVector3Data(_transform.position);
        _itemData.Rotation          = Converter.ToQuaternionData(_transform.rotation);
        // The position turned into a string serves as PositionId, so two items saved at the same
        // position get the same id.
        _itemData.PositionId        = Converter.ToString(_transform.position); 
        
        _itemData.Amount            = _itemBase.item.Amount;
        _itemData.Life              = _itemBase.item.CurrentLifeTime;
        
        // The list is stored by reference, so later changes to the item's list also show in this
        // record until it is written out.
        _itemData.StorageItemDatas  = _itemBase.storageItemDatas;
        _itemData.StorageItems      = Converter.ToItemDataList(_itemBase.storageItems);

        _itemData.IsBuilded         = _itemBase.isBuilded;
    }

    /// <summary>
    /// Only amount, lifetime, storage and the built flag are restored; DataType, Id, position and
    /// rotation are left to the caller.
    /// </summary>
    public static void Load(SaveDataItem _saveDataItem, ItemBase _itemBase)
    {
        _itemBase.item.Amount               = _saveDataItem.Amount;
        _itemBase.item.CurrentLifeTime      = _saveDataItem.Life;
        _itemBase.storageItemDatas          = _saveDataItem.StorageItemDatas;
        _itemBase.storageItems              = Converter.ToItemList(_saveDataItem.StorageItems);
        _itemBase.isBuilded                 = _saveDataItem.IsBuilded;
    }
}

public class SaveDataObject:MonoBehaviour
{
    public SaveDataItem saveDataItem;

    public SaveDataObject()
    {
        // Each component starts with its own empty record, so Set can fill it without a null
        // check.
        saveDataItem = new SaveDataItem();
    }
}
