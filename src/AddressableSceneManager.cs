using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the level, podium and menu scenes by name through the SceneManager, and remembers the
/// scene being loaded. It stays across scene loads.
/// </summary>
public class AddressableSceneManager : SingletonMB<AddressableSceneManager>
{
    private const string MainMenuScene = "MainMenu";
    private const string PodiumScene = "Podium";

    /// <summary>
    /// A scene the level made beside its own (its client objects), unloaded with it.
    /// </summary>
    public Scene sceneToUnloadBis;

    private string loadingScene;

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The scene is named by the file of path. With unloadCurrent it replaces the loaded scenes,
    /// sceneToUnloadBis with them; otherwise it is added to them.
    /// </summary>
    public void LoadAddressableLevel(string path, bool unloadCurrent)
    {
        LoadScene(Path.GetFileNameWithoutExtension(path), unloadCurrent);
    }

    public void LoadMainMenu()
    {
        LoadScene(MainMenuScene, true);
    }

    public bool IsLoadingPodiumNext()
    {
        return IsLoadingNext(PodiumScene);
    }

    public bool IsLoadingMainMenuNext()
    {
        return IsLoadingNext(MainMenuScene);
    }

    private bool IsLoadingNext(string sceneName)
    {
        return loadingScene == sceneName && SceneManager.GetActiveScene().name != sceneName;
    }

    private void LoadScene(string sceneName, bool unloadCurrent)
    {
        loadingScene = sceneName;
        if (unloadCurrent)
        {
            sceneToUnloadBis = default;
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }
}
