/*
 * Fills the skill info popup for one skill with its translated name, description, available points
 * and, for skills not yet owned, a cost coloured by whether the points suffice.
 */
using Common;
using Models;
using TMPro;
using UnityEngine;

public class SkillTreePopupManager : MonoBehaviour
{
    #region Fields

    [Header("Referances")]
    public RectTransform panelRectTransform;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI costText;
    [SerializeField] private TextMeshProUGUI descText;
    [SerializeField] private TextMeshProUGUI avaiblePointsText;
    [SerializeField] private CanvasGrupHighlighter highlighter;

    private SkillItem _skillItem;
    private bool _isMyPointEnough;

    #endregion

    #region Methods

    public void ShowPanel(SkillId _skillId)
    {
        _skillItem = Cache.GetSkillItem(_skillId);
        nameText.SetText(Helper.Translate(_skillItem.TitleKeyword));
        descText.SetText(Helper.Translate(_skillItem.DescKeyword));
        avaiblePointsText.SetText($"{Helper.Translate(Keyword.AvaiblePoints)}: {PlayerData.instance.AvaibleSkillTreePoints}");
        if (!PlayerData.instance.ActivetedSkills.Contains(_skillId))
        {
            // For example, with 2 points and a cost of 3, the cost is shown red and the
            // highlighter is turned on. With 3 points it is shown yellow and the highlighter is
            // off.
            _isMyPointEnough = PlayerData.instance.AvaibleSkillTreePoints >= _skillItem.RequiredPoint;
            costText.SetText($"<color=#{(_isMyPointEnough ? "FFDC00" : "E52D2D")}>{Helper.Translate(Keyword.Cost)}: {_skillItem.RequiredPoint}</color>");
            highlighter.enabled = !_isMyPointEnough;
        }
        else
        {
            // Owned skills show no cost, and the highlighter keeps its previous state.
            costText.SetText("");
        }   
    }

    #endregion
}
