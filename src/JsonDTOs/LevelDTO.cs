/*
 * Serializable level record pairing an id with the experience it requires.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class LevelDTO
    {
        public int Id;
        public int RequiredExp;
    }

}
