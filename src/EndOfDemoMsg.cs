/*
 * Shows an end-of-demo panel that halts the game until the player leaves it. ShowPanel freezes
 * game speed, pauses haptics and shows the cursor. Both ClosePanel and the store button return to
 * the main menu rather than just hiding the panel.
 */
using UnityEngine;

public class EndOfDemoMsg : MonoBehaviour
{
    public static EndOfDemoMsg instance;

    [Header("Referances")]
    [SerializeField] private GameObject MainPanel;

    private void OnEnable()
    {
        instance = this;
    }

    public void ShowPanel()
    {
        // Because it's popped waiting for player to react
        TimeManager.instance.SetGameSpeed(0);
        InputListener.instance.PauseHaptics();

        // Activating UI Panel
        MainPanel.SetActive(true);

        // Turn On Mouse Cursor
        CursorController.instance.SetVisible(true);
    }

    public void ClosePanel()
    {
        MenuHUD.instance.BackToMainMenu();
    }

    public void GoToSteamPage()
    {
        SoundManager.instance.UIAudioPlayer.Play(Common.SoundType.ViewBagSwitch);

        // The store link's source tag is demo or full, depending on the build type SettingsManager
        // reports.
        Application.OpenURL($"https://store.steampowered.com/app/STEAM_APP_ID?utm_source={(SettingsManager.instance.IsDemoOrPrologue() ? "demo" : "full")}");

        ClosePanel();
    }

    public bool IsVisible()
    {
        return MainPanel.activeSelf;
    }
}
