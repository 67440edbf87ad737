using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;

/// <summary>
/// Drives a virtual mouse device from the gamepad's left stick so the UI treats it like a real
/// mouse. It also swaps between this cursor and the system cursor when the control scheme changes.
/// </summary>
public class HerCursorCode : MonoBehaviour
{
    [SerializeField] private PlayerInput playerInput;
    [SerializeField] private RectTransform canvasRectTransform;
    [SerializeField] private RectTransform cursorTransform;
    [SerializeField] private float cursorSpeed = 1000f;
    [SerializeField] private float padding = 50f;

    private string previousControlScheme = "";
    private const string gamepadScheme = "Gamepad";
    private const string mouseScheme = "Keyboard&Mouse";

    private Mouse virtualMouse;
    private Mouse currentMouse;
    private bool previousMouseState;
    private Vector2 _anchorPosition;

    private void OnEnable()
    {
        currentMouse = Mouse.current;

        // OnDisable removes the device but keeps the reference, so a later enable adds the same
        // device back instead of creating another one.
        if (virtualMouse == null)
            virtualMouse = (Mouse)InputSystem.AddDevice("VirtualMouse");
        else if (!virtualMouse.added)
            InputSystem.AddDevice(virtualMouse);

        // Pairing makes this player's input user receive the virtual mouse's events.
        InputUser.PerformPairingWithDevice(virtualMouse, playerInput.user);

        if (cursorTransform != null)
        {
            Vector2 anchor = cursorTransform.anchoredPosition;
            // Starts the virtual pointer where the on-screen cursor already sits, so it does not
            // jump.
            InputState.Change(virtualMouse.position, anchor);
        }

        // Runs after every input system update, not once per frame.
        InputSystem.onAfterUpdate += UpdateMotion;
        playerInput.onControlsChanged += OnControlsChanged;
    }

    private void OnDisable()
    {
        if (virtualMouse != null && virtualMouse.added)
            InputSystem.RemoveDevice(virtualMouse);

        InputSystem.onAfterUpdate -= UpdateMotion;
        playerInput.onControlsChanged -= OnControlsChanged;
    }

    private void UpdateMotion()
    {
        if (virtualMouse == null || Gamepad.current == null)
            return;

        Vector2 deltaValue = Gamepad.current.leftStick.ReadValue();
        // Scaled by frame time. With full stick and speed 1000, the pointer moves 1000 pixels per
        // second.
        deltaValue *= cursorSpeed * Time.deltaTime;

        Vector2 currentPosition = virtualMouse.position.ReadValue();
        Vector2 newPosition = currentPosition + deltaValue;

        // Keeps the pointer padding pixels inside the screen. With padding 50 on a 1920-wide
        // screen, x stays within 50..1870.
        newPosition.x = Mathf.Clamp(newPosition.x, padding, Screen.width - padding);
        newPosition.y = Mathf.Clamp(newPosition.y, padding, Screen.height - padding);

        InputState.Change(virtualMouse.position, newPosition);
        InputState.Change(virtualMouse.delta, deltaValue);

        bool aButtonIsPressed = Gamepad.current.aButton.isPressed;

        if (previousMouseState != aButtonIsPressed)
        {
            MouseState mouseState;

            // Copies the whole state so only the left button changes, and the position and delta
            // written above are kept.
            virtualMouse.CopyState(out mouseState);
            mouseState.WithButton(MouseButton.Left, aButtonIsPressed);

            InputState.Change(virtualMouse, mouseState);

            previousMouseState = aButtonIsPressed;
        }

        AnchorCursor(newPosition);
    }

    /// <summary>
    /// Converts screen pixels to canvas-local space. A null camera suits a Screen Space Overlay
    /// canvas.
    /// </summary>
    private void AnchorCursor(Vector2 position)
    {
        // En güncel pozisyonla tekrar hesapla
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, position, null, out _anchorPosition);

        cursorTransform.anchoredPosition = _anchorPosition;
    }

    private void OnControlsChanged(PlayerInput input)
    {
        // previousControlScheme makes each branch run once per switch. Repeated notifications for
        // the same scheme do nothing.
        if (playerInput.currentControlScheme == mouseScheme && previousControlScheme != mouseScheme)
        {
            cursorTransform.gameObject.SetActive(false);
            Cursor.visible = true;

            // The real cursor reappears where the virtual one was.
            currentMouse.WarpCursorPosition((virtualMouse.position.ReadValue()));

            previousControlScheme = mouseScheme;
        }
        else if (playerInput.currentControlScheme == gamepadScheme && previousControlScheme != gamepadScheme)
        {
            cursorTransform.gameObject.SetActive(true);
            Cursor.visible = false;

            // The reverse hand-off: the virtual pointer and the on-screen cursor start at the real
            // mouse position.
            InputState.Change(virtualMouse.position, currentMouse.position.ReadValue());

            AnchorCursor(currentMouse.position.ReadValue());

            previousControlScheme = gamepadScheme;
        }
    }
}
