/*
 * Tracks one hidden treasure location through found and completed states, spawning child objects
 * and recording progress in PlayerData. SetState handles changes during play and updates saved
 * lists and events, while LoadState only rebuilds the visuals of a found map from stored state.
 * The map icon and signal collider created when the map is found are kept in fields, so completion
 * can destroy them.
 */
using UnityEngine;
using Common;

public class HiddenTreasureChest : MonoBehaviour
{
    [Header("Prefabs")]
    [SerializeField] GameObject MapIcon; 
    [SerializeField] GameObject SignalCollider;
    [SerializeField] GameObject TreasureChest;

    [Header("Settings")]         
    public ZoneId zoneId;
    public TreasureMapId treasureMapId;
    public bool isManuelTreasure;

    [Header("Info")] 
    public TreasureMapState state;

    GameObject mapIcon;
    GameObject signalCollider;
    string _newName;

    public void SetState(TreasureMapState newState)
    {
        state = newState;

        switch (newState)
        {
            case TreasureMapState.Founded:
                mapIcon = Instantiate(MapIcon, transform);
                signalCollider = Instantiate(SignalCollider, transform);
                transform.localRotation = Quaternion.Euler(Vector3.zero);

                // The id is added only once, so repeated finds leave no duplicates in the list.
                if (PlayerData.instance.FoundTreasureMaps.Contains(treasureMapId).Equals(false))
                    PlayerData.instance.FoundTreasureMaps.Add(treasureMapId);

                PlayerData.instance.HasBeenGotAnyTreasureMap = true;

                // Editor only: the state is added to the object name, and completion later swaps
                // that text for Completed.
                if (Application.isEditor && state.Equals(TreasureMapState.None).Equals(false))
                    transform.name += " (" + state.ToString() + ")";
                break;
            case TreasureMapState.Completed:
                // Removes the children created at the found step and spawns the chest under this
                // object.
                Destroy(mapIcon);
                Destroy(signalCollider);
                Instantiate(TreasureChest, transform);

                if (PlayerData.instance.CompletedTreasureMaps.Contains(treasureMapId).Equals(false))
                    PlayerData.instance.CompletedTreasureMaps.Add(treasureMapId);

                if (Application.isEditor && state.Equals(TreasureMapState.None).Equals(false))
                    transform.name = transform.name.Replace(TreasureMapState.Founded.ToString(), TreasureMapState.Completed.ToString());

                EventsManager.instance.OnTreasureCompletedEvent.Invoke();
                break;
        }
    }
    public void LoadState(TreasureMapState newState) 
    {
        state = newState;

        // Only Founded recreates children; loading any other state sets the field and the name,
        // and leaves PlayerData and events alone.
        if (newState.Equals(TreasureMapState.Founded))
        {
            mapIcon = Instantiate(MapIcon, transform);
            signalCollider = Instantiate(SignalCollider, transform);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        if (Application.isEditor && state.Equals(TreasureMapState.None).Equals(false))
            transform.name += " (" + state.ToString() + ")";
    }
}
