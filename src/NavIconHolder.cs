/*
 * Holds a navigation icon's image, border, distance text and currently followed object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NavIconHolder : MonoBehaviour
{
    [Header("Referances")]
    public Image iconImage;
    public TextMeshProUGUI distanceText;
    public Image iconBorderImage;

    public GameObject refObject;
}
