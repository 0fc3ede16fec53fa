/*
 * Wraps a quest dialog button with an id, a sprite loaded by name and an interactable switch. On
 * click it sends the id and its own RectTransform to the registered handlers.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class QuestDialogButton : MonoBehaviour
{
    #region "変数・インスペクター"

    [SerializeField]
    private Button button;
    [SerializeField]
    private Image buttonImage;
    private int id;
    private Action<int,RectTransform> clickAction;

    #endregion

    #region "関数"

    /// <summary>
    /// Reset runs in the editor when the component is added or reset, taking the button from this
    /// object and the image from its first child.
    /// </summary>
    void Reset()
    {
        button=GetComponent<Button>();
        buttonImage = transform.GetChild(0).GetComponent<Image>();
    }

    #region "設定系"

    public void SetInfo(int _id)
    {
        id = _id;
    }

    public void SetSprite(string _name)
    {
        buttonImage.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/"+_name.ToString());
    }

    public void SetInteractable(bool _interactable)
    {
        button.interactable = _interactable;
    }

    public void SetClickAction(Action<int,RectTransform> _action)
    {
        // Remove then add so the same delegate is never registered twice.
        clickAction -= _action;
        clickAction += _action;
    }

    public void RemoveClickAction()
    {
        clickAction = null;
    }

    #endregion

    public void OnClick()
    {
        if (clickAction != null)
        {
            clickAction.Invoke(id,GetComponent<RectTransform>());
        }
    }

    public void SetRaycastTarget()
    {
        if (buttonImage != null)
        {
            buttonImage.raycastTarget = true;
        }
    }

    #endregion
}
