/*
 * Shows the player's gold, read once in Load and then, each frame after the game manager reports
 * loaded, compared with a cached value so the text and a sound update only when the amount
 * changes.
 */
using Common;
using UnityEngine;

public class GoldPanelManager : MonoBehaviour
{
    public static GoldPanelManager instance;

    [Header("Referances")]
    [SerializeField] private TMPro.TextMeshProUGUI txtAmount;
    [SerializeField] private AudioSource audioSource;

    [Header("Settings")]
    [SerializeField] private float canvasSpeed = .5f;
    private int cachedAmount;

    void OnEnable()
    {
        instance = this;
    }

    public void Load()
    {
        // Without a prior Load the cache starts at 0, so any non-zero gold plays the sound on the
        // first loaded frame.
        cachedAmount = PlayerData.instance.Gold;
        txtAmount.SetText(cachedAmount.ToString());
    }

    void Update()
    {
        if (GameManager.instance.isLoaded)
        {
            CheckAmountChanges();
        }
    }

    private void CheckAmountChanges()
    {
        if (PlayerData.instance.Gold != cachedAmount)
        {
            if (cachedAmount != PlayerData.instance.Gold)
            {
                cachedAmount = PlayerData.instance.Gold;
                audioSource.Play();
                txtAmount.SetText(cachedAmount.ToString());
            }
        }
    }
}
