/*
 * Holds one inventory item instance. LoadValues looks up a template from Cache by ItemId and
 * copies it field by field into this object, then sets the amount, remaining life and a fresh Guid
 * for this instance. Icon and Model are fetched lazily from CacheManager by Id. Title is
 * translated from TitleKeywordId when the game language differs from the one last used. ToItemData
 * and ToList convert to and from ItemData, and the capacity helpers compare Amount against
 * MaxPerSlot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Models;
using System.Linq;

[Serializable]
public class Item
{
    /// <summary>
    /// Template fetched from Cache in LoadValues; stays null for items built any other way.
    /// </summary>
    private Item _item;

    private Sprite _icon;
    public Sprite Icon
    {
        get
        {
            // Looked up on first read and kept; a null result is retried on the next read.
            if (_icon == null)
            {
                _icon = CacheManager.instance.GetItemSprite (Id);
            }
            return _icon;
        }
    }

    private GameObject _model;
    public GameObject Model
    {
        get
        {
            if (_model == null)
            {
                _model = CacheManager.instance.GetItemModel (Id);
            }
            return _model;
        }
    }

    public ItemId Id;

    public int TitleKeywordId;

    public int Amount;
    public int MaxPerSlot;

    public float TotalLifeTime;

    float _currentLifeTime;
    /// <summary>
    /// Setter clamps to 0..TotalLifeTime: with TotalLifeTime 100, setting 150 stores 100 and -5
    /// stores 0.
    /// </summary>
    public float CurrentLifeTime
    {
        get
        {
            return _currentLifeTime;
        }
        set
        {
            _currentLifeTime = Mathf.Clamp (value, 0, TotalLifeTime);
        }
    }

    public int Damage;

    public ItemType ItemType;

    public Keyword ItemTypeKeywordId;

    public bool IsInteractive;

    public string RightHandPosition;
    public string RightHandRotation;
    public string LeftHandPosition;
    public string LeftHandRotation;

    public int MaxAngle;

    public Guid GuidId;

    public string SpecialInfo;

    public bool IsCarriable;

    public bool IsDropLocked;

    public bool ShowLifeBar;

    public bool IsOnWater;

    public int Price;

    public int TradeMaxAmount;

    public WeaponType WeaponType;

    string _Title;
    public string Title
    {
        get
        {
            // Translation reruns only when the language setting changed since the last read;
            // LoadItem copies both the text and TitleLanguage from the template, so a copy reuses
            // that text until the language differs.
            if (TitleLanguage != SettingsManager.instance.gameSetting.language)
            {
                TitleLanguage = SettingsManager.instance.gameSetting.language;
                _Title = Helper.Translate (TitleKeywordId);
            }
            return _Title;
        }
        set
        {
            // Setting the text leaves TitleLanguage alone, so a later language change overwrites
            // it with a translation.
            _Title = value;
        }
    }

    Language TitleLanguage;

    public Item () { }

    public Item (ItemData _itemData)
    {
        LoadValues (_itemData.Id, _itemData.Amount, _itemData.Life);
    }

    public Item (ItemId id, int amount = 1)
    {
        LoadValues (id, amount);
    }

    public Item (ItemId id, int amount, float life)
    {
        LoadValues (id, amount, life);
    }

    public Item (ItemBase itembase, bool isSubItemBase)
    {
        if (isSubItemBase)
        {
            LoadValues (itembase.subItemId, itembase.item.Amount);
        }
        else
        {
            LoadValues (itembase.itemId, itembase.item.Amount);
        }
    }

    public Item (Item item, int amount)
    {
        LoadItem (item, amount);
    }

    public void LoadValues (ItemId id, int amount = 1, float life = 0)
    {
        // None returns at once, leaving every field, GuidId included, as it was.
        if (id == ItemId.None)
        {
            return;
        }

        _item = Cache.GetItem (id);
        LoadItem (_item, amount, life);
        // Assigned after LoadItem, which copies the template's GuidId, so each item loaded by id
        // gets its own Guid; the Item(Item, int) constructor skips this and keeps the source's
        // Guid.
        GuidId = Guid.NewGuid ();
    }

    private void LoadItem (Item item, int amount, float life = 0)
    {
        Id = item.Id;
        this.Title = item.Title;
        this.TitleKeywordId = item.TitleKeywordId;
        TitleLanguage = item.TitleLanguage;

        MaxPerSlot = item.MaxPerSlot;
        // Set before CurrentLifeTime because that setter clamps to it; in the other order the
        // clamp would use the previous bound.
        TotalLifeTime = item.TotalLifeTime;
        //If value set then use life value otherwise use the source item's current life time
        CurrentLifeTime = life > 0 ? life : item.CurrentLifeTime;
        Damage = item.Damage;
        RightHandPosition = item.RightHandPosition;
        RightHandRotation = item.RightHandRotation;
        LeftHandPosition = item.LeftHandPosition;
        LeftHandRotation = item.LeftHandRotation;
        ItemType = item.ItemType;
        ItemTypeKeywordId = item.ItemTypeKeywordId;
        MaxAngle = item.MaxAngle;
        Amount = amount;
        GuidId = item.GuidId;
        IsCarriable = item.IsCarriable;
        IsDropLocked = item.IsDropLocked;
        ShowLifeBar = item.ShowLifeBar;
        IsOnWater = item.IsOnWater;
        WeaponType = item.WeaponType;
        Price = item.Price;
        TradeMaxAmount = item.TradeMaxAmount;
    }

    public static List<Item> ToList (List<ItemData> input)
    {
        // Only Id and Amount are copied and no template lookup happens, so every other field keeps
        // its default.
        return input.Select (x => new Item ()
        {
            Id = x.Id,
                Amount = x.Amount
        }).ToList ();
    }

    public ItemData ToItemData ()
    {
        return new ItemData (Id, Amount, CurrentLifeTime);
    }

    public bool HasAvaibleCapacity ()
    {
        // With MaxPerSlot 10 and Amount 7 there is room; at Amount 10 there is none.
        return Amount < MaxPerSlot;
    }

    public int GetAvaibleCapacity ()
    {
        // 10 - 7 gives 3; an Amount above MaxPerSlot gives a negative result.
        return MaxPerSlot - Amount;
    }

    public void Empty ()
    {
        // Copies from a blank Item with amount 0, resetting the copied fields to defaults, GuidId
        // included.
        LoadItem (new Item (), 0);
    }

    public Item Clone ()
    {
        // Shallow copy: reference fields such as the cached sprite, model and template are shared,
        // and GuidId is the same.
        return (Item)this.MemberwiseClone ();
    }
}
