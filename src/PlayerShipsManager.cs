/*
 * Keeps one of the scene's player ship objects active, namely the one matching PlayerData's ship
 * id, and caches its item, transform and controller. Load restores the saved pose or hides every
 * ship when none is owned, and Save writes the pose back. SetShipActive must run before the crew,
 * cannon and structure methods, because they read currentShipItem, which RefreshCurrentShipCaches
 * fills. PlayerData's crew number decides how many crew members are active; AddToCrewMembers
 * charges gold and enables one more.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System.Linq;
using Models;
using Common;
public class PlayerShipsManager : MonoBehaviour
{
    // Singleton instance
    public static PlayerShipsManager instance;

    [Header("Referances")]
    [SerializeField] private List<PlayerShipItem> PlayerShipList = new List<PlayerShipItem>();
  
    // Private fields
    private Transform _currentShipTrans;
    private PlayerShipItem _currentShipItem;
    private PlayerShipController _currentShipController;
    private int _blinkAmount;
    private int _halfOfAmount;

    // Getters
    public Transform currentShipTrans { get { return _currentShipTrans; } }
    public PlayerShipItem currentShipItem { get { return _currentShipItem; } }
    public PlayerShipController currentShipController { get { return _currentShipController; } }

    private void OnEnable()
    {
        instance = this;
    }

    public void Load()
    {
        // ItemId.None means the player owns no ship.
        if (PlayerData.instance.Ship.ShipId != ItemId.None)
        {
            SetShipActive(PlayerData.instance.Ship.ShipId, Converter.ToVector3(PlayerData.instance.Ship.Data.Position), Converter.ToQuaternion(PlayerData.instance.Ship.Data.Rotation));
            Helper.Log("Ship Loaded!");
        }
        else
        {
            foreach (PlayerShipItem item in PlayerShipList)
            {
                item.shipObj.SetActive(false);
            }
        }
    }

    public void Save()
    {
        if (PlayerData.instance.Ship.ShipId != ItemId.None)
        {
            PlayerData.instance.Ship.Data.Position = Converter.ToVector3Data(currentShipTrans.position);
            PlayerData.instance.Ship.Data.Rotation = Converter.ToQuaternionData(currentShipTrans.rotation);
            Helper.Log("Ship Saved!");
        }
    }

    public void SetShipActive(ItemId _shipId, Vector3 _pos, Quaternion _rot)
    {
        PlayerData.instance.Ship.ShipId = _shipId;
        RefreshCurrentShipCaches();

        // A zero position counts as "no saved pose", so a ship saved exactly at the origin
        // respawns at its dock.
        if (_pos != Vector3.zero)
        {
            _currentShipTrans.SetPositionAndRotation(_pos, _rot);
        }
        else
        {
            _currentShipTrans.SetPositionAndRotation(currentShipItem.dockSpawnLocation.position, currentShipItem.dockSpawnLocation.rotation);
        }

        foreach (PlayerShipItem item in PlayerShipList)
        {
            // Only the ship with the matching id stays active.
            item.shipObj.SetActive(item.shipId == _shipId);
        }

        RefreshCannonsActivations();
        RefreshCrewMembersActivations();
        RefreshStructureActivations();
    }

    public void SetPositionAndRotation(Vector3 _newPosition, Quaternion _newRotation)
    {
        // Silently does nothing when no ship is owned.
        if (PlayerData.instance.Ship.ShipId != ItemId.None)
            currentShipTrans.SetPositionAndRotation(_newPosition, _newRotation);
    }

    private void RefreshCurrentShipCaches()
    {
        // If no item matches, the caches keep their previous values; if several match, the last
        // one wins.
        foreach (PlayerShipItem item in PlayerShipList)
        {
            if (item.shipId == PlayerData.instance.Ship.ShipId)
            {
                _currentShipItem = item;
                _currentShipTrans = _currentShipItem.shipObj.transform;
                _currentShipController = _currentShipTrans.GetComponent<PlayerShipController>();
            }
        }
    }

    public void ParkShipToDock()
    {
        if (currentShipItem == null || currentShipItem.dockSpawnLocation == null)
            return;

        SetPositionAndRotation(currentShipItem.dockSpawnLocation.position, currentShipItem.dockSpawnLocation.rotation);
    }

    public void RefreshCrewMembersActivations()
    {
        // The first CrewNumber passes each enable one available member, which is not necessarily
        // index i, and the remaining indices are switched off. Example: with 4 members and
        // CrewNumber 2, two members get enabled, then indices 2 and 3 are disabled.
        for (int i = 0; i < currentShipItem.crewMembers.Count; i++)
        {
            if (i < PlayerData.instance.Ship.Data.CrewNumber)
            {
                EnableNextAvaibleCrewMember();
            }
            else
            {
                currentShipItem.crewMembers[i].gameObject.SetActive(false);
            }
        }
    }

    public void EnableNextAvaibleCrewMember()
    {
        for (int i = 0; i < currentShipItem.crewMembers.Count; i++)
        {
            // Skips members that are alive and active, so a dead or inactive member is reused.
            if (!currentShipItem.crewMembers[i].behaviour.referances.itemBase.isDead && currentShipItem.crewMembers[i].gameObject.activeInHierarchy.Equals(true))
            {
                continue;
            }

            // Member i is posed at cannon i, so cannons needs an entry for every crew index
            // reached here.
            currentShipItem.crewMembers[i].behaviour.ResetBehaviourForCrewMember(currentShipItem.cannons[i].holdPos, currentShipItem.cannons[i].rightHandPos, currentShipItem.cannons[i].leftHandPos);
            currentShipItem.crewMembers[i].behaviour.referances.crewState.gameObject.SetActive(true);
            currentShipItem.crewMembers[i].behaviour.referances.crewState.ResetValues();
            // Parenting to the ship makes the member move with it.
            currentShipItem.crewMembers[i].transform.SetParent(currentShipTrans);
            currentShipItem.crewMembers[i].gameObject.SetActive(true);
            currentShipItem.crewMembers[i].behaviour.Restore();

            // Enables at most one member per call.
            break;
        }
    }

    public void CrewDeath()
    {
        // Lowers only the count; no member object is switched off here.
        PlayerData.instance.Ship.Data.CrewNumber--;
    }

    public List<NpcCombatAI> GetActiveCrewMembers()
    {
        // Builds a new list on every call.
        return currentShipItem.crewMembers.Where(x => x.gameObject.activeInHierarchy).ToList();
    }

    public void AddToCrewMembers(int crewPrice = 0, NpcBehaviour disableThisAfterAdd = null)
    {
        // Capacity is checked before price, so a full ship never reaches the gold check.
        if (PlayerData.instance.Ship.Data.CrewNumber < PlayerData.instance.Ship.Stats.CrewMaxCapacity)
        {
            // 0 means "use the cached crew price", so passing 0 cannot make a hire free.
            if (crewPrice == 0)
            {
                crewPrice = Cache.GetItem(ItemId.Crew).Price;
            }

            if (PlayerData.instance.Gold >= crewPrice)
            {
                PlayerData.instance.Gold -= crewPrice;
                PlayerData.instance.Ship.Data.CrewNumber++;

                if (disableThisAfterAdd != null)
                {
                    disableThisAfterAdd.gameObject.SetActive(false);
                }

                EnableNextAvaibleCrewMember();
                QuestManager.instance.Buy(ItemId.Crew);
            }
            else
            {
                SubTitleManager.instance.Show(Keyword.IDontHaveEnoughGold, true, 0f);
            }
        }
        else
        {
            SubTitleManager.instance.Show(Keyword.IDontHaveEnoughCapacity, true, 0f);
        }
    }

    public void RefreshCannonsActivations()
    {
        // The index is 1-based so it compares directly with CannonAmount. Six cannons with an
        // amount of 4 leave the first four active.
        for (int i = 1; i <= currentShipItem.cannons.Count; i++)
        {
            currentShipItem.cannons[i - 1].gameObject.SetActive(i <= PlayerData.instance.Ship.Stats.CannonAmount);
        }
    }

    public void RefreshStructureActivations()
    {
        if (currentShipItem.cookingGrill != null)
        {
            currentShipItem.cookingGrill.gameObject.SetActive(PlayerData.instance.Ship.Data.IsCookingGrillBuilded);
        }

        // Post-build setup runs only when the grill is built and present on this ship.
        if (PlayerData.instance.Ship.Data.IsCookingGrillBuilded && currentShipItem.cookingGrill != null)
        {
            currentShipItem.cookingGrill.GetComponent<CookingGrill>().AfterBuildActions();
        }
    }

}
