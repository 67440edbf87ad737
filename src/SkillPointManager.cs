/*
 * Once a second while enabled, writes the available skill point count and, after the game has
 * loaded, turns the highlighter on or off.
 */
using TMPro;
using UnityEngine;

public class SkillPointManager : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private CanvasGrupHighlighter highlighter;
    [SerializeField] private TextMeshProUGUI lblAmount;

    private void OnEnable()
    {
        InvokeRepeating("UpdatePerSec", 0f, 1f);
    }
    private void OnDisable()
    {
        CancelInvoke("UpdatePerSec");
    }
    private void UpdatePerSec()
    {
        lblAmount.SetText(PlayerData.instance.AvaibleSkillTreePoints.ToString());
        if (GameManager.instance.isLoaded)
        {
            // Because && binds tighter than ||, this highlights when points are available and none
            // have been spent yet, or when more than 3 are available.
            if (PlayerData.instance.AvaibleSkillTreePoints > 0 && PlayerData.instance.UsedSkillTreePoints == 0 || PlayerData.instance.AvaibleSkillTreePoints > 3)
            {
                highlighter.enabled = true;
                return;
            }
            highlighter.enabled = false;
        }
    }

}
