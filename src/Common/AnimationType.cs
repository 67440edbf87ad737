namespace Common
{
    /// <summary>
    /// Crafting animations: each value is the Id of a row in the AnimationType table
    /// (JsonData/AnimationType.json), which CraftItemSetting.AnimationTypeId refers to.
    /// </summary>
    public enum AnimationType
    {
        CraftGround = 1,
        CraftStandUp = 2,
        HammeringLow = 3,
        CookingWithStickStart = 4,
        CookingStandUpLoop = 5,
    }
}
