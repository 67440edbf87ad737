/*
 * Serializable pairing of an item id with a game object, both unset by default.
 */
using System;
using Common;
using UnityEngine;

namespace Models
{
    [Serializable]
    public class ZoomableItem
    {
        public ItemId itemId = ItemId.invalid;
        public GameObject itemObject = null;
    }

}
