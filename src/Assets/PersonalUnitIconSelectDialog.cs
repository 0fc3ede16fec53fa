/*
 * Lets the player pick a profile icon from their owned units. Open builds or reuses one icon per
 * entry of CityDataManager.userUnit.list and notes the current icon id, and icons report clicks
 * through ClickIcon, which keeps a single one checked. On Close a changed, nonzero choice is sent
 * with PersonalManager.UpdateUserIcon behind a loading overlay, and on success the linked
 * PersonalDialog's icon is refreshed before the dialog closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PersonalUnitIconSelectDialog : DialogScale
{
    [SerializeField]
    GameObject content;
    [SerializeField]
    GameObject iconPrefab;
    [SerializeField]
    PersonalDialog personalDialog;
    /// <summary>
    /// The checked icon, compared with nowSelectUnitNum when the dialog closes.
    /// </summary>
    PersonalUnitIcon lastSelectIcon;
    List<PersonalUnitIcon> createIcons = new List<PersonalUnitIcon>();

    Vector3 initializePosition = Vector3.zero;

    /// <summary>
    /// Icon id at the time of Open; -1 until the first Open.
    /// </summary>
    int nowSelectUnitNum = -1;

    /// <summary>
    /// While initialize is set, the content's start position is stored; later enables move the list
    /// back to it.
    /// </summary>
    protected override void OnEnable()
    {
        if (initialize)
        {
            initializePosition = content.gameObject.transform.localPosition;
        }
        else
        {
            content.gameObject.transform.localPosition = initializePosition;
        }
        base.OnEnable();
    }

    public override void Open()
    {
        CreateIcon();
        nowSelectUnitNum = PersonalManager.instance.personalUnitIconId;
        base.Open();

    }

    /// <summary>
    /// Icons are pooled: new ones are instantiated only when the list outgrows the pool, and
    /// surplus ones are hidden below.
    /// </summary>
    void CreateIcon()
    {
        var unitDataList = CityDataManager.userUnit.list;
        for (int i = 0, max = unitDataList.Count; i < max; i++)
        {
            if (createIcons.Count <= i)
            {
                var unitIcon = Instantiate(iconPrefab);
                unitIcon.transform.SetParent(content.transform, false);
                var pui = unitIcon.GetComponentInChildren<PersonalUnitIcon>();
                pui.dialog = this;
                createIcons.Add(pui);
            }
            createIcons[i].gameObject.SetActive(true);
            createIcons[i].SetInfo(unitDataList[i]);
            // The icon of the unit that is the current profile icon starts checked and becomes the
            // selection.
            if (PersonalManager.instance.personalUnitIconId == unitDataList[i].unitId)
            {
                createIcons[i].SetCheck(true);
                lastSelectIcon = createIcons[i];
            }
            else
            {
                createIcons[i].SetCheck(false);
            }
        }
        for (int i = unitDataList.Count; i < createIcons.Count; i++)
        {
            createIcons[i].gameObject.SetActive(false);
        }
    }

    public void ClickIcon(PersonalUnitIcon unitIcon)
    {
        if (lastSelectIcon)
        {
            lastSelectIcon.SetCheck(false);
        }
        lastSelectIcon = unitIcon;
        unitIcon.SetCheck(true);
    }



    public override void Close()
    {
        // Closes at once when nothing is selected, the selection is unchanged or the unit id is 0;
        // otherwise the change goes to the server first.
        if (lastSelectIcon == null || nowSelectUnitNum == lastSelectIcon.data.unitId || lastSelectIcon.data.unitId == 0)
        {
            base.Close();
        }
        else
        {
            LoadingServiceCanvas.Create();
            // On success the overlay is removed and CloseFinish runs; on failure the error is only
            // logged and the dialog stays open.
            PersonalManager.instance.UpdateUserIcon(lastSelectIcon.data.unitId, (TblUserDtoMirror u) =>
                 {
                     LoadingServiceCanvas.Destroy();
                     CloseFinish();
                 },
                 () =>
                 {
                     Debug.Log("失敗！！！！！！");
                 }
                 );
        }
    }

    /// <summary>
    /// The icon id is read back from PersonalManager after the update, not taken from the
    /// selection.
    /// </summary>
    public void CloseFinish()
    {
        personalDialog.UnitIconUpdate(PersonalManager.instance.personalUnitIconId);
        base.Close();
    }

}
