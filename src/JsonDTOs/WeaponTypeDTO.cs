/*
 * Serializable weapon type record of id and name.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class WeaponTypeDTO
    {
        public int Id;
        public string Name;
    }

}
