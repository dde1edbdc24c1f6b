/*
 * Issues no requests and only turns off unloading of all textures before the materia enhancement
 * page opens.
 */
using UnityEngine;
/// <summary>
/// 魔法石錬成ページのプリタスク
/// </summary>
public class MateriaEnhancementPagePretask : ConnectionTask
{
	public MateriaEnhancementPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		SetUnloadTextureAll(false);
	}
}
