using UnityEngine;

namespace JALNEDOR
{
    /// <summary>端末に保存したユーザー情報</summary>
    public static class UserStatus
    {
        private const string GenerateIdKey = "UserStatus.GenerateId";

        /// <summary>サーバーが発行したユーザーID。未登録なら空</summary>
        public static string GenerateId
        {
            get { return PlayerPrefs.GetString(GenerateIdKey, string.Empty); }
            set
            {
                PlayerPrefs.SetString(GenerateIdKey, value);
                PlayerPrefs.Save();
            }
        }
    }
}
