/*
 * An on-screen log: Write prepends text to a buffer, LateUpdate copies the buffer into the Text
 * each frame, and the canvas alpha toggles visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisibleConsole : MonoBehaviour
{
    string data = "";
    public static VisibleConsole instance;
    [SerializeField] CanvasGroup canvas;
    [SerializeField] Text txtArea;

    /// <summary>
    /// A one-shot toggle set from the inspector; the next LateUpdate empties the buffer and resets
    /// the toggle.
    /// </summary>
    [SerializeField] bool ClearLog; // clear log widget
    private void OnEnable()
    {
        instance = this;
    }
    private void LateUpdate()
    {
        txtArea.text = data;

        if (ClearLog)
        {
            ClearLog = false;
            data = "";
        }
    }
    public void SetVisible(bool newVal)
    {
        // Görünür yaptır
        if (newVal)
        {
            canvas.alpha = 1;
        }
        else // gizle yap
        {
            canvas.alpha = 0;
        }
    }
    public bool IsVisible()
    {
        return canvas.alpha == 1;
    }
    public void Clear()
    {
        txtArea.text = string.Empty;
        data = string.Empty;
    }
    public void Write(string txt)
    {
        // The newest entry goes first. When the buffer passes 1000 characters it is cut to its
        // first 500, which keeps the newest text.
        data = data.Insert(0, txt + "\n\r");
        if (data.Length > 1000)
        {
            data = data.Substring(0, 500);
        }
    }

}
