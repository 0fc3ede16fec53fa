/*
 * Badge for the present category that asks the server for the present count when it starts and
 * shows that count.
 */
using JALNEDOR;
using System;
using UnityEngine;

public class PresentUINotice : UINotice
{
    /// <summary>
    /// Shared static callbacks, so every call of GetPresentCount reuses the same handlers.
    /// </summary>
    static Action<PresentCountJo> success = (PresentCountJo r) =>
    {
        UINotice.SetNotice(UINoticeType.Present, r.count);
    }
    ;
    static Action failure = () =>
    {
        Debug.LogError("失敗");
    }
    ;
    public void Start()
    {
        _uiNoticeType = UINoticeType.Present;
        GetPresentCount();
    }
    /// <summary>
    /// Static so other code can refresh the badge without holding a PresentUINotice instance.
    /// </summary>
    public static void GetPresentCount()
    {
        Service.Execute<PresentCountJo>(ServiceAuthor.Peltetix, Peltetix.GetPresentCount, null, null, null, success, failure);
    }
}
