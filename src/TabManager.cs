/*
 * Switches between a row of tabs. The chosen tab is marked active, fires its show event, stops
 * receiving raycasts and is raised to activeHeight, while every other tab is hidden, made
 * clickable and lowered to passiveHeight. Next and previous send a synthetic pointer click to the
 * neighbouring tab's button. UpdateButtonTips shows the hint icons only outside keyboard and mouse
 * mode, and only when such a neighbour exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private List<TabItem> tabItems;
    [SerializeField] private GameObject previousButtonTip;
    [SerializeField] private GameObject nextButtonTip;

    [Header("Settings")]
    [SerializeField] private float activeHeight;
    [SerializeField] private float passiveHeight;

    [Header("Info")]
    [SerializeField] private int currentTabIdx;

    public void UpdateButtonTips()
    {
        if (InputListener.instance.inputMode.Equals(Common.InputMode.KeyboardMouse))
        {
            if (previousButtonTip != null)
            {
                previousButtonTip.SetActive(false);
            }
            if (nextButtonTip != null)
            {
                nextButtonTip.SetActive(false);
            }
        }
        else
        {
            if (previousButtonTip != null)
            {
                previousButtonTip.SetActive(currentTabIdx > 0);
            }
            if (nextButtonTip != null)
            {
                // With 3 tabs and index 2 the next tip is hidden. The Count check hides it when
                // the list is empty.
                nextButtonTip.SetActive(tabItems.Count > 0 && currentTabIdx < tabItems.Count-1);
            }
        }
    }

    public void ActivateNextTab()
    {
        if(currentTabIdx < tabItems.Count - 1)
        {
            // This goes through the button's click handling; currentTabIdx itself changes only
            // when ActivateIndexOf runs.
            tabItems[currentTabIdx + 1].tabButton.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }

    public void ActivatePreviousTab()
    {
        if (currentTabIdx > 0)
        {
            tabItems[currentTabIdx-1].tabButton.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }

    public void ActivateIndexOf(int _idx)
    {
        for (int i = 0; i < tabItems.Count; i++)
        {
            if (i == _idx)
            {
                tabItems[i].isActive = true;
                tabItems[i].ShowPanelEvent.Invoke();
                // The active tab ignores raycasts so it cannot be clicked again, while inactive
                // tabs take clicks.
                tabItems[i].image.raycastTarget = false;
                tabItems[i].tabButton.OnSelect(null);
                tabItems[i].rectTrans.anchoredPosition = new Vector2(tabItems[i].rectTrans.anchoredPosition.x,activeHeight);
                currentTabIdx = i;
            }
            else
            {
                tabItems[i].isActive = false;
                tabItems[i].HidePanelEvent.Invoke();
                tabItems[i].image.raycastTarget = true;
                tabItems[i].tabButton.OnDeselect(null);
                tabItems[i].rectTrans.anchoredPosition = new Vector2(tabItems[i].rectTrans.anchoredPosition.x, passiveHeight);
            }
        }
    }

    /// <summary>
    /// Serializable so each tab's button, image, transform and events can be set in the inspector.
    /// </summary>
    [Serializable]
    public class TabItem
    {
        public Button tabButton;
        public Image image;
        public RectTransform rectTrans;
        public bool isActive;
        public UnityEngine.Events.UnityEvent ShowPanelEvent;
        public UnityEngine.Events.UnityEvent HidePanelEvent;
    }
}
