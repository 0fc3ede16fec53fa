/*
 * Logs each pointer, drag, drop, scroll, move and selection event that reaches this object,
 * writing the handler's name to the Unity console and doing nothing else. Implementing the
 * interfaces is what makes the EventSystem route these events here, and no state is kept between
 * calls, so the log order alone shows the sequence in which events are delivered.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerMoveArea : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IDeselectHandler, IDragHandler, IDropHandler, IMoveHandler, IPointerEnterHandler, IScrollHandler, ISelectHandler, IUpdateSelectedHandler
{
    #region IPointerEnterHandler function
    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("OnPointerEnter");

    }
    
    #region IPointerDownHandler function
    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("OnPointerDown");
    }
    #endregion
    
    #region IDragHandler function
    /// <summary>
    /// Drag events arrive only after the pointer has moved past the EventSystem's drag threshold,
    /// so a short tap logs no OnDrag.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        Debug.Log("OnDrag");

    }
    #endregion
    
    #region IPointerUpHandler function
    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("OnPointerUp");
    }
    #endregion
    
    #region IPointerExitHandler function
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("OnPointerExit");

    }
    #endregion
    
    #region IPointerClickHandler function
    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("OnPointerClick");
    }
    #endregion
    
    #region IScrollHandler function
    public void OnScroll(PointerEventData eventData)
    {
        Debug.Log("OnScroll");
    }
    #endregion
    
    #region IDeselectHandler function
    /// <summary>
    /// Fires when the EventSystem's selection moves away from this object.
    /// </summary>
    public void OnDeselect(BaseEventData eventData)
    {
        Debug.Log("OnDeselect");
    }
    #endregion
    
    #region IDropHandler function
    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log("OnDrop");
    }
    #endregion
    
    #region IMoveHandler function
    /// <summary>
    /// Move events come from navigation input, such as arrow keys or a gamepad, while this object
    /// is selected.
    /// </summary>
    public void OnMove(AxisEventData eventData)
    {
        Debug.Log("OnMove");
    }
    #endregion
    
    #region ISelectHandler function
    public void OnSelect(BaseEventData eventData)
    {
        Debug.Log("OnSelect");
    }
    #endregion
    
    #region IUpdateSelectedHandler function
    /// <summary>
    /// Sent every frame while this object is the selected one, so this line repeats in the log each
    /// frame.
    /// </summary>
    public void OnUpdateSelected(BaseEventData eventData)
    {
        Debug.Log("OnUpdateSelected");

    }
    #endregion
}
#endregion
