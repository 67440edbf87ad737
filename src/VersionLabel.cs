/*
 * On each enable, fills a label with the build-type word on the first line and the translated
 * version caption and version number on the second; builds that are neither demo nor prologue get
 * an empty first line.
 */
using TMPro;
using UnityEngine;

public class VersionLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI label;

    private void OnEnable()
    {
        label.text = string.Format("{0}\n{1}: {2}", GetGameTypeText(), Common.Helper.Translate(Common.Keyword.MenuVersionText), SettingsManager.instance.data.version);
    }

    private string GetGameTypeText()
    {
        switch (SettingsManager.instance.data.gameType)
        {
            case Common.GameType.Demo:
                return "DEMO";
            case Common.GameType.Prologue:
                return "PROLOGUE";                
            default:
                return "";
        }
    }
}
