/*
 * Shows the history of defense battles and lets the player claim rewards from it. Open fetches the
 * history list from the server and opens the dialog only after the list has been bound to the
 * content view. Claiming a reward sends the entry's id, rebinds the list the server returns, and
 * passes any gained items to the item dialog. A status button splits the stored deck strings of
 * one entry and opens the status dialog for both sides.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class HorHistoryDialog : DialogScale
{
	[SerializeField]
	private HorStatusDialog hsd;

	[SerializeField]
	private HstHorContent hhc;

	[SerializeField]
	private ObtainItemDialog oid;

	private bool isConnected = false;

	public Action closeAction;

	/// <summary>
	/// Runs the caller's close callback before the base close.
	/// </summary>
	public override void Close()
	{
		if(closeAction != null)
			closeAction();
		base.Close();
	}

	public override void Open()
	{
		Service.Execute<HorHistoryJo> (ServiceAuthor.Cytevel, Cytevel.LoadHstHor, null, null, null, true, (jo) =>
			{
				SetContent(jo.list);
				base.Open();
			}, () => 
			{
				Debug.LogError("Error");
			});
	}

	private void SetContent(List<HorHistoryDto> _hhd)
	{
		if(hhc != null)
		{
			hhc.Set(_hhd ?? null,ClickRewardButton);
		}
	}

	private void ClickRewardButton(INodeData _ind)
	{
		if(isConnected)
			return;
		isConnected = true;
		Service.Execute<ResultGetDefenseReward>(ServiceAuthor.Cytevel, Cytevel.GetDefenseReward, new int?[]{_ind.GetId}, null, null, true, (r) =>
			{
				SetContent(r.horHistoryDtoList);
				if(oid != null && r.itemAddDataList != null)
					oid.SetInfo(ObtainItemDialog.Types.None, r.itemAddDataList.ToArray());
				base.Open();
				isConnected = false;
			}, () =>
			{
				Debug.LogError("Error");
				isConnected = false;
			});
	}

	//ステータスボタン（侵入者リスト内）
	public void ClickStatusButton(HorHistoryDto _hhd)
	{
		if(hsd != null)
		{
			string[] player = _hhd.userDeck.Split(',');
			string[] enemy = _hhd.enemyDeck.Split(',');
			int playerMaxDamage = HstPvpNode.GetMaxParam(HstPvpNode.UnitParam.Damage,player);
			int enemyMaxDamage = HstPvpNode.GetMaxParam(HstPvpNode.UnitParam.Damage,enemy);
			// Passes the higher of the two sides' maximum damage values, so both decks are shown
			// against one shared figure.
			hsd.SetInfo(player,enemy,_hhd.enemyName,playerMaxDamage > enemyMaxDamage ? playerMaxDamage : enemyMaxDamage);
		}
	}
}

public class ResultGetDefenseReward : CommonJoExtentions
{
	public List<HorHistoryDto> horHistoryDtoList;
	public List<ItemAddData> itemAddDataList;
}
