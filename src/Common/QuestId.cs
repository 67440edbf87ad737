namespace Common
{
    /// <summary>
    /// Quest ids: each value is the Id of a row in the Quest table (JsonData/Quest.json); QuestN is
    /// N. A RequiredQuestId of 0 (no member) means no required quest.
    /// </summary>
    public enum QuestId
    {
        Quest1 = 1,
        Quest4 = 4,
        Quest9 = 9,
        Quest18 = 18,
        Quest20 = 20,
        Quest23 = 23,
        Quest25 = 25,
        Quest26 = 26,
        Quest27 = 27,
        Quest29 = 29,
        Quest31 = 31,
        Quest32 = 32,
        Quest33 = 33,
        Quest34 = 34,
        Quest35 = 35,
    }
}
