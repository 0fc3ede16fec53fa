/*
 * Sells six consumable diamond packs through the JALNEDOR purchase base by overriding its hooks
 * and offering static entry points. OnEnable stores the enabled component as the shared instance
 * and initializes it. Purchase saves the product id and callback in static fields, and OnComplete
 * or OnFailed reads them, invokes the callback and clears it. Completion reloads the user before
 * reporting, and the loading overlay is shown and removed only once the store is initialized.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseManager : JALNEDOR.PurchaseManagerBase
{
    /// <summary>
    /// Yen price of each pack. Member names must match product ids exactly, because GetJPY compares
    /// them by name.
    /// </summary>
    public enum JPY
    {
        diamond_1 = 100,

        diamond_2 = 500,

        diamond_3 = 1500,

        diamond_4 = 3000,

        diamond_5 = 5000,

        diamond_6 = 9500,
    }

    #region public field
    public static PurchaseManager _instance = null;
    #endregion

    #region private field
    private static Action<bool, string> _purchaseResult = null;
    private static string _productId;
    #endregion

    public override string RsaPublickKey { get { return "YOUR_STORE_RSA_PUBLIC_KEY"; } }

    public override JALNEDOR.PurchaseProductParameter[] PurchaseProductParameter
    {
        get
        {
            return new[]
            {
                new JALNEDOR.PurchaseProductParameter("diamond_1", ProductType.Consumable),
                new JALNEDOR.PurchaseProductParameter("diamond_2", ProductType.Consumable),
                new JALNEDOR.PurchaseProductParameter("diamond_3", ProductType.Consumable),
                new JALNEDOR.PurchaseProductParameter("diamond_4", ProductType.Consumable),
                new JALNEDOR.PurchaseProductParameter("diamond_5", ProductType.Consumable),
                new JALNEDOR.PurchaseProductParameter("diamond_6", ProductType.Consumable)
            };
        }
    }

    /// <summary>
    /// Looks up a product's yen price by comparing the id with each JPY member name. For example,
    /// "diamond_3" gives 1500, and an unknown id gives 0.
    /// </summary>
    int GetJPY(string productId)
    {
        foreach (JPY jpy in Enum.GetValues(typeof(JPY)))
        {
            if (productId == jpy.ToString())
            {
                return (int)jpy;
            }
        }
        return 0;
    }

    /// <summary>
    /// The server address comes from an environment variable when it is set, and otherwise from the
    /// built-in default.
    /// </summary>
    public override string CheckPurchaseUrl { get { return Environment.GetEnvironmentVariable("MONSTERLIFE_PURCHASE_SERVER") ?? "http://pay.purchase-server.example:8080/MonsterLifePurchaseWeb/rest/PurchaseServer/purchase"; } }

    #region MonoBehaviour method
    void OnEnable()
    {
        _instance = this;
        Initialize(null, null);
    }
    #endregion

    #region JALNEDOR.PurchaseManagerBase method
    protected override void OnSuccess(Result result)
    {
    }

    /// <summary>
    /// Reports failure once and clears the callback, so no later hook can call it again.
    /// </summary>
    protected override void OnFailed(Result result)
    {
        if (_purchaseResult != null)
        {
            _purchaseResult(false, _productId);
        }
        _purchaseResult = null;
        if (IsInitialized)
        {
            LoadingServiceCanvas.Destroy();
        }
    }

    protected override void OnComplete(JALNEDOR.PurchaseParameter purchaseParameter, PurchaseEventArgs purchaseEventArgs, JALNEDOR.PurchaseReceipt purchaseReceipt)
    {
        // Both branches report true, so a failed user reload does not turn a completed purchase
        // into a failure for the caller.
        UserService.LoadUser(
            user =>
            {
                if (IsInitialized)
                {
                    LoadingServiceCanvas.Destroy();
                }
                if (_purchaseResult != null)
                {
                    _purchaseResult(true, _productId);
                }
                _purchaseResult = null;
            },
            () =>
            {
                if (IsInitialized)
                {
                    LoadingServiceCanvas.Destroy();
                }
                if (_purchaseResult != null)
                {
                    _purchaseResult(true, _productId);
                }
                _purchaseResult = null;
            }
        );

        // Reported after LoadUser is called, not from inside its callbacks, and priced from the
        // stored product id.
        AppsFlyerCustom.Purchase(GetJPY(_productId).ToString(), "JPY");
    }

    protected override void OnStartProgress()
    {
        base.OnStartProgress();
        if (IsInitialized)
        {
            LoadingServiceCanvas.Create();
        }
    }

    protected override void OnEndProgress()
    {
        base.OnEndProgress();
    }
    #endregion

    #region public method
    /// <summary>
    /// Hides the base Products with a static accessor, which returns null until an instance has
    /// been enabled.
    /// </summary>
    public static new Product[] Products
    {
        get
        {
            if (_instance == null)
            {
                return null;
            }
            return ((JALNEDOR.PurchaseManagerBase)_instance).Products;
        }
    }

    public static void Purchase(int index, Action<bool, string> purchaseResult)
    {
        if (_instance == null)
        {
            return;
        }
        // index selects from the six-entry parameter list, so 2 gives diamond_3, and an index
        // outside 0 to 5 throws.
        _productId = _instance.PurchaseProductParameter[index].Name;
        _purchaseResult = purchaseResult;
        _instance.Purchase(JALNEDOR.UserStatus.GenerateId, Application.systemLanguage.ToString(), _productId, null, null, null, null, null, null, Application.version, Application.unityVersion, null, null, null);
    }
    #endregion
}
