using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Purchasing;

using System;
using System.Linq;

namespace JALNEDOR
{
	/// <summary>
	/// 課金用
	/// </summary>
	public abstract class PurchaseManagerBase : MonoBehaviour, IStoreListener, IRestoreTransactionsListener
	{
		#region Enum

		public enum Result : int
		{
			/// <summary>
			/// Initialize結果
			/// </summary>
			Initialize,

			/// <summary>
			/// Purchase時
			/// </summary>
			Purchase,

			/// <summary>
			/// CheckPurchase時
			/// </summary>
			CheckPurchase,

			/// <summary>
			/// RestoreTransactions時
			/// </summary>
			RestoreTransactions,

			/// <summary>
			/// OnPurchaseFailed_CheckPurchase時
			/// </summary>
			OnPurchaseFailedInCheckPurchase,
		}

		#endregion Enum

		#region Constant

		#endregion Constant

		#region Public

		#endregion Public

		#region Protected

		#endregion Protected

		#region Private

		/// <summary>
		/// 初期化失敗したときに購入処理をないようにしてから初期化を行うため、
		/// その処理を判定するフラグ
		/// </summary>
		private bool _executePurchase;

		private ConfigurationBuilder _configurationBuilder;

		private bool _progress;

		private Action<IStoreController, IExtensionProvider> _onInitialized;

		private Action<InitializationFailureReason> _onInitializeFailed;

        #endregion Private

        #region ConstantProperties

        /// <summary>
        /// Json取るために通信する先のURL(実装必須)
        /// </summary>
        public abstract string CheckPurchaseUrl { get; }

        /// <summary>
        /// rsapublickey(実装必須)
        /// </summary>
        public abstract string RsaPublickKey { get; }

		#endregion ConstantProperties

		#region Public

		#endregion Public

		#region Protected

		#endregion Protected

		#region Private

		#endregion Private

		#region ConstantProperties

        /// <summary>
		/// PurchaseProductParameter(実装必須)
		/// </summary>
		public abstract PurchaseProductParameter[] PurchaseProductParameter { get; }

		#endregion ConstantProperties

		#region Public

		#endregion Public

		#region Protected

		#endregion Protected

		#region Private

		#endregion Private

		#region CallBacks

		/// <summary>
		/// 成功時
		/// </summary>
		protected abstract void OnSuccess(Result result);

		/// <summary>
		/// 失敗時
		/// </summary>
		protected abstract void OnFailed(Result result);

		/// <summary>
		/// 課金成功時
		/// </summary>
		protected abstract void OnComplete(PurchaseParameter purchaseParameter, PurchaseEventArgs purchaseEventArgs, PurchaseReceipt purchaseReceipt);

        #region StandAlone

        protected virtual void OnStartProgress() { }

        protected virtual void OnEndProgress() { }

        #endregion StandAlone

        #endregion CallBacks

        #region ReadOnlyProperties

        /// <summary>
        /// サーバー相手にするやつ
        /// </summary>
        protected PurchaseJsonController<PurchaseCommonJo> PurchaseJsonController { get; private set; }

        /// <summary>
        /// ブラウザ起動に必要なやつ
        /// </summary>
        public IStoreController StoreController { get; private set; }

        /// <summary>
        /// 色々と必要になるやつ
        /// </summary>
        public IExtensionProvider ExtensionProvider { get; private set; }

        /// <summary>
        /// 購入するときに必要なパラメーター
        /// </summary>
        public PurchaseParameter PurchaseParameter { get; private set; }

        /// <summary>
        /// ProcessPurchaseで受け渡しされてくるもの
        /// </summary>
        public PurchaseEventArgs PurchaseEventArgs { get; private set; }

        /// <summary>
        /// ProcessPurchaseで受け渡しされてくるものからPurchaseReceiptにデシリアライズしたもの
        /// </summary>
        public PurchaseReceipt PurchaseReceipt { get; private set; }

        /// <summary>
        /// Initialize完了したか
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// 課金処理中かどうか
        /// </summary>
        public bool IsProcessed { get; private set; }

        /// <summary>
        /// 初期化成功時の
        /// </summary>
        public Product[] Products { get; private set; }

        #endregion ReadOnlyProperties

        #region Public

        #region IStoreListener

        public virtual void Initialize(Action<IStoreController,IExtensionProvider> success = null,Action<InitializationFailureReason> failed = null)
		{
			_onInitialized = success;
            _onInitializeFailed = failed;

            _OnStartProgress();

			if (_configurationBuilder != null)
			{
				return;
			}

			_configurationBuilder = ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());

			_configurationBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey(RsaPublickKey);

