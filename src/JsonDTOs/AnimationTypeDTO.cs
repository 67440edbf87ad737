/*
 * Serializable pair of an integer id and a name, with no behavior.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class AnimationTypeDTO
    {
        public int Id;
        public string Name;
    }

}
