namespace JALNEDOR
{
    /// <summary>PurchaseJsonControllerの通信状態</summary>
    public enum PurchaseJsonConnectionStatus
    {
        /// <summary>通信中</summary>
        Connecting,
        /// <summary>成功</summary>
        Success,
        /// <summary>サーバーがstatus false（失敗）を返した</summary>
        Failure,
        /// <summary>WWWのエラー</summary>
        WWWError,
        /// <summary>Jsonが返ってこなかった</summary>
        JsonLack,
        /// <summary>Jsonのデシリアライズに失敗</summary>
        JsonDeserializationFailure,
        /// <summary>時間切れ</summary>
        TimeOut,
    }
}
