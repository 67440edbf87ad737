// Stand-in for the store platform's API wrapper: SteamUserStats (achievements) and SteamScreenshots
// (the screenshot library), kept in memory and printed; and SteamManager, always initialized.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public struct ScreenshotHandle
    {
        internal uint value;

        internal ScreenshotHandle(uint value) { this.value = value; }

        public override string ToString() => value.ToString();
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (achieved.Add(pchName)) Debug.Log("SteamUserStats: achievement " + pchName + " unlocked");
            return true;
        }

        public static bool StoreStats()
        {
            Debug.Log("SteamUserStats: stats stored (" + achieved.Count + " achievements)");
            return true;
        }
    }

    public static class SteamScreenshots
    {
        static readonly List<string> library = new List<string>();

        /// <summary>Adds an image file to the library; the handle is its number there (from 1).</summary>
        public static ScreenshotHandle AddScreenshotToLibrary(string pchFilename, string pchThumbnailFilename, int nWidth, int nHeight)
        {
            library.Add(pchFilename);
            Debug.Log("SteamScreenshots: " + pchFilename + " (" + nWidth + "x" + nHeight + ") added to the library");
            return new ScreenshotHandle((uint)library.Count);
        }
    }
}

/// <summary>The platform client's keeper: always initialized here.</summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}
