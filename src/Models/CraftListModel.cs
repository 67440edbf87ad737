using System;
using Common;

namespace Models
{
    /// <summary>
    /// One ingredient row of a recipe, joined with the product's craft settings. parentItemTypeId
    /// is the product's item type, which CraftingManager compares with ItemType. RequiredItemId is the
    /// tool the craft needs (ItemId.None for none); RequiredItemTypeId stays null when the setting
    /// has none.
    /// </summary>
    [Serializable]
    public class CraftListModel
    {
        public ItemType parentItemTypeId;
        public ItemId ParentItemId;
        public int Level;
        public ItemId ChildItemId;
        public int InputAmount;
        public int OutputAmount;
        public ItemId RequiredItemId;
        public int? RequiredItemTypeId;
        public int TimeSec;
        public AnimationType AnimationTypeId;
        public ItemId RightHandItemId;
        public ItemId LeftHandItemId;
        public bool IsVisibleInPanel;
    }

}
