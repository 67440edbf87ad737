using UnityEngine;

public class MyCinematicActorModeManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private GameObject NormalModeModelObj;
    [SerializeField] private GameObject BoneModeModelObj;

    private void OnEnable()
    {
        // Shows the model matching the player's bone mode. Without a Player, both objects keep
        // their current state.
        if (Player.instance != null)
        {
            NormalModeModelObj.SetActive(!Player.instance.isBoneModeActive);
            BoneModeModelObj.SetActive(Player.instance.isBoneModeActive);
        }
    }
}
