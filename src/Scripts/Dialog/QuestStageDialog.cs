using UnityEngine;
using UnityEngine.UI;

public class QuestStageDialog : DialogSimple {

	[SerializeField]
	private QuestAreaDialog qad;

	[SerializeField]
	private QuestReadyDialog qrd;

	[SerializeField]
	private Image[] bgs;

	[SerializeField]
	private Text areaName;

	private int _areaId;
	public int AreaId {
		get{
			return _areaId;
		}
		private set{
			_areaId = value;
			AchieveContent.SelectAreaId = _areaId;
		}
	}

	[SerializeField]
	private GameObject[] buttonCover;

	private MstQuestDto newestNormal;
	private MstQuestDto newestHard;

	[SerializeField]
	private QuestDialogButton[] sbs;

	[SerializeField]
	private Text starNum;

	[SerializeField]
	private StageRankIcon[] sris;

	[SerializeField]
	private GameObject[] arrowButtons;

	[SerializeField]
	private Button achieveButton;

	[SerializeField]
	private Text achieveText;

	[SerializeField]
	private uTools.uTweenAlpha cover;

	[SerializeField]
	private GameObject lockObject;

	[SerializeField]
	private GameObject normalRoute;

	[SerializeField]
	private Image[] monsterShards;

	[SerializeField]
	private Image[] monsterElements;

	private bool isNormal = true;

	public override void Initialize() {
		base.Initialize();

		for( int i = 0,iMax = sbs.Length; i < iMax; i++){
			sbs[i].SetInfo(i+1);
			sbs[i].SetClickAction(ClickStageButton);
		}
	}

	protected override void OnEnable(){
		base.OnEnable();
	}

	public override void CreatePrefab() {
		base.CreatePrefab();
	}

	public override void Close(){
		qad.ClickBackToAreaButton();
	}

	public void CloseDialog(){
		base.Close();
	}

	private void Reset() {
		sbs = GetComponentsInChildren<QuestDialogButton>(true);
	}

	public void SetNewestStage(MstQuestDto _normal,MstQuestDto _hard){
		newestNormal = _normal;
		newestHard = _hard;
	}

	public void SetInfoNewest(int _difficult){

		SetInfo( _difficult == 1 ? newestNormal.areaId : newestHard.areaId, _difficult == 1);
	}

	public void SetInfo(int _areaId,bool _isNormal = true){

		isNormal = _isNormal;

		buttonCover[0].SetActive(!isNormal);
		buttonCover[1].SetActive(isNormal);
		normalRoute.SetActive(isNormal);

		for(int i = 0,iMax = monsterShards.Length;i < iMax;i++){
			monsterShards[i].gameObject.SetActive(false);
		}

		for(int i = 0,iMax = monsterElements.Length;i < iMax;i++){
			monsterElements[i].gameObject.SetActive(false);
		}

		AreaId = _areaId;

		lockObject.SetActive(newestHard == null || newestHard.areaId != newestNormal.areaId && (AreaId > newestHard.areaId || AreaId >= newestNormal.areaId) );

		if(PlayerPrefs.GetInt("QuestAchieveComplete.Area"+ AreaId.ToString(),0) == 1){
			achieveButton.interactable = false;
			if(CityDataManager.Language == Language.English){
				achieveText.text = "Complete";
			}else{
				achieveText.text = "完了しました";
			}
		}else{
			achieveButton.interactable = true;
			if(CityDataManager.Language == Language.English){
				achieveText.text = "Achieve";
			}else{
				achieveText.text = "実績";
			}
		}

		MstAreaDto mad = CityDataManager.LoadMstAreaFromId(_areaId);

		arrowButtons[0].SetActive(AreaId > 1);

		arrowButtons[1].SetActive((isNormal && AreaId < newestNormal.areaId) || (newestHard != null && !isNormal && AreaId < newestHard.areaId));

		areaName.text = mad.name;

		starNum.text = CityDataManager.GetStarNumFromAreaId(_areaId).ToString() + "/30";
		
		MstQuestDto mqd = CityDataManager.LoadMstQuestFromAreaIdAndNoAndDifficult(_areaId,1,1);
		if(mqd != null){
			for(int i = 0,iMax = bgs.Length;i < iMax;i++){
				bgs[i].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Bg/Quest/bg_q_"+mqd.bg[i].ToString()+"_"+ (i+1).ToString());
			}
		}

		for(int i = 0,iMax = sbs.Length;i < iMax;i++){

			if(!isNormal && (i+1) % 3 != 0){
				sbs[i].gameObject.SetActive(false);
			}else{

				sbs[i].gameObject.SetActive(true);

				int no = i + 1; 
				if(!isNormal){
					no = (i + 1) / 3;
				}

				mqd = CityDataManager.LoadMstQuestFromAreaIdAndNoAndDifficult(_areaId , no , isNormal ? 1 : 2);
				if(mqd.totalLimit == 1){
					TblQuestDto tqd = CityDataManager.LoadTblQuestFromQuestId(mqd.id);
					if(tqd == null || tqd.rank == 0){
						if(isNormal && (i+1) % 3 != 0){
							if(newestNormal.areaId == _areaId && newestNormal.no == (i + 1)){
								sbs[i].SetInteractable(true);
								sbs[i].SetSprite("StageButton/bt_stage_chap_4");
							}else if(newestNormal.areaId == _areaId && newestNormal.no < (i + 1)){
								sbs[i].SetInteractable(false);
								sbs[i].SetSprite("StageButton/bt_stage_chap_5");
							}
						}
					}else{
						sbs[i].SetSprite("StageButton/bt_stage_chap_6");
						sbs[i].SetInteractable(false);

					}
				}else if(isNormal){
					if(newestNormal.areaId == _areaId && newestNormal.no < (i + 1)){
						sbs[i].SetInteractable(false);
						sbs[i].SetSprite("StageButton/bt_stage_chap_2");
						sris[(i + 1)/3 - 1].gameObject.SetActive(false);
					}else{
						sbs[i].SetInteractable(true);
						sbs[i].SetSprite("StageButton/bt_stage_chap_1");
						TblQuestDto tqd = CityDataManager.LoadTblQuestFromQuestId(mqd.id);
						if(tqd != null){
							sris[(i + 1)/3 - 1].gameObject.SetActive(true);
							sris[(i + 1)/3 - 1].SetInfo(tqd.rank);
						}else{
							sris[(i + 1)/3 - 1].gameObject.SetActive(false);
						}
					}
				}else{
					if(newestHard.areaId == _areaId && newestHard.no < (i + 1) / 3){
						sbs[i].SetInteractable(false);
						sbs[i].SetSprite("StageButton/bt_stage_chap_2");
						sris[(i + 1)/3 - 1].gameObject.SetActive(false);
					}else{
						sbs[i].SetInteractable(true);
						sbs[i].SetSprite("StageButton/bt_stage_chap_3");

						MstRewardPercentDto[] mrps = CityDataManager.LoadMstRewardPercentFromGroup(mqd.rewardPercentGroup);
						for(int j = 0,jMax = mrps.Length;j < jMax;j++){
							if(mrps[j].type == 2){
								MstItemDto mid = CityDataManager.LoadMstItemFromId(mrps[j].typeId);
								if(mid.int1 == 3){
									monsterShards[(i + 1) / 3 - 1].gameObject.SetActive(true);
									monsterShards[(i + 1) / 3 - 1].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_"+mid.id.ToString());
									MstUnitDto mud = CityDataManager.LoadMstUnitFromId(mid.int2);
									MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
									monsterElements[(i + 1) / 3 - 1].gameObject.SetActive(true);
									monsterElements[(i + 1) / 3 - 1].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_"+mubd.element.ToString());
									break;
								}
							}
						}

						TblQuestDto tqd = CityDataManager.LoadTblQuestFromQuestId(mqd.id);
						if(tqd != null){
							sris[(i + 1)/3 - 1].gameObject.SetActive(true);
							sris[(i + 1)/3 - 1].SetInfo(tqd.rank);
						}else{
							sris[(i + 1)/3 - 1].gameObject.SetActive(false);
						}


					}
				}

			}
		}
	
		Open();
	}

