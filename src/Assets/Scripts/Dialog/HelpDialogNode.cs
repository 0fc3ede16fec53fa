/*
 * Shows one message's title, and a click loads that same message into the linked help dialog and
 * opens it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpDialogNode : MonoBehaviour
{
	[SerializeField] private Text _title;
	[SerializeField] private HelpMessage _helpMessage;

	private Message _message;

	public void SetInfo (Message message)
	{
		_message = message;
		_title.text = _message.Title;
	}

	public void OnClick ()
	{
		_helpMessage.SetInfo (_message);
		_helpMessage.Open ();
	}
}
