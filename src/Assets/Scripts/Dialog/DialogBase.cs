/*
 * Base for dialogs: the first enable runs Initialize, which calls the CreatePrefab hook, and every
 * enable logs a Click event under the object's name.
 */
using UnityEngine;
using JALNEDOR;

public class DialogBase : MonoBehaviour
{

	protected bool initialize = true;

    protected virtual void OnEnable()
    {
		if ( initialize )
		{
			initialize = false;
			Initialize ();
		}
        GoogleAnalytics.LogEvent("Click", gameObject.name);
    }

    public virtual void Initialize()
    {
        CreatePrefab();
    }

    public virtual void CreatePrefab()
    {
    }

    protected virtual void Deactive()
    {
        gameObject.SetActive(false);
    }

}
