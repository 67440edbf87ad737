/*
 * Serializable keyword record with id, name and a translation description string.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class KeywordDTO
    {
        public string DescForTrans;
        public int Id;
        public string Name;
    }

}
