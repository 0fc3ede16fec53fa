/*
 * Turns a tap on this UI rectangle into a local field position for bm.SetField, and ignores
 * presses that became drags. A press resets the tally, each drag adds the pointer's movement, and
 * release reports only if the tally stayed at or under 10 units.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleField : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    #region SerializeField field
    [SerializeField]
    private BattleManagerBase bm;
    #endregion

    private float length;
    private bool isSelect = true;

    private float judgeLength { get { return 10f; } }

    public void OnPointerDown(PointerEventData eventData)
    {
        length = 0;
        isSelect = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isSelect)
        {
            Vector2 localPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, Camera.main, out localPos);

            bm.SetField(localPos);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        length += eventData.delta.magnitude;
        // Example: drags of 6 and 5 units total 11, which is over 10, so the release is ignored.
        if (length > judgeLength)
        {
            isSelect = false;
        }
    }
}
