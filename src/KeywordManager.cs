/*
 * Writes the translation of one keyword into a text component each time the object is enabled
 * during play, choosing the UI or world-space TextMeshPro field by the controller type; other
 * types leave the text unchanged.
 */
using Common;
using UnityEngine;

public class KeywordManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private Keyword keyword;
    [SerializeField] private ControllerType controllerType;
    [SerializeField, DrawIf("controllerType", ControllerType.TextMeshProUGUI, ComparisonType.Equals, DisablingType.DontDraw)] private TMPro.TextMeshProUGUI textMeshProUGUI;
    [SerializeField, DrawIf("controllerType", ControllerType.TextMeshPro, ComparisonType.Equals, DisablingType.DontDraw)] private TMPro.TextMeshPro textMeshPro;

    void OnEnable()
    {
        if (Application.isPlaying)
        {
            // The text is set only on enable, so it is not refreshed while the object stays
            // enabled.
            switch (controllerType)
            {
                case ControllerType.TextMeshProUGUI:
                    textMeshProUGUI.SetText(keyword.Translate());
                    break;
                case ControllerType.TextMeshPro:
                    textMeshPro.SetText(keyword.Translate());
                    break;

                default:
                    break;
            }
        }
    }

    void OnValidate()
    {
    }

}
