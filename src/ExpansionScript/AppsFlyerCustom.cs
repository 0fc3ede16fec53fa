using System.Collections.Generic;

/// <summary>
/// AppsFlyer への計測の送り方 (課金)
/// </summary>
public static class AppsFlyerCustom
{
    /// <summary>課金 (金額 revenue、通貨 currency) を AppsFlyer の購入イベントとして送る</summary>
    public static void Purchase(string revenue, string currency)
    {
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_revenue", revenue);
        eventValues.Add("af_currency", currency);
        AppsFlyer.trackRichEvent("af_purchase", eventValues);
    }
}
