/*
 * On open, looks up two shared bundles and five named character bundles. It then spawns each
 * loaded character's main asset and makes its Rigidbody2D kinematic.
 */
using UnityEngine;

public class TestAssetBundlePage : PageRoot
{
	AssetbundleModel common_effect;
	AssetbundleModel common_se;
	/// <summary>
	/// Slot i holds the model looked up for name i in onOpen, or null.
	/// </summary>
	AssetbundleModel[] charater;
	
	#region 標準メソッド
	protected override void onOpen(params object[] parameters)
	{
		common_effect = AssetbundleListModel.GetAssetbundleModel("character/common", "common_assets_effect");
		common_se = AssetbundleListModel.GetAssetbundleModel("character/common", "common_assets_se");
		string[] charaterList = new string[5] { "21_irena", 
												"02_Hero",
												"0008_Gunner_ven",
												"41_Warrier_goblin",
												"30016_axe_midboss01"
														    		     };
		charater = new AssetbundleModel[charaterList.Length];

		int count = 0;
		foreach( string name in charaterList )
		{
			charater[count] = AssetbundleListModel.GetAssetbundleModel("character", name);
            GameObject loaded;
			// A missing model or bundle is only logged, and count still advances so slots stay
			// aligned with names.
			if(charater[count] != null && charater[count].Assetbundle != null)
			{
				//spawn味方方向キャラ
				loaded = Object.Instantiate(charater[count].Assetbundle.mainAsset) as GameObject;
				Rigidbody2D powerSource = loaded.GetComponent<Rigidbody2D>();
				// Kinematic bodies ignore gravity and forces, so spawned characters stay where
				// they appear.
				powerSource.isKinematic = true;
			}
			else
			{
				Debug.Log("have not testAb");
			}
			count++;
		}
	}
	#endregion

	void OnGUI()
	{
	}
}
