/// <summary>
/// ユニットソートページ(フレンド一覧・検索結果から開く)用プレタスク: ページのアトラスを取得する
/// </summary>
public class UnitSortPageAtlasDLPrerask : ConnectionTask
{
	/// <summary>
	/// No setup is needed; the work happens when the task starts.
	/// </summary>
	public UnitSortPageAtlasDLPrerask()
	{
	}

	public override void OnStartConnection()
	{
		// Only queues the sort page's atlas image; no server request is made.
		TextureListModel.ReserveLoad("atlas", "unit_sort.png");
	}
}
