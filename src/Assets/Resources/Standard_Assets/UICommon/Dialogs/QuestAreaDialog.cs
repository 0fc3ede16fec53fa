/*
 * Runs the quest area-selection screen. Initialize loads the newest normal and hard quests, moves
 * the two NEW markers onto their area buttons, passes both quests to the stage dialog, and hides
 * area buttons beyond the newest normal area. Clicking an area zooms the background toward that
 * button, then fades a cover in and out while the stage dialog is filled for that area. Going back
 * fades the cover in, closes the stage dialog, restores the background and fades the cover out.
 * Each tween's onFinished listeners are cleared before the next step is attached, so the steps run
 * as one chain.
 */
using UnityEngine;
using uTools;

public class QuestAreaDialog : DialogAlpha
{
	[SerializeField] private QuestDialogButton[] abs;

	[SerializeField] private RectTransform bgRect;
	[SerializeField] private uTweenScale tweenScl;
	[SerializeField] private uTweenAnchoredPosition tweenPos;
	private int _selectAreaId;
	public int SelectAreaId { get { return _selectAreaId; } 
		// The setter also copies the value into AchieveContent.SelectAreaId, so both stay in step.
		private set{ _selectAreaId = value; AchieveContent.SelectAreaId = _selectAreaId; } }

	private MstQuestDto newestNormal;
	private MstQuestDto newestHard;

	[SerializeField] private uTweenAlpha cover;
	[SerializeField] private QuestStageDialog qsd;

	[SerializeField] private GameObject normalFrag;
	[SerializeField] private GameObject hardFrag;

	public override void Initialize ()
	{
		base.Initialize ();

		newestNormal = CityDataManager.LoadNewestNormal();
		newestHard = CityDataManager.LoadNewestHard();

		// 「NEW」の画像の移動、表示
		if (newestNormal != null)
		{
			normalFrag.SetActive(true);
			// Area ids start at 1, so area 3 uses abs[2]; false keeps the marker's local layout
			// inside its new parent button.
			normalFrag.transform.SetParent(abs[newestNormal.areaId - 1].transform, false);
		}
		else
		{
			normalFrag.SetActive(false);
		}

		if (newestHard != null)
		{
			hardFrag.SetActive(true);
			hardFrag.transform.SetParent(abs[newestHard.areaId - 1].transform, false);
		}
		else
		{
			hardFrag.SetActive(false);
		}

		qsd.SetNewestStage(newestNormal, newestHard);

		for (int i = 0, max = abs.Length; i < max; i++)
		{
			abs[i].SetInfo(i + 1);
			abs[i].SetClickAction(ClickAreaButton);

			// Buttons numbered above the newest normal area are hidden, so with areaId 2 every
			// button from abs[2] onward is hidden; with no newest normal quest, every button stays
			// visible.
			if (newestNormal != null && (i + 1) > newestNormal.areaId)
			{
				abs[i].gameObject.SetActive(false);
			}
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	public override void CreatePrefab ()
	{
		base.CreatePrefab ();
	}

	public override void Open ()
	{
		base.Open ();
		if (TutorialManagerBase.isTutorial)
		{
			TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
		}
	}

	protected override void Reset ()
	{
		base.Reset ();

		// The buttons are gathered in hierarchy order, including inactive ones, and Initialize
		// numbers them from 1 in that order.
		abs = transform.GetComponentsInChildren<QuestDialogButton>(true);

		bgRect = transform.FindDeep("Background").GetComponent<RectTransform>();
		tweenScl = transform.FindDeep("Background").GetComponent<uTweenScale>();
		tweenPos = transform.FindDeep("Background").GetComponent<uTweenAnchoredPosition>();
	}

	// 戦闘拠点を選択
	private void ClickAreaButton(int _areaId, RectTransform _areaButtonRect)
	{
		SelectAreaId = _areaId;

		// 選択した戦闘拠点を起点に、全体画面を画面一杯にシュッと持ってくる
		bgRect.pivot = new Vector2(_areaButtonRect.anchoredPosition.x / bgRect.sizeDelta.x,
		                           _areaButtonRect.anchoredPosition.y / bgRect.sizeDelta.y);
		// The pivot is the button's position as a fraction of the background size, and the offset
		// keeps the background in place. A button at (300,200) on a 1000x800 background gives
		// pivot (0.3,0.25) and position (-200,-200), so scaling zooms toward the button.
		bgRect.anchoredPosition = new Vector2(bgRect.sizeDelta.x * (bgRect.pivot.x - 0.5f),
		                                      bgRect.sizeDelta.y * (bgRect.pivot.y - 0.5f));

		// Scale
		tweenScl.transform.SetLocalScale(1f);
		tweenScl.from = Vector3.one;
		tweenScl.to = new Vector3(1.3f, 1.3f, 1.3f);
		// Position
		tweenPos.from = bgRect.anchoredPosition;
		tweenPos.to = Vector2.one;
		// Clearing first stops repeated clicks from stacking callbacks.
		tweenPos.onFinished.RemoveAllListeners();
		tweenPos.onFinished.AddListener(FinishClickAreaButton);

		tweenScl.RePlay(PlayDirection.Forward);
		tweenPos.RePlay(PlayDirection.Forward);

		// 幕
		cover.gameObject.SetActive(true);
	}

	// 全体移動の完了
	private void FinishClickAreaButton()
	{
		// 幕を挟む
		cover.from = 0f;
		cover.to = 1f;
		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(MiddleCoverAnimToStage);
		cover.RePlay(PlayDirection.Forward);
	}

	// 幕を挟んで、各ステージ選択画面にもっていく
	private void MiddleCoverAnimToStage()
	{
		// 幕解除
		cover.from = 1f;
		cover.to = 0f;
		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(DeactiveCover);
		cover.RePlay(PlayDirection.Forward);

		// This runs while the cover is opaque, so the stage dialog's content changes out of sight.
		qsd.SetInfo(SelectAreaId, true);
	}

	// ルートクエストから飛ぶ
	public void StartQuestFromItemSearch(int areaId, bool isNormal, int stageId)
	{
		qsd.SetInfo(areaId, isNormal);
		qsd.ClickStageButton(stageId, null, false);
	}

	// 各ステージ選択画面から戦闘拠点選択
	public void ClickBackToAreaButton()
	{
		cover.gameObject.SetActive(true);

		// 幕をいれる
		cover.from = 0f;
		cover.to = 1f;
		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(MiddleCoverAnimToArea);
		cover.RePlay(PlayDirection.Forward);
	}

	// 幕を挟んで各ステージ選択画面から戦闘拠点選択
	private void MiddleCoverAnimToArea()
	{
		qsd.CloseDialog();
		// 幕解除
		cover.from = 1f;
		cover.to = 0f;
		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(DeactiveCover);
		cover.RePlay(PlayDirection.Forward);

		// スケールと位置を戻す
		tweenScl.transform.SetLocalScale(1f);
		// This undoes the click-time pivot and offset while the cover hides the change.
		bgRect.pivot = new Vector2(0.5f, 0.5f);
		bgRect.anchoredPosition = Vector2.zero;
	}

	// 幕を消す
	private void DeactiveCover()
	{
		cover.gameObject.SetActive(false);
	}
}
