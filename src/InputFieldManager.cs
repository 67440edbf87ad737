/*
 * Keeps the sibling InputField numeric when isOnlyNumber is set: each OnGUI call strips other
 * characters, and ending an edit with empty text restores defaultValue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class InputFieldManager : MonoBehaviour
{
    public bool isOnlyNumber;
    public string defaultValue;

    InputField inputFieldObj;

    void Start ()
    {
        inputFieldObj = GetComponent<InputField> ();
        // The lambda ignores the submitted string and reads the field's text itself.
        inputFieldObj.onEndEdit.AddListener ((string a) => { OnEndEditing (inputFieldObj); });
    }

    void OnGUI ()
    {
        if (isOnlyNumber)
        {
            // Digits and spaces survive, so "12a 3" becomes "12 3".
            inputFieldObj.text = Regex.Replace (inputFieldObj.text, @"[^0-9 ]", "");
        }
    }

    void OnEndEditing (InputField input)
    {
        if (isOnlyNumber && input.text.Length == 0)
        {
            input.text = defaultValue;
        }
    }
}
