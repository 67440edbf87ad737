using UnityEngine;
using Steamworks;

public class AchievementManager : MonoBehaviour
{
    public static AchievementManager instance;

    private bool _isAchieved;

    /// <summary>
    /// The most recently awakened or enabled component becomes the shared instance.
    /// </summary>
    private void Awake() => instance = this;
    private void OnEnable() => instance = this;

    public void UnlockAchievement(Common.AchievementId id)
    {
        // Acts only in the full game, with portType 0 and Steam initialized. Otherwise the call
        // does nothing.
        if (SettingsManager.instance.IsDemoOrPrologue().Equals(false) && SettingsManager.instance.data.portType == 0 && SteamManager.Initialized)
        {
            SteamUserStats.GetAchievement(id.ToString(), out _isAchieved);

            // Already unlocked achievements are skipped, so repeat calls do not store stats again.
            if (_isAchieved.Equals(false))
            {
                SteamUserStats.SetAchievement(id.ToString());
                SteamUserStats.StoreStats();
                Common.Helper.Log($"{id.ToString()} is achieved.");
            }
        }
    }
}
