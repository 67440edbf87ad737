/*
 * Shows PlayerData's ammo count as text, polling once a second while enabled; Refresh can also be
 * called directly for an immediate update.
 */
using TMPro;
using UnityEngine;

public class AmmunitionUI : MonoBehaviour
{
    public static AmmunitionUI instance;

    [Header("Referances")]
    [SerializeField] TextMeshProUGUI amountText;

    void OnEnable()
    {
        instance = this;

        InvokeRepeating("Refresh", 0, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("Refresh");
    }

    public void Refresh()
    {
        amountText.SetText(PlayerData.instance.Ammo.ToString());
    }
}
