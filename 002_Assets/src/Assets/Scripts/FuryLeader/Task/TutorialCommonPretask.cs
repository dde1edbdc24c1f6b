/*
 * Preloads a guide character's full-body image for tutorial pages. Each constructor chooses the
 * image list from a step number or a name and sets whether the previous page's resources are
 * unloaded. Unmatched steps or names leave the list empty.
 */
using System.Collections.Generic;

/// <summary>
/// チュートリアル用ページ(オーバーレイ・名前入力・ユニット説明)のプリタスク: 案内キャラの立ち絵を読み込む
/// </summary>
public class TutorialCommonPretask : ConnectionTask
{
	private List<string> unitImages = new List<string>();

	/// <summary>オーバーレイ(前のページの上に重ねるので前のリソースは残す)</summary>
	public TutorialCommonPretask()
	{
		useUnload = false;
	}

	/// <summary>チュートリアルのステップ用(4: 主人公の名前入力)</summary>
	public TutorialCommonPretask(int step)
	{
		// Only step 4 adds an image. This constructor keeps the default useUnload, while the other
		// two turn unloading off.
		if (step == 4)
		{
			unitImages.Add("50001.png");
		}
	}

	/// <summary>名前付きの説明用("first_unit": はじめてのユニット詳細)</summary>
	public TutorialCommonPretask(string name)
	{
		useUnload = false;
		if (name == "first_unit")
		{
			unitImages.Add("0781.png");
		}
	}

	public override void OnStartConnection()
	{
		AddTextureList("unit/full", unitImages);
	}
}
