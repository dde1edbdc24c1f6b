/// <summary>
/// メンテナンスページのプリタスク
/// </summary>
public class MaintenancePagePretask : ConnectionTask
{
	public MaintenancePagePretask()
	{
	}
	/// <summary>
	/// Reserves the maintenance atlas and four background images; this task makes no server
	/// request.
	/// </summary>
	public override void OnStartConnection()
	{
		TextureListModel.ReserveLoad("atlas", "maintenance_page.png");
		TextureListModel.ReserveLoad("bg/maintenance", "bg_chijou.jpg");
		TextureListModel.ReserveLoad("bg/maintenance", "bg_mei.jpg");
		TextureListModel.ReserveLoad("bg/maintenance", "bg_seirei.jpg");
		TextureListModel.ReserveLoad("bg/maintenance", "bg_tenjyo.jpg");
		MaintenanceModel model = Singleton<DataBase>.Instance.GetModel<MaintenanceModel>();
	}
}
