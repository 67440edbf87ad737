/*
 * Shows a short pickup notice. PickupItem wraps one item into a list, and PickupItems clears the
 * panel, adds one row per item other than experience, and fires the animator's Start trigger. The
 * instance field is set in OnEnable.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    public static PickupManager instance;
    public Animator animator;
    public GameObject itemPanel;
    public GameObject itemPrefab;
    string text;
    GameObject prefab;
    private void OnEnable()
    {
        instance = this;
    }

    private void Show()
    {
        animator.SetTrigger("Start");
    }

    private void ClearPanel()
    {
        Helper.ClearGameObject(ref itemPanel);
    }

    private void AddItemToPanel(int amount, string title, Sprite icon, ItemId itemId)
    {
        // An amount above 1 adds a prefix such as "3 x ", and quest items get a second, smaller
        // coloured line with the translated QuestItem keyword.
        text = string.Format("{0}{1}{2}"
            , amount > 1 ? amount.ToString() + " x " : ""
            , title
            , itemId == ItemId.None ? "" : ((QuestManager.instance.IsQuestItem(itemId)
            ? string.Format("\n <color=#{0}><size=22>{1}</size></color>", "FFDC00", Helper.Translate(Keyword.QuestItem)) : ""))
            );

        prefab = Instantiate(itemPrefab, itemPanel.transform);
        prefab.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
        prefab.GetComponent<PickupManagerItem>().Setup(text, icon);
    }
    public void PickupItem(Item item)
    {
        var list = new List<Item>();
        list.Add(item);

        PickupItems(list);
    }

    public void PickupItems(List<Item> items)
    {
        // A null or empty list leaves the previous panel as it is.
        if (items != null && items.Count > 0)
        {
            ClearPanel();
            foreach (var item in items)
            {
                if (item.Id != ItemId.Experience)
                {
                    AddItemToPanel(item.Amount, item.Title, item.Icon, item.Id);
                }
            }

            Show();
        }
    }
}
