/*
 * Fills one PvP opponent row from a PvpBattleDataModel. It shows the name, level and points,
 * applies a cooldown state, and builds a leader unit icon under the "Unit" child. Tapping the row
 * opens that player's party detail page. The start button raises onBattleStartCb with this row's
 * GameObject, and ShowTexture lazily loads the icon texture once the row scrolls into view.
 */
using UnityEngine;

public class PvpBattleListBaseController : PvpBattleBaseController
{
	public delegate void OnBattleStart(GameObject sender);
	public event OnBattleStart onBattleStartCb;
	
	public GameObject BattleStartButton;
	public PvpBattleDataModel UserData;
	
	/// <summary>
	/// Click handlers are registered once at Awake, not per Init.
	/// </summary>
	void Awake()
	{
		RegistUIButton(gameObject, "OnFriendListInfoClicked");
		if(BattleStartButton != null)
			RegistUIButton(BattleStartButton, "OnBattleStartClicked");
	}
	
	public override void Init()
	{	
		_init = true;
		if(UserData != null) {
			UserNameLabel.text = UserData.userData.name + string.Empty;
			RankNum.text = UserData.userData.level + string.Empty;
			Point.text = UserData.point + string.Empty;
			
			// During cooldown the start button is disabled and the Inactive overlay is shown.
			if(UserData.coolDown) {
				BattleStartButton.GetComponent<UIButton>().isEnabled = false;
				Inactive.SetActive(true);
			}
			
			var grandFather = transform.FindChild("Unit");
			
			if(UnitBase != null){
				var textureBase = grandFather.gameObject;
				if(textureBase != null ){
					// Old unit icons under "Unit" are destroyed before a new UnitBase clone is
					// added.
					foreach(Transform oldChild in transform.FindChild("Unit")){
						Destroy(oldChild.gameObject);
					}
				}
				
				var child = NGUITools.AddChild(grandFather.gameObject, UnitBase);
				
				LayerManager.ChangeLayerRecursively(child.transform, Config.LAYER_2DPOPUP);
				
				var controller = child.GetComponent<UnitBaseController>();
				if(controller != null){
					// A positive originUnitLevel is written back into the shared leaderUnit model
					// as its unitLevel.
					if(UserData.leaderUnit.originUnitLevel > 0)
					{
						UserData.leaderUnit.unitLevel = UserData.leaderUnit.originUnitLevel;
					}
					
					// PartyModel is only set when isShowTexture is true.
					if(isShowTexture)
					{
						controller.PartyModel = UserData.leaderUnit;
					}
					
					controller.collider.enabled = false;
					controller.Init();
					gameObject.SetActive(true);
				}
			}
		}
	}
	
	private void CreateInfo(UnitBaseController c)
	{
		if(c != null){									
			if(isShowTexture)
			{
				c.PartyModel = UserData.leaderUnit;
			}
			c.collider.enabled = false;
			c.Init();
			gameObject.SetActive(true);
		}
	}
	
	public void ShowTexture(float panelY)
	{
		// 525 is added for the panel's top edge. For example, a row at y = -600 gives -75; with
		// panelY = 0 that is below zero, so the row counts as off screen and is skipped.
		var globalPos = transform.localPosition.y + 525.0f; //panel上端の分プラス
		
		if(globalPos - panelY < 0){
			//スクリーン外。表示しない
			return;
		}
		
		TextureModel texture = null;
		if(UserData)
		{
			texture = TextureListModel.GetTextureModel("unit/icon", UserData.leaderUnit.unitDataId + ".png");
		}
		var unit = transform.FindChild("Unit/UnitBase(Clone)");
		// The texture is only assigned while UnitTexture is still empty, so repeated calls load it
		// once.
		if(texture != null && unit.GetComponent<UnitBaseController>().UnitTexture.mainTexture == null)
			unit.GetComponent<UnitBaseController>().UnitTexture.mainTexture = texture.Texture;
	}
	
	public void OnBattleStartClicked()
	{
		if(onBattleStartCb != null)
			onBattleStartCb(gameObject);
	}
				
	private void OnFriendListInfoClicked()
	{
		// Opens the party detail page for this opponent's uid, returning to
		// PvpMainPageController.returnPage.
		PvpPartyDetailPagePretask pre = new PvpPartyDetailPagePretask(0, PvpMainPageController.returnPage, 1, UserData.userData.uid);
		pre.SetUnloadTextureAll( false, false );
		Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pre );
	}
}
