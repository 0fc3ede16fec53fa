/*
 * Help dialog that takes its title and body from a Message, passed in directly or looked up by
 * Index in Define.Help. On opening, it resets the content position and shows or hides a cover
 * depending on how many lines the text splits into.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpMessage : DialogScale
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _description;
	[SerializeField] private Transform content;
	[SerializeField] private Image cover;
	[SerializeField] [TooltipAttribute("改行の数がこの値以上だったらスクロールが有効")] private int scrollAbleCount = 5;

	private string text;

	public void SetInfo (Message message)
	{
		// A null message, such as an index not found in Define.Help, leaves the previous title and
		// text on screen.
		if (message == null) {
			return;
		}
		_title.text = message.Title;
		_description.text = text = message.Text;
	}

	public void OpenFromIndex(int index) {
		SetInfo (GetMessage (index));
		if (!isOpen) {
			Open ();
		}
	}

	private Message GetMessage(int index)
	{
		for (int i = 0; i < Define.Help.Length; i++) {
			if (Define.Help [i].Index == index) {
				return Define.Help [i];
			}
		}
		return null;
	}

	public override void Open ()
	{
		content.transform.localPosition = Vector3.zero;
		base.Open ();
		ScrollCheck ();
	}

	private void ScrollCheck() {
		int count = CountChar (text);
		// The count is pieces, not breaks: "a\r\nb" splits into "a", "", "b", so 3; the cover is
		// hidden only above scrollAbleCount.
		if (count > scrollAbleCount) {
			cover.enabled = false;
		} else {
			cover.enabled = true;
		}
	}

	private int CountChar (string s)
	{
		string[] type = {"\r","\n"};
		string[] tmp = s.Split(type, System.StringSplitOptions.None);
		return tmp.Length;
	}
}
