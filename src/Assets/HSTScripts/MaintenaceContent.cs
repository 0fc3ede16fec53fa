/*
 * Fills a notice view from an MstFlagDto, copying the title, message and button text; a null dto
 * leaves the view unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせコンテント
/// </summary>
public class MaintenaceContent : MonoBehaviour {

	[SerializeField]
	private Text _title = null;

	[SerializeField]
	private Text _message = null;

	[SerializeField]
	private GameObject _buttonObject = null;

	[SerializeField]
	private Text _buttonText = null;

	public void SetInfo(MstFlagDto mstFlagDto)
	{
		if (mstFlagDto == null) return;

		if (this._title != null) this._title.text = mstFlagDto.title; 
		if (this._message != null) this._message.text = mstFlagDto.message;
		// The button is shown only when its label is non-empty.
		if (this._buttonObject != null) this._buttonObject.gameObject.SetActive(!string.IsNullOrEmpty(mstFlagDto.button));
		if (this._buttonText != null) this._buttonText.text = mstFlagDto.button;
	}
}
