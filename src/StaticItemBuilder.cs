/*
 * Sets a placed static item to its built or unbuilt state when it is enabled, after applying save
 * data unless byPassSaveData is set. An unbuilt item is drawn transparent, or solid white if it is
 * underwater, with its before-build objects shown. Interaction opens the building panel and
 * registers AfterBuildActions to run when building completes. AfterBuildActions shows the
 * after-build objects, disables interaction, marks the item as built, saves it and fires
 * AfterBuildEvents.
 */
using Common;
using UnityEngine;
using UnityEngine.Events;

public class StaticItemBuilder : MonoBehaviour 
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private InteractionInfo info;

    [Header("Settings")]
    [SerializeField] private bool byPassSaveData;
    [SerializeField] private bool isUnderwater;
    [SerializeField] private GameObject BeforeBuildObjects;
    [SerializeField] private GameObject AfterBuildObjects;
    [SerializeField] private UnityEvent AfterBuildEvents;

    [Header("Debuging")]
    public bool passBuilding;

    private void OnEnable()
    {
        if(!byPassSaveData)
        {
            if (GetComponent<SaveDataObject>() == null)
            {
                // Used only when the object has no SaveDataObject component; saved state is
                // applied on the next line either way.
                itemBase.UpdateSaveDataObject(Common.ItemDataType.Update);
            }
            itemBase.ApplySaveData();
        }

        if (passBuilding || itemBase.isBuilded)
        {
            // Setting the flag means an item with passBuilding set is also saved as built by
            // AfterBuildActions.
            itemBase.isBuilded = true;
            info.isDisabled = false;
            // AfterBuildActions disables interaction again, so a built item ends up
            // non-interactive despite the line above.
            AfterBuildActions();
        }
        else
        {
            // While the placer is visible, the unbuilt item is only made non-interactive, and its
            // look and objects are left unchanged.
            if (!BuildingPlacer.instance.IsVisible())
            {
                info.isDisabled = false;
                if (isUnderwater) BuildingPlacer.instance.MakeModelSolidWhite(gameObject, false);
                else BuildingPlacer.instance.MakeModelTransparent(gameObject);
                BeforeBuildActions();
            }
            else
                info.isDisabled = true;
        }
    }


    public void Interaction()
    {
        if(!itemBase.isBuilded && !passBuilding && !BuildingPlacer.instance.IsVisible())
        {
            // A new event replaces any listeners left by another item, so only this item's
            // AfterBuildActions runs when the build completes.
            BuildingManager.instance.afterCompleteBuildingEvent = new UnityEvent();
            BuildingManager.instance.afterCompleteBuildingEvent.AddListener(() => AfterBuildActions());
            BuildingManager.instance.ShowPanel(gameObject);
        }
        else
            info.isDisabled = false;
    }

    private void AfterBuildActions()
    {
        if (AfterBuildObjects != null) AfterBuildObjects.SetActive(true);
        if (BeforeBuildObjects != null) BeforeBuildObjects.SetActive(false);

        info.isDisabled = true;

        // save info
        itemBase.isBuilded = true;
        if (!byPassSaveData)
        {
            itemBase.UpdateSaveDataObject(Common.ItemDataType.Update);
        }

        AfterBuildEvents.Invoke();
    }

    private void BeforeBuildActions()
    {
        if (AfterBuildObjects != null) AfterBuildObjects?.SetActive(false);
        if (BeforeBuildObjects != null) BeforeBuildObjects?.SetActive(true);
    }
}
