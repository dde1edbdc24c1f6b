// Volumes, 0..1.
public struct SoundVolume
{
	/// <summary>
	/// BGM is multiplied by the fade level; SE and VOICE scale each clip as it is played.
	/// </summary>
	public float BGM;
	public float SE;
	public float VOICE;
}
