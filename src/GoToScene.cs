/*
 * Loads scenes asynchronously, optionally after unloading another, by running coroutines on
 * CorutineProvider so they don't depend on this component's lifetime. Each coroutine polls its
 * operation every frame until it is done, and the optional unload finishes before the load starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToScene : MonoBehaviour
{
    public string sceneName;
    public LoadSceneMode mode;
    public bool atStart;
    public bool setActive = true;

    void Start()
    {
        if (!atStart)
        {
            return;
        }

        GoToScene.ChangeScene(sceneName, mode ,setActive, null);
    }

    public static void UnloadSceneAndChangeScene(string toUnload, string sceneName, LoadSceneMode mode, bool setActive, System.Action callback)
    {
        CorutineProvider.instance.StartCoroutine(UnloadCurrentScene(toUnload, sceneName, mode, setActive, callback));
    }

    public static void ChangeScene(string sceneName, LoadSceneMode mode, bool setActive, System.Action callback)
    {
        CorutineProvider.instance.StartCoroutine(LoadSceneAsync(sceneName, mode, setActive, callback));
    }

    private static IEnumerator UnloadCurrentScene(string toUnload, string sceneName, LoadSceneMode mode, bool setActive, System.Action callback)
    {
        var asyncLoad = SceneManager.UnloadSceneAsync(toUnload);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        CorutineProvider.instance.StartCoroutine(LoadSceneAsync(sceneName, mode, setActive, callback));
    }

    private static IEnumerator LoadSceneAsync(string sceneName, LoadSceneMode mode, bool setActive, System.Action callback)
    {
        var asyncLoad = SceneManager.LoadSceneAsync(sceneName, mode);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        // The callback runs once the scene has loaded, after it was made active when setActive asks.
        if (setActive)
        {
            // Looks the scene up by name once it has loaded, then makes it the active scene, which
            // new objects are created in.
            var scene = SceneManager.GetSceneByName(sceneName);
            SceneManager.SetActiveScene(scene);
        }

        if (callback != null)
        {
            callback();
        }


    }
}
