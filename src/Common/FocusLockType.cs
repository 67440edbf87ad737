namespace Common
{
    /// <summary>
    /// Whether the focus button is held or toggled.
    /// </summary>
    public enum FocusLockType
    {
        Hold,
        Toggle,
    }
}
