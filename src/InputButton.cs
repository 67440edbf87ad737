using System;

/// <summary>
/// The state of one input button, as InputListener keeps it: held, pressed this frame, released
/// this frame, and locked. Serializable, so every InputButton field of InputListener exists before
/// its first event.
/// </summary>
[Serializable]
public class InputButton
{
    /// <summary>
    /// True from the press until the release.
    /// </summary>
    public bool IsPressing;

    /// <summary>
    /// True on the frame the button is released; InputListener clears it in LateUpdate.
    /// </summary>
    public bool IsPressedUp;

    /// <summary>
    /// A lock consumes the current press: while it is set, IsPressedDown reads false for everyone
    /// who asks after it, so a press handled by the UI or a panel is not also taken by gameplay.
    /// InputListener clears it on the button's next press or release. IsPressing is not locked.
    /// </summary>
    public bool IsLocked;

    private bool isPressedDown;

    /// <summary>
    /// True on the frame the button is pressed, unless the press is locked. InputListener clears it
    /// in LateUpdate.
    /// </summary>
    public bool IsPressedDown
    {
        get { return isPressedDown && !IsLocked; }
        set { isPressedDown = value; }
    }
}
