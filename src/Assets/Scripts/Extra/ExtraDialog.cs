/*
 * Lists the extra areas as icons, shows a countdown to the next server day, and routes an icon
 * click to the dialog for that area type. Enabling the dialog hides every child dialog, resets the
 * day boundary and refreshes the icons. Update ticks the timer each frame and closes everything
 * when the server day rolls over.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ExtraDialog : DialogPosition {

	[SerializeField]
	private GameObject iconContent;
	[SerializeField]
	private GameObject iconPrefab;
	[SerializeField]
	private ExtraReadyDialog erd;
	[SerializeField]
	private SurvivalMapDialog smd;
	[SerializeField]
	private SurvivalReadyDialog srd;
	[SerializeField]
	private DeckDialog dd;
	[SerializeField]
	private ItemDetailDialog idd;
	[SerializeField]
	private HorTopDialog htd;
	[SerializeField]
	private Text timer;
	[SerializeField] private UINotice uiNoticeHor;

	List<ExtraIcon> iconList = new List<ExtraIcon>();

	private DateTime changeDay = DateTime.Now;

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.erd.SetActive(false);
		this.smd.SetActive(false);
		this.srd.SetActive(false);
		this.dd.SetActive(false);
		this.idd.SetActive(false);
		this.CheckTime();
		this.SetInfo();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	protected override void Reset()
	{
		base.Reset();
	}

	private void CheckTime()
	{
		// Midnight at the start of the next server day. At server time 23:30 this is 30 minutes
		// ahead.
		changeDay = new DateTime(Service.ServerTime.AddDays(1).Year, Service.ServerTime.AddDays(1).Month, Service.ServerTime.AddDays(1).Day);
	}

	private void Update()
	{
		TimeSpan t = changeDay - Service.ServerTime;
		// Drops the fraction of a second so the timer shows whole seconds, for example 00:29:59.
		t = new TimeSpan(0, 0, (int)t.TotalSeconds);
		timer.text = t.ToString();

		// On rollover, CloseAll also calls CheckTime again so the boundary moves to the following
		// midnight.
		if (changeDay <= Service.ServerTime)
		{
			this.CloseAll();
		}
	}

	private void CloseAll()
	{
		this.Close();
		this.dd.SetActive(false);
		this.idd.SetActive(false);
		this.CheckTime();
	}

	private void SetInfo()
	{
		List<MstAreaDto> mad = CityDataManager.LoadExtraArea();
		for(int i = 0, cnt = mad.Count; i < cnt; i++)
		{
			// Icons are pooled and made only when the list grows.
			if(iconList.Count <= i)
			{
				GameObject obj = Instantiate(iconPrefab);
				obj.transform.SetParent(iconContent.transform, false);
				iconList.Add(obj.GetComponent<ExtraIcon>());
				iconList[i].ed = this;
			}
			iconList[i].SetInfo(mad[i]);
		}
	}

	public void OpenSurvivalFromSearchItemDialog()
	{
		List<MstAreaDto> mad = CityDataManager.LoadExtraArea();
		MstAreaDto madd = null;
		for(int i = 0, cnt = mad.Count; i < cnt; i++)
		{
			// The first area of type 3 is used.
			if(mad[i].type == 3)
			{
				madd = mad[i];
				break;
			}
		}

		if (madd != null)
		{
			this.ClickIcon(madd);
		}
	}

	public void ClickIcon(MstAreaDto _mad)
	{
		// Types 1 and 2 open the ready dialog, type 3 opens the survival map, and type 4 opens the
		// top dialog and closes this one; other types do nothing. The deck is fetched from the
		// server only when it is not yet cached.
		switch(_mad.type)
		{
		case 1:
		case 2:
			if(CityDataManager.tblDeck == null) {
				Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck,
				                         null, null, null, true, (TblDeck r) => {
					CityDataManager.tblDeck = r;
					erd.SetInfo(_mad);
				}, () => { Debug.LogError("失敗"); });
			}
			else {
				erd.SetInfo(_mad);
			}
			break;
		case 3:
			if(CityDataManager.tblDeck == null) {
				Service.Execute<TblDeck>(ServiceAuthor.Cytevel, Cytevel.LoadTblDeck,
				                         null, null, null, true, (TblDeck r) => {
					CityDataManager.tblDeck = r;
					smd.SetInfo();
				}, () => { Debug.LogError("失敗"); });
			}
			else {
				smd.SetInfo();
			}
			break;
		case 4:
			htd.Open();
			this.Close();
			break;
		}
	}

	public bool GetNoticeHor()
	{
		// True when the notice status is greater than zero.
		return uiNoticeHor.NoticeStatus > 0;
	}
}
