using Common;
using UnityEngine;

/// <summary>
/// Character customisation in the game, opened by an appearance NPC (NpcCustomActions). The panel
/// holds the body type and colour rows, which load and save the look themselves when shown; the
/// player turns to be seen from every side, and the customizer is refreshed on closing.
/// </summary>
public class CCManager : MonoBehaviour
{
    public static CCManager instance;

    [Header("Referances")]
    [SerializeField] private GameObject panel;

    [Header("Settings")]
    [Tooltip("Degrees per second while a turn button is held")]
    [SerializeField] private float rotationSpeed = 120f;

    private void Awake()
    {
        panel.SetActive(false);
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsVisible())
        {
            // Renewed every frame while the panel is open.
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            SideInfoBox.instance.LockWorking();
        }
    }

    public void ShowInGamePanel()
    {
        if (IsVisible())
            return;

        // Showing the panel enables its rows, which read the saved look.
        panel.SetActive(true);

        InteractionPointer.instace?.StopPointer();
        CursorController.instance.SetVisible(true);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
    }

    public void HidePanel()
    {
        panel.SetActive(false);
        Player.instance.RefreshCustomizer();

        InteractionPointer.instace?.StartPointer();
        CursorController.instance.SetVisible(false);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
    }

    public bool IsVisible()
    {
        return panel.activeSelf;
    }

    /// <summary>
    /// direction is 1 (right) or -1 (left); called every frame the button is held.
    /// </summary>
    public void RotatePlayer(int direction)
    {
        Player.instance.transform.Rotate(Vector3.up, direction * rotationSpeed * Time.deltaTime, Space.World);
    }
}
