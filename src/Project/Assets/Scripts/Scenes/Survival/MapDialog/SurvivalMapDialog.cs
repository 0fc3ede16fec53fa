/*
 * Shows the survival area's quest buttons and unlocks them one after another by what was cleared
 * on the current server day. Initialize gives the buttons ids 1 to n in child order and the click
 * handler, which hands the id to the ready dialog. SetInfo loads the quest records for area 23,
 * sets each button's visibility, sprite and interactivity, then opens the dialog. OpenShop
 * refreshes the coin text when the shop closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivalMapDialog : DialogScale {

	[SerializeField]
	private QuestDialogButton[] qdb;
	private TblQuestDto[] tqd;
	[SerializeField]
	private SurvivalReadyDialog srd;
    [SerializeField]
    private Text survivalCoin;
    [SerializeField]
    private TutorialDialog td;
    [SerializeField]
    private ShopDialog sd;
    
	private string mapIcon
	{ get { return "survival_stage_1"; } }
	private string mapIconCleared
	{ get { return "survival_stage_2"; } }
	private string mapIconLast
	{ get { return "survival_stage_3"; } }
	private string mapIconLastCleared
	{ get { return "survival_stage_4"; } }

	public override void Initialize ()
	{
		base.Initialize ();
		for (int i = 0, max = qdb.Length; i < max; i++) {
			qdb [i].SetInfo (i + 1);
			qdb [i].SetClickAction (ClickIcon);
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	public override void CreatePrefab ()
	{
		base.CreatePrefab();
	}

	protected override void Reset ()
	{
		base.Reset ();
		qdb = GetComponentsInChildren<QuestDialogButton> (true);
	}

	public void SetInfo ()
	{
        td.SetInfo(TutorialType.Survival);
        UpdateSurvivalCoin();
        tqd = CityDataManager.LoadTblQuestFromAreaId(23);
        // No records yet: only the first button is shown, as an uncleared stage.
        if (tqd == null || tqd.Length <= 0) {
			qdb [0].gameObject.SetActive (true);
			qdb [0].SetInteractable (true);
			qdb [0].SetSprite (mapIcon);
			for (int i = 1, max = qdb.Length; i < max; i++) {
				qdb [i].gameObject.SetActive (false);
			}
		} else {
			for (int i = 0, max = qdb.Length; i < max; i++) {
				qdb [i].SetInteractable (true);
				// Record i exists: cleared today means shown, disabled and with a cleared sprite;
				// otherwise the button shows only if it is the first or the previous quest was
				// cleared today. With quest 1 cleared today and quest 2 not, button 1 is disabled,
				// button 2 open and button 3 hidden.
				if (tqd.Length >= i + 1 && tqd [i] != null) {
					if (!CheckDate (tqd [i].updateDatetime)) {
						// A count from an earlier day is zeroed in the loaded copy, so it no
						// longer counts as cleared.
						tqd [i].dailyCount = 0;
						if (i == 0) {
							qdb [i].gameObject.SetActive (true);
							qdb [i].SetSprite (mapIcon);
						} else if (tqd [i - 1].dailyCount > 0 && CheckDate (tqd [i - 1].updateDatetime)) {
							qdb [i].gameObject.SetActive (true);
							// The last button uses its own pair of sprites.
							if (i == qdb.Length - 1) {
								qdb [i].SetSprite (mapIconLast);
							} else {
								qdb [i].SetSprite (mapIcon);
							}
						} else {
							qdb [i].gameObject.SetActive (false);
						}
					} else if (tqd [i].dailyCount <= 0) {
						if (i == 0) {
							qdb [i].gameObject.SetActive (true);
							qdb [i].SetSprite (mapIcon);
						} else if (tqd [i - 1].dailyCount > 0 && CheckDate (tqd [i - 1].updateDatetime)) {
							qdb [i].gameObject.SetActive (true);
							if (i == qdb.Length - 1) {
								qdb [i].SetSprite (mapIconLast);
							} else {
								qdb [i].SetSprite (mapIcon);
							}
						} else {
							qdb [i].gameObject.SetActive (false);
						}
					} else {
						qdb [i].gameObject.SetActive (true);
						qdb [i].SetInteractable (false);
						if (i == qdb.Length - 1) {
							qdb [i].SetSprite (mapIconLastCleared);
						} else {
							qdb [i].SetSprite (mapIconCleared);
						}
					}
				} else if (i == 0) {
					qdb [i].gameObject.SetActive (true);
					qdb [i].SetSprite (mapIcon);
				} else if (tqd.Length >= i && tqd [i - 1] != null) {
					if (tqd [i - 1].dailyCount > 0 && CheckDate (tqd [i - 1].updateDatetime)) {
						qdb [i].gameObject.SetActive (true);
						if (i == qdb.Length - 1) {
							qdb [i].SetSprite (mapIconLast);
						} else {
							qdb [i].SetSprite (mapIcon);
						}
					} else {
						qdb [i].gameObject.SetActive (false);
					}
				} else {
					qdb [i].gameObject.SetActive (false);
				}
			}
		}
		Open ();
	}

	private void ClickIcon (int _id, RectTransform _rect)
	{
		srd.SetInfo (_id);
	}

	/// <summary>
	/// True when the date falls on the same calendar day as server time; time of day is ignored.
	/// </summary>
	private bool CheckDate (System.DateTime _date)
	{
		var serverTime = Service.ServerTime;
		if ((_date.Day == serverTime.Day) && (_date.Month == serverTime.Month) && (_date.Year == serverTime.Year)) {
			return true;
		} else {
			return false;
		}
	}
    private void UpdateSurvivalCoin()
    {
        if (survivalCoin != null)
        {
            survivalCoin.text = CityDataManager.User.survivalCoin.ToString();
        }
    }
    public void OpenShop()
    {
        // The close action removes itself after refreshing the coin text, so it runs for one shop
        // close only.
        sd.SetCloseAction(delegate ()
        {
            UpdateSurvivalCoin();
            sd.RemoveCloseAction();
        });
        sd.Open(5);
    }
}
