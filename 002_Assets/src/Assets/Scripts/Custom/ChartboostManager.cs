/*
 * Gives lazy access to one ChartboostManager: the getter reuses one already in the scene, or else
 * creates a "_ChartboostManager" object that survives scene loads to hold it, and caches the
 * result statically.
 */
using UnityEngine;
using ChartboostSDK;
using MiniJSON;

public class ChartboostManager : Chartboost {
	
	private static ChartboostManager instance = null;
	private ChartboostManager ()
	{ }
	
	public static ChartboostManager Instance
	{
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(ChartboostManager)) as ChartboostManager;
                if(instance == null) {
                    GameObject ChartboostManager = new GameObject("_ChartboostManager");
                    DontDestroyOnLoad(ChartboostManager);
                    instance = ChartboostManager.AddComponent<ChartboostManager>();
                }
            }
            return instance;
        }
	}
}
