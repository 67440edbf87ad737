/*
 * One row of the pickup notice, showing the given text and icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PickupManagerItem : MonoBehaviour
{
    public TextMeshProUGUI title;
    public Image icon;

    public void Setup(string text, Sprite sprite)
    {
        title.text = text;
        icon.sprite = sprite;
    }
}
