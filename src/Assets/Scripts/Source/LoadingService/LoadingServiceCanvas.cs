/*
 * Shows a full-screen loading overlay that fades in, used by Service around requests queued with
 * progress set. Create instantiates the prefab once and keeps it together with its first alpha
 * tween; if the prefab cannot be loaded it returns, and Destroy then does nothing.
 */
using UnityEngine;
using uTools;

public class LoadingServiceCanvas : MonoBehaviour
{
    static GameObject _gameObject;
    static uTweenAlpha tween;

    static LoadingServiceCanvas()
    {
    }

    public static void Create()
    {
        if (_gameObject == null)
        {
            GameObject gameObject = Resources.Load<GameObject>("Prefabs/Dialog/LoadingServiceCanvas", string.Empty);

            if (gameObject == null)
            {
                return;
            }

            _gameObject = GameObject.Instantiate<GameObject>(gameObject);
            tween = _gameObject.GetComponentsInChildren<uTweenAlpha>(true)[0];
        }

        // Each call restarts the fade from fully transparent to opaque, even if the overlay was
        // already showing.
        _gameObject.SetActive(true);
        tween.from = 0f;
        tween.to = 1f;
        tween.RePlay(PlayDirection.Forward);
    }

    public static void Destroy()
    {
        if (_gameObject == null)
        {
            return;
        }

        // Only hides the overlay so the next Create reuses it.
        _gameObject.SetActive(false);
    }
}
