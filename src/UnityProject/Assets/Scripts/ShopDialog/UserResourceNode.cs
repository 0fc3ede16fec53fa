/*
 * Shows one resource as a text label beside a sprite, both set by SetInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserResourceNode : MonoBehaviour {

	[SerializeField]
	private Text _text;
	[SerializeField]
	private Image _image;

	public void SetInfo(string text,Sprite sprite)
	{
		_text.text = text;
		_image.sprite = sprite;
	}
}