			for (int i = 0, imax = PurchaseProductParameter.Length; i < imax; i++)
			{
				PurchaseProductParameter productParameter = PurchaseProductParameter[i];
				_configurationBuilder.AddProduct(productParameter.Name, productParameter.ProductType, productParameter.IDs);
			}

            UnityPurchasing.Initialize(this, _configurationBuilder);
        }

        /// <summary>
        /// 初期化成功時
        /// </summary>
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			IsInitialized = true;

			StoreController = controller;
			ExtensionProvider = extensions;

			if (controller != null && controller.products != null && controller.products.all != null && controller.products.all.Length > 0)
			{
				try
				{
					int length = controller.products.all.Length;
					Products = new Product[length];
					for (int i = 0; i < length; i++)
					{
						Products[i] = controller.products.all[i];
					}
				}
				catch
				{
					Products = null;
				}
			}
			else
			{
				Products = null;
			}

			try
			{
				OnSuccess(Result.Initialize);

				if (_onInitialized != null)
				{
					_onInitialized(controller, extensions);
				}
			}
			finally
			{
				if (_executePurchase)
				{
					_executePurchase = false;
					IsProcessed = false;
					Purchase();
				}
				else
				{
                    _OnEndProgress();
				}
			}

		}

		/// <summary>
		/// 初期化失敗時
		/// </summary>
		public virtual void OnInitializeFailed(InitializationFailureReason error)
		{
			_OnFailed(Result.Initialize);

			try
			{
				if (_onInitializeFailed != null)
				{
					_onInitializeFailed(error);
				}
			}
			catch { }
		}

		#endregion IStoreListener
		
		#region SpecificPurchase

		/// <summary>
		/// 購入処理
		/// </summary>
		protected virtual void Purchase()
		{
			Purchase(PurchaseParameter.GenerateId, PurchaseParameter.CountryCode, PurchaseParameter.ProductId, PurchaseParameter.ApplicationVersion, PurchaseParameter.Int01, PurchaseParameter.Int02, PurchaseParameter.Int03, PurchaseParameter.Int04, PurchaseParameter.Int05, PurchaseParameter.String01, PurchaseParameter.String02, PurchaseParameter.String03, PurchaseParameter.String04, PurchaseParameter.String05);
		}

		/// <summary>
		/// 購入処理
		/// </summary>
		public virtual void Purchase(string generateId,string countryCode, string productId, int? applicationVersion, int? int01 = null, int? int02 = null, int? int03 = null, int? int04 = null, int? int05 = null, string string01 = null, string string02 = null, string string03 = null, string string04 = null, string string05 = null)
		{
            _OnStartProgress();

			if (IsProcessed)
			{
				Debug.LogError("課金処理中です");
				OnPurchaseFailed(null, PurchaseFailureReason.DuplicateTransaction);
				return;
			}

			IsProcessed = true;

			PurchaseParameter = new PurchaseParameter(generateId, countryCode, productId, applicationVersion, int01, int02, int03, int04, int05, string01, string02, string03, string04, string05);

			// 初期化できてなければ
			if (!IsInitialized)
			{
				_executePurchase = true;
				Initialize();
				return;
			}

			Action action = () =>
			{
				// 購入処理
				Product product = StoreController.products.WithID(PurchaseParameter.ProductId);
				if (product == null)
				{
					OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
					return;
				}
				else if (!product.availableToPurchase)
				{
					OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}

				StoreController.InitiatePurchase(PurchaseParameter.ProductId);
			};
			action();
		}

		#endregion SpecificPurchase

		#region IStoreListener

		/// <summary>
		/// Purchaseが成功して呼ばれる
		/// </summary>
		public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			PurchaseEventArgs = e;
            PurchaseReceipt = new PurchaseReceipt(e.purchasedProduct.receipt);
			
			// そもそもサーバーに送信しないoptionならそのまま処理終了
			if (string.IsNullOrEmpty(CheckPurchaseUrl))
			{
				try
				{
					_OnComplete();
				}
				catch { }
				this._OnEndProgress();
				return PurchaseProcessingResult.Complete;
			}

			// サーバーにデータ送信
			PurchaseJsonController = CheckPurchase();
			return PurchaseProcessingResult.Pending;
		}

        /// <summary>
		/// RestoreTransactions時失敗
		/// </summary>
		public virtual void OnRestoreTransactionsFailed()
		{
			_OnFailed(Result.RestoreTransactions);
		}

		/// <summary>
		/// Purchase時失敗
		/// </summary>
		public virtual void OnPurchaseFailed(Product item, PurchaseFailureReason r)
		{
			_OnFailed(Result.Purchase);
		}

		#endregion IStoreListener

		#region Private

		/// <summary>
		/// サーバーに送信する
		/// </summary>
		private PurchaseJsonController<PurchaseCommonJo> CheckPurchase()
		{
			// 必ず送るやつ
			var kvp1 = new string[]
			{
				"generateId",PurchaseParameter.GenerateId!=null?PurchaseParameter.GenerateId:null,
				"countryCode",PurchaseParameter.CountryCode!=null?PurchaseParameter.CountryCode:null,
				"appVer",PurchaseParameter.ApplicationVersion.HasValue?PurchaseParameter.ApplicationVersion.ToString():null,
                "int01",PurchaseEventArgs!=null?PurchaseEventArgs.purchasedProduct.metadata.localizedPrice.ToString():null,
				"int02",PurchaseParameter.Int02.HasValue?PurchaseParameter.Int02.ToString():null,
				"int03",PurchaseParameter.Int03.HasValue?PurchaseParameter.Int03.ToString():null,
				"int04",PurchaseParameter.Int04.HasValue?PurchaseParameter.Int04.ToString():null,
				"int05",PurchaseParameter.Int05.HasValue?PurchaseParameter.Int05.ToString():null,
				"string01",PurchaseParameter.String01!=null?PurchaseParameter.String01:null,
				"string02",PurchaseParameter.String02!=null?PurchaseParameter.String02:null,
				"string03",PurchaseParameter.String03!=null?PurchaseParameter.String03:null,
				"string04",PurchaseParameter.String04!=null?PurchaseParameter.String04:null,
				"string05",PurchaseParameter.String05!=null?PurchaseParameter.String05:null,
			};

			string[] kvp2 = null;

			// 前処理送信しない時
			if (PurchaseEventArgs == null)
			{
				kvp2 = new string[]
				{
				    "productId",PurchaseParameter.ProductId
				};
			}
			// 本番処理送信する時
			else
			{
				kvp2 = new string[]
				{
                    "price",PurchaseEventArgs.purchasedProduct.metadata.localizedPriceString,
				    "orderId",PurchaseReceipt.PayloadDeserialize.JsonDeserialize.orderId,
					"packageName",PurchaseReceipt.PayloadDeserialize.JsonDeserialize.packageName,
					"productId",PurchaseReceipt.PayloadDeserialize.JsonDeserialize.productId,
					"purchaseTime",PurchaseReceipt.PayloadDeserialize.JsonDeserialize.purchaseTime.ToString(),
					"purchaseToken",PurchaseReceipt.PayloadDeserialize.JsonDeserialize.purchaseToken
				};
			}

			List<string> kvp = new List<string>();
			kvp.AddRange(new List<string>(kvp1));
            kvp.AddRange(new List<string>(kvp2));

			return new PurchaseJsonController<PurchaseCommonJo>(CheckPurchaseUrl, OnCheckPurchaseSuccess, OnCheckPurchaseFailed, kvp.ToArray());
		}

		/// <summary>
		/// サーバーに送信して成功時
		/// </summary>
		protected virtual void OnCheckPurchaseSuccess(PurchaseCommonJo purchaseCommonJo)
		{
            // 購入確認処理
            StoreController.ConfirmPendingPurchase(PurchaseEventArgs.purchasedProduct);
			try
			{
				OnSuccess(Result.CheckPurchase);
			}
			catch
			{
			}
			try
			{
				_OnComplete();
			}
			catch
			{
			}
		}

		/// <summary>
		/// サーバーに送信して失敗時
		/// </summary>
		protected virtual void OnCheckPurchaseFailed()
		{
			_OnFailed(Result.CheckPurchase);
		}

		private void _OnFailed(Result result)
		{
			IsProcessed = false;

			OnFailed(result);

			this._OnEndProgress();

			PurchaseParameter = null;
			PurchaseEventArgs = null;
			PurchaseReceipt = null;
		}

		private void _OnComplete()
		{
			IsProcessed = false;

			try
			{
				OnComplete(PurchaseParameter, PurchaseEventArgs, PurchaseReceipt);
			}
			finally
			{
				_OnEndProgress();

				PurchaseParameter = null;
				PurchaseEventArgs = null;
				PurchaseReceipt = null;
			}
		}

        private void _OnStartProgress()
        {
            if (!_progress)
            {
                _progress = true;
                OnStartProgress();
            }
        }

        private void _OnEndProgress()
        {
            if (_progress)
            {
                _progress = false;
                OnEndProgress();
            }
        }

        #endregion Private

        #endregion Public
    }
}
