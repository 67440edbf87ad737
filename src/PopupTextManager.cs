/*
 * Shows a single reusable floating label: sets its text, moves it to the screen point of a world
 * position through the main camera, activates it and fires the animator's Show trigger.
 */
using TMPro;
using UnityEngine;

public class PopupTextManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static PopupTextManager instance;

    #endregion

    [Header("Referances")]
    [SerializeField] private TextMeshProUGUI popUpText;
    [SerializeField] private Animator textAnimator;

    void OnEnable()
    {
        instance = this;
    }

    public void ShowText(string text, Vector3 position)
    {
        popUpText.SetText(text, true);
        popUpText.transform.position = CameraController.main.WorldToScreenPoint(position);
        popUpText.gameObject.SetActive(true);
        textAnimator.SetTrigger("Show");
    }

}
