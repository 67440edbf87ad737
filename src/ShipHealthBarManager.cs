/*
 * Places pooled health bars over nearby NPC ships. Every 3 seconds UpdateRadar rebuilds the list
 * of living ships inside the radar sphere around the player. LateUpdate runs after the frame's
 * movement: it hides every bar, then assigns bars in list order to ships in front of the camera.
 * Nothing is shown while the player drives no vehicle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipHealthBarManager : MonoBehaviour
{
    public static ShipHealthBarManager instance;

    [Header("Referances")]
    [SerializeField] List<ShipHealthBarItem> ShipHeathBarItemList;
    [SerializeField] LayerMask shipRadarLayerMask;

    [Header("Settings")]
    [SerializeField] float shipRadarRadius = 250;

    private List<NpcShipController> foundShipList;
    private Collider[] _colliders;
    private NpcShipController _shipController;
    private int _usedItemCapacity;
    private NpcShipController _foundShip;


    private void OnEnable()
    {
        instance = this;

        InvokeRepeating("UpdateRadar", 0, 3);
    }
    private void OnDisable()
    {
        CancelInvoke("UpdateRadar");
    }
    private void UpdateRadar()
    {
        // The list is replaced before the vehicle check, so leaving the vehicle empties it at the
        // next scan.
        foundShipList = new List<NpcShipController>();
        if (Player.instance.drivingVehicleType == Common.VehicleType.None)
        {
            return;
        }

        _colliders = Physics.OverlapSphere(Player.instance.position, shipRadarRadius, shipRadarLayerMask);

        for (int a = 0; a < _colliders.Length; a++)
        {
            _shipController = _colliders[a].GetComponent<NpcShipController>();
            // Colliders without the controller are skipped. Ships at zero health are left out, but
            // only at scan time.
            if (_shipController != null && _shipController.GetCurrentHealth() > 0)
            {
                foundShipList.Add(_shipController);
            }
        }
    }

    private void LateUpdate()
    {
        _usedItemCapacity = 0;

        for (int a = 0; a < ShipHeathBarItemList.Count; a++)
        {
            ShipHeathBarItemList[a].SetVisible(false);
        }

        if (Player.instance.drivingVehicleType == Common.VehicleType.None)
        {
            return;
        }

        for (int a = 0; a < foundShipList.Count; a++)
        {
            // Ships beyond the pool size get no bar, and ships behind the camera use up no bar.
            // For example, with 3 bars and 5 ships where the second is behind the camera, ships 1,
            // 3 and 4 get bars.
            if (_usedItemCapacity < ShipHeathBarItemList.Count)
            {
                _foundShip = foundShipList[a];
                if (CameraController.IsFrontOfTheCamera(_foundShip.position))
                {
                    ShipHeathBarItemList[_usedItemCapacity].SetVisible(true);
                    ShipHeathBarItemList[_usedItemCapacity].SetPosition(_foundShip.position + (Vector3.up * _foundShip.shipHeight));
                    ShipHeathBarItemList[_usedItemCapacity].SetColorType(_foundShip.npcId, _foundShip.isSailsBroken);
                    ShipHeathBarItemList[_usedItemCapacity].SetPercValue(_foundShip.GetTotalHealth(), _foundShip.GetCurrentHealth());
                    _usedItemCapacity++;
                }
            }
        }
    }
}
