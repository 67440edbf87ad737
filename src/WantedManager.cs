/*
 * Counts down the player's wanted time once per second and shows it as a row of dots, each dot
 * standing for oneLevelSec seconds. The time lives in PlayerData.instance.WantedTimeSecLeft.
 * SetWanted adds one level, ResetWanted zeroes the time, and UpdatePerSecond decrements it and
 * calls RefreshUI. RefreshUI works out how many dots are visible and how full the last one is.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WantedManager : MonoBehaviour
{
    public static WantedManager instance;
    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] List<Image> dots;

    [Header("Settings")]
    [SerializeField] int oneLevelSec = 300;

    [Header("Debug")]
    [SerializeField] int WantedTimeSecLeftDebug;

    private void OnEnable()
    {
        instance = this;
        // Fires immediately and then every second, and OnDisable cancels it.
        InvokeRepeating("UpdatePerSecond", 0, 1);
        RefreshUI();
    }
    private void OnDisable()
    {
        CancelInvoke("UpdatePerSecond");
    }
    private void UpdatePerSecond()
    {
        // The cast truncates, so any timeScale below 1 subtracts 0 and pauses the countdown, and a
        // timeScale of 2 subtracts 2; the result is clamped at zero.
        PlayerData.instance.WantedTimeSecLeft -= (int)(1 * Time.timeScale);
        if (PlayerData.instance.WantedTimeSecLeft < 0)
            PlayerData.instance.WantedTimeSecLeft = 0;

        RefreshUI();
    }
    private void RefreshUI()
    {
        canvas.alpha = GetWantedTimeLeft() > 0 ? 1 : 0;
        if (GetWantedTimeLeft() > 0)
        {
            for (int i = 0; i < dots.Count; i++)
            {
                // Example with 300-second levels: 450 seconds gives 449 / 300 + 1 = 2 dots with a
                // remainder of 150, and 600 seconds gives 2 dots with a remainder of 0.
                UpdateDots(i
                    //kaç kademe
                    , (GetWantedTimeLeft() - 1) / oneLevelSec + 1

                    // kurşatlamaz gibi direk dolarsa son kademe gibi
                    , GetWantedTimeLeft() % oneLevelSec * 1
                    );
            }
        }
        else
        {
            foreach (var _dot in dots)
            {
                _dot.gameObject.SetActive(false);
            }
        }


    }
    private void UpdateDots(int index, int totalVisibleDotCount, int kalanKusurat)
    {
        // istenen dot totalden kücük ise fill amount dolu çalışmak istiyorum
        if (index + 1 < totalVisibleDotCount)
        {
            dots[index].fillAmount = 1;
            dots[index].gameObject.SetActive(true);
        }
        //index in latest dot old totaldot ise fillamount kalan hesabını çalışmak istiyorum
        else if (index + 1 == totalVisibleDotCount)
        {
            // A remainder of 0 means the time is an exact multiple of a level, so the last dot is
            // shown full.
            if(kalanKusurat > 0)
            {
                dots[index].fillAmount = Helper.GetPercFloat(oneLevelSec, kalanKusurat) / 100f;
            }
            else
            {
                dots[index].fillAmount = 1;
            }
            dots[index].gameObject.SetActive(true);
        }

        else // inactive olacak
        {
            dots[index].gameObject.SetActive(false);
        }
    }
    public void SetWanted()
    {
        // Easy modunda Wanted çalışmama özelliği
        if (GameMode.Difficulty != GameDifficulty.Easy)
        {
            // The start sound plays only when the wanted time rises from zero.
            if (PlayerData.instance.WantedTimeSecLeft.Equals(0))
            {
                SoundManager.instance.GameMusicalsAudioPlayer.Play(SoundType.WantedStarted);
            }
            // The time is capped at five levels before one level is added, so with 300-second
            // levels 1700 becomes 1500 and then 1800, which makes six levels the most possible
            // after a call.
            if (PlayerData.instance.WantedTimeSecLeft > oneLevelSec * 5)
            {
                PlayerData.instance.WantedTimeSecLeft = oneLevelSec * 5;
            }

            PlayerData.instance.WantedTimeSecLeft += oneLevelSec;
            canvas.alpha = 1;
            RefreshUI();
        }
    }
    public void ResetWanted()
    {
        PlayerData.instance.WantedTimeSecLeft = 0;
        // Dots are not touched here; they update on the next RefreshUI.
        canvas.alpha = 0;

    }
    private int GetWantedTimeLeft()
    {
        // In the editor outside play mode the debug field is used instead of PlayerData.
        if (Application.isEditor && !Application.isPlaying)
        {
            return WantedTimeSecLeftDebug;
        }
        else
        {
            return PlayerData.instance.WantedTimeSecLeft;
        }
    }
}
