using System;

namespace Models
{
    /// <summary>
    /// Saved progress of one quest objective: the objective's id and the amount reached so far.
    /// </summary>
    [Serializable]
    public class QuestData
    {
        public int Id;
        public int Amount;
    }

}
