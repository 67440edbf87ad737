/*
 * Scales damage and hit amounts by the difficulty read from settings on each call. Damage rises
 * with difficulty while hit amounts fall. On Normal, damage that would take player health below
 * zero is halved.
 */
using UnityEngine;
using Common;

public class GameMode
{
    public static GameDifficulty Difficulty 
    { 
        get 
        {
            return SettingsManager.instance.gameSetting.gameDifficulty;
        } 
    }
    public static float GetDamageAmount(float normalDamage)
    {
        switch (SettingsManager.instance.gameSetting.gameDifficulty)
        {                    
            case GameDifficulty.Easy:
                return normalDamage * 0.1f;
            case GameDifficulty.Normal:
                // With health 10, damage 15 gives 10 - 15 < 0 and returns 7.5. Damage of exactly
                // 10 leaves 0, which is not below zero, so it stays whole.
                if(PlayerData.instance.Health - normalDamage < 0f)
                {
                    return normalDamage * 0.5f;
                }
                else
                {
                    return normalDamage;
                }
            case GameDifficulty.Hard:
                return normalDamage * 1.5f;
            case GameDifficulty.Impossible:
                return normalDamage * 2f;
            default:
                return normalDamage;
        }
    }

    /// <summary>
    /// Normal falls to the default case and stays unchanged, so a hit of 4 gives 8 on Easy and 1 on
    /// Impossible.
    /// </summary>
    public static float GetHitAmount(float normalHit)
    {
        switch (SettingsManager.instance.gameSetting.gameDifficulty)
        {
            case GameDifficulty.Easy:
                return normalHit * 2f;
            case GameDifficulty.Hard:
                return normalHit * 0.5f;
            case GameDifficulty.Impossible:
                return normalHit * 0.25f;
            default:
                return normalHit;
        }
    }
}
