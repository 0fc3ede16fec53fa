using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkipResultDialog : DialogScale {

	[SerializeField]
	private Text getUserExp;

	[SerializeField]
	private Text currentUserExpText;

	[SerializeField]
	private Image currentUserExpGauge;
	
	[SerializeField]
	private Text getCoin;
	
	[SerializeField]
	private Text getFood;
	
	[SerializeField]
	private uTools.uTweener[] foodTween;
	
	[SerializeField]
	private uTools.uTweener[] expTween;
	
	[SerializeField]
	private uTools.uTweener[] coinTween;
	
	[SerializeField]
	private GameObject iconPrefab;
	
	[SerializeField]
	private GameObject iconContent;
			
	[SerializeField]
	private uTools.uTweenScale button;
	
	[SerializeField]
	private ItemDetailDialog idd;
	
	[SerializeField]
	private LevelUpDialog lud;

	private List<uTools.uTweenScale> itemIconList = new List<uTools.uTweenScale>();
		
	private int oldLife;
	private int oldLv;
	
	private bool canClose;
	
	private int iconNum;

	[SerializeField]
	protected AssetBundleAudioController assetBundleAudioControllerClear;

	[SerializeField]
	protected AssetBundleAudioController assetBundleAudioControllerItem;
	
	public override void Close(){
		if(!canClose) return;
		
		base.Close();
	}
	
	public void SetInfo(MstQuestDto _mqd,ResultQuestEnd _rqe,int _oldLife,int _oldLevel){
		
		foodTween[0].gameObject.SetActive(false);
		expTween[0].gameObject.SetActive(false);
		coinTween[0].gameObject.SetActive(false);
		button.gameObject.SetActive(false);
		
		// Close is ignored until UpdateResult has played every tween.
		canClose = false;
		
		oldLife = _oldLife;
		oldLv = _oldLevel;

		int coin = 0;
		var mstUserDtoList = CityDataManager.mstUserDtoList;
		var tblUserDto = CityDataManager.User;
		
		if( tblUserDto.level < CityDataManager.mstUserDtoList.Count){
			
			currentUserExpText.text = (tblUserDto.exp - mstUserDtoList[tblUserDto.level -1].exp).ToString() + "/" + (mstUserDtoList[tblUserDto.level].exp -  mstUserDtoList[tblUserDto.level -1].exp).ToString();
			
			// Fill is exp earned within the current level's span. For example, with thresholds 250
			// at index level-1 and 450 at index level, and exp 300, the text is 50/200 and the
			// fill is 0.25.
			currentUserExpGauge.fillAmount = (tblUserDto.exp - mstUserDtoList[tblUserDto.level -1].exp) / (float)(mstUserDtoList[tblUserDto.level].exp -  mstUserDtoList[tblUserDto.level -1].exp);
			
		}else{
			
			currentUserExpText.text = (tblUserDto.exp - mstUserDtoList[tblUserDto.level - 2].exp).ToString() + "/" + (mstUserDtoList[tblUserDto.level -1].exp -  mstUserDtoList[tblUserDto.level - 2].exp).ToString();
			
			currentUserExpGauge.fillAmount = (tblUserDto.exp - mstUserDtoList[tblUserDto.level - 2].exp) / (float)(mstUserDtoList[tblUserDto.level -1].exp -  mstUserDtoList[tblUserDto.level - 2].exp);
		}
		
		iconNum = 0;
		
		for(int i = 0,iMax = _rqe.itemAddList.Count;i < iMax;i++){
			// Only a type 2, id 2 entry at index 0 sets the food text. A later entry with that
			// type and id gets an icon instead.
			if(i == 0 && _rqe.itemAddList[i].type == 2 && _rqe.itemAddList[i].id == 2){
				
				getFood.text = "+" + _rqe.itemAddList[i].volume.ToString();
				
			}else if(_rqe.itemAddList[i].type == 2 && _rqe.itemAddList[i].id == 1){
				
				// Assigned rather than summed, so if several coin entries arrive, the last one is
				// shown.
				coin = _rqe.itemAddList[i].volume;
				
			}else{
				
				// Icons are pooled across calls. One is created only when every pooled icon is
				// already in use this time.
				if(itemIconList.Count <= iconNum){
					GameObject newIcon = Instantiate(iconPrefab);
					newIcon.transform.SetParent(iconContent.transform,false);
					newIcon.transform.SetLocalScale(0f);
					newIcon.GetComponent<ObtainItemIcon>().SetClickAction(ClickItemIcon);
					itemIconList.Add(newIcon.GetComponent<uTools.uTweenScale>());
				}
				
				itemIconList[iconNum].gameObject.SetActive(true);
				// Scale 0 and paused keeps each icon hidden until UpdateItem replays its tween.
				itemIconList[iconNum].transform.SetLocalScale(0f);
				itemIconList[iconNum].Pause();
				itemIconList[iconNum].GetComponent<ObtainItemIcon>().SetInfo(_rqe.itemAddList[i]);
				
				iconNum++;
			}
		}
		
		// Pooled icons left over from an earlier, longer result are hidden.
		for(int i = iconNum,iMax = itemIconList.Count;i < iMax; i++){
			itemIconList[i].gameObject.SetActive(false);
		}
		
		getCoin.text = "+" + coin.ToString();
		
		getUserExp.text = "+" + _mqd.userExp.ToString();
		
		Open();

		if(assetBundleAudioControllerClear){
			assetBundleAudioControllerClear.Play();
		}

	}
	
	private void ClickItemIcon(int _type,int _id,int _volume){
		idd.SetInfo(_type,_id,_volume);
	}
	
	protected override void OpenComplete(){
		base.OpenComplete();
		StartCoroutine(UpdateResult());
	}
	
	private IEnumerator UpdateResult(){
		
		foodTween[0].gameObject.SetActive(true);
		for(int i = 0,iMax = foodTween.Length;i < iMax; i++){
			foodTween[i].RePlay(uTools.PlayDirection.Forward);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		expTween[0].gameObject.SetActive(true);
		for(int i = 0,iMax = expTween.Length;i < iMax; i++){
			expTween[i].RePlay(uTools.PlayDirection.Forward);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		coinTween[0].gameObject.SetActive(true);
		for(int i = 0,iMax = coinTween.Length;i < iMax; i++){
			coinTween[i].RePlay(uTools.PlayDirection.Forward);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		yield return StartCoroutine(UpdateItem());
		
		canClose = true;
		
		button.gameObject.SetActive(true);
		button.RePlay(uTools.PlayDirection.Forward);
		
		// The level-up dialog is shown only after the close button appears.
		if(oldLv < CityDataManager.User.level){
			lud.SetInfo(CityDataManager.User.level, oldLife);
		}
	}
	
	private IEnumerator UpdateItem(){
		
		for(int i = 0;i < iconNum;i++){
			itemIconList[i].RePlay(uTools.PlayDirection.Forward);

			if(assetBundleAudioControllerItem){
				assetBundleAudioControllerItem.Play();
			}
			
			yield return new WaitForSeconds(0.3f);
		}

		yield break;

	}
	
}
