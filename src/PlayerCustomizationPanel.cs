/*
 * Shows the player's body type from saved settings and lets it be toggled. On enable and after
 * each toggle, Refresh reads IsFemale, shows either the female or the male mesh list, and sets the
 * counter label. onChangeBodyType flips the setting, saves it and raises OnGenderChanged before
 * refreshing.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using Common;

public class PlayerCustomizationPanel : MonoBehaviour
{
    [Header("Body Type")]
    [SerializeField] TextMeshProUGUI lblBodyType;
    [SerializeField] private List<GameObject> maleMeshes;
    [SerializeField] private List<GameObject> femaleMeshes;

    bool isFemale = false;

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        isFemale = SettingsManager.instance.gameSetting.IsFemale;

        // activate or deactivate meshes
        foreach (var item in maleMeshes)
        {
            item.SetActive(!isFemale);
        }

        foreach (var item in femaleMeshes)
        {
            item.SetActive(isFemale);
        }

        if (isFemale)
        {
            // Female shows as the first of two options and male as the second.
            lblBodyType.text = "1 / 2";
        }
        else
        {
            lblBodyType.text = "2 / 2";
        }


    }

    public void onChangeBodyType()
    {
        // The setting is saved and the event raised before the panel refreshes, so listeners see
        // the new value.
        SettingsManager.instance.gameSetting.IsFemale = !SettingsManager.instance.gameSetting.IsFemale;
        SettingsManager.instance.Save();
        EventsManager.instance.OnGenderChanged.Invoke();
        Refresh();
    }

}
