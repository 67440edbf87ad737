/*
 * Places navigation icons on screen for tracked transforms and keeps the location panel's
 * background and zone text current. Owners call ShowIconOnScreen for their icon each frame. Far
 * targets in front of the camera are lined up on one row inside the panel, and targets behind it
 * are drawn at the screen edge with a rotated border. Once a second, while the game is loaded, the
 * background switches to the danger sprite when the player is under attack, and the location text
 * is re-translated after a language change. The underscore fields are scratch values reused across
 * calls.
 */
using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NavigationManager : MonoBehaviour
{
    public static NavigationManager instance;

    [Header("Referances")]
    [SerializeField] private RectTransform panelRect;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite normalBackground;
    [SerializeField] private Sprite dangerBackground;
    [SerializeField] private TextMeshProUGUI locationText;
    public Transform Icons;

    [Header("Settings")]
    [SerializeField] private float indicatorOffscreenBorder = 0.075f;

    // Variables
    private int dist;
    private float _angle;
    private float _cos;
    private float _sin;
    private float _cotangent;
    private float _offset;
    private float _boundsY;
    private bool iconState;
    private bool textState;
    private bool iconBorderState;
    private Vector3 posLoc;
    private Vector3 _newIconPos;
    private Vector3 _screenBounds;
    private Vector3 _screenCenter;
    private Vector3 _position;
    private Keyword _lastKeyword;
    private Language previousLanguage;

    private void OnEnable()
    {
        instance = this;

        InvokeRepeating("UpdatePerSecond", 1, 1); // Limits the calls into onece a second
    }

    private void OnDisable()
    {
        // Cancelling here keeps a later OnEnable from stacking a second repeating call.
        CancelInvoke("UpdatePerSecond");
    }

    private void UpdatePerSecond()
    {
        if (GameManager.instance.isLoaded)
        {
            UpdateBackgroundImage();
            CheckLanguageChange();
        }
    }

    private void CheckLanguageChange()
    {
        if (previousLanguage != SettingsManager.instance.gameSetting.language)
        {
            previousLanguage = SettingsManager.instance.gameSetting.language;

            // Resetting to Keyword.Exit makes the guard in SetLocationText pass for any other zone
            // keyword, so the text is re-translated into the new language.
            _lastKeyword = Keyword.Exit;

            SetLocationText(Cache.GetZoneItem(Player.instance.ActiveZoneManager.zoneId).Description);
        }
    }

    public void SetLocationText(Keyword _keyword)
    {
        // Translation is skipped when the keyword is unchanged.
        if (_keyword != _lastKeyword)
        {
            _lastKeyword = _keyword;

            locationText.SetText(Helper.Translate(_keyword));
        }
    }

    public void UpdateBackgroundImage()
    {
        if (Player.instance.attackers.isUnderattack)
        {
            backgroundImage.sprite = dangerBackground;
        }
        else
        {
            backgroundImage.sprite = normalBackground;
        }
    }

    public void ShowIconOnScreen(NavIconHolder iconHolder, Transform actor, int maxDistance, int minDistance, float showIconOnItemUntilDistance, string desc, float verticalOffset, bool showDistance, bool showDistanceAlways)
    {
        if (iconHolder == null)
        {
            return;
        }

        // Every path starts hidden; only a branch that passes its distance and screen checks turns
        // parts on, and the final block applies these flags.
        iconState = iconBorderState = textState = false;
        _position = actor.position;

        if (CameraController.IsFrontOfTheCamera(_position))
        {
            // Distance is counted in tens of world units, rounded up, so 95 and 100 both give 10
            // and 101 gives 11. This value is compared with the min and max and shown as the text.
            dist = Mathf.CeilToInt(Helper.GetDistance(Player.instance.position, _position) / 10f);

            if (dist <= maxDistance)
            {
                _newIconPos = CameraController.main.WorldToScreenPoint(_position);
                _newIconPos.z = 0;

                iconHolder.transform.position = _newIconPos;

                if (dist > minDistance)
                {
                    // Far targets keep only their horizontal screen position and move to
                    // verticalOffset in the parent's local space, so they line up on one row.
                    posLoc = iconHolder.transform.localPosition;
                    posLoc.y = verticalOffset;
                    posLoc.z = 0;

                    // The icon is shown only within width/2.1 of the panel centre; an 840-wide
                    // panel allows x from −400 to 400.
                    if (posLoc.x >= -panelRect.sizeDelta.x / 2.1f && posLoc.x <= panelRect.sizeDelta.x / 2.1f)
                    {
                        iconState = true;

                        iconHolder.transform.localPosition = posLoc;

                        // Show distance text only in central field
                        if (posLoc.x >= -panelRect.sizeDelta.x / 8f && posLoc.x <= panelRect.sizeDelta.x / 8f)
                        {
                            // Text appears within width/8 of the centre, which is ±105 for an
                            // 840-wide panel, and only if the caller asked for distance.
                            if (showDistance)
                            {
                                textState = true;
                            }
                        }
                    }
                }
                else
                {
                    // Close targets keep their true screen position, and the icon shows only above
                    // the caller's threshold: 0 shows it at any distance above zero, and a huge
                    // value hides it.
                    if (dist > showIconOnItemUntilDistance)
                    {
                        iconState = true;
                    }

                    // Up close, showDistanceAlways decides whether the number still appears.
                    textState = showDistanceAlways;
                }
            }
        }
        else
        {
            dist = Mathf.CeilToInt(Helper.GetDistance(Player.instance.position, _position) / 10f);

            // Behind the camera, the same threshold also gates the edge indicator.
            if (dist > showIconOnItemUntilDistance)
            {
                if (dist <= maxDistance)
                {
                    _newIconPos = CameraController.main.WorldToScreenPoint(_position);
                    // A negative z means the point is behind the camera, where the projection
                    // flips; mirroring through the screen centre restores the side the target is
                    // on.
                    if (_newIconPos.z < 0)
                    {
                        _newIconPos.x = Screen.width - _newIconPos.x;
                        _newIconPos.y = Screen.height - _newIconPos.y;
                    }

                    _screenCenter = new Vector3(Screen.width, Screen.height, 0) / 2;
                    _newIconPos -= _screenCenter;

                    // This is the angle of the direction from screen centre. Subtracting 90° makes
                    // straight up 0, so _cos holds the sine of the original angle, _sin holds its
                    // cosine, and _cotangent equals y / x.
                    _angle = Mathf.Atan2(_newIconPos.y, _newIconPos.x);
                    _angle -= 90 * Mathf.Deg2Rad;

                    _cos = Mathf.Cos(_angle);
                    _sin = -Mathf.Sin(_angle);
                    _cotangent = _cos / _sin;
                    _offset = Mathf.Min(_screenCenter.x, _screenCenter.y);
                    // The inset is indicatorOffscreenBorder of half the smaller screen side. At
                    // 1920x1080 that is 0.075 × 540 = 40.5, giving bounds of 919.5 by 499.5 from
                    // the centre.
                    _offset = Mathf.Lerp(0, _offset, indicatorOffscreenBorder);

                    _screenBounds = _screenCenter - new Vector3(_offset, _offset, 0);

                    // The ray is first met with the top or bottom edge, chosen by the sign of y.
                    // For direction (100, 50) this gives x = 499.5 / 0.5 = 999, which is beyond
                    // 919.5, so the next check moves the point to the right edge at (919.5,
                    // 459.75).
                    _boundsY = _cos > 0 ? _screenBounds.y : -_screenBounds.y;
                    _newIconPos = new Vector3(_boundsY / _cotangent, _boundsY, 0);

                    // Past a side bound, the point is put on the left or right edge instead, with
                    // y = ±boundsX × y / x.
                    if (_newIconPos.x > _screenBounds.x)
                    {
                        _newIconPos = new Vector3(_screenBounds.x, _screenBounds.x * _cotangent, 0);
                    }
                    else if (_newIconPos.x < -_screenBounds.x)
                    {
                        _newIconPos = new Vector3(-_screenBounds.x, -_screenBounds.x * _cotangent, 0);
                    }

                    _newIconPos += _screenCenter;

                    iconHolder.transform.position = _newIconPos;
                    // The adjusted angle is used in degrees, so a target straight above the centre
                    // gives 0°.
                    iconHolder.iconBorderImage.transform.rotation = Quaternion.Euler(0f, 0f, _angle * Mathf.Rad2Deg);

                    // Only this branch enables the border; the distance text stays off here.
                    iconState = iconBorderState = true;
                }
            }
        }

        // Setting results
        iconHolder.gameObject.SetActive(iconState);

        iconHolder.refObject = actor.gameObject;
        iconHolder.iconBorderImage.enabled = iconBorderState;

        // When showDistance is false, the text object is left as the caller set it.
        if (showDistance)
        {
            iconHolder.distanceText.gameObject.SetActive(textState);
            if (textState)
            {
                iconHolder.distanceText.SetText(dist.ToString());
            }
        }
    }
}
