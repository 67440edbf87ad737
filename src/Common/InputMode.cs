namespace Common
{
    /// <summary>
    /// The device the player used last.
    /// </summary>
    public enum InputMode
    {
        KeyboardMouse,
        Gamepad,
    }
}
