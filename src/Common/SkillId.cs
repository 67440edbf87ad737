namespace Common
{
    /// <summary>
    /// Skill ids: each value is the Id of a row in the Skill table (JsonData/Skill.json), which
    /// SkillTree links by the same ids. None (0) is no skill.
    /// </summary>
    public enum SkillId
    {
        None = 0,
        LearnCombat = 1,
        LearnSwimming = 2,
        FullTransformationControl = 3,
        DeathTrick = 4,
        FinalCaptain = 5,
    }
}
