/// <summary>
/// Callback types for consume failure and success, each taking a message string.
/// </summary>
public delegate void ConsumeOnError(string msg);
public delegate void ConsumeOnSuccess(string msg);
