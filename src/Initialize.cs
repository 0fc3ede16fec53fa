/*
 * Supplies an ordered list of startup steps for InitializeBase to pull by index, each a Func<Text,
 * IEnumerator> that takes a progress label. The indexer and MaxIndex both go through GetTask. The
 * indexer asks for the step at one position, while MaxIndex runs the same chain with nothing
 * selected and reads back how many steps it passed. Step 0 is the register-and-login routine, and
 * every later step wraps one Load call through ToTask, with a handler that stores the result in a
 * CityDataManager field. Adding or removing an if block in GetTask shifts every later index and
 * changes MaxIndex with no other edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Initialize : InitializeBase {
	/// <summary>
	/// Returns the step at position i, and null for any position at or beyond MaxIndex. The count
	/// out value only means something when no step matches, so it is discarded here.
	/// </summary>
	protected override Func<Text, IEnumerator> this [int i] {
		get {
			var count = 0;
			return GetTask(i, true, out count);
		}
	}

	/// <summary>
	/// Counts the steps without building any of them. With the 34 blocks below, i starts at -1,
	/// ends at -35, and count comes back as 34.
	/// </summary>
	public override int MaxIndex {
		get {
			var count = 0;
			GetTask(0, false, out count);
			return count;
		}
	}

	// 初期化したい処理を、Func<Text, IEnumerator>型で記述して返却してください
	private Func<Text, IEnumerator> GetTask(int i, bool execute, out int count) {
		// count stays 0 whenever a step is returned; it is only set after every block has been
		// passed.
		count = 0;
		// Forcing i to -1 means no test below can see 0, so control always reaches the count
		// calculation. This is how MaxIndex avoids calling ClearUpdateUserData or ToTask.
		if (!execute) {
			i = -1;
		}
		// Each block tests the current i and then decrements it, so the matching block is the one
		// reached when i has counted down to 0. For i = 2, the first two tests fail and the third
		// block is returned.
		if (i-- == 0) {
			// Returned directly as a method group rather than wrapped through ToTask.
			return TitleManager.RegisterAndLogin;
		}
		if (i-- == 0) {
			// Runs when this step is fetched, before the returned coroutine starts, and only for
			// index 1.
			CityDataManager.ClearUpdateUserData();
			// The arguments after the loader follow one pattern in every block: three nulls, a
			// handler for the loaded value, a failure handler that only logs, and a lambda that
			// sets the label text.
			return ToTask<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.LoadTblUser,
				null, null, null, CityDataManager.UpdateTblUser, () => { Debug.Log("Failure"); }, text => text.text = "ユーザーデータ");
		}
		if (i-- == 0) {
			// Unlike the other handlers, this one stores only the mstUserDtoList member of the
			// UserJo result, not the whole object.
			return ToTask<UserJo>(ServiceAuthor.Evvibex, Evvibex.LoadMstUserList,
				null, null, null, (UserJo result) => {
					CityDataManager.mstUserDtoList = result.mstUserDtoList;
				},
				() => { Debug.Log("Failure"); }, text => text.text = "ユーザーレベルデータ");
		}
		if (i-- == 0) {
			return ToTask<MstBuilding>(ServiceAuthor.Cytevel, Cytevel.LoadMstBuilding, null, null, null,
				result =>CityDataManager.mstBuilding = result, () => { Debug.Log("Failure"); }, text => text.text = "建物");
		}
		if (i-- == 0) {
			return ToTask<MstBuildingMenu>(ServiceAuthor.Cytevel, Cytevel.LoadMstBuildingMenu, null, null, null,
				r =>CityDataManager.mstBuildingMenu = r, () => { Debug.Log("Failure"); }, text => text.text = "建物メニュー");
		}
		if (i-- == 0) {
			return ToTask<MstWood>(ServiceAuthor.Cytevel, Cytevel.LoadMstWood, null, null, null,
				r => CityDataManager.mstWood = r, () => { Debug.Log("Failure"); }, text => text.text = "木材");
		}
		if (i-- == 0) {
			return ToTask<TblUnit>(ServiceAuthor.Cytevel, Cytevel.LoadTblUnit, null, null, null,
				result => CityDataManager.userUnit = result, () => { Debug.Log("Failure"); }, text => text.text = "ユニット");
		}
		if (i-- == 0) {
			return ToTask<MstUnit>(ServiceAuthor.Cytevel, Cytevel.LoadMstUnit, null, null, null,
				result => CityDataManager.mstUnit = result, () => { Debug.Log("Failure"); }, text => text.text = "ユニット");
		}

		if (i-- == 0) {
			return ToTask<MstLesson>(ServiceAuthor.Cytevel, Cytevel.LoadMstLesson, null, null, null,
				result => CityDataManager.mstLesson = result, () => { Debug.Log("Failure"); }, text => text.text = "レッスン");
		}
		if (i-- == 0) {
			return ToTask<MstLessonData>(ServiceAuthor.Cytevel, Cytevel.LoadMstLessonData, null, null, null,
				result => CityDataManager.mstLessonData = result, () => { Debug.Log("Failure"); }, text => text.text = "レッスンデータ");
		}
		if (i-- == 0) {
			return ToTask<MstLessonClass>(ServiceAuthor.Cytevel, Cytevel.LoadMstLessonClass, null, null, null,
				result => CityDataManager.mstLessonClass = result, () => { Debug.Log("Failure"); }, text => text.text = "レッスンクラス");
		}
		if (i-- == 0) {
			return ToTask<HstLesson>(ServiceAuthor.Cytevel, Cytevel.LoadHstLesson, null, null, null,
				result => CityDataManager.hstLesson = result, () => 
					{ Debug.Log("Failure"); }, text => text.text = "レッスンヒストリー");
		}


		if (i-- == 0) {
			return ToTask<MstArms>(ServiceAuthor.Cytevel, Cytevel.LoadMstArms, null, null, null,
				result => CityDataManager.mstArms = result, () => 
					{ Debug.Log("Failure"); },
					text => text.text = "アームズ");
		}

		// Each block pairs its ServiceAuthor value with the class whose loader it passes, here
		// Belravel with Belravel.LoadTblItem.
		if (i-- == 0) {
			return ToTask<UserItem>(ServiceAuthor.Belravel, Belravel.LoadTblItem, null, null, null,
				result => CityDataManager.tblItem = result, () => 
					{ Debug.Log("Failure"); },
					text => text.text = "所持アイテム");
		}

		if (i-- == 0) {
			return ToTask<MstItem>(ServiceAuthor.Belravel, Belravel.LoadMstItem, null, null, null,
				result => CityDataManager.mstItem = result, () => 
					{ Debug.Log("Failure"); },
					text => text.text = "アイテムmst");
		}
		if (i-- == 0) {
			return ToTask<MstAbility>(ServiceAuthor.Cytevel, Cytevel.LoadMstAbility, null, null, null,
				result => CityDataManager.mstAbility = result, () => { Debug.Log("Failure"); },
					text => text.text = "アビリティ");
		}
		if (i-- == 0) {
			return ToTask<MstRewardWeight>(ServiceAuthor.Cytevel, Cytevel.LoadMstRewardWeight, null, null, null,
				result => CityDataManager.mstRewardWeight = result, () => { Debug.Log("Failure"); },
					text => text.text = "リワードウェイト");
		}
		if (i-- == 0) {
			return ToTask<MstRewardWeightPickUp>(ServiceAuthor.Cytevel, Cytevel.LoadMstRewardWeightPickUp, null, null, null,
				result => CityDataManager.mstRewardWeightPickUp = result, () => { Debug.Log("Failure"); },
					text => text.text = "リワードウェイトピックアップ");
		}
		if (i-- == 0) {
			return ToTask<MstQuest>(ServiceAuthor.Belravel, Belravel.LoadMstQuest, null, null, null,
				result => CityDataManager.mstQuest = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "クエスト");
		}
		if (i-- == 0) {
			return ToTask<MstRewardPercent>(ServiceAuthor.Cytevel, Cytevel.LoadMstRewardPercent, null, null, null,
				result => CityDataManager.mstRewardPercent = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "リワードパーセント");
		}
		if (i-- == 0) {
			return ToTask<MstSkill>(ServiceAuthor.Belravel, Belravel.LoadMstSkill, null, null, null,
				result => CityDataManager.mstSkill = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "スキル");
		}
		if (i-- == 0) {
			return ToTask<MstSkillEffect>(ServiceAuthor.Belravel, Belravel.LoadMstSkillEffect, null, null, null,
				result => CityDataManager.mstSkillEffect = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "スキルエフェクト");
		}

		if (i-- == 0) {
			return ToTask<MstSkill>(ServiceAuthor.Belravel, Belravel.LoadMstSkill, null, null, null,
				result => CityDataManager.mstSkill = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "スキル");
		}
		if (i-- == 0) {
			return ToTask<MstSkillEffect>(ServiceAuthor.Belravel, Belravel.LoadMstSkillEffect, null, null, null,
				result => CityDataManager.mstSkillEffect = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "スキルエフェクト");
		}
		if (i-- == 0) {
			return ToTask<MstUnitBase>(ServiceAuthor.Cytevel, Cytevel.LoadMstUnitBase, null, null, null,
				result => CityDataManager.mstUnitBase = result, () => 
					{ Debug.Log("Failure"); },
					text => text.text = "ユニットベース");
		}

		// Inserting a block anywhere above this point moves this step and every one after it up by
		// one index.
		if (i-- == 0) {
			return ToTask<TblBuilding>(ServiceAuthor.Cytevel, Cytevel.LoadTblBuilding, null, null, null,
				result => CityDataManager.tblBuilding = result, () => 
					{ Debug.Log("Failure"); },
					text => text.text = "建物");
		}
		if (i-- == 0) {
			return ToTask<MstBed>(ServiceAuthor.Belravel, Belravel.LoadMstBed, null, null, null, 
				result => CityDataManager.mstBed = result, () => { Debug.Log("Failure"); }, 
					text => text.text ="ストレス回復");
		}
		if (i-- == 0) {
			return ToTask<MstQuestData>(ServiceAuthor.Cytevel, Cytevel.LoadMstQuestData, null, null, null,
				result => CityDataManager.mstQuestData = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "クエストデータ");
		}
		if (i-- == 0) {
			return ToTask<MstQuestEnemy>(ServiceAuthor.Cytevel, Cytevel.LoadMstQuestEnemy, null, null, null,
				result => CityDataManager.mstQuestEnemy = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "クエストエネミー");
		}
		if (i-- == 0) {
			return ToTask<MstEnemy>(ServiceAuthor.Cytevel, Cytevel.LoadMstEnemy, null, null, null,
				result => CityDataManager.mstEnemy = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "エネミー");
		}
		if (i-- == 0) {
			return ToTask<MstElement>(ServiceAuthor.Cytevel, Cytevel.LoadMstElement, null, null, null,
				result => CityDataManager.mstElement = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "エレメント");
		}
		if (i-- == 0) {
			return ToTask<MstElementData>(ServiceAuthor.Cytevel, Cytevel.LoadMstElementData, null, null, null, 
				result => CityDataManager.mstElementData = result, () => { Debug.Log("Failure"); },
					text => text.text = "エレメントデータ");
		}

		if (i-- == 0) {
			return ToTask<TblQuest>(ServiceAuthor.Cytevel, Cytevel.LoadTblQuest, null, null, null, 
				result => CityDataManager.tblQuest = result, () => { Debug.Log("Failure"); },
					text => text.text = "クエスト");
		}
		// This is the last step, so 33 is the highest index that returns a task.
		if (i-- == 0) {
			return ToTask<MstArea>(ServiceAuthor.Cytevel, Cytevel.LoadMstArea, null, null, null,
				result => CityDataManager.mstArea = result, () => { Debug.Log("Failure"); }, 
					text => text.text = "エリア");
		}
			
		// Reached only when no block matched; at this point i equals its starting value minus 34.
		// Starting from -1 this gives 34. With execute true and i = 34, i ends at 0 and count
		// becomes -1, which the indexer ignores.
		count = (i + 1) * -1;
		// Null marks an index outside the list of steps.
		return null;
	}
}