	private void Update(){

		for(int i = 0,iMax = bgs.Length; i < iMax;i++){

			bgs[i].transform.AddLocalPositionX(Time.deltaTime * -100.0f * (1.3f - i * 0.3f));
			if(bgs[i].transform.localPosition.x < -800.0f){
				bgs[i].transform.AddLocalPositionX(1600.0f);
			}
		}

	}

	public void ClickDifficultButton(bool _isNormal){

		if(_isNormal == isNormal || (!_isNormal && newestHard == null || newestHard.areaId != newestNormal.areaId && (AreaId > newestHard.areaId || AreaId >= newestNormal.areaId))){
			return;
		}

		cover.gameObject.SetActive(true);
		cover.from = 0.0f;
		cover.to = 1.0f;

		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(MiddleChangeDifficult);

		cover.RePlay(uTools.PlayDirection.Forward);

	}

	private void MiddleChangeDifficult(){
		
		cover.from = 1.0f;
		cover.to = 0.0f;

		SetInfo(AreaId , !isNormal);

		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(DeactiveCover);
		
		cover.RePlay(uTools.PlayDirection.Forward);
	}

	private void DeactiveCover(){
		cover.gameObject.SetActive(false);
	}

	public void ClickStageButton(int _stageId,RectTransform _stageButtonRect){
		ClickStageButton(_stageId,_stageButtonRect,true);
	}

	public void ClickStageButton(int _stageId,RectTransform _stageButtonRect,bool fromButton){
		if(CityDataManager.tblDeck == null){
			Service.Execute<TblDeck>(ServiceAuthor.Cytevel,Cytevel.LoadTblDeck,null,null,null,true,r =>{
				
				CityDataManager.tblDeck = r;
				
				if(fromButton){
					qrd.SetInfo(AreaId, isNormal ? _stageId : _stageId / 3,isNormal);
				}else{
					qrd.SetInfo(AreaId, isNormal ? _stageId : _stageId,isNormal);
				}

				return;

			},()=>{
				
				Debug.LogError("失敗");
				
				return;

			});
		}else{
			
			if(fromButton){
				qrd.SetInfo(AreaId, isNormal ? _stageId : _stageId / 3,isNormal);
			}else{
				qrd.SetInfo(AreaId, isNormal ? _stageId : _stageId,isNormal);
			}
			
			return;
		}

	}

	public void ClickArrowButton(int _add){
		cover.gameObject.SetActive(true);
		cover.from = 0.0f;
		cover.to = 1.0f;
		
		cover.onFinished.RemoveAllListeners();
		cover.onFinished.AddListener(()=>{
			
			cover.from = 1.0f;
			cover.to = 0.0f;
			
			SetInfo(AreaId + _add,isNormal);
			
			cover.onFinished.RemoveAllListeners();
			cover.onFinished.AddListener(DeactiveCover);
			
			cover.RePlay(uTools.PlayDirection.Forward);
		});
		
		cover.RePlay(uTools.PlayDirection.Forward);
	}

}
