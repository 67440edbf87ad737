using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game HUD canvas: shows and hides it as a whole, and refreshes its texts after the language
/// or the input mode changes. The survival bars on it are HealthBar's.
/// </summary>
public class GameCanvasManager : MonoBehaviour
{
    /// <summary>
    /// Settable, because MenuHUD looks the canvas up again before using it.
    /// </summary>
    public static GameCanvasManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    /// <summary>
    /// The stats panel, which F10 turns on and off.
    /// </summary>
    public GameObject stats;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    public void SetVisible(bool newState)
    {
        canvas.alpha = newState ? 1 : 0;
        canvas.interactable = newState;
        canvas.blocksRaycasts = newState;
    }

    public bool IsVisible()
    {
        return canvas.alpha.Equals(1);
    }

    /// <summary>
    /// Turns each active part of the HUD off and on again, so the texts that translate themselves or
    /// pick their button icons when enabled are redone in the current language and input mode. Parts
    /// that are off stay off.
    /// </summary>
    public void RefreshHUD()
    {
        // Copied first: a part's OnEnable may add objects under the canvas.
        List<Transform> _children = new List<Transform>();
        foreach (Transform _child in transform)
        {
            _children.Add(_child);
        }

        foreach (Transform _child in _children)
        {
            if (_child.gameObject.activeSelf)
            {
                _child.gameObject.SetActive(false);
                _child.gameObject.SetActive(true);
            }
        }
    }
}
