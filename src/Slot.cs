/*
 * Displays one main inventory slot by reading Inventory's entry at Index on every frame.
 * RefreshInterface updates the icon, count and life bar. SelectionActions enlarges the slot and
 * hands its item to the player when the one-based Player.selectedSlotIndex points here. Inventory
 * creates these objects and calls SetIndex. Start subscribes to input mode changes, so the number
 * badge appears only for keyboard and mouse.
 */
using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Slot : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Image Icon;
    [SerializeField] private TextMeshProUGUI Amount;
    [SerializeField] private Item Item;
    [SerializeField] private RectTransform rect;
    [SerializeField] private RectTransform lifeBar;
    [SerializeField] private RectTransform lifeBarValue;
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private TextMeshProUGUI slotIndexText;
    [SerializeField] private Image slotIndexImage;
    public Button button;

    [Header("Info")]
    [SerializeField] private bool isSelected;
    public int Index;


    private void Start()
    {
        // Requires InputListener.instance to exist by the time Start runs.
        InputListener.instance.OnInputModeChangedEvent.AddListener(RefreshForInputMode);
    }

    void Update()
    {
        this.Item = Inventory.instance.GetItemByIndex(Index);
        RefreshInterface();
        SelectionActions();
    }

    /// <summary>
    /// Last item id drawn, so the sprite is reassigned only when the content changes.
    /// </summary>
    private Common.ItemId ItemIdPrev;
    private void RefreshInterface()
    {
        if (!this.Item.Id.Equals(Common.ItemId.None))
        {
            if (this.Item.Id != ItemIdPrev)
            {
                ItemIdPrev = this.Item.Id;

                // A disabled icon means the slot was empty; if this is the selected slot, the
                // newly arrived item goes into the player's hand.
                if (Icon.enabled == false)
                {
                    if (isSelected == true)
                    {
                        Player.instance.CarryItem(this.Item);
                    }
                }

                Icon.enabled = true;
                Icon.sprite = this.Item.Icon;
            }

            if (this.Item.Amount > 1)
            {
                Amount.enabled = true;
                // The count shows as text like "x5", and only for more than one unit.
                Amount.text = "x" + this.Item.Amount;
            }
            else
            {
                Amount.enabled = false;
            }

            lifeBar.gameObject.SetActive(this.Item.ShowLifeBar);
            // The Helper.GetPercFloat value is divided by 100 to become the x scale, so 50 gives a
            // half-width bar.
            lifeBarValue.localScale = new Vector3(Helper.GetPercFloat(this.Item.TotalLifeTime, this.Item.CurrentLifeTime) / 100, lifeBarValue.localScale.y, lifeBarValue.localScale.z);
        }
        else
        {
            ItemIdPrev = this.Item.Id;
            Icon.enabled = false;
            Amount.enabled = false;
            lifeBar.gameObject.SetActive(false);
        }
    }

    private bool isSelectedPrev = false;
    private void SelectionActions()
    {
        // Each change of selection is handled once; the sizes below are applied only on the frame
        // it flips.
        isSelected = Player.instance.selectedSlotIndex.Equals(Index + 1);

        if (isSelected != isSelectedPrev)
        {
            isSelectedPrev = isSelected;

            if (isSelected)
            {
                Player.instance.CarryItem(this.Item);
                rect.sizeDelta = new Vector2(90f, 90f);
                lifeBar.localScale = new Vector3(1.5f, 1.5f, 1f);
                lifeBar.anchoredPosition = new Vector2(lifeBar.anchoredPosition.x, 6f);
                Amount.fontSize = 28f;
            }
            else
            {
                rect.sizeDelta = new Vector2(60f, 60f);
                lifeBar.localScale = new Vector3(1f, 1f, 1f);
                lifeBar.anchoredPosition = new Vector2(lifeBar.anchoredPosition.x, 4f);
                Amount.fontSize = 20f;
            }
        }
    }

    private void RefreshForInputMode()
    {
        slotIndexImage.gameObject.SetActive(InputListener.instance.inputMode.Equals(Common.InputMode.KeyboardMouse));
    }


    public Item GetItemData()
    {
        return this.Item;
    }
    public CanvasGroup GetCanvas()
    {
        return canvas;
    }

    /// <summary>
    /// Called when the slot is created; the badge shows the one-based number, and its visibility is
    /// set now rather than waiting for a mode change.
    /// </summary>
    public void SetIndex(int slotIndex)
    {
        Index = slotIndex;
        slotIndexText.SetText((slotIndex + 1).ToString());

        RefreshForInputMode();
    }

}
