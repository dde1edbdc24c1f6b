/*
 * Prepares the party edit page by choosing its requests from the caller's from code.
 * OnStartConnection branches on from to fetch parties, the user or the edited unit's model, and it
 * sets PartyRuntimeModel.ShowPartner. Afterwards it may request full data for the selected unit,
 * and it loads the unit list when none is cached or the list is flagged stale. The callbacks turn
 * party units and unit list entries into model bundle names and .png icon names.
 * onReceiveEntireUnitInfo stores the fetched unit on PartyEditRuntimeModel.
 */
using UnityEngine;
using System.Collections.Generic;
using MessagePack;

//. パーティ編成ページ用プリタスク
//.
//. 編成メニューページ、サポート変更ページ、編成ページ、カード変更ページ、カードないページ、尻尾変更ページへ遷移する時に使用される
//. 
//. [ExecutionOrder]
//. 
//. 1. パーティ情報を取得
public class PartyEditPagePretask : ConnectionTask {
	//. 遷移元
	private int from;
	//. パーティ編成ページ用プリタスク
	public PartyEditPagePretask(int from) {
		this.from = from;
	}

	public override void OnStartConnection() {		
		// Values 0 to 5 each pick a branch. Any other value only clears UnitSelectedModel before
		// the shared steps below.
		switch (from){
			//学園天国編成メニューページへ遷移時
			case 0:
			// Case 0 uses the tutorial party request, and besides the bundles that the callback
			// collects it always adds one fixed character bundle.
			GetData<TutorialGetPartiesRequest, PartyModel[]> (onReceivePartiesInfo);
			
			PartyRuntimeModel.Get().ShowPartner = false;
			
			List<string> tutorialAbList = new List<string>();
			tutorialAbList.Add("0791_Gunner_Ven");
			AddAssetbundleList ("lightcharacter", tutorialAbList, true);
			break;
			
			//編成メニューページへ遷移時
			case 1:
				Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(null);
				GetData<PartyGetPartiesRequest, PartyModel[]>(onReceivePartiesInfo);
				//サポートユニット非表示
				PartyRuntimeModel.Get().ShowPartner = false;
				
			break;
			
			//カード変更から編成ページへ遷移時
			case 2:
			
				// Case 2 loads only the edited unit's model when UnitModel is set, and otherwise
				// falls back to the full party request. Nothing in this case runs when no
				// PartyEditRuntimeModel is stored.
				PartyEditRuntimeModel model;
				model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
				if (model != null){
					if (model.UnitModel != null){
						
						List<string> abList = new List<string>();
						// A unitMstId of 0 leaves abList empty, and the empty list is still passed
						// on.
						if (model.UnitModel.unitMstId > 0){
							abList.Add(model.UnitModel.unitMst.assetName);
						}
					
						AddAssetbundleList("lightcharacter", abList, true, false);
						
					}else{
						GetData<PartyGetPartiesRequest, PartyModel[]>(onReceivePartiesInfo);
					}
				
					GetData<UserRequest, UserDataModel>(null, true);
				}
				break;
			
			//カード強化から編成ページへ遷移時
			case 3:
				// Case 3 loads the edited unit's model and requests the user with false, where
				// case 2 passes true.
				model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
				List<string> abList2 = new List<string>();
				if (model.UnitModel.unitMstId > 0){
					abList2.Add(model.UnitModel.unitMst.assetName);
				}
				AddAssetbundleList("lightcharacter", abList2, true);
			
				GetData<UserRequest, UserDataModel>(null, false);
				break;
			
			//カード変更ページから遷移時
			case 4:
				GetData<PartyGetPartiesRequest, PartyModel[]>(onReceivePartiesInfo);
				break;
			
			//カードないページから遷移時
			case 5:
				break;
			default:
				Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(null);
				break;
		}
		
		// This runs after the switch, so a partner UnitDataId above 0 turns ShowPartner back on
		// even when case 0 or 1 has just turned it off.
		PartyRuntimeModel partyRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
		if (partyRuntimeModel && partyRuntimeModel.UnitDataId > 0){
			PartyRuntimeModel.Get().ShowPartner = true;
		}
			
			//しっぽ変更から編成ページへ遷移したときだけ
			if (PartyEditPageController.InChangeUnit != null){
				
				// Full unit data is requested only for a selected unit with a positive unitDataId,
				// and the reply replaces PartyEditRuntimeModel.UnitModel.
				UnitSelectedModel selectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
				if (selectedModel != null && selectedModel.unitModel != null && selectedModel.unitModel.unitDataId > 0){
				
				GetDataFromServer<UnitGetEntireUnitRequest, UnitSimpleModel>(onReceiveEntireUnitInfo).SetUnitDataId(selectedModel.unitModel.unitDataId);
				}
			}
		
		SetUnloadAssetBundleAll(false);
		SetUnloadTextureAll(false, false);
		//ユニットリストModelの取得
		if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() == null
			|| Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi) {
			// The list is fetched when it is absent or when needGetApi is set.
			// onReceiveUnitListInfo clears that flag, so later visits reuse the cached list until
			// the flag is set again.
			GetData<UnitGetUnitListRequest, UnitListModel>(onReceiveUnitListInfo);
		}
		
	}
	
	//パーティ情報を取得
	private void onReceivePartiesInfo(PartyModel[] model){
		// Slots with unitDataId 0 add neither a bundle nor an icon, and repeated names are not
		// removed.
		List<string> abList = new List<string>();
		List<string> texList = new List<string>();
		foreach (PartyModel pModel in model){
			if (pModel.partyUnit == null){
				continue;
			}
			foreach (PartyUnitModel puModel in pModel.partyUnit){
				if (puModel.unitDataId == 0){
					continue;
				}
				abList.Add(puModel.assetName);
				texList.Add(puModel.img + ".png");
			}
		}
		AddAssetbundleList("lightcharacter", abList, true);
		AddTextureList("unit/icon", texList, false);
	}
	
	//Entire情報を取得
	private void onReceiveEntireUnitInfo(UnitSimpleModel model){
		// If no PartyEditRuntimeModel is stored, the fetched unit is dropped.
		PartyEditRuntimeModel partyEditModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		if (partyEditModel != null){
			partyEditModel.UnitModel = model;
		}
	}
	
	
	private void onReceiveUnitListInfo(UnitListModel model) {
		model.needGetApi = false;
		List<string> abList = new List<string>();
		int UnitCount = model.unitList.Length;
		for(int i=0; i<UnitCount; i++){
			// Every entry contributes its master image as an icon, so img "a" gives "a.png".
			abList.Add(model.unitList[i].unitMst.img + ".png");
		}
		AddTextureList("unit/icon", abList, false);
	}
}
