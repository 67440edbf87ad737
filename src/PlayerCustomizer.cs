using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dresses the player's model as the settings say: Refresh shows the male or female meshes by
/// gameSetting.IsFemale and has the texture modifier repaint the saved part colours. It also runs
/// when the customization panel raises OnGenderChanged.
/// </summary>
public class PlayerCustomizer : MonoBehaviour
{
    [Header("Body Type")]
    [SerializeField] private List<GameObject> maleMeshes;
    [SerializeField] private List<GameObject> femaleMeshes;

    [Header("Colors")]
    [SerializeField] private PlayerTextureModifier textureModifier;

    bool isFemale = false;

    private void Start()
    {
        EventsManager.instance.OnGenderChanged.AddListener(Refresh);
    }

    private void OnDestroy()
    {
        if (EventsManager.instance != null)
        {
            EventsManager.instance.OnGenderChanged.RemoveListener(Refresh);
        }
    }

    public void Refresh()
    {
        isFemale = SettingsManager.instance.gameSetting.IsFemale;

        foreach (var item in maleMeshes)
        {
            item.SetActive(!isFemale);
        }

        foreach (var item in femaleMeshes)
        {
            item.SetActive(isFemale);
        }

        // Load reads the saved colours from the settings and repaints the shared texture.
        textureModifier.Load();
    }
}
