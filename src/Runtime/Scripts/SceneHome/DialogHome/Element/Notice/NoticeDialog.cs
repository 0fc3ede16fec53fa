/*
 * Loads the notice list from NoticeService each time the dialog opens and rebuilds one cloned
 * NoticeNode per notice under the content object. It also counts unread notices and pushes that
 * count to the notice badge.
 */
using UnityEngine;
using System.Collections.Generic;
using JALNEDOR;

public class NoticeDialog : DialogScale
{
	[SerializeField]
	private GameObject _content;

	[SerializeField]
	private NoticeNode _node;
	private List<NoticeNode> _nodeList;

	[SerializeField]
	private bool _play;


	[SerializeField]
	private GameObject _noneText;

    Vector3 initializePosition = Vector3.zero;

	private NoticeJo _noticeJo;

	#region Unity Methods

	/// <summary>
	/// Ticking _play in the inspector opens the dialog once and clears the tick.
	/// </summary>
	private void OnValidate()
	{
		if (!this._play) { return; }

		this._play = false;

		this.Open();
	}

    protected override void OnEnable()
    {
        // While the inherited initialize flag is set, the content's local position is recorded. On
        // later enables it is restored, so the list returns to that position.
        if (this.initialize)
        {
            this.initializePosition = this._content.gameObject.transform.localPosition;
        }
        else
        {
            this._content.gameObject.transform.localPosition = this.initializePosition;
        }

        base.OnEnable();
    }

	#endregion
	#region Public Methods

	public NoticeJo NoticeJo
	{
		get
		{
			return this._noticeJo;
		}
		set
		{
			this._noticeJo = value;

			// A null list only shows the empty text, and nodes already built stay in place.
			if (this._noticeJo == null)
			{
				this._noneText.SetActive(true);
				return;
			}

			this.DeleteNode(this._nodeList);
			this._nodeList = new List<NoticeNode>();
			int unreadCount = 0;

			for (int i = 0, j = this._noticeJo.noticeDtoList.Count; i < j; ++i)
			{
				NoticeDto noticeDto = this._noticeJo.noticeDtoList[i];
				// Null entries get no node but still count toward the list size used for the empty
				// text.
				if(noticeDto == null){continue;}

				NoticeNode noticeNode = this._node.gameObject.Clone<NoticeNode>();
				noticeNode.Initialize(noticeDto);
				noticeNode.transform.SetParent(this._content.transform);
				noticeNode.gameObject.SetActive(true);
				this._nodeList.Add(noticeNode);
				// open 0 marks a notice as unread, so 3 unread out of 5 sets the badge to 3.
				if (noticeDto.open == 0) { unreadCount++; }
			}

			this._noneText.SetActive(this._noticeJo.noticeDtoList.Count == 0);
			UINotice.SetNotice(UINoticeType.Notice, unreadCount);
		}
	}

	public override void Open()
	{
		base.Open();

		this.Refresh();
	}
	
	protected override void OpenComplete()
	{
		base.OpenComplete();
	}

	public void Refresh()
	{
		// Success or Failure runs when the load finishes. Failure does nothing, so the current
		// nodes stay as they are.
		NoticeService.LoadNotice(this.Success, this.Failure);
	}

	#endregion
	#region Private Methods

	private void Success(NoticeJo jo)
	{
		this.DeleteNode(this._nodeList);

		// ノードを追加する処理
		this.NoticeJo = jo;
	}

	private void Failure()
	{
	}

	private void DeleteNode(List<NoticeNode> nodeList)
	{
		if (nodeList == null || nodeList.Count == 0) {
			return;
		}

		// Null entries are skipped. The list itself is not cleared here; the NoticeJo setter
		// replaces it with a new one.
		for (int i = 0, j = nodeList.Count; i < j; ++i)
		{
			if (nodeList[i] == null) { continue; }
			nodeList[i].gameObject.Destroy();
		}
	}

	#endregion
}
