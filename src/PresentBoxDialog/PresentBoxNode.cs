/*
 * Row view for one present. It fills the optional icon, title, description and get button from a
 * TblPresentBox, then passes that present's parsed reward list and the click handler to the nested
 * reward content.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class PresentBoxNode : NodeBase
{
    TblPresentBox _tblPresentBox;



    [SerializeField]
    PresentBoxRewardContent _presentBoxRewardContent;

    public override void Set(INodeData data, Action<INodeData> onClick)
    {
        base.Set(data, onClick);

        TblPresentBox presentBox = data as TblPresentBox;

        // Any data other than a TblPresentBox, null included, hides the row.
        if (presentBox == null)
        {
            this.Active = false;
            return;
        }
        if (_icon != null)
        {
            // Type 0 uses the generic present icon; any other type picks a symbol sprite by
            // number, so type 3 loads "symbol_3".
            if (presentBox.type == 0)
            {
                _icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Symbol/icon_present");
            }
            else
            {
                _icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Symbol/symbol_" + presentBox.type); ;
            }
        }
        if (_title != null)
        {
            this._title.text = presentBox.title;
        }
        if (_description != null)
        {
            this._description.text = presentBox.description;
        }
        if (_getButton != null)
        {
            this._getButton.gameObject.SetActive(true);
        }

        // The nested content is not null-checked, so it must be assigned in the inspector.
        _presentBoxRewardContent.Set(presentBox.PresentData, onClick);
    }
}
