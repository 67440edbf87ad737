using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The game-wide events: whoever causes a change invokes its event, and the components that follow
/// it add listeners (usually in OnEnable, removing them in OnDisable).
/// </summary>
public class EventsManager : MonoBehaviour
{
    public static EventsManager instance;

    /// <summary>
    /// Raised by the menu after the labels were translated again.
    /// </summary>
    [Header("Settings")]
    public UnityEvent OnLanguageChangedEvent = new UnityEvent();
    public UnityEvent OnQualityChangedEvent = new UnityEvent();
    /// <summary>
    /// Raised when a gameplay toggle (snakes, sharks, damage, hunger and thirst, lifetime) changed.
    /// </summary>
    public UnityEvent OnGameplaySettingChangedEvent = new UnityEvent();
    public UnityEvent OnGenderChanged = new UnityEvent();

    /// <summary>
    /// Raised when the player's active zone changed, and once when the game has loaded.
    /// </summary>
    [Header("World")]
    public UnityEvent OnZoneChangedEvent = new UnityEvent();
    public UnityEvent OnTreasureCompletedEvent = new UnityEvent();
    public UnityEvent OnSinkEnemyShipEvent = new UnityEvent();

    [Header("Player")]
    public UnityEvent OnSelectedItemChanged = new UnityEvent();
    /// <summary>
    /// Raised for every hit the player takes, the fatal one included.
    /// </summary>
    public UnityEvent OnPlayerDamagedEvent = new UnityEvent();
    public UnityEvent OnPlayerSkelotonModeChanged = new UnityEvent();
    public UnityEvent OnShipAimingChangeEvent = new UnityEvent();
    public UnityEvent OnCannonAimingChangeEvent = new UnityEvent();

    /// <summary>
    /// The scroll value of this frame, raised by the input listener whenever it is read.
    /// </summary>
    [Header("Input")]
    public UnityEvent<float> OnVirtualScrollChangedEvent = new UnityEvent<float>();
    public UnityEvent<float> OnMouseScrollChangedEvent = new UnityEvent<float>();

    /// <summary>
    /// Set in Awake as well, so listeners added from other components' OnEnable find it.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }
}
