using UnityEngine;
using UnityEngine.UI;
public class QuestResetDialog : DialogScale {
	/// <summary>
	/// 残り回数
	/// </summary>
	[SerializeField]
	private Text leftLimit;
	/// <summary>
	/// 必要宝玉数
	/// </summary>
	[SerializeField]
	private Text needJewel;
	/// <summary>
	/// 必要宝玉数
	/// </summary>
	private int jewelNum;
	/// <summary>
	///　リセットボタン
	/// </summary>
	[SerializeField]
	private GameObject reset;
	/// <summary>
	/// 回数上限ワーニング
	/// </summary>
	[SerializeField]
	private GameObject warning;
	/// <summary>
	/// クエスト情報
	/// </summary>
	private TblQuestDto tqd;
	/// <summary>
	/// 上限
	/// </summary>
	private int lisetLimit;
	/// <summary>
	/// クエスト準備ダイアログ
	/// </summary>
	[SerializeField]
	private QuestReadyDialog qrd;
	/// <summary>
	/// ショップダイアログ
	/// </summary>
	[SerializeField]
	private ShopDialog sd;
	/// <summary>
	/// 通信中フラグ
	/// </summary>
	private bool isConnect;
	/// <summary>
	/// 情報設定
	/// </summary>
	/// <param name="_tqd">Tqd.</param>
	/// <param name="_lisetLimit">Liset limit.</param>
	public void SetInfo (TblQuestDto _tqd, int _lisetLimit) {
		if (_lisetLimit - _tqd.resetCount <= 0) {
			reset.SetActive (false);
			warning.SetActive (true);
		} else {
			reset.SetActive (true);
			warning.SetActive (false);
			tqd = _tqd;
			lisetLimit = _lisetLimit;
			leftLimit.text = (_lisetLimit - _tqd.resetCount).ToString ();
			int tmpResetCount = _tqd.resetCount;
			//添字が配列長を超えないようにする
			if (tmpResetCount > Define.JEWEL_PER_RESET_QUEST.Length - 1) {
				tmpResetCount = Define.JEWEL_PER_RESET_QUEST.Length - 1;
			}
			jewelNum = Define.JEWEL_PER_RESET_QUEST [tmpResetCount];
			needJewel.text = jewelNum.ToString ();
			isConnect = false;
		}
		Open ();
	}
	/// <summary>
	/// OKボタンを押した場合
	/// </summary>
	public void ClickOKButton () {
		if (jewelNum > CityDataManager.User.jewel) {
			sd.SetCloseAction (() => {
				SetInfo (tqd, lisetLimit);
				sd.RemoveCloseAction ();
			});
			sd.Open (0);
		} else {
			if (isConnect) {
				return;
			}
			isConnect = true;
			Service.Execute<TblQuestDto> (ServiceAuthor.Cytevel, Cytevel.ResetQuest, new int?[]{tqd.questId}, null, null, true, r => {
				isConnect = false;
				CityDataManager.UpdateTblQuest (r);
				qrd.ResetQuest ();				
				Close ();
			}, () => {
				Debug.LogError ("失敗");
			});
		}
	}
}
