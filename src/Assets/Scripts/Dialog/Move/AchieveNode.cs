/*
 * Fills one achievement row: the icon from a Resources path built on imageName, the title, the
 * description, and a state chosen by get. A value of 0 shows the progress count, 1 the claim
 * button and 2 the owned marker. The reward list and click handler are then passed to the nested
 * reward content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchieveNode : NodeBase
{

    /**************************************************
    * SerializeField
    **************************************************/

    [SerializeField]
    protected GameObject _ownButton = null;

    [SerializeField]
    private AchieveRewardContent _achieveRewardContent = null;

    /**************************************************
    * function
    **************************************************/

    public override void Set(INodeData data, Action<INodeData> onClick)
    {
        base.Set(data, onClick);
        AchieveDto _data = data as AchieveDto;
        // Data that is not an AchieveDto hides the row instead of filling it.
        if (_data == null)
        {
            Active = false;
            return;
        }
        if (_icon != null)
        {
            _icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Symbol/" + _data.imageName);
        }
        if (_title != null)
        {
            _title.text = _data.name;
        }
        if (_description != null)
        {
            _description.text = _data.description;
        }
        if (_getButton != null)
        {
            _getButton.gameObject.SetActive(_data.get == 1);
        }
        if (_ownButton != null)
        {
            _ownButton.SetActive(_data.get == 2);
        }
        if (_number != null)
        {
            _number.gameObject.SetActive(_data.get == 0);
            string progress = _data.progress.ToString();
            string needCount = _data.needCount.ToString();
            // Categories 22 and 23 show 0/1 or 1/1 instead of the raw counts, so progress 3 of
            // needCount 5 shows "0/1".
            if (_data.categoryId == 22
                || _data.categoryId == 23)
            {
                needCount = "1";
                progress = _data.progress < _data.needCount ? "0" : "1";
            }
            _number.text = progress + "/" + needCount;
        }
        // Unlike the optional fields above, this call has no null check, so the reward content
        // must be assigned.
        _achieveRewardContent.Set(_data.mstRewardAchieveDataList, onClick);
    }
}
