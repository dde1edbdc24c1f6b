/*
 * Review config: a message plus two StoreUrlModel entries with ios and android strings.
 */
using System;
using UnityEngine;

[Serializable]
public class ReviewConfigModel : ScriptableObject
{
    public string message;
    public StoreUrlModel validVersion;
    public StoreUrlModel url;
}
