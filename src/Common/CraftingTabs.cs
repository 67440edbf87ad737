namespace Common
{
    /// <summary>
    /// The crafting panel's filter tabs; a tab button passes its number.
    /// </summary>
    public enum CraftingTabs
    {
        None,
        Resources,
        Tools,
        Weapons,
        Structures,
        FoodsAndWaters,
    }
}
