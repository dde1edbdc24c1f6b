//チュートリアルオープニング画面用プレタスク
public class TutorialOpeningPagePretask : ConnectionTask
{
	/// <summary>
	/// Its constructor and start step are empty, so this task queues no requests or assets.
	/// </summary>
	public TutorialOpeningPagePretask()
	{
	}
	
	public override void OnStartConnection()
	{
	}
}
