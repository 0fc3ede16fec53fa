/*
 * Popup showing one present's title and description. Closing it claims that present on the server
 * first, and the popup only really closes once the claim succeeds.
 */
using JALNEDOR;
using UnityEngine;
using UnityEngine.UI;

public class PresentBoxMessage : DialogScale
{
    [SerializeField]
    Text _title;

    [SerializeField]
    Text _description;

    /// <summary>
    /// Set while a claim request is in flight, so repeated Close calls send no duplicate requests;
    /// both callbacks clear it.
    /// </summary>
    bool connect = false;

    TblPresentBox _tblPresentBox;
    public TblPresentBox TblPresentBox
    {
        get
        {
            return _tblPresentBox;
        }
        set
        {
            _tblPresentBox = value;

            _title.text = _tblPresentBox.title;
            _description.text = _tblPresentBox.description;
        }
    }

    public void Open(TblPresentBox tblPresentBox)
    {
        Open();
        connect = false;
        TblPresentBox = tblPresentBox;
    }


    /// <summary>
    /// Close sends the claim instead of closing; a failure leaves the popup open so the user can
    /// try again.
    /// </summary>
    public override void Close()
    {
        if (connect) return;
        connect = true;
        PresentBoxService.GetPresentBox(TblPresentBox.id, Success, Failure);
    }

    void Success(CommonJo jo)
    {
        base.Close();
        connect = false;
    }

    void Failure()
    {
        connect = false;
    }




}
