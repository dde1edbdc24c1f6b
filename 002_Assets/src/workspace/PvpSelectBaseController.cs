/*
 * Shows one PvP unit slot. Update calls Init until _init is set. Init applies the normal
 * background, shows the attribute icon for attributes 1 to 5, and replaces the 3D model under
 * UnitRoot with one from the lightcharacter bundle. When unitMstId is 0 it clears both instead.
 * There are no roles, click handling or layer change here.
 */
using UnityEngine;

public class PvpSelectBaseController : UIControllerBase {
	public UISprite BGSprite;
	public string NormalBG;
	public UISprite AttributeSprite;
	public GameObject UnitRoot;
	public PartyUnitModel model = null;
	public bool _init;
	
	private string[] attribute_name = new string[] {"icon_red","icon_blue","icon_green",
													"icon_yellow","icon_purple"};
	
	void Update () {
		if(_init == false) {
			Init();	
		}	
	}
	
	/**
	 * 表示用にモデルを使って初期化する（モデルを再設定した場合はInitを呼ばないと反映されない）
	 */
	public void Init () {
		_init = true;
		if (model != null) {
			BGSprite.spriteName = NormalBG;
			
			if (model.unitMstId != 0) {
				if (model.attribute > 0) {
					AttributeSprite.enabled = true;
			        AttributeSprite.gameObject.SetActive(true);
			        AttributeSprite.spriteName =
						attribute_name[model.attribute -1];
				} else {
					AttributeSprite.enabled = false;
			        AttributeSprite.gameObject.SetActive(false);
				}
				if(UnitRoot.transform.childCount > 0) {
					foreach(Transform n in UnitRoot.transform) {
						Destroy(n.gameObject);	
					}
			
					// DetachChildren empties UnitRoot now, since Destroy waits until frame end.
					UnitRoot.transform.DetachChildren();
				}
				var unit = (GameObject)Instantiate(AssetbundleListModel.GetAssetbundleModel("lightcharacter", model.assetName).Assetbundle.mainAsset);
				unit.transform.parent = UnitRoot.transform;
				GameObjectUtility.Reset(unit);
			} else {
				if(UnitRoot.transform.childCount > 0) {
					foreach(Transform n in UnitRoot.transform) {
						Destroy(n.gameObject);	
					}
			
					UnitRoot.transform.DetachChildren();
				}
				AttributeSprite.enabled = false;
				AttributeSprite.gameObject.SetActive(false);
			}
		}
	}
}
