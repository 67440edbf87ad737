/*
 * Paints a texture as a grid of square cells, one solid color per entry in a serialized list, and
 * keeps those colors in step with the game settings held by SettingsManager. OnEnable calls Load.
 * Load either copies saved part and hex pairs into the list through SetColor or, when nothing is
 * saved, applies built-in defaults through RestoreAllColors, which also saves. Load then repaints
 * the texture. SetColor and GetColor both scan for the first entry with a matching part name and
 * share the field i1 as their loop index. OverwriteSaveData writes the list back as two parallel
 * arrays, and OnValidate turns editor checkboxes into one-shot actions.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerTextureModifier : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private int cellSize = 32;

    [Header("Referances")]
    [SerializeField] private Texture2D targetTexture;
    /// <summary>
    /// Each entry holds a part name, a one-based row and column, a color and a display name.
    /// </summary>
    [SerializeField] private List<Models.PlayerColorData> colorData;
    /// <summary>
    /// When set, any inspector change repaints the texture, but only while the object is active.
    /// </summary>
    [SerializeField] private bool updateOnValidate;

    [Header("Info")]
    public bool isLoaded = false;


    [Header("Debug")]
    [SerializeField] private bool testOverwriteSaveData;
    [SerializeField] private bool testResetAllColors;
    [SerializeField] private bool Debug_PrintResetDataCodes;

    /// <summary>
    /// Hold the current cell's bounds; UpdateTexture overwrites them for every entry at every
    /// pixel.
    /// </summary>
    private Vector2 _start, _end;
    /// <summary>
    /// Receives the parsed color in Load before it is handed to SetColor.
    /// </summary>
    private Color _newColor;
    /// <summary>
    /// Loop index shared by SetColor and GetColor, reset to 0 at the start of each call.
    /// </summary>
    private int i1;


    private void OnEnable()
    {
        Load();
        for (int i = 0; i < colorData.Count; i++)
        {
            // Builds a label such as "PartName (2-3)" from the enum name and the cell position.
            colorData[i].name = $"{(System.Enum.GetName(typeof(Common.ColorPartName), colorData[i].colorPartName))} ({colorData[i].rowNumber}-{colorData[i].columnNumber})";
        }
    }


    /// <summary>
    /// Sets every pixel to white, then lets each entry whose cell contains the pixel overwrite it.
    /// Where cells overlap, the entry later in the list wins. Pixels outside every cell stay white.
    /// </summary>
    public void UpdateTexture()
    {
        for (int x = 0; x < targetTexture.width; x++)
        {
            for (int z = 0; z < targetTexture.height; z++)
            {
                // z counts rows from the top, while SetPixel's y counts from the bottom. On a
                // 256-pixel-high texture, z 0 writes y 255, so row 1 sits at the top.
                targetTexture.SetPixel(x, targetTexture.height - 1 - z, Color.white);
                for (int k = 0; k < colorData.Count; k++)
                {
                    // A row or column of zero or less means the entry has no cell and is never
                    // drawn.
                    if(colorData[k].rowNumber > 0 && colorData[k].columnNumber > 0)
                    {
                        _start = new Vector2((colorData[k].columnNumber - 1) * cellSize, (colorData[k].rowNumber - 1) * cellSize);
                        _end = new Vector2(colorData[k].columnNumber * cellSize, colorData[k].rowNumber * cellSize);
                        // The bounds are half-open, so neighbouring cells never share a pixel
                        // column or row.
                        if (x >= _start.x && x < _end.x && z >= _start.y && z < _end.y)
                        {
                            targetTexture.SetPixel(x, targetTexture.height - 1 - z, colorData[k].color);
                        }
                    }
                }
            }
        }
        // Uploads the SetPixel changes to the GPU. Without this call, the rendered texture keeps
        // its old pixels.
        targetTexture.Apply();
    }


    /// <summary>
    /// Replaces both saved arrays with new arrays sized to the list. Index i in the names array
    /// pairs with index i in the values array. Colors are stored as "#" plus an RGB hex string, so
    /// alpha is not kept.
    /// </summary>
    public void OverwriteSaveData()
    {
        SettingsManager.instance.gameSetting.playerColorsPartNames = new Common.ColorPartName[colorData.Count];
        SettingsManager.instance.gameSetting.playerColorsDataValues = new string[colorData.Count];
        for (int i = 0; i < colorData.Count; i++)
        {
            SettingsManager.instance.gameSetting.playerColorsPartNames[i] = colorData[i].colorPartName;
            SettingsManager.instance.gameSetting.playerColorsDataValues[i] = $"#{ColorUtility.ToHtmlStringRGB(colorData[i].color)}";
        }
        // Persists the updated settings through SettingsManager.
        SettingsManager.instance.Save();
    }

    /// <summary>
    /// Only the first entry with the given part name changes, and an unknown part name changes
    /// nothing. Batch callers pass false and repaint once at the end.
    /// </summary>
    public void SetColor(Common.ColorPartName colorPartName, Color newColor, bool updateTextureAfter = false)
    {
        i1 = 0;
        while(i1 < colorData.Count)
        {
            if (colorData[i1].colorPartName.Equals(colorPartName)) {
                colorData[i1].color = newColor;
                break;
            }
            i1++;
        }
        if (updateTextureAfter) { UpdateTexture(); }
    }
    /// <summary>
    /// Returns the color of the first matching entry, or white when no entry has that part name.
    /// </summary>
    public Color GetColor(Common.ColorPartName colorPartName)
    {
        i1 = 0;
        while(i1 < colorData.Count)
        {
            if(colorData[i1].colorPartName.Equals(colorPartName))
            {
                return colorData[i1].color;
            }
            i1++;
        }
        return Color.white;
    }


    /// <summary>
    /// isLoaded is set before the branch, so it is already true while RestoreAllColors or the
    /// SetColor loop runs.
    /// </summary>
    public void Load()
    {
        isLoaded = true;
        // A null or empty names array is treated as having no saved colors, which triggers the
        // defaults.
        if (SettingsManager.instance.gameSetting.playerColorsPartNames == null || SettingsManager.instance.gameSetting.playerColorsPartNames.Length == 0) // initial
        {
            RestoreAllColors();
        }
        else
        {
            // Walks the names array and reads the values array at the same index. This relies on
            // both arrays being written together by OverwriteSaveData.
            for (int i = 0; i < SettingsManager.instance.gameSetting.playerColorsPartNames.Length; i++)
            {
                ColorUtility.TryParseHtmlString(SettingsManager.instance.gameSetting.playerColorsDataValues[i], out _newColor);
                SetColor(SettingsManager.instance.gameSetting.playerColorsPartNames[i], _newColor, false);
            }
        }
        // Repaints once after every saved color has been applied.
        UpdateTexture();
    }

    /// <summary>
    /// Assigns a fixed hex default to each known part name. Parts without a list entry are skipped
    /// by SetColor. The method then repaints, plays the menu button sound and saves, so the
    /// defaults persist on the next Load.
    /// </summary>
    public void RestoreAllColors()
    {
        ColorUtility.TryParseHtmlString("#8E6551", out Color newColor);
        SetColor(Common.ColorPartName.MaleBeard, newColor, false);
        ColorUtility.TryParseHtmlString("#826E55", out newColor);
        SetColor(Common.ColorPartName.MaleBeltMain, newColor, false);
        ColorUtility.TryParseHtmlString("#714E16", out newColor);
        SetColor(Common.ColorPartName.MaleBeltSide, newColor, false);
        ColorUtility.TryParseHtmlString("#7D6952", out newColor);
        SetColor(Common.ColorPartName.MaleBootsMain, newColor, false);
        ColorUtility.TryParseHtmlString("#6C5538", out newColor);
        SetColor(Common.ColorPartName.MaleBootsSide, newColor, false);
        ColorUtility.TryParseHtmlString("#B24A47", out newColor);
        SetColor(Common.ColorPartName.MaleCloth, newColor, false);
        ColorUtility.TryParseHtmlString("#5B4E3D", out newColor);
        SetColor(Common.ColorPartName.MaleGloveMain, newColor, false);
        ColorUtility.TryParseHtmlString("#52493D", out newColor);
        SetColor(Common.ColorPartName.MaleGloveSide, newColor, false);
        ColorUtility.TryParseHtmlString("#5E4937", out newColor);
        SetColor(Common.ColorPartName.MaleHair, newColor, false);
        ColorUtility.TryParseHtmlString("#608990", out newColor);
        SetColor(Common.ColorPartName.MaleOutfitMain, newColor, false);
        ColorUtility.TryParseHtmlString("#4C605C", out newColor);
        SetColor(Common.ColorPartName.MaleOutfitSide, newColor, false);
        ColorUtility.TryParseHtmlString("#5F6871", out newColor);
        SetColor(Common.ColorPartName.MalePants, newColor, false);
        ColorUtility.TryParseHtmlString("#E0DFD2", out newColor);
        SetColor(Common.ColorPartName.MaleShirt, newColor, false);
        ColorUtility.TryParseHtmlString("#FDCFB4", out newColor);
        SetColor(Common.ColorPartName.MaleSkin, newColor, false);
        ColorUtility.TryParseHtmlString("#4B4B4B", out newColor);
        SetColor(Common.ColorPartName.MaleEyePatch, newColor, false);
        ColorUtility.TryParseHtmlString("#8C5D41", out newColor);
        SetColor(Common.ColorPartName.MaleEye, newColor, false);
        ColorUtility.TryParseHtmlString("#9F9380", out newColor);
        SetColor(Common.ColorPartName.MaleBeardBelt, newColor, false);
        ColorUtility.TryParseHtmlString("#CCA490", out newColor);
        SetColor(Common.ColorPartName.MaleLips, newColor, false);
        ColorUtility.TryParseHtmlString("#894834", out newColor);
        SetColor(Common.ColorPartName.FemaleEyebrow, newColor, false);
        ColorUtility.TryParseHtmlString("#5B3F2B", out newColor);
        SetColor(Common.ColorPartName.FemaleBeltMain, newColor, false);
        ColorUtility.TryParseHtmlString("#7B5D47", out newColor);
        SetColor(Common.ColorPartName.FemaleBeltSide, newColor, false);
        ColorUtility.TryParseHtmlString("#6F523D", out newColor);
        SetColor(Common.ColorPartName.FemaleBootsMain, newColor, false);
        ColorUtility.TryParseHtmlString("#594130", out newColor);
        SetColor(Common.ColorPartName.FemaleBootsSide, newColor, false);
        ColorUtility.TryParseHtmlString("#711B1D", out newColor);
        SetColor(Common.ColorPartName.FemaleCloth, newColor, false);
        ColorUtility.TryParseHtmlString("#4B4B4B", out newColor);
        SetColor(Common.ColorPartName.FemaleEyePatch, newColor, false);
        ColorUtility.TryParseHtmlString("#6F523D", out newColor);
        SetColor(Common.ColorPartName.FemaleGloveMain, newColor, false);
        ColorUtility.TryParseHtmlString("#573D2B", out newColor);
        SetColor(Common.ColorPartName.FemaleGloveSide, newColor, false);
        ColorUtility.TryParseHtmlString("#594230", out newColor);
        SetColor(Common.ColorPartName.FemaleHair, newColor, false);
        ColorUtility.TryParseHtmlString("#842F38", out newColor);
        SetColor(Common.ColorPartName.FemaleOutfitMain, newColor, false);
        ColorUtility.TryParseHtmlString("#895B51", out newColor);
        SetColor(Common.ColorPartName.FemaleOutfitSide, newColor, false);
        ColorUtility.TryParseHtmlString("#603839", out newColor);
        SetColor(Common.ColorPartName.FemalePants, newColor, false);
        ColorUtility.TryParseHtmlString("#D1C6B1", out newColor);
        SetColor(Common.ColorPartName.FemaleShirt, newColor, false);
        ColorUtility.TryParseHtmlString("#F8CFB7", out newColor);
        SetColor(Common.ColorPartName.FemaleSkin, newColor, false);
        ColorUtility.TryParseHtmlString("#3C9A79", out newColor);
        SetColor(Common.ColorPartName.FemaleEye, newColor, false);
        ColorUtility.TryParseHtmlString("#C83F3F", out newColor);
        SetColor(Common.ColorPartName.FemaleLips, newColor, false);
        ColorUtility.TryParseHtmlString("#D1CDB3", out newColor);
        SetColor(Common.ColorPartName.SkeletonSkin, newColor, false);
        ColorUtility.TryParseHtmlString("#7B7445", out newColor);
        SetColor(Common.ColorPartName.SkeletonEye, newColor, false);
        ColorUtility.TryParseHtmlString("#898357", out newColor);
        SetColor(Common.ColorPartName.SkeletonTeeth, newColor, false);
        ColorUtility.TryParseHtmlString("#E7E7E7", out newColor);
        SetColor(Common.ColorPartName.CommonWhite, newColor, false);
        ColorUtility.TryParseHtmlString("#181818", out newColor);
        SetColor(Common.ColorPartName.CommonBlack, newColor, false);
        ColorUtility.TryParseHtmlString("#C8A52C", out newColor);
        SetColor(Common.ColorPartName.CommonYellow, newColor, false);
        ColorUtility.TryParseHtmlString("#674929", out newColor);
        SetColor(Common.ColorPartName.CommonBrown, newColor, false);
        ColorUtility.TryParseHtmlString("#B78487", out newColor);
        SetColor(Common.ColorPartName.CommonMouth, newColor, false);
        ColorUtility.TryParseHtmlString("#73695B", out newColor);
        SetColor(Common.ColorPartName.CommoMetalGrey, newColor, false);
        // Repaints first so the texture shows the defaults before they are saved.
        UpdateTexture();
        MenuHUD.instance.PlayPressButtonSound();
        OverwriteSaveData();
    }


    /// <summary>
    /// Unity calls this in the editor when serialized values change. The repaint runs first, and
    /// the debug actions follow in a fixed order.
    /// </summary>
    private void OnValidate()
    {
        if (gameObject.activeInHierarchy && updateOnValidate)
        {
            UpdateTexture();
        }
        if (testResetAllColors)
        {
            // The flag is cleared before the action runs, so the checkbox fires only once per
            // tick.
            testResetAllColors = false;
            RestoreAllColors();
        }
        if (Debug_PrintResetDataCodes)
        {
            Debug_PrintResetDataCodes = false;
            PrintResetDataCodes();
        }
        if(testOverwriteSaveData)
        {
            testOverwriteSaveData = false;
            OverwriteSaveData();
        }
    }

    /// <summary>
    /// Builds one text line per entry, each holding the entry's current RGB hex and part name in
    /// the same shape as the lines in RestoreAllColors. Lines are joined with CRLF and logged as a
    /// single message.
    /// </summary>
    private void PrintResetDataCodes()
    {
        string codes = "";
        for (int i = 0; i < colorData.Count; i++)
        {
            codes += $"ColorUtility.TryParseHtmlString(\"#{ColorUtility.ToHtmlStringRGB(colorData[i].color)}\", out newColor); SetColorProp(ColorPartName.{(System.Enum.GetName(typeof(Common.ColorPartName), colorData[i].colorPartName))}, newColor, false); \r\n";
        }
        Debug.Log(codes);
    }

}
