/*
 * Drives one colour row of the customisation screen by cycling through a fixed palette for one
 * ColorPartName and applying the pick through a PlayerTextureModifier. On enable it loads the
 * modifier if needed, reads the part's current colour, finds that colour's palette index and
 * updates the label and preview. Arrow clicks step the index with wraparound, apply the colour and
 * overwrite the saved data.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Common;

public class PlayerCustomizationPanelRow : MonoBehaviour
{
    [Header("Main Referances")]
    [SerializeField] PlayerTextureModifier textureModifier;
    [SerializeField] TextMeshProUGUI lblValue;
    [SerializeField] Image imgPreview;
    [SerializeField] TextMeshProUGUI lblTitle;

    [Header("Settings")]
    [SerializeField] ColorPartName colorPartName;
    [SerializeField] List<Color> colors;

    [Header("Debug")]
    [SerializeField] bool UpdateOnChange;

    [Header("Info")]
    public Color currentColor;

    public int currentIndex;



    /// <summary>
    /// When UpdateOnChange is ticked, editing currentColor in the inspector pushes it straight to
    /// the texture.
    /// </summary>
    void OnValidate()
    {
        if (UpdateOnChange)
        {
            textureModifier.SetColor(colorPartName, currentColor, true);
        }
    }

    private void OnEnable()
    {
        LoadRowDatas();
        RefreshUI();
    }

    private void LoadRowDatas()
    {
        // The modifier is loaded on demand so GetColor returns saved colours instead of unloaded
        // defaults.
        if (!textureModifier.isLoaded)
        {
            textureModifier.Load();
        }
        
        currentColor = textureModifier.GetColor(colorPartName);

        // Color equality compares exact component values; if the stored colour is not in the
        // palette, currentIndex keeps its previous value while the preview still shows the stored
        // colour.
        for (int i = 0; i < colors.Count; i++)
        {
            if (colors[i].Equals(currentColor))
            {
                currentIndex = i;
                break;
            }
        }
    }

    private void RefreshUI()
    {
        // The label is one-based: index 0 of 5 colours reads "1 / 5".
        lblValue.text = $"{currentIndex + 1} / {colors.Count.ToString()}";
        imgPreview.color = currentColor;
    }

    public void OnClicked(bool isLeftButton)
    {
        if (isLeftButton)
        {
            currentIndex--;
        }
        else
        {
            currentIndex++;
        }

        // Wraps at both ends: with 4 colours, left from index 0 gives 3 and right from index 3
        // gives 0.
        if (currentIndex < 0)
        {
            currentIndex = colors.Count - 1;
        }
        else if (currentIndex > colors.Count - 1)
        {
            currentIndex = 0;
        }



        currentColor = colors[currentIndex];

        RefreshUI();

        // The colour is applied first and then written over the save data, so the pick survives a
        // reload.
        textureModifier.SetColor(colorPartName, colors[currentIndex], true);
        textureModifier.OverwriteSaveData();
    }
}
