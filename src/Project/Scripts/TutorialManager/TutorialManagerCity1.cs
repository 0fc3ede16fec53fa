/*
 * Runs the first city tutorial, a forward-only chain of steps 0 to 34. Start resumes at the step
 * that matches the saved tutorialProgress. Each step toggles the backdrop, the UI cover, dialogue
 * panels and a camera tween. Dialogue panels advance the chain by calling SetIdx with their step
 * plus one when their text runs out. The camera's zoom-finish callback also calls SetIdx, so both
 * paths pass through its guard.
 */
using JALNEDOR;
using System.Linq;
using UnityEngine;
using uTools;

public class TutorialManagerCity1 : TutorialManagerBase
{
	#region Field

	[SerializeField]
	private CityCamera cc;

	private uTweenPosition tweenPos;

	[SerializeField]
	private GameObject uiCover;

	[SerializeField]
	private BuildingCreator bc;

	[SerializeField]
	private WorldToScreenObject wtso;

	[SerializeField]
	private GameObject tutorialObject;

	[SerializeField]
	private NameInputDialog nid;

	[SerializeField]
	private MenuAnimation ma;

	#endregion

	#region Property
	public static TutorialManagerCity1 Instance { get; private set; }

	#endregion

	#region Method

	public override void Start()
	{
		// Progress 10 or more disables the object before any shared static state is touched.
		if(CityDataManager.User.tutorialProgress >= 10)
		{
			this.gameObject.SetActive (false);
			return;
		}
		Instance = this;
		tutorialId = 1;
		base.Start();
		// The prefab is instantiated under this object, and its TutorialParts, inactive ones
		// included, become tps. The steps index tps up to 12, so the prefab needs at least 13
		// parts.
		GameObject tg = Instantiate (tutorialObject);
		tg.transform.SetParent (this.transform, false);
		tps = tg.GetComponentsInChildren<TutorialParts> (true);
		// From here on, each finished camera zoom calls SetIdx; the forward-only guard drops
		// repeats.
		cc.SetFinishZoom (SetIdx);
		tweenPos = cc.gameObject.GetComponent<uTweenPosition> ();
		wtso.gameObject.SetActive (false);

		switch(CityDataManager.User.tutorialProgress)
		{
		case 0://名前を入れている
			// Progress 0 with a name already entered resumes at step 4 and skips the name dialog.
			if(string.IsNullOrEmpty(CityDataManager.User.name))
			{
				SetIdx(0);
			}
			else
			{
				SetIdx(4);
			}
			break;

		case 1://第一戦が終了しているかを確認する
			SetIdx(7);
			break;

		case 2://縦スワイプ
			SetIdx(11);
			break;

		case 3://ズーム
			SetIdx(13);
			break;

		case 4://カメラ移動
			SetIdx(16);
			break;

		case 5://HPゲージ説明
			SetIdx(18);
			break;

		case 6://チュートリアル終了
			SetIdx(23);
			break;

		case 7://遺跡説明
			SetIdx(27);
			break;

		case 8://フッター説明
			SetIdx(30);
			break;

		// Only progress 9 or a negative value reaches this case, because 10 and above returned
		// earlier.
		default://チュートリアル不要
			SetIdx(30);
			break;
		}
	}


	/// <summary>
	/// Static entry point for other code; it does nothing unless Start got past its early return.
	/// </summary>
	public static void SetIndex(int index)
	{
		if (Instance == null)
		{
			return;
		}
		Instance.SetIdx(index);
	}

