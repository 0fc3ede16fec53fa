/*
 * Shows one notice's title and body. Closing it reports the notice as opened to NoticeService and,
 * when the notice carries an item reward, shows that item in the ObtainItemDialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeMessage : DialogScale
{
	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _description;
	[SerializeField]
	private ObtainItemDialog _oid;
	
	
	#region Private Field

	private NoticeDto _noticeDto;

	#endregion
	#region Public Methods

	public NoticeDto NoticeDto
	{
		get
		{
			return this._noticeDto;
		}
		set
		{
			this._noticeDto = value;
			this._title.text = this._noticeDto.title;
			this._description.text = this._noticeDto.description;
		}
	}

	public void Open(NoticeDto noticeDto)
	{
		this.Open();
		this.NoticeDto = noticeDto;
	}

	public override void Close()
	{
		base.Close();
		NoticeService.OpenNotice(this.NoticeDto.tblNoticeId, null, null);
		// Only a notice with positive type, id and volume has a reward, and Types.None hides every
		// acquisition banner.
		if(this.NoticeDto.mstType > 0 && this.NoticeDto.mstId > 0 && this.NoticeDto.volume > 0)
		{
			this._oid.SetInfo(ObtainItemDialog.Types.None, new ItemAddData[]{new ItemAddData(this.NoticeDto.mstType, this.NoticeDto.mstId, this.NoticeDto.volume, 0)});
		}
	}

	#endregion
}
