/*
 * Draws a software cursor over the HUD while its canvas group alpha is 1, moving it from the mouse
 * or from gamepad virtual-stick input, and tracks the UI button under it. Each LateUpdate hides
 * the system cursor, moves the cursor, raycasts the UI there and sends pointer enter and exit to
 * the hovered button; Update invokes that button's click on the main UI button press. A
 * short-lived info popup is placed beside the cursor and kept on screen.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CursorController : MonoBehaviour
{
    public static CursorController instance;

    [Header("Cursor")]
    [SerializeField] private RectTransform hudScreenRect;
    [SerializeField] private Sprite gamepadSpriteDefault;
    [SerializeField] private Sprite gamepadSpriteOver;
    [SerializeField] private Image cursorImage;
    [SerializeField] private RectTransform cursor;
    [SerializeField] private CanvasGroup canvas;

    [Header("Item Info")]
    [SerializeField] private RectTransform infoPopupTrans;
    [SerializeField] private Image infoPopupBackground;
    [SerializeField] private TMPro.TextMeshProUGUI infoPopupContentText;

    [SerializeField] private Vector2 defaultPaddings;

    private PointerEventData eventDataCurrentPosition;
    private Button btn;
    private Button btnNew;
    private System.Collections.Generic.List<RaycastResult> raycastResultList;

    private float itemInfoTimeLeft;

    private GameObject infoPopupObj;
    private RectTransform infoPopupBackgroundTrans;

    void OnEnable()
    {
        instance = this;
        cursorImage.sprite = gamepadSpriteDefault;
        infoPopupObj = infoPopupTrans.gameObject;
        infoPopupBackgroundTrans = infoPopupBackground.GetComponent<RectTransform>();
    }

    void Update()
    {
        // The click goes to btn, the button recorded by the previous LateUpdate, and the attack
        // button is then marked locked.
        if (InputListener.instance.uiMainButton.IsPressedDown && btn != null)
        {
            btn.onClick.Invoke();
            InputListener.instance.attackButton.IsLocked = true;
        }
    }

    void LateUpdate()
    {
        Cursor.visible = false;
        // The system cursor is always hidden; it is unlocked only while this software cursor is
        // visible.
        Cursor.lockState = IsVisible() ? CursorLockMode.None : CursorLockMode.Locked;

        if (IsVisible())
        {
            MoveCursor();
            UpdateForItemInfoPopUp();
        }
        else
        {
            // Clearing the hovered button while hidden stops Update from clicking a button the
            // player cannot see.
            btn = null;
        }
    }

    private void UpdateForItemInfoPopUp()
    {
        itemInfoTimeLeft -= Time.unscaledDeltaTime;
        // The popup stays active only while ShowItemInfo keeps resetting the 0.15 s countdown; a
        // single call shows it for about that long.
        infoPopupObj.SetActive(itemInfoTimeLeft > 0f);
    }

    private Vector3 _mousePos;

    private void MoveCursor()
    {
        if (InputListener.instance.inputMode.Equals(InputMode.Gamepad))
        {
            // The cursor moves by the stick value scaled by the sensitivity setting and unscaled
            // frame time. Example: stick (1,0), sensitivity 500 and a 0.02 s frame give a 10 pixel
            // step right.
            _deltaValue = InputListener.instance.VirtualCursor;
            _deltaValue *= SettingsManager.instance.gameSetting.cursorSensitivity * Time.unscaledDeltaTime;
            _currentPosition = cursor.position;
            _newPosition = _currentPosition + _deltaValue;

            _newPosition.x = Mathf.Clamp(_newPosition.x, 0, Screen.width);
            _newPosition.y = Mathf.Clamp(_newPosition.y, 0, Screen.height);

            // The clamped screen point is converted into the HUD rect's local space; a null camera
            // is the screen-space overlay case.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(hudScreenRect, _newPosition, null, out _anchorPosition);
            cursor.anchoredPosition = _anchorPosition;

            eventDataCurrentPosition = new PointerEventData(EventSystem.current)
            {
                position = new Vector2(_newPosition.x, _newPosition.y)
            };
        }
        else
        {
            // The mouse position goes into HUD local space and back to world space, so the cursor
            // sits over the pointer.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(hudScreenRect.transform as RectTransform, Input.mousePosition, null, out _movePos);
            _mousePos = hudScreenRect.transform.TransformPoint(_movePos);
            cursor.position = _mousePos;

            eventDataCurrentPosition = new PointerEventData(EventSystem.current)
            {
                position = new Vector2(cursor.position.x, cursor.position.y)
            };
        }

        // Only the first raycast hit carrying a Button is used.
        raycastResultList = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, raycastResultList);

        btnNew = null;
        foreach (var item in raycastResultList)
        {
            btnNew = item.gameObject.GetComponent<Button>();
            if (btnNew != null)
            {
                break;
            }
        }

        if (btnNew == null)
        {
            cursorImage.sprite = gamepadSpriteDefault;
            if (btn != null)
            {
                btn.OnPointerExit(null);
                btn = null;
            }
        }
        else if (!btnNew.Equals(btn))
        {
            // A different button is under the cursor: show the over sprite, send exit to the old
            // one and enter to the new. The same button as last frame triggers nothing.
            cursorImage.sprite = gamepadSpriteOver;
            if (btn != null)
            {
                btn.OnPointerExit(null);
            }
            btn = btnNew;
            btnNew.OnPointerEnter(null);
        }
    }

    public bool IsVisible()
    {
        return canvas.alpha == 1;
    }

    public void SetVisible(bool newState)
    {
        canvas.alpha = newState ? 1 : 0;
    }

    public Vector2 GetPosition()
    {
        return cursor.position;
    }

    public Button GetButton()
    {
        // Returns the button from the latest raycast, which is null when none was hit.
        return btnNew;
    }

    public T GetButtonComponent<T>() where T : UnityEngine.Object
    {
        return btnNew.GetComponent<T>();
    }

    public void ShowItemInfo(string _content)
    {
        itemInfoTimeLeft = 0.15f;

        _content.SetTextMeshProUGUI(ref infoPopupBackground, ref infoPopupContentText);

        SetAnchorToCursor(ref infoPopupTrans, infoPopupBackgroundTrans);
    }

    private Vector3 _tempLocPos;
    private Vector2 _currentPosition;
    private Vector2 _newPosition;
    private Vector2 _deltaValue;
    private Vector2 _movePos;
    private Vector2 _anchorPosition;

    public void SetAnchorToCursor(ref RectTransform _inputRectTransform, RectTransform _inputBackgroundRectTransform)
    {
        _inputRectTransform.anchoredPosition = defaultPaddings;

        // If the background width would carry the popup past the right screen edge, it is placed
        // to the left, offset by its width plus padding.
        if (_inputRectTransform.position.x + (_inputBackgroundRectTransform.sizeDelta.x) > Screen.width)
        {
            _tempLocPos.x = -defaultPaddings.x - _inputBackgroundRectTransform.sizeDelta.x;
        }
        else
        {
            _tempLocPos.x = defaultPaddings.x;
        }

        // Likewise, if its height would carry it below the bottom edge, it is moved up by its
        // height less the padding.
        if (_inputRectTransform.position.y - (_inputBackgroundRectTransform.sizeDelta.y) < 0)
        {
            _tempLocPos.y = _inputBackgroundRectTransform.sizeDelta.y - defaultPaddings.y;
        }
        else
        {
            _tempLocPos.y = defaultPaddings.y;
        }

        // Offset by half the cursor size right and down. Example: padding (10,-10), a 32x32 cursor
        // and no flip give (26,-26).
        _inputRectTransform.anchoredPosition = new Vector2(_tempLocPos.x + cursor.sizeDelta.x * .5f, _tempLocPos.y - cursor.sizeDelta.y * .5f);
    }
}
