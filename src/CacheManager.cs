using System;
using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Scene-held assets the code asks for by id: each item's icon and model, and a few shared objects
/// (the navigation icon prefab, the fire stick's particles and a pool of sand piles for digging).
/// </summary>
public class CacheManager : MonoBehaviour
{
    public static CacheManager instance;

    /// <summary>
    /// An item's icon.
    /// </summary>
    [Serializable]
    public class ItemSprite
    {
        public ItemId itemId;
        public Sprite sprite;
    }

    /// <summary>
    /// An item's model prefab.
    /// </summary>
    [Serializable]
    public class ItemModel
    {
        public ItemId itemId;
        public GameObject model;
    }

    [Header("Referances")]
    public GameObject NavIcon;
    public ParticleSystem FireStickParticles;
    [SerializeField] private List<ItemSprite> itemSprites = new List<ItemSprite>();
    [SerializeField] private List<ItemModel> itemModels = new List<ItemModel>();
    [SerializeField] private GameObject sandPilePrefab;

    [Header("Settings")]
    [SerializeField] private int sandPileCount = 5;

    private readonly List<GameObject> sandPiles = new List<GameObject>();
    private int nextSandPileIndex;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// The item's icon, or null when the scene has none for it.
    /// </summary>
    public Sprite GetItemSprite(ItemId itemId)
    {
        ItemSprite _itemSprite = itemSprites.Find(x => x.itemId == itemId);
        return _itemSprite != null ? _itemSprite.sprite : null;
    }

    /// <summary>
    /// The item's model prefab, or null when the scene has none for it.
    /// </summary>
    public GameObject GetItemModel(ItemId itemId)
    {
        ItemModel _itemModel = itemModels.Find(x => x.itemId == itemId);
        return _itemModel != null ? _itemModel.model : null;
    }

    /// <summary>
    /// The next pile of the pool, in turn, so the oldest pile is moved once all have been used. The
    /// pool is made from the prefab on first use.
    /// </summary>
    public GameObject GetNextSandPile()
    {
        if (sandPiles.Count == 0)
        {
            for (int i = 0; i < sandPileCount; i++)
            {
                GameObject _sandPile = Instantiate(sandPilePrefab, transform);
                _sandPile.SetActive(false);
                sandPiles.Add(_sandPile);
            }
        }

        GameObject _nextSandPile = sandPiles[nextSandPileIndex];
        nextSandPileIndex = (nextSandPileIndex + 1) % sandPiles.Count;
        return _nextSandPile;
    }
}
