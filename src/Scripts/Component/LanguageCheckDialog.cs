/*
 * Confirms a language change: SetInfo stores the choice and opens, and ClickYes sends its name to
 * the server, then on success clears the open state and tutorial flag and reloads the title scene.
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LanguageCheckDialog : DialogScale
{
	#region Menber

	Language language;

	#endregion

	#region Method

	public void SetInfo(Language _language)
	{
		language = _language;
		Open ();
	}

	public void ClickYes()
	{
		Service.Execute<TblUserDtoMirror> (ServiceAuthor.Cytevel, Cytevel.UpdateUserLanguage, null, new string[]{ language.ToName () }, null, true, (r) => {
			CityDataManager.open = CityDataManager.Open.None;
			TutorialManagerBase.isTutorial = false;
			MainManager.LoadScene (null, Scene.Title);
		}, () => {
			Debug.Log ("Failure");
		});
	}

	#endregion
}
