using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places a crafted structure. CraftingManager instantiates the structure's model and assigns it to
/// model; from then on the model follows a point in front of the player, turns with RotateBuilding,
/// and PutItemHereToBuild leaves it in the world as an unbuilt item for BuildingManager.
/// </summary>
public class BuildingPlacer : MonoBehaviour
{
    public static BuildingPlacer instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private Image instructionBgImage;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private Material transparentMaterial;
    [SerializeField] private Material solidWhiteMaterial;

    [Header("Settings")]
    [SerializeField] private LayerMask groundLayers = -1;
    [SerializeField] private float placingDistance = 3f;
    [SerializeField] private float rayHeight = 10f;

    /// <summary>
    /// The structure being placed. Null while nothing is being placed, which is what IsVisible
    /// reports.
    /// </summary>
    [HideInInspector] public GameObject model;

    private GameObject preparedModel;
    private ItemBase modelItemBase;
    private Rigidbody modelRb;
    private float rotationY;
    private bool isPlaceable;

    private Vector3 _target;
    private RaycastHit _hit;
    private RaycastHit[] _hits;
    private Transform _hitTrans;
    private bool _found;
    private InteractionInfo _info;

    private void Awake()
    {
        canvas.alpha = 0f;
        canvas.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (model == null)
        {
            // The model may have been destroyed by something else while placing.
            if (preparedModel != null || canvas.alpha > 0f)
            {
                EndPlacing();
            }
            return;
        }

        if (model != preparedModel)
        {
            PrepareModel();
        }

        // Renewed every frame, so the wheel and the shoulder buttons rotate instead of changing
        // slots, and crafting or building cannot start meanwhile.
        Player.instance.isBuildingPlacing = true;
        Player.instance.LockSlot(0.25f);
        HintManager.instance.LockWorking();

        UpdatePosition();
    }

    /// <summary>
    /// The new model is turned to face the way the player faces, made kinematic so it does not fall,
    /// and shown transparent.
    /// </summary>
    private void PrepareModel()
    {
        preparedModel = model;
        modelItemBase = model.GetComponent<ItemBase>();
        modelRb = model.GetComponent<Rigidbody>();
        if (modelRb != null)
        {
            modelRb.isKinematic = true;
        }

        rotationY = Player.instance.transform.eulerAngles.y;
        MakeModelTransparent(model);

        Helper.SetTextMeshProUGUI(string.Format("{0}   {1}   {2}",
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Place, Buttons.Interaction),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Rotate, Buttons.HorizontalScroll),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CancelInteraction, Buttons.UIBack)),
            ref instructionBgImage, ref instructionText);
        canvas.alpha = 1f;

        InteractionPointer.instace?.StopPointer();
    }

    /// <summary>
    /// The model stands placingDistance ahead of the player, on whatever a downward ray finds. A
    /// structure that goes on water needs water under it; any other needs ground no steeper than
    /// the item's MaxAngle. Touching anything else (ItemBase.collidingTag) also forbids placing.
    /// </summary>
    private void UpdatePosition()
    {
        _target = Player.instance.position + Player.instance.forward * placingDistance;
        isPlaceable = false;

        if (FindSurfaceBelow(_target, out _hit))
        {
            _target.y = _hit.point.y;

            if (modelItemBase.item.IsOnWater)
            {
                isPlaceable = _hit.collider.CompareTag(Keys.Tags.Water);
            }
            else
            {
                isPlaceable = !_hit.collider.CompareTag(Keys.Tags.Water) &&
                    Vector3.Angle(_hit.normal, Vector3.up) <= modelItemBase.item.MaxAngle;
            }
        }

        isPlaceable = isPlaceable && string.IsNullOrEmpty(modelItemBase.collidingTag);

        model.transform.SetPositionAndRotation(_target, Quaternion.Euler(0f, rotationY, 0f));
    }

    /// <summary>
    /// The nearest surface a downward ray meets, leaving out the model itself, the player and
    /// trigger volumes other than water.
    /// </summary>
    private bool FindSurfaceBelow(Vector3 point, out RaycastHit surface)
    {
        surface = default;
        _found = false;
        _hits = Physics.RaycastAll(new Ray(point + Vector3.up * rayHeight, Vector3.down), rayHeight * 2f, groundLayers, QueryTriggerInteraction.Collide);
        for (int i = 0; i < _hits.Length; i++)
        {
            _hitTrans = _hits[i].collider.transform;
            if (_hitTrans.IsChildOf(model.transform) || _hitTrans.IsChildOf(Player.instance.transform))
                continue;
            if (_hits[i].collider.isTrigger && !_hits[i].collider.CompareTag(Keys.Tags.Water))
                continue;
            if (!_found || _hits[i].distance < surface.distance)
            {
                surface = _hits[i];
                _found = true;
            }
        }
        return _found;
    }

    public bool IsVisible()
    {
        return model != null;
    }

    /// <summary>
    /// direction is 1 or -1; speed is degrees per second for a held button, so a mouse wheel step
    /// (500) turns about eight degrees at 60 frames a second.
    /// </summary>
    public void RotateBuilding(int direction, float speed)
    {
        rotationY += direction * speed * Time.deltaTime;
    }

    /// <summary>
    /// Leaves the model where it stands as an unbuilt structure. It becomes interactable (its
    /// interaction opens BuildingManager) and is saved as a new world item.
    /// </summary>
    public void PutItemHereToBuild()
    {
        if (model == null)
            return;

        if (!isPlaceable)
        {
            SubTitleManager.instance.Show(Keyword.ICantBuildHere, true);
            return;
        }

        _info = model.GetComponent<InteractionInfo>();
        if (_info != null)
        {
            _info.isDisabled = false;
        }

        modelItemBase.UpdateSaveDataObject(ItemDataType.Insert);
        SoundManager.instance.GameAudioPlayer.Play(SoundType.StructurePlaced, true, false, false, 0, 0, 25);

        model = null;
        EndPlacing();
    }

    /// <summary>
    /// Removes the model. Crafting a structure takes nothing from the inventory, so nothing is
    /// given back.
    /// </summary>
    public void CancelBuilding()
    {
        if (model != null)
        {
            Destroy(model);
            model = null;
        }
        EndPlacing();
    }

    private void EndPlacing()
    {
        preparedModel = null;
        modelItemBase = null;
        modelRb = null;
        isPlaceable = false;
        canvas.alpha = 0f;
        Player.instance.isBuildingPlacing = false;
        InteractionPointer.instace?.StartPointer();
    }

    /// <summary>
    /// The unbuilt look: every renderer gets the transparent material and casts no shadow.
    /// </summary>
    public void MakeModelTransparent(GameObject go)
    {
        Helper.SetMaterial(go, transparentMaterial);
        Helper.SetShadowCastingMode(go);
    }

    /// <summary>
    /// The unbuilt look where transparency does not show (under water): solid white, casting
    /// shadows only when castShadows is set.
    /// </summary>
    public void MakeModelSolidWhite(GameObject go, bool castShadows)
    {
        Helper.SetMaterial(go, solidWhiteMaterial);
        Helper.SetShadowCastingMode(go, castShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
    }
}
