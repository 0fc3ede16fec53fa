/*
 * Shows a download dialog with a progress bar, a percentage label and an animated status text,
 * plus a failure panel with retry and reboot buttons. Create loads and instantiates the prefab
 * once and caches its parts in static fields that every other member reads, so Create must run
 * first; if the prefab cannot be loaded, those fields stay null and the guarded methods simply
 * return. SetProgress and Failure switch between the loading and failure panels, and Destroy only
 * hides the instance for later reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AssetLoadCanvas : MonoBehaviour
{
    static GameObject _gameObject;
    static Slider _slider;
    static Text _progress;
    static Text _text;
    static GameObject _load;
    static GameObject _failure;

    /// <summary>
    /// Run by Retry; SetRetryAction replaces it, AddRetryAction appends to it, RemoveRetryAction
    /// clears it.
    /// </summary>
    static Action _retryAction;

    static AssetLoadCanvas()
    {
    }

    /// <summary>
    /// Update advances textIdx once every timer seconds and wraps after the last of the four texts.
    /// </summary>
    int textIdx = 0;
    string[] texts = { "Downloading", "Downloading.", "Downloading..", "Downloading..." };
    float timer { get { return 0.5f; } }
    float count = 0;

    public static void Create()
    {
        if (_gameObject == null)
        {
            GameObject gameObject = Resources.Load<GameObject>("Prefabs/Dialog/AssetLoadCanvas", string.Empty);

            if (gameObject == null)
            {
                return;
            }

            _gameObject = GameObject.Instantiate<GameObject>(gameObject);
            _slider = _gameObject.GetComponentsInChildren<Slider>(true)[0];
            _progress = _gameObject.FindDeep("LoadDialog/Object/Progress", true).GetComponent<Text>();
            _text = _gameObject.FindDeep("LoadDialog/Object/Text", true).GetComponent<Text>();
            _load = _gameObject.FindDeep("AssetLoad/LoadDialog", true);
            _failure = _gameObject.FindDeep("AssetLoad/FailureDialog", true);
        }

        // Each call resets the dialog to the loading panel at 0%, including when an earlier
        // instance is reused.
        _gameObject.SetActive(true);
        _load.SetActive(true);
        _failure.SetActive(false);
        _progress.text = "0%";
        _slider.value = 0f;
    }

    public static void SetProgress(float progress)
    {
        if (_progress == null || _slider == null || _load == null || _failure == null)
        {
            return;
        }

        // The cast truncates, so 0.456 shows "45%" while the slider gets 0.456.
        _progress.text = ((int)(progress * 100f)) + "%";
        _slider.value = progress;
        _load.SetActive(true);
        _failure.SetActive(false);
    }

    public static void Failure()
    {
        if (_load == null || _failure == null)
        {
            return;
        }

        _load.SetActive(false);
        _failure.SetActive(true);
    }

    public static void Destroy()
    {
        if (_gameObject == null)
        {
            return;
        }

        // The instance is only hidden, so the next Create reuses it instead of loading the prefab
        // again.
        _gameObject.SetActive(false);
    }

    public void Reboot()
    {
        Destroy();
        MainManager.LoadScene(null, Scene.Title);
        CityDataManager.open = CityDataManager.Open.None;
    }

    public static void SetRetryAction(Action action)
    {
        _retryAction = null;
        _retryAction = action;
    }

    public static void AddRetryAction(Action action)
    {
        // Removing first keeps the same delegate from being added twice.
        _retryAction -= action;
        _retryAction += action;
    }

    public static void RemoveRetryAction()
    {
        _retryAction = null;
    }

    public void Retry()
    {
        if (_retryAction != null)
        {
            _retryAction();
        }
    }

    private void Update()
    {
        if (!_gameObject.activeSelf)
        {
            return;
        }

        // Unscaled time keeps the text animating while the game's time scale is zero.
        count += Time.unscaledDeltaTime;

        if (count >= timer)
        {
            textIdx = (textIdx + 1) % texts.Length;
            _text.text = texts[textIdx];
            count = 0f;
        }
    }
}
