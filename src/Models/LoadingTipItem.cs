/*
 * Serializable loading tip entry; the keyword starts invalid and both level bounds start at zero.
 */
using System;
using Common;

namespace Models
{
    [Serializable]
    public class LoadingTipItem
    {
        public Keyword keywordId = Keyword.invalid;
        public int minLevel = 0;
        public int maxLevel = 0;
    }

}
