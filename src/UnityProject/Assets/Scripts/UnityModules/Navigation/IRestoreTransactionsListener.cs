namespace JALNEDOR
{
    /// <summary>購入の復元（RestoreTransactions）に失敗したことを受け取る</summary>
    public interface IRestoreTransactionsListener
    {
        void OnRestoreTransactionsFailed();
    }
}
