/*
 * Lets the user type a new name, strips disallowed characters as they type and sends the result to
 * the server as the user name. The OK button is enabled only while the cleaned text is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameInputDialog : DialogScale
{
	[SerializeField]
	private InputField field;
	[SerializeField]
	private Button button;

    string[] escapeText = new string[]
    {
        "\\",
        "\"",
        "'",
        "\\",
        "[",
        "]",
        "{",
        "}",
        "`",
    };


	public override void Open()
	{
		base.Open();
		this.field.text = string.Empty;
		this.button.interactable = false;
	}

	public void UpdateText()
	{
		if (string.IsNullOrEmpty(this.field.text))
		{
			this.button.interactable = false;
			return;
		}

        string convertedText = this.field.text;

        // A leading '=' removes every '=' in the text, so '=a=b' becomes 'ab'. Text that does not
        // start with '=' keeps its '=' signs.
        if (convertedText.Substring(0, 1) == "=")
        {
            convertedText = convertedText.Replace("=", string.Empty);
        }

        for (int i=0, j=this.escapeText.Length; i<j; ++i)
        {
            convertedText = convertedText.Replace(this.escapeText[i], string.Empty);
        }

        // Writing the text back replaces the field's contents, so the stripped characters vanish
        // from the input.
        this.field.text = convertedText;

        if (string.IsNullOrEmpty(this.field.text))
        {
            this.button.interactable = false;
        }
        else
        {
            this.button.interactable = true;
        }
	}

	public void ClickOK()
	{
		Service.Execute<TblUserDtoMirror>(
					ServiceAuthor.Cytevel,
					Cytevel.UpdateUserName,// ユーザー名変更
					null,
					new string[] { field.text },
					null,
					true, // リトライあり				
					r =>// 成功
					{
						this.Close();

                    // During tutorial 1, a successful rename advances the tutorial one step.
                    if(TutorialManagerBase.isTutorial && TutorialManagerBase.tutorialId==1 )
					TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx+1);
					},
					()=>
					{
						Debug.Log("Error");
					}
				);
	}
}
