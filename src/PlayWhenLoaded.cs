using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

public class PlayWhenLoaded : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private PlayableDirector director;

    [Header("Settings")]
    [SerializeField] private int startTime = 0;

    private Scene currentScene;

    private void Start()
    {
        StartCoroutine(CheckSceneLoadedAndPlay());
    }

    /// <summary>
    /// Waits until the active scene reports loaded, then starts the director at startTime.
    /// </summary>
    private IEnumerator CheckSceneLoadedAndPlay()
    {
        if (director == null)
        {
            Debug.LogError("PlayableDirector referansı (Director) atanmamış! Lütfen Inspector üzerinden atama yapın.", gameObject);
            yield break;
        }

        // The scene is captured once, so the wait tracks this scene even if another becomes
        // active.
        currentScene = SceneManager.GetActiveScene();

        while (!currentScene.isLoaded)
        {
            yield return null;
        }

        Debug.Log($"'{currentScene.name}' sahnesi tamamen yüklendi. PlayableDirector başlatılıyor.");

        // startTime is in whole seconds. 0 plays from the beginning.
        director.time = startTime;
        director.Play();
    }
}
