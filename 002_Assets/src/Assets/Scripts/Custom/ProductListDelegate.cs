/// <summary>
/// Callback types taking a message, for product list failure and success.
/// </summary>
public delegate void ProductListOnError(string msg);
public delegate void ProductListOnSuccess(string msg);
