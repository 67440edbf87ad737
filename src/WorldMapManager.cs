using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world map: a top-down orthographic camera over the world, whose picture the panel shows
/// together with the world's map icons (a found treasure's icon is one) and the zones the player has
/// visited (GameManager's WorldMapZoneManagers; the others stay unknown). It opens over the player,
/// or over a treasure when a treasure map is found, and is moved and zoomed with the map controls.
/// </summary>
public class WorldMapManager : MonoBehaviour
{
    public static WorldMapManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private Camera mapCamera;
    [SerializeField] private Image instructionBgImage;
    [SerializeField] private TextMeshProUGUI instructionText;

    [Header("Settings")]
    [Tooltip("Part of the visible height moved per second")]
    [SerializeField] private float moveSpeed = 1f;
    [Tooltip("Orthographic size change per zoom step")]
    [SerializeField] private float zoomStep = 10f;
    [SerializeField] private float minZoom = 25f;
    [SerializeField] private float maxZoom = 1000f;
    [SerializeField] private float defaultZoom = 250f;
    [SerializeField] private float treasureZoom = 75f;

    private Vector3 _center;
    private Vector3 _direction;

    private void Awake()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        mapCamera.enabled = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsVisible())
        {
            // The move input pans the map, so the player stands still meanwhile.
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            SideInfoBox.instance.LockWorking();
        }
    }

    /// <summary>
    /// None opens the map over the player, which needs the map found first (PlayerData.IsMapAvaible).
    /// A treasure map id opens it close over that treasure.
    /// </summary>
    public void ShowPanel(TreasureMapId treasureMapId)
    {
        if (treasureMapId == TreasureMapId.None)
        {
            if (!PlayerData.instance.IsMapAvaible)
            {
                SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
                return;
            }
            _center = Player.instance.position;
            mapCamera.orthographicSize = defaultZoom;
        }
        else
        {
            _center = TreasureMapManager.instance.GetMap(treasureMapId).transform.position;
            mapCamera.orthographicSize = treasureZoom;
        }

        foreach (WorldMapZoneManager zone in GameManager.instance.WorldMapZoneManagers)
        {
            zone.gameObject.SetActive(PlayerData.instance.VisitedZoneIds.Contains(zone.zoneId));
        }

        mapCamera.transform.position = new Vector3(_center.x, mapCamera.transform.position.y, _center.z);
        mapCamera.enabled = true;
        PlayerData.instance.HasBeenOpenedTheMap = true;

        Helper.SetTextMeshProUGUI(string.Format("{0}   {1}",
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.ZoomInteraction, Buttons.VerticalScroll),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.Map)),
            ref instructionBgImage, ref instructionText);

        canvas.alpha = 1;
        canvas.blocksRaycasts = true;
        InteractionPointer.instace?.StopPointer();
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
    }

    public void HidePanel()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        mapCamera.enabled = false;
        InteractionPointer.instace?.StartPointer();
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
    }

    public bool IsVisible()
    {
        return canvas.alpha == 1;
    }

    /// <summary>
    /// Called every frame the direction is held. The step grows with the visible area, so panning
    /// feels the same at every zoom; unscaled time keeps it working while the game is paused.
    /// </summary>
    public void Move(DirectionWay direction)
    {
        switch (direction)
        {
            case DirectionWay.Up:
                _direction = Vector3.forward;
                break;
            case DirectionWay.Down:
                _direction = Vector3.back;
                break;
            case DirectionWay.Left:
                _direction = Vector3.left;
                break;
            case DirectionWay.Right:
                _direction = Vector3.right;
                break;
            default:
                return;
        }

        mapCamera.transform.position += _direction * moveSpeed * mapCamera.orthographicSize * Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Positive values zoom out and negative values zoom in, by zoomStep per unit, within the
    /// limits.
    /// </summary>
    public void Zoom(float amount)
    {
        mapCamera.orthographicSize = Mathf.Clamp(mapCamera.orthographicSize + amount * zoomStep, minZoom, maxZoom);
    }
}
