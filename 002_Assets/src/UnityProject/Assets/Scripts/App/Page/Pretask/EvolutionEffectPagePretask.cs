using UnityEngine;

public class EvolutionEffectPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EvolutionEffectPagePretask"/> class.
	/// </summary>
	public EvolutionEffectPagePretask()
	{

	}

	override public void OnStartConnection()
	{
	}
}
