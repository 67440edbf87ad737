/*
 * Its single public method plays the assigned wood particle effect and a wood-cut sound through
 * the random audio player.
 */
using UnityEngine;

[RequireComponent(typeof(RandomAudioPlayer))]
public class BasicStoneAxe : MonoBehaviour
{
    [Header("Referances")]
    public RandomAudioPlayer audioPlayer;

    [Header("Prefabs")]
    public ParticleSystem woodEffect;
    public void PlayWoodExpotionEffect()
    {
        woodEffect.Play();
        audioPlayer.Play(Common.SoundType.WoodCut, true, false, false, 0f, 1f, 25f);
    }
}
