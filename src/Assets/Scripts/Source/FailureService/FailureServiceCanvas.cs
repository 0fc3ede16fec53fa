/*
 * Shows the request-failure dialog and handles its two buttons. Retry runs the failed request
 * again through Service.ReloadService, and Reboot clears the request queue and returns to the
 * title scene; both then hide the dialog.
 */
using UnityEngine;

public class FailureServiceCanvas : MonoBehaviour
{
    private static GameObject _gameObject;

    static FailureServiceCanvas()
    {
    }

    public void Retry()
    {
        Service.ReloadService();
        _gameObject.SetActive(false);
    }

    public void Reboot()
    {
        Service.RebootService();
        CityDataManager.open = CityDataManager.Open.None;

        if (_gameObject != null)
        {
            _gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Instantiates the prefab only once, then shows the cached instance on each call.
    /// </summary>
    public static void Create()
    {
        if (_gameObject == null)
        {
            GameObject gameObject = Resources.Load<GameObject>("Prefabs/Dialog/FailureServiceCanvas", string.Empty);
            _gameObject = GameObject.Instantiate<GameObject>(gameObject);
        }

        _gameObject.SetActive(true);
    }
}
