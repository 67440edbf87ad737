/*
 * Serializable craft setting record of public fields; the int? item and type ids may be null,
 * while the plain int fields default to zero.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class CraftItemSettingDTO
    {
        public int AnimationTypeId;
        public int Id;
        public int IsVisibleInPanel;
        public int ItemId;
        public int? LeftHandItemId;
        public int Level;
        public int OutputAmount;
        public int? RequiredItemId;
        public int? RequiredItemTypeId;
        public int? RightHandItemId;
        public int TimeSec;
    }

}
