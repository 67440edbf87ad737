/*
 * Serializable quest objective record of public fields; each nullable id may be left null, while
 * plain ints such as Amount and OrderNr default to zero.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class QuestObjectiveDTO
    {
        public int? AlternateItemId;
        public int Amount;
        /// <summary>
        /// Either icon visibility bound may be null, and nothing here keeps the minimum below the
        /// maximum.
        /// </summary>
        public int? IconVisibleMax;
        public int? IconVisibleMin;
        public int Id;
        public int? ItemId;
        public int? ItemTypeId;
        public int? LocationId;
        public int? NpcId;
        public int? NpcTypeId;
        public int OrderNr;
        public int QuestId;
        public int QuestObjectiveTypeId;
        public bool ShowDistanceAlways;
        public bool ShowIcon;
        public int? ZoneId;
    }

}
