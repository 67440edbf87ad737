/*
 * Shows a celebration banner: it sets the title and description text, fires the animator's "Start"
 * trigger and plays the given sound through the game musicals player.
 */
using TMPro;
using UnityEngine;

public class CelebrateManager : MonoBehaviour
{
    public static CelebrateManager instance;

    public Animator animator;
    public TextMeshProUGUI txtTitle;
    public TextMeshProUGUI txtDesc;

    private void OnEnable()
    {
        instance = this;
    }

    public void Show(string title, string desc, Common.SoundType sound)
    {
        txtTitle.text = title;
        txtDesc.text = desc;
        animator.SetTrigger("Start");

        SoundManager.instance.GameMusicalsAudioPlayer.Play(sound, true, false, false, 0, 0, 25);
    }
}
