/*
 * One node in the skill tree. UpdateUI picks the background and icon sprites and colours every
 * connector line from isActived, which the skill tree panel sets before calling it.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreeItemManager : MonoBehaviour
{
    // Fields
    [Header("Settings")]
    public SkillId skillId;
    public Color activeColor;
    public Color passiveColor;

    [Header("Resources")]

    public Sprite activedBackgroundSprite;
    public Sprite deactivedBackgroundSprite;
    public Sprite activedIconSprite;
    public Sprite deactivedIconSprite;

    [Header("Referances")]

    public Image slot;
    public Image icon;
    public System.Collections.Generic.List<Image> lines;

    [Header("Info")]
    public bool isActived;

    public void UpdateUI()
    {
        slot.sprite = isActived ? activedBackgroundSprite : deactivedBackgroundSprite;
        icon.sprite = isActived ? activedIconSprite : deactivedIconSprite;

        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].color = isActived ? activeColor : passiveColor;
        }
    }
}
