/*
 * Singleton that shows a loading panel with a level-appropriate tip and loads scenes
 * asynchronously. Visibility is the canvas alpha: ShowLoadingPanel sets it to 1 only once the tip
 * timer has run out, Update counts that timer down and keeps the loading icon shown while the
 * panel is visible, and HideLoadingPanel clears both alpha and timer after a delay.
 * LoadNormalScene accepts only its first call on an instance, then shows the panel and starts the
 * async load.
 */
using System.Collections;
using System.Linq;
using Common;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader instance;

    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] TextMeshProUGUI subMessage;

    [Header("Settings")]
    [SerializeField] float tipTimeDefault = 4f;

    private string _sn;
    private int _newRandInt;
    private float tipTimeLeft;
    private bool isLoadingStared;
    private System.Collections.Generic.List<LoadingTipItem> _allLoadingTips;
    private System.Collections.Generic.List<LoadingTipItem> _avaibleTips;
    private AsyncOperation operation;

    private void OnEnable()
    {
        // A duplicate destroys only this component, not its GameObject, and leaves the first
        // instance registered.
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
    }
    
    private void Update()
    {
        if (IsVisible())
        {
            LoadingIcon.instance.Show(1.5f);
            // This subtracts the fixed step once per rendered frame, so the timer tracks frame
            // count rather than seconds; at 60 fps with a 0.02 step, a 4 second tip lasts about
            // 3.3 seconds.
            tipTimeLeft -= Time.fixedDeltaTime;
        }
    }

    public void ShowLoadingPanel(LoadingTextType type)
    {
        // While a tip's timer is still running, further calls change nothing, so the same tip
        // stays on screen.
        if (tipTimeLeft <= 0)
        {
            subMessage.SetText(Helper.Translate(GetBestLoadingTipKeyword()), true);
            canvas.alpha = 1f;
            tipTimeLeft = tipTimeDefault;
        }
    }

    public void HideLoadingPanel(int delay)
    {
        StartCoroutine(HidePanelAsync(delay));
    }

    private IEnumerator HidePanelAsync(int delay)
    {
        // WaitForSeconds uses scaled time, so the panel stays up while Time.timeScale is 0.
        yield return new WaitForSeconds(delay);

        canvas.alpha = 0f;
        // Resetting the timer lets the next ShowLoadingPanel call show a fresh tip straight away.
        tipTimeLeft = 0f;
    }

    public bool IsVisible()
    {
        return canvas.alpha == 1f;
    }

    public void LoadNormalScene(string SceneName)
    {
        // isLoadingStared is not reset anywhere in this class, so later calls on the same instance
        // are ignored.
        if (!isLoadingStared)
        {
            isLoadingStared = true;
            ShowLoadingPanel(LoadingTextType.Loading);
            _sn = SceneName;
            StartCoroutine(LoadNormalSceneAsync(_sn));
        }
    }

    IEnumerator LoadNormalSceneAsync(string SceneName)
    {
        operation = SceneManager.LoadSceneAsync(SceneName);

        while (!operation.isDone)
        {
            yield return null;
        }
    }
    
    Keyword GetBestLoadingTipKeyword()
    {
        // Makes sure PlayerData.instance exists before Level is read, loading the save file when
        // there is one and starting fresh data otherwise.
        if (PlayerData.instance == null)
        {
            if (SaveSystem.IsSaveFileExists())
            {
                PlayerData.Load();
            }
            else
            {
                PlayerData.Init(new PlayerData());
            }
        }
        
        _allLoadingTips = Cache.GetAllLoadingTips();
        // Keeps tips whose level band includes the player's level at both ends; for example, level
        // 5 matches a 3–5 tip but not a 6–9 tip.
        _avaibleTips = _allLoadingTips.Where(x => x.minLevel <= PlayerData.instance.Level &&
                                                  x.maxLevel >= PlayerData.instance.Level).ToList();

        if (_avaibleTips.Count > 0)
        {
            _newRandInt = Helper.GetRandomInt(1, _avaibleTips.Count);
            // The random value is treated as one-based, hence the minus one.
            return _avaibleTips[_newRandInt - 1].keywordId;   
        }

        // Used when no tip covers the player's level.
        return Keyword.LoadingScreenTip01;
    }
}
