/*
 * Binds the shared reward scroll dialog to the present box endpoints. Loading uses the list call,
 * and claiming passes an id to the claim call. After either call succeeds, the base class handles
 * the response first, and then the present badge count is set to the size of the returned list.
 */
using JALNEDOR;
using System;

public class PresentBoxDialog : RewardScrollDialogBase<PresentBoxContent, TblPresentBox, PresentBoxJo<TblPresentBox>>
{
    protected override Action<Action<PresentBoxJo<TblPresentBox>>, Action> ServiceLoad
    {
        get { return PresentBoxService.LoadPresentBox; }
    }

    protected override Action<int, Action<PresentBoxJo<TblPresentBox>>, Action> ServiceGet
    {
        get { return PresentBoxService.GetPresentBox; }
    }

    protected override void ServiceLoadSuccess(PresentBoxJo<TblPresentBox> jo)
    {
        base.ServiceLoadSuccess(jo);
        SetNotice(jo);
    }

    protected override void ServiceGetSuccess(PresentBoxJo<TblPresentBox> jo)
    {
        base.ServiceGetSuccess(jo);
        SetNotice(jo);
    }

    /// <summary>
    /// Skips the badge update when the response or its list is missing, so the count it showed
    /// before stays.
    /// </summary>
    void SetNotice(PresentBoxJo<TblPresentBox> jo)
    {
        if (jo == null || jo.DataList == null) return;
        UINotice.SetNotice(UINoticeType.Present, jo.DataList.Count);
    }

}
