using UnityEngine;
namespace JALNEDOR
{
	/// <summary>
	/// 購入時に必要なパラメーター
	/// </summary>
	public class PurchaseParameter
	{
		public PurchaseParameter(string generateId, string countryCode, string productId, int? applicationVersion, int? int01, int? int02, int? int03, int? int04, int? int05, string string01, string string02, string string03, string string04, string string05)
		{
			GenerateId = generateId;
			CountryCode = countryCode;

			ProductId = productId;
			ApplicationVersion = applicationVersion;

			Int01 = int01;
			Int02 = int02;
			Int03 = int03;
			Int04 = int04;
			Int05 = int05;
			String01 = string01;
			String02 = string02;
			String03 = string03;
			String04 = string04;
			String05 = string05;
		}

		/// <summary>
		/// 照合用のTransactionID基底
		/// </summary>
		public string GenerateId { get; private set; }

		/// <summary>
		/// 国
		/// </summary>
		public string CountryCode { get; private set; }

		/// <summary>
		/// プロダクトID
		/// </summary>
		public string ProductId { get; private set; }

		/// <summary>
		/// アプリケーションバージョン
		/// </summary>
		public int? ApplicationVersion { get; private set; }

		/// <summary>int扱いのペイロード</summary>
		public int? Int01 { get; private set; }

		/// <summary>int扱いのペイロード</summary>
		public int? Int02 { get; private set; }

		/// <summary>int扱いのペイロード</summary>
		public int? Int03 { get; private set; }

		/// <summary>int扱いのペイロード</summary>
		public int? Int04 { get; private set; }

		/// <summary>int扱いのペイロード</summary>
		public int? Int05 { get; private set; }

		/// <summary>string扱いのペイロード</summary>
		public string String01 { get; private set; }

		/// <summary>string扱いのペイロード</summary>
		public string String02 { get; private set; }

		/// <summary>string扱いのペイロード</summary>
		public string String03 { get; private set; }

		/// <summary>string扱いのペイロード</summary>
		public string String04 { get; private set; }

		/// <summary>string扱いのペイロード</summary>
		public string String05 { get; private set; }
	}
}
