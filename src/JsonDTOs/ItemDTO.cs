/*
 * Serializable item record of public fields; the nullable ints may be null when absent, while
 * plain ints default to zero.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ItemDTO
    {
        public int? Damage;
        public int Id;
        public int? IsCarriable;
        public int? IsDropLocked;
        public int ItemTypeId;
        /// <summary>
        /// Hand positions and rotations are stored as raw strings, and this class does not parse
        /// them.
        /// </summary>
        public string LeftHandPosition;
        public string LeftHandRotation;
        public int LifeTime;
        public int MaxPerSlot;
        public string Name;
        public int? Price;
        public string RightHandPosition;
        public string RightHandRotation;
        public int? ShipLevel;
        public int? ShowLifeBar;
        public int TitleKeywordId;
        public int? TradeMaxAmount;
        public int? WeaponTypeId;
    }

}
