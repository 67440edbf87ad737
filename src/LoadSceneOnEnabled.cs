using UnityEngine;

public class LoadSceneOnEnabled : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private Common.Scenes sceneId;

    /// <summary>
    /// Runs on every enable, so toggling the object requests the scene load again.
    /// </summary>
    private void OnEnable()
    {
        Debug.Log("LoadSceneOnEnabled Çağrıldı");
        SceneLoader.instance.LoadNormalScene(sceneId.ToString());
    }
}
