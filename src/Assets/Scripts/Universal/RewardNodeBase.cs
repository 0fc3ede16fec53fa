/*
 * Shows one reward: Set reads the item id and volume from the data. The id is turned into an icon
 * path by Define.GetItemIcon and loaded from Resources, and the volume is written into the title
 * as text, for example x5.
 */
using System;
using UnityEngine;

public class RewardNodeBase : NodeBase
{
	private int _itemId = 0;
	public virtual int ItemId
	{
		get{ return this._itemId; }

		set
		{
			this._itemId = value;
			this.IconName = Define.GetItemIcon(value);
		}
	}

	protected string _iconName = null;
	protected virtual string IconName
	{
		get{ return this._iconName; }

		set
		{
			this._iconName = value;
			if(this._icon != null) this._icon.sprite = Resources.Load<Sprite>(this._iconName);
		}
	}

	private int _volume = 0;
	public int Volume
	{
		get{ return this._volume; }

		set
		{
			this._volume = value;
			if(this._title != null) this._title.text = "x" + this._volume;
		}
	}

	public override void Set(INodeData data, Action<INodeData> onClick)
	{
		base.Set(data, onClick);

		this.ItemId = data.GetId;
		this.Volume = data.GetVolume;
	}
}
