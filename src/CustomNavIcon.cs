/*
 * Puts a configurable navigation icon on screen for trackingObj. Update keeps calling Init until
 * it has run, and Init builds the icon from the shared prefab under NavigationManager.Icons, then
 * styles its image and distance text. Each LateUpdate, once both this component and the
 * GameManager are loaded, it hands the icon to ShowIconOnScreen. OnDisable destroys the icon and
 * clears isLoaded, so re-enabling builds a fresh one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomNavIcon : MonoBehaviour
{
    [Header("Icon Settings")]
    [SerializeField] private string iconName = string.Empty;
    [SerializeField] private float iconWidth = 45;
    [SerializeField] private float iconHeight = 45;
    [SerializeField] private Color iconColor = Color.white;
    [SerializeField] private int maxDistance = 100;
    [SerializeField] private float showIconOnItemUntilDistance = -1;

    [Header("Text Settings")]
    [SerializeField] private bool showDistance = true;
    [SerializeField] private int fontSize = 22;
    [SerializeField] private float posX;
    [SerializeField] private float posY = -40;

    [Header("Referances")]
    [SerializeField] private Transform trackingObj;
    [SerializeField] private Sprite icon;
    [SerializeField] private float verticalOffset;
    [SerializeField] private int minDistance;
    [SerializeField] private bool showIconOnItem;
    [SerializeField] private bool showDistanceAlways;

    [Header("Info")]
    [SerializeField] private bool isLoaded;
    [SerializeField] private NavIconHolder navIconHolder;

    private GameObject navIcon;
    private RectTransform txtDistRect;

    private void OnDisable()
    {
        Destroy(navIcon);

        isLoaded = false;
    }

    private void Update()
    {
        if (!isLoaded)
        {
            Init();
        }
    }

    private void LateUpdate()
    {
        if (isLoaded && GameManager.instance.isLoaded)
        {
            // The near-item threshold is showIconOnItemUntilDistance when it is zero or more; the
            // default −1 is not. Otherwise it is 0 when showIconOnItem is set, which keeps the
            // icon on up close, or 99999, which hides it up close and also hides the off-screen
            // edge indicator for any target nearer than that.
            NavigationManager.instance.ShowIconOnScreen(navIconHolder, trackingObj, maxDistance, minDistance, showIconOnItemUntilDistance >= 0 ? showIconOnItemUntilDistance : showIconOnItem ? 0 : 99999, trackingObj.name, verticalOffset, showDistance, showDistanceAlways);
        }
    }

    private void Init()
    {
        // An empty or "Unnamed" name falls back to this object's name, which is then used for the
        // icon and its text object.
        if (iconName == string.Empty || iconName == "Unnamed")
        {
            iconName = transform.name;
        }

        navIcon = Instantiate(CacheManager.instance.NavIcon, NavigationManager.instance.Icons);
        navIcon.name = iconName;

        navIconHolder = navIcon.GetComponent<NavIconHolder>();
        navIconHolder.iconImage.color = iconColor;
        navIconHolder.iconImage.sprite = icon;
        navIconHolder.iconImage.raycastTarget = false;
        // The RectTransform size sets the icon's on-screen width and height.
        navIconHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(iconWidth, iconHeight);

        if (showDistance)
        {
            navIconHolder.distanceText.name = iconName + "Dist";
            navIconHolder.distanceText.fontSize = fontSize;
            navIconHolder.distanceText.enableWordWrapping = false;
            navIconHolder.distanceText.alignment = TextAlignmentOptions.Center;

            txtDistRect = navIconHolder.distanceText.GetComponent<RectTransform>();
            // A zero-size rect with wrapping off lets the number overflow around its anchor,
            // centred at (posX, posY), which is 40 units below the icon by default.
            txtDistRect.sizeDelta = new Vector2(0, 0);
            txtDistRect.anchoredPosition = new Vector2(posX, posY);
        }

        // This is set in both cases, because ShowIconOnScreen only toggles the text object when
        // showDistance is true.
        navIconHolder.distanceText.enabled = showDistance;

        isLoaded = true;
    }
}
