/*
 * Shows a loading screen while the arena scene loads in the background, with a progress bar and a
 * rotating hint. Opening the window stores the map node for the next scene, then a coroutine
 * starts the load and drives the bar and hint each frame. The scene is held back until both the
 * load and a minimum display time are far enough along.
 */
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingSceneWindow : ModalWindow
{
    public Image _progressBar;
    private XmlNode _sceneRootNode;
    private AsyncOperation _async;
    private float _startTime;
    /// <summary>
    /// The minimum display time in seconds for the bar to reach full; see the loop below.
    /// </summary>
    private float _interval = 2f;

    public LoadingSceneWindow()
    {
    }

    public static LoadingSceneWindow Create(XmlNode sceneRootNode)
    {
        var modal = UnityHelper.CreatePrefab("gui/modals/loadingSceneWindowPrefab", null, null);
        var window = modal.GetComponent<LoadingSceneWindow>();
        window._mainText.text = "Loading game.";
        window._sceneRootNode = sceneRootNode;
        return window;
    }

    public override void Open()
    {
        base.Open();
        // The map node must be stored before the new scene loads, since that scene replaces this
        // one.
        GameConfiguration._mapNode = _sceneRootNode;

        _progressBar.material.SetFloat("_progress", 0f);
        StartCoroutine(LoadSceneAsync(0.5f));
    }

    private IEnumerator LoadSceneAsync(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        _async = SceneManager.LoadSceneAsync("arena", LoadSceneMode.Single);
        // With activation held back, Unity reports load progress of at most 0.9, which is why the
        // loop stops there.
        _async.allowSceneActivation = false;
        _startTime = Time.time;
        float progress = 0f;

        while (progress < 0.9f)
        {
            float actTime = Time.time - _startTime;
            float ratio = actTime / _interval;
            // Progress is the smaller of elapsed time over two seconds and the real load progress.
            // For example, one second in with the load done gives 0.5, so the screen stays up for
            // at least 1.8 seconds.
            progress = Mathf.Min(ratio, _async.progress);

            // Scales 0.9 up to about 1, so the bar looks full when the loop ends.
            _progressBar.material.SetFloat("_progress", progress * 1.11f);

            if (progress < 0.3f)
            {
                _mainText.text = Localization.Get("$GUI_LOAD_SCENE_HINT_FORM");
            }
            else if (progress < 0.6f)
            {
                _mainText.text = Localization.Get("$GUI_LOAD_SCENE_HINT_PLANT");
            }
            else if (progress < 0.89f)
            {
                _mainText.text = Localization.Get("$GUI_LOAD_SCENE_HINT_BUILD");
            }
            else if (progress < 1f)
            {
                _mainText.text = Localization.Get("$GUI_LOAD_SCENE_HINT_SPREAD");
            }
            yield return null;
        }
        
        // Releasing activation lets the loaded arena replace the current scene.
        _async.allowSceneActivation = true;
    }
}
