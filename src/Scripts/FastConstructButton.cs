/*
 * Shows itself for one building through Set; a click hides it, passes that building to the dialog
 * and opens the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastConstructButton : MonoBehaviour {
    private BuildingBase bb;
    [SerializeField]
    private FastConstructDialog fcd;

    public void Set(BuildingBase _bb)
    {
        bb = _bb;
        this.gameObject.SetActive(true);
    }

    public void Deactive()
    {
        this.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        Deactive();
        fcd.SetBuilding(bb);
        fcd.Open();
    }
}
