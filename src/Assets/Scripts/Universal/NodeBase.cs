/*
 * Base for list nodes with an icon, texts and a button. Set stores the data and an optional click
 * callback, and OnClick later hands that same stored data back to the callback, or does nothing
 * when none was given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class NodeBase : MonoBehaviour
{
	[SerializeField]
	protected Image _icon;

	[SerializeField]
	protected Text _title;

	[SerializeField]
	protected Text _description;

	[SerializeField]
	protected Text _number;

	[SerializeField]
	protected Button _getButton;

	protected Action<INodeData> _onClick;

	public virtual INodeData Data
	{
		get;
		protected set;
	}

	/// <summary>
	/// ノードのゲームオブジェクトを設定する
	/// </summary>
	/// <param name="data">各派生クラスが必要とするdataを持つクラス</param>
	/// <param name="onClick">各クリック等のイベントの際に時に発動するイベント通知。必要がない場合はnullでよい</param>
	public virtual void Set(INodeData data, Action<INodeData> onClick = null)
	{
		this.Data = data;
		this._onClick = onClick;
	}

	/// <summary>表示/非表示</summary>
	public virtual bool Active
	{
		// Reads false when the GameObject is gone; the setter does nothing in that case.
		get
		{
			return (this.gameObject != null
					&& this.gameObject.activeSelf);
		}

		set
		{
			if(this.gameObject == null) return;

			this.gameObject.SetActive(value);
		}
	}

	/// <summary>標準的なクリック時のイベント通知</summary>
	public virtual void OnClick()
	{
		if(this._onClick == null) return;

		this._onClick(this.Data);
	}
}
