/*
 * Reads the stored dialogue lines (SerifListModel) and requests every background, character, item
 * image and sound they name, grouped by category folder or bundle category. Names are turned into
 * file names with the right extension and deduplicated per list before being handed to the base
 * task's texture and asset bundle loaders. Subclasses can override Init to load only a range of
 * lines, and can keep the previous page's textures by clearing unloadPreviousTextures before
 * start.
 */
using System;
using System.Collections.Generic;

//会話画面用プレタスク: DataBase のセリフ一覧が使う画像と音を読み込む
public class ConversationPagePretask : ConnectionTask
{
	/// <summary>
	/// Passed to SetUnloadTextureAll on every start; subclasses set it to false to keep the
	/// previous page's textures.
	/// </summary>
	protected bool unloadPreviousTextures = true;

	public override void OnStartConnection()
	{
		SetUnloadTextureAll(unloadPreviousTextures);
		Init();
	}

	protected virtual void Init()
	{
		// With no dialogue model or no line array, nothing is requested.
		SerifListModel model = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
		if (model != null && model.serifList != null)
		{
			// The whole array is loaded; an empty array gives a range of 0 to -1, so the loop does
			// not run and all nine lists are sent empty.
			addTextures(model, 0, model.serifList.Length - 1);
		}
	}

	protected void addTextures(SerifListModel list, int from, int to)
	{
		List<string> background = new List<string>(), full = new List<string>(), face = new List<string>(),
			materia = new List<string>(), evolution = new List<string>(), pentagram = new List<string>(),
			bgm = new List<string>(), voice = new List<string>(), se = new List<string>();
		for (int i = Math.Max(from, 0); i <= to && i < list.serifList.Length; i++)
		{
			SerifDetailModel s = list.serifList[i];
			add(background, s.backgroundImg, ".jpg");
			foreach (string[] chara in new string[][] {
				new string[] { s.charaLeftImg, s.charaLeftFaceImg }, new string[] { s.charaLeftBehindImg, s.charaLeftBehindFaceImg },
				new string[] { s.charaMiddleImg, s.charaMiddleFaceImg }, new string[] { s.charaRightImg, s.charaRightFaceImg },
				new string[] { s.charaRightBehindImg, s.charaRightBehindFaceImg } })
			{
				string img = chara[0];
				if (string.IsNullOrEmpty(img))
				{
					continue;
				}
				// Text after the first underscore is the item's file name, e.g. "materia_123"
				// gives "123.jpg" in item/material; with no underscore IndexOf returns -1, so the
				// whole string is kept.
				string name = img.Substring(img.IndexOf("_") + 1);
				if (img.StartsWith("materia_"))
				{
					add(materia, name, ".jpg");
				}
				else if (img.StartsWith("evolutionmaterial_"))
				{
					add(evolution, name, ".jpg");
				}
				else if (img.StartsWith("pentagram_"))
				{
					add(pentagram, name, ".png");
				}
				else
				{
					// Only ordinary character images have a face image; item images in a character
					// slot ignore the face entry.
					add(full, img, ".png");
					add(face, chara[1], ".png");
				}
			}
			add(bgm, s.bgm, "");
			add(voice, s.voice, "");
			add(se, s.se, "");
		}
		AddTextureList("background", background);
		AddTextureList("unit/full", full);
		AddTextureList("unit/face", face);
		AddTextureList("item/material", materia);
		AddTextureList("item/evolution/material", evolution);
		AddTextureList("item/pentagram", pentagram);
		AddAssetbundleList("bgm", bgm);
		AddAssetbundleList("story_voice", voice);
		AddAssetbundleList("story_se", se);
	}

	private static void add(List<string> list, string name, string extension)
	{
		// The duplicate check compares the name with its extension, matching what is stored.
		if (!string.IsNullOrEmpty(name) && !list.Contains(name + extension))
		{
			list.Add(name + extension);
		}
	}
}
