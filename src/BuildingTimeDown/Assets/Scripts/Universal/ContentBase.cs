/*
 * Fills a container with cloned nodes, one per data item, keeping clones between calls and hiding
 * extras. OnEnable finds the content transform and records or restores its position; Set drops
 * null entries, clones the template until there are enough nodes, then shows and binds each node
 * that has data.
 */
using System;
using System.Collections.Generic;
using JALNEDOR;
using UnityEngine;

public abstract class ContentBase<Data> : MonoBehaviour where Data : INodeData
{
	protected Transform content;

	protected Vector3 contentDefaultPosi = Vector3.zero;

	bool initialize = true;

	[SerializeField]
	NodeBase _nodeBase;

	protected List<NodeBase> nodeList = new List<NodeBase>();

	public virtual bool Active
	{
		get
		{
			return (this.gameObject != null && this.gameObject.activeSelf);
		}

		set
		{
			if(this.gameObject == null) return;
			this.gameObject.SetActive(value);
		}
	}

	protected virtual void OnEnable()
	{
		if(this._nodeBase != null) this._nodeBase.gameObject.SetActive(false);

		// Content is this transform when it is named Content, otherwise the first child.
		if(!this.content && this.gameObject.name == "Content")
		{
			this.content = this.transform;
		}

		if(!this.content && this.transform.childCount > 0)
		{
			this.content = this.transform.GetChild(0);

			if(!this.content) this.content = this.transform;
		}

		// The first enable records the starting position; every later enable moves the content
		// back to it.
		if(this.initialize)
		{
			this.initialize = false;

			if(this.content) this.contentDefaultPosi = this.content.localPosition;
		}
		else if(this.content) this.content.localPosition = this.contentDefaultPosi;
	}

	protected virtual void OnDisable()
	{
		this.gameObject.SetActive(false);
	}

	public virtual void Set(List<Data> data, Action<INodeData> onClick = null)
	{
		this.nodeList.RemoveAll(node => (node == null));
		// Null items are removed from the caller's own list.
		if(data != null && data.Count > 0) data.RemoveAll(node => (node == null));

		// Null or empty data hides the whole content.
		this.Active = (data != null && data.Count > 0);

		if(data == null) return;

		// For example 5 items and 3 nodes clone 2 more; 2 items and 3 nodes hide the third node.
		int nodeListGap = data.Count - this.nodeList.Count;
		if(nodeListGap > 0)
		{
			for(int i = 0; i < nodeListGap; i++)
			{
				NodeBase cln = this._nodeBase.gameObject.Clone<NodeBase>();
				this.nodeList.Add(cln);
			}
		}

		int dataGap = data.Count;

		for(int i = 0, iMax = this.nodeList.Count; i < iMax; i++)
		{
			NodeBase node = this.nodeList[i];
			if(dataGap <= i)
			{
				node.Active = false;
				continue;
			}
			else
			{
				node.Active = true;
			}

			node.Set(data[i], onClick);
		}
	}
}
