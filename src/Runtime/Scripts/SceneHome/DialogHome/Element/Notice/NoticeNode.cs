/*
 * Renders one row of the notice list: a mail icon for read or unread, the title and the
 * start-to-end period. Clicking the row opens the shared NoticeMessage for its notice.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeNode : MonoBehaviour
{
	[SerializeField]
	private Image _icon;
	private Sprite _open;
	private Sprite _close;

	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _date;

	[SerializeField]
	private NoticeMessage _noticeMessage;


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
			// open 1 shows the _open sprite, and any other value shows the _close one.
			this._icon.sprite = this._noticeDto.open == 1 ? this._open : this._close;
            this._title.text = this._noticeDto.title;
            // Both ends use the same format and are joined as 'start - end'. The date label is
            // optional.
            string startString = this._noticeDto.startDatetime.ToString("yyyy/MM/dd HH:mm");
            string endString = this._noticeDto.endDatetime.ToString("yyyy/MM/dd HH:mm");

            if (this._date != null)
            {
                this._date.text = startString + " - " + endString;
            }
		}
	}

	public void Initialize(NoticeDto noticeDto)
	{
		this._open = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Symbol/icon_mail_2", string.Empty);
		// Sprites are loaded before the notice is assigned because the setter reads them.
		this._close = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Symbol/icon_mail", string.Empty);

		this.NoticeDto = noticeDto;
	}

	public void OnClick()
	{
		this._noticeMessage.Open(this.NoticeDto);
	}

	#endregion
}
