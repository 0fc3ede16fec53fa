using System;

namespace JALNEDOR
{
    /// <summary>
    /// 課金確認サーバーの応答
    /// </summary>
    [Serializable]
    public class PurchaseCommonJo
    {
        public bool status;
    }
}
