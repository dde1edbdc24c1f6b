/// <summary>
/// Relays in-app store operations between game code and a native plugin. Request methods call into
/// NativePlugin.NativeInterfacePlugin, and response methods take the plugin's result strings, log
/// them and pass them to callbacks stored by AddAllPurchaseFinishCallBack. Only a successful
/// purchase also reports to the analytics managers before its callback runs. Callbacks must be
/// registered before responses arrive, and a null callback is skipped without notice. Responses
/// carry no link to the request that caused them, so overlapping requests of one kind share the
/// same callback.
/// </summary>
public class PurchaseManager : Singleton<PurchaseManager>
{

    private ProductListOnSuccess onProductListSuccess;
    private ProductListOnError onProductListError;
    private PurchaseOnSuccess onPurchaseSuccess;
    private PurchaseOnError onPurchaseError;
    private ConsumeOnSuccess onConsumeSuccess;
    private ConsumeOnError onConsumeError;

    /// <summary>
    /// Replaces all six callbacks at once. Any argument passed as null turns that notification off,
    /// and a later call overwrites earlier registrations instead of adding to them.
    /// </summary>
    public void AddAllPurchaseFinishCallBack(ProductListOnSuccess productlistcallbacksuccess, ProductListOnError productlistcallbackerror, PurchaseOnSuccess purchasecallbacksuccess, PurchaseOnError purchasecallbackerror, ConsumeOnSuccess consumecallbacksuccess, ConsumeOnError consumecallbackerror)
    {
        onProductListSuccess = productlistcallbacksuccess;
        onProductListError = productlistcallbackerror;
        onPurchaseSuccess = purchasecallbacksuccess;
        onPurchaseError = purchasecallbackerror;
        onConsumeSuccess = consumecallbacksuccess;
        onConsumeError = consumecallbackerror;

    }


	void Awake() {
	
	}

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Returns nothing itself, so registered code only sees a product list through
    /// responseProductListResultSuccess or responseProductListResultError.
    /// </summary>
    public void requestProductList() 
    {

        NativePlugin.NativeInterfacePlugin.getProductList();
    
    }
    public void responseProductListResultSuccess(string result)
    {
        UnityEngine.Debug.Log("responseProductListResultSuccess() result = " + result);
        if (onProductListSuccess != null)
        {
            onProductListSuccess(result);
        }

    }
    public void responseProductListResultError(string result)
    {
        UnityEngine.Debug.Log("responseProductListResultError() result = " + result);
        if (onProductListError != null)
        {
            onProductListError(result);
        }

    }



    /// <summary>
    /// Checkout analytics run before the native call, so the initiated event is recorded even if
    /// the purchase later fails.
    /// </summary>
    public void requestPurchase(string productid) {
        UnityEngine.Debug.Log("requestPurchase() productid = " + productid);
        MATManager.Instance.OnCheckoutInitiated(productid);
        FlurryManager.Instance.LogEvent("Purchase initiated");
        NativePlugin.NativeInterfacePlugin.requestPurchase(productid);
    }
    public void responsePurchaseResultSuccess(string result)
    {

        UnityEngine.Debug.Log("responsePurchaseResultSuccess() result = " + result);
        // The same result string goes unchanged to every tracker and then to the callback, so all
        // of them receive the plugin's raw format.
        MATManager.Instance.OnPurchase(result);
        MATManager.Instance.OnPurchaseWithRefIDAndReceipt(result);
        AdjustManager.OnPurchaseWithRefIDAndReceipt(result);
        FlurryManager.Instance.LogEvent("Purchase completed");

        if (onPurchaseSuccess != null)
        {
            onPurchaseSuccess(result);
        }
    }
    public void responsePurchaseResultError(string result)
    {

        UnityEngine.Debug.Log("responsePurchaseResultError() result = " + result);
        if (onPurchaseError != null)
        {
            onPurchaseError(result);
        }
    }

    /// <summary>
    /// Takes no product id, so the choice of product to consume is left to the plugin.
    /// </summary>
    public void requestConsumeProduct()
    {
        UnityEngine.Debug.Log("requestConsumeProduct()");
        NativePlugin.NativeInterfacePlugin.requestConsumeProduct();
    }

    public void responseConsumeProductResultSuccess(string result)
    {
        UnityEngine.Debug.Log("responseConsumeProductResultSuccess() result = " + result);
        if (onConsumeSuccess != null)
        {
            onConsumeSuccess(result);
        }
    }
    /// <summary>
    /// Unlike a purchase, consume results, whether success or error, reach no analytics.
    /// </summary>
    public void responseConsumeProductResultError(string result)
    {
        UnityEngine.Debug.Log("responseConsumeProductResultError() result = " + result);
        if (onConsumeError != null)
        {
            onConsumeError(result);
        }
    }
}
