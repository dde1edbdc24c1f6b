// Stand-in for the MobileAppTracking wrapper; the SDK is absent, so nothing is tracked.
public class MATManager
{
    static MATManager instance;

    public static MATManager Instance { get { return instance ?? (instance = new MATManager()); } }

    public void InitSDK() { }

    public void setFBUserID(string id) { }

    public void OnRegistration() { }

    public void OnTutorialComplete() { }

    public void OnCheckoutInitiated(string productId) { }

    public void OnPurchase(string result) { }

    public void OnPurchaseWithRefIDAndReceipt(string result) { }
}
