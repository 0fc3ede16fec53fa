/*
 * Detail dialog for one order group, opened from OrderListDialog with a group id. SetInfo reads
 * that group's orders from the list dialog. It shows the requesting unit's name and icon, the
 * orders and the parsed rewards, and the get button is enabled only when every order in the group
 * is finished. The skip and get buttons call the server and push the returned lists back into the
 * list dialog. isConnected blocks repeat requests while a call is pending.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class OrderDisplayDialog : DialogScale
{
  [SerializeField]
  private OrderListDialog old;
  [SerializeField]
  private Text       titleName;
  [SerializeField]
  private Image      guestUnitIcon;
  [SerializeField]
  private Button     getButton;
  [SerializeField]
  private Text       diamondNum;
  [SerializeField]
  private OrderContent oc;
  [SerializeField]
  private PresentContent pc;
  [SerializeField]
  private ShopDialog sd;

  private List<OrderDto> odList;
  
  private int groupId;
  
  private bool isConnected = false;

  public void SetInfo(int _groupId)
  {
    groupId = _groupId;
    isConnected = false;

    odList = old.LoadOrderDtoFromGroupId(_groupId);
    // Assumes the group has at least one order. The guest unit and rewards are taken from the
    // first order only.
    MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(odList[0].guestUnitId);
    MstUnitBaseDto mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);

    /***   各UI変更   ***/
    if(titleName != null)
    {
      if (CityDataManager.Language == Language.English)
      {
        titleName.text = "Ask from\n" + mstUnitBase.name;
      }
      else
      {
        titleName.text = mstUnitBase.name + "\nからのお願い";
      }
    }

    if(guestUnitIcon != null)
    {
      string path = "AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mstUnitBase.id;
      guestUnitIcon.sprite = Resources.Load<Sprite>(path);
    }

    if(getButton != null)
    {
      // Enabled only when every order in the group has finish == 1.
      getButton.interactable = old.GetFinish(_groupId);
    }

    if(this.oc != null)
    {
      this.oc.Set(this.odList, ClickSkipButton);
    }

    // Rewards are comma separated and empty pieces are skipped. For example, "a,,b" gives two
    // PresentData entries.
    string[] rewardText = this.odList[0].reward.Split(',');
    List<PresentData> pdList = new List<PresentData>();

    for(int i = 0, iMax = rewardText.Length; i < iMax; i++)
    {
      if(!string.IsNullOrEmpty(rewardText[i]))
      {
        pdList.Add(new PresentData(rewardText[i]));
      }
    }

    if(this.pc != null)
    {
      this.pc.Set(pdList);
    }

    if(diamondNum != null)
    {
      diamondNum.text = CityDataManager.User.jewel.ToString();
    }
    Open();
  }

  private void ClickSkipButton(INodeData _ind)
  {
    OrderDto orderDto = old.LoadOrderDtoFromTblId(_ind.GetId);
    int sbp = (orderDto.needCount - orderDto.count) * orderDto.shortcutDiamond;
    // When the user can't afford the shortcut, the diamond shop opens instead and no request is
    // sent.
    if(sbp > CityDataManager.User.jewel)
    {
      //ショップを開く
      OpenDiamondShop();
      return;
    }
    else
    {
      if(isConnected)return;
      isConnected = true;
    }

    Service.Execute<ResultShortcutOrder>(
          ServiceAuthor.Cytevel
        , Cytevel.ShortcutOrder
        , new int?[]{_ind.GetId}
        , null
        , null
        , true
        , (ResultShortcutOrder r) =>
        {
          this.old.SetContent(r.list);
          // SetInfo reloads the group from the refreshed list and also clears isConnected.
          this.SetInfo(odList[0].groupId);
        }
        , () => {Debug.LogError("Error");});
  }

  public void ClickGetButton()
  {
    if(isConnected)return;
    isConnected = true;

    Service.Execute<ResultGetOrderReward>(
          ServiceAuthor.Cytevel
        , Cytevel.GetOrderReward
        , new int?[]{this.groupId}
        , null
        , null
        , true
        , (ResultGetOrderReward r) =>
        {
          this.old.SetContent(r.orderDtoList);
          this.old.SetObtainItemDialog(r.itemAddDataList);
          isConnected = false;
          Close();
        }
        , () => {Debug.LogError("Error");});
  }

  public void OpenDiamondShop()
  {
    // After the shop closes, the dialog is refreshed so the new jewel count and button colours
    // show. The close action then removes itself so it runs once.
    sd.SetCloseAction(()=>
    {
      SetInfo(groupId);
      sd.RemoveCloseAction();
    });
    sd.Open(0);
  }
}

/// <summary>
/// Server reply to a shortcut request, holding the full updated order list.
/// </summary>
public class ResultShortcutOrder : CommonJoExtentions
{
  public List<OrderDto> list;
}

/// <summary>
/// Server reply to a reward claim, holding the updated orders and the items that were granted.
/// </summary>
public class ResultGetOrderReward : CommonJoExtentions
{
  public List<OrderDto> orderDtoList;
  public List<ItemAddData> itemAddDataList;
}
