namespace Common
{
    /// <summary>
    /// The player's input actions. Each name equals the name of an action in the input map, because
    /// the input code compares action names with these names.
    /// </summary>
    public enum Buttons
    {
        Move,
        Look,
        Attack,
        Jump,
        SecondaryInteraction,
        Aim,
        Panels,
        SkeletonMode,
        DeathTrick,
        Roll,
        Interaction,
        Map,
        Inventory,
        Menu,
        PhotoMode,
        UIMainAction,
        UISideAction,
        UIBack,
        HorizontalScroll,
        VerticalScroll,
    }
}
