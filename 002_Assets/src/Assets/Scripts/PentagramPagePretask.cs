using UnityEngine;
using UnitTeamModel = PentagramInfoModel.UnitTeamModel;

//. ペンタグラムページ用プリタスク
//.
//. [ExecutionOrder]
//. 
//. 1. ペンタグラムトップ情報を取得
//. 2. ユーザーデータ情報を取得
public class PentagramPagePretask : ConnectionTask {
	
	//. ペンタグラムページ用プリタスク
	public PentagramPagePretask() {}

	//. ペンタグラムトップ情報取得処理を実行
	public override void OnStartConnection() {
		//. 旧データの削除
		Singleton<DataBase>.Instance.DeleteModel<PentagramTopModel>();

		//. トップ情報
		GetData<PentagramTopRequest, PentagramTopModel>();
		

		//. ユーザーデータ
		GetData<UserRequest, UserDataModel>();
	}
}
