namespace Common
{
    /// <summary>
    /// Achievement ids: each value is the Id of a row in the Achievement table
    /// (JsonData/Achievement.json). The member name is the achievement's name on the store.
    /// </summary>
    public enum AchievementId
    {
        TheJourneyBegins = 1,
        TheSailor = 2,
        TheCurse = 3,
        Arrested = 4,
        TheFlyingKick = 5,
        CampOut = 6,
        ClimateChanger = 7,
        GoldTooth = 8,
        BeginnerSurvivor = 9,
        IntermediateSurvivor = 10,
        ExpertSurvivor = 11,
        BeginnerMerchant = 12,
        IntermediateMerchant = 13,
        ExpertMerchant = 14,
        BeginnerSharkHunter = 15,
        IntermediateSharkHunter = 16,
        ExpertSharkHunter = 17,
        BeginnerFishHunter = 18,
        IntermediateFishHunter = 19,
        ExpertFishHunter = 20,
        BeginnerChef = 21,
        IntermediateChef = 22,
        ExpertChef = 23,
        BeginnerBuilder = 24,
        IntermediateBuilder = 25,
        ExpertBuilder = 26,
        BeginnerThief = 27,
        IntermediateThief = 28,
        ExpertThief = 29,
    }
}
