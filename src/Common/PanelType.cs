namespace Common
{
    /// <summary>
    /// The tabbed panels the panels button opens.
    /// </summary>
    public enum PanelType
    {
        None,
        Crafting,
        QuestLog,
        SkillTree,
    }
}
