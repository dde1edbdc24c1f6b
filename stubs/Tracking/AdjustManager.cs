// Stand-in for the Adjust tracking wrapper; the SDK is absent, so nothing is tracked.
public static class AdjustManager
{
    public static void OnRegistration() { }

    public static void OnTutorialComplete() { }

    public static void OnPurchaseWithRefIDAndReceipt(string receipt) { }
}
