/// <summary>
/// Callback types taking a message, for purchase failure and success.
/// </summary>
public delegate void PurchaseOnError(string msg);
public delegate void PurchaseOnSuccess(string msg);
