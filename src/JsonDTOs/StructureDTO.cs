/*
 * Serializable structure record of item id, max angle and an int on-water flag.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class StructureDTO
    {
        public int Id;
        public int IsOnWater;
        public int ItemId;
        public int MaxAngle;
    }

}
