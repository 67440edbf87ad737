/*
 * Shows the configured subtitle keyword for visibleTime seconds each time this object is enabled.
 */
using Common;
using UnityEngine;

public class TimelineSubTitle : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] Keyword keyword;
    [SerializeField] float visibleTime = 5;

    void OnEnable()
    {
        SubTitleManager.instance.Show(keyword, false, visibleTime);
    }
}
