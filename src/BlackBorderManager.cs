/*
 * Shows a titled black-border banner: the title text is set, the animator's "Show" trigger plays
 * the animation, and a sound plays. The zone overload first looks up the zone's description and
 * translates it.
 */
using TMPro;
using UnityEngine;

public class BlackBorderManager : MonoBehaviour
{
    public static BlackBorderManager instance;

    [Header("Referances")]
    [SerializeField] TextMeshProUGUI txtTitle;
    [SerializeField] Animator animator;

    [Header("Info")]
    [SerializeField] bool isAnimating;

    private void OnEnable()
    {
        instance = this;
    }

    public void Show(string title)
    {
        txtTitle.text = title;
        animator.SetTrigger("Show");

        SoundManager.instance.GameMusicalsAudioPlayer.Play(Common.SoundType.BlackBorderShow, true, false, false, 0, 0, 25);
    }

    public void Show(Common.ZoneId zoneId)
    {
        Show(Common.Helper.Translate(Cache.GetZoneItem(zoneId).Description));
    }
}