	public override void SetIdx(int _idx)
	{
		DebugDisplay.AddText ("SetIdx(" + _idx + "):START");
		// Rejects the call while another tutorial id owns the statics, or when the step does not
		// move forward. Example: at step 13, a second zoom callback asking for 13 is logged as an
		// error and ignored, while a request for 14 proceeds.
		if(tutorialId != 1 || _idx <= tutorialIdx) 
		{
			DebugDisplay.AddText ("Error"
				+ "|tutorialId:" + tutorialId
				+ "|tutorialIdx:" + tutorialIdx + ",_idx:" + _idx);
			return;
		}
		DebugDisplay.AddText ("SetIdx(" + _idx + "):SET");
		// The base call records the new step before the switch runs, so tutorialIdx already equals
		// _idx inside it.
		base.SetIdx (_idx);
		DebugDisplay.AddText ("SetIdx(" + _idx + "):CASE");
		switch(_idx)	
		{
		case 0:
			back.SetActive(true);
			back.transform.SetLocalPosition(backOutPos);
			break;

		case 1://特設ユニット説明
			tps[0].gameObject.SetActive (true);
			// SetInfo binds the panel to step 1; after its last phase it calls SetIdx(2).
			tps [0].SetInfo (_idx, this);
			break;

		case 2://名前を入れて下さい
			back.SetActive(false);
			tps[0].gameObject.SetActive (false);

			nid.Open ();

			break;

		case 3://隅田川ファームの説明を行います。
			tps [1].gameObject.SetActive (true);
			tps [1].SetInfo (_idx, this);
			break;

		case 4://画面を動かそう
			tps [1].gameObject.SetActive (false);
			back.SetActive(true);
			// backPos is indexed 0 to 4 across steps 4, 19, 23, 30 and 32, so it needs at least
			// five entries.
			back.transform.SetLocalPosition(backPos[0]);
			uiCover.SetActive (false);

			ma.Open ();

			break;

		case 5://画面をタップしてください
			back.SetActive (false);
			tps [2].gameObject.SetActive(true);
			tps [2].SetInfo (_idx, this);
			break;

		case 6://穴を開けたので戻って画面移動
			back.SetActive (false);
			tps [2].gameObject.SetActive (false);
			uiCover.SetActive (true);

			break;

		case 7://解説モザイク
			back.SetActive (false);
			tps [3].gameObject.SetActive (true);
			tps [3].SetInfo (_idx, this);
			// The camera tweens from its current position to the first Food building; index 0
			// requires at least one such building.
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = bc.LoadBuildingFromType (BuildingType.Food) [0].transform.position;
			tweenPos.RePlay (PlayDirection.Forward);
			break;

		// Only records the step, so a later SetIdx(9) passes the forward-only guard.
		case 8://解説移動終了

			break;

		case 9://隅田川ファームにタップ
			tps[3].gameObject.SetActive (false);
			back.SetActive (false);
			tps [4].gameObject.SetActive (true);
			tps [4].SetInfo (_idx, this);
			break;

		case 10://隅田川ファームにタップ解説
			uiCover.SetActive (true);
			tps [4].gameObject.SetActive (false);
			// wtso is shown and pointed at the Food building while the camera tweens to the same
			// position.
			wtso.gameObject.SetActive (true);
			wtso.target = bc.LoadBuildingFromType (BuildingType.Food) [0].transform;
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = wtso.target.position;
			tweenPos.RePlay (PlayDirection.Forward);
			break;

		case 11://隅田川ファームにタップしてください
			uiCover.SetActive (true);
			wtso.gameObject.SetActive (false);
			tps [5].gameObject.SetActive (true);
			tps [5].SetInfo (_idx, this);
			break;

		case 12://縦スワイプ説明
			uiCover.SetActive (true);
			tps[5].gameObject.SetActive (false);
			wtso.gameObject.SetActive (true);
			wtso.target = bc.LoadBuildingFromType (BuildingType.Food) [0].transform;
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = wtso.target.position;
			tweenPos.RePlay (PlayDirection.Forward);

			break;

		case 13://横スワイプしてください
			uiCover.SetActive (true);
			wtso.gameObject.SetActive (false);
			tps [6].gameObject.SetActive (true);
			tps [6].SetInfo (_idx, this);
			break;

		case 14://解説ズーム
			uiCover.SetActive (true);
			tps [6].gameObject.SetActive (false);
			wtso.gameObject.SetActive (true);
			wtso.target = bc.LoadBuildingFromType (BuildingType.Food) [0].transform;
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = wtso.target.position;
			tweenPos.RePlay (PlayDirection.Forward);
			break;

		// No panel opens here, so the move to step 16 has to come from another SetIdx caller.
		case 15://隅田川ファームにズームしてください
			tps [6].gameObject.SetActive (false);
			uiCover.SetActive (false);
			break;

		case 16:
			tps [6].gameObject.SetActive (false);
			tps [7].gameObject.SetActive (true);
			tps [7].SetInfo (_idx, this);
			break;

		case 17:
			uiCover.SetActive (true);
			tps [7].gameObject.SetActive(false);
			wtso.gameObject.SetActive (true);
			wtso.target = bc.LoadBuildingFromType (BuildingType.Food) [0].transform;
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = wtso.target.position;
			tweenPos.RePlay (PlayDirection.Forward);
			break;

		case 18://隅田川ファームの横にあるバーの色が緑から赤に変わったら、アイテムが再び成長可能。
			wtso.gameObject.SetActive (false);
			tps [8].gameObject.SetActive (true);
			tps [8].SetInfo (_idx, this);
			break;

		case 19:
			uiCover.SetActive (false);
			tps [8].gameObject.SetActive (false);
			back.SetActive(true);
			back.transform.SetLocalPosition(backPos[1]);

			ma.Open ();

			break;

		case 20:
			back.SetActive (false);
			DebugDisplay.AddText ("back.SetActive(false):OK");
			uiCover.SetActive (true);
			DebugDisplay.AddText ("uiCover.SetActive(true):OK");
			DebugDisplay.AddText ("case 20:OK");
			break;

		case 21:
			uiCover.SetActive (true);
			tps [9].gameObject.SetActive (true);
			tps [9].SetInfo (_idx, this);
			break;

		case 22:
			tps[9].gameObject.SetActive (false);
			uiCover.SetActive (false);
			break;

		case 23:
			back.SetActive(true);
			back.transform.SetLocalPosition(backPos[2]);
			break;

		case 24:
			back.SetActive (false);
			uiCover.SetActive (true);
			break;

		case 25:
			tps [10].gameObject.SetActive (true);
			tps [10].SetInfo (_idx, this);
			break;

		case 26:
			tps[10].gameObject.SetActive (false);
			uiCover.SetActive (false);
			break;

		case 27:
			uiCover.SetActive (true);
			wtso.gameObject.SetActive (true);
			// This step targets the first Summon building instead, so at least one must exist.
			wtso.target = bc.LoadBuildingFromType (BuildingType.Summon) [0].transform;
			tweenPos.from = tweenPos.transform.position;
			tweenPos.to = wtso.target.position;
			tweenPos.RePlay (PlayDirection.Forward);
			break;

		case 28:
			uiCover.SetActive (false);
			wtso.gameObject.SetActive (false);
			tps [11].gameObject.SetActive (true);
			tps [11].SetInfo (_idx, this);
			break;

		case 29:
			tps [11].gameObject.SetActive (false);
			break;

		case 30:
			back.SetActive(true);
			back.transform.SetLocalPosition(backPos[3]);
			break;

		case 31:
			uiCover.SetActive (true);
			back.SetActive (false);
			break;

		case 32:
			uiCover.SetActive (false);
			back.SetActive(true);
			back.transform.SetLocalPosition(backPos[4]);
			break;

		case 33:
			back.SetActive (false);
			tps [12].gameObject.SetActive (true);
			tps [12].SetInfo (_idx, this);
			break;

		case 34:
			tps [12].gameObject.SetActive (false);
			break;
		}
		DebugDisplay.AddText ("SetIdx(" + _idx + "):OK");
	}



	#endregion
}
