/*
 * Displays one required ingredient as name, icon and an available/required count, colouring the
 * count and enabling a highlighter when the player holds too few; Reset hides the slot.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class CraftRequiredItemManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Image image;
    [SerializeField] private TMPro.TextMeshProUGUI itemNameText;
    [SerializeField] private TMPro.TextMeshProUGUI itemAmountText;
    [SerializeField] private CanvasGrupHighlighter highlighter;

    [Header("Settings")]
    [SerializeField] private Color avaibleColor = Color.green;
    [SerializeField] private Color unAvaibleColor = Color.red;

    public void Load(string _itemTitle, int avaibleAmount, int requiredAmount, Sprite _itemSprite)
    {
        // An empty title leaves the slot untouched, so a slot hidden by Reset stays hidden.
        if (_itemTitle != "")
        {
            gameObject.SetActive(true);

            itemNameText.SetText(_itemTitle);
            itemAmountText.SetText($"{avaibleAmount}/{requiredAmount}");
            // Example: 3 available of 5 required shows 3/5 in the unavailable colour with the
            // highlighter on; 5/5 uses the available colour.
            itemAmountText.color = avaibleAmount >= requiredAmount ? avaibleColor : unAvaibleColor;

            highlighter.enabled = avaibleAmount < requiredAmount;

            image.sprite = _itemSprite;
        }
    }

    public void Reset()
    {
        gameObject.SetActive(false);
    }
}
