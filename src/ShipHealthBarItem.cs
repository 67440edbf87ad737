/*
 * A single floating health bar for an NPC ship. Start records the full width of the value image
 * and hides the bar. The owning manager then positions it in screen space, colours its marker by
 * ship type and sets its width from current versus total health each frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ShipHealthBarItem : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] Image sphereImage;
    [SerializeField] CanvasGroup canvas;
    [SerializeField] RectTransform valueImage;
    [SerializeField] TextMeshProUGUI valueText;

    [Header("Settings")]
    [SerializeField] Color tradeShipColor;
    [SerializeField] Color navyShipColor;
    [SerializeField] Color pirateShipColor;

    //Properties
    private float maxValueWidth;

    //Variables
    private float _width;

    private void Start()
    {
        maxValueWidth = valueImage.rect.width;
        SetVisible(false);
    }

    public void SetPercValue(float totalHealth, float currentHealth)
    {
        valueText.SetText(currentHealth.ToString());

        // The helper's result is divided by 100, so it is used as a percentage; if it returns 25,
        // a 200-wide bar becomes 50 wide.
        _width = maxValueWidth * Common.Helper.GetPercFloat(totalHealth, currentHealth) / 100;
        valueImage.sizeDelta = new Vector2(_width, valueImage.sizeDelta.y);
    }

    public void SetVisible(bool newState)
    {
        canvas.alpha = newState ? 1 : 0;
    }

    public void SetPosition(Vector3 newPos)
    {
        transform.position = CameraController.main.WorldToScreenPoint(newPos);
    }

    /// <summary>
    /// Broken sails hide the marker. Smuggler and pirate ships share one colour, and any other id
    /// keeps the previous colour.
    /// </summary>
    public void SetColorType(Common.NpcId npcId, bool isBroken)
    {
        if (isBroken)
        {
            sphereImage.enabled = false;
            return;
        }

        sphereImage.enabled = true;
        switch (npcId)
        {
            case Common.NpcId.TradeShip:
                sphereImage.color = tradeShipColor;
                break;
            case Common.NpcId.NavyShip:
                sphereImage.color = navyShipColor;
                break;
            case Common.NpcId.SmugglerShip:
            case Common.NpcId.PirateShip:
                sphereImage.color = pirateShipColor;
                break;
        }
    }
}
