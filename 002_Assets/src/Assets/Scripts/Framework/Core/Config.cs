// Layer numbers; Default, 2dPOPUP, Unit and Nothing are the named Unity layers.
public static class Config
{
	public const int LAYER_DEFAULT = 0;
	public const int LAYER_2DPOPUP = 8;
	public const int LAYER_UNIT = 9;
	public const int LAYER_NONE = 10;
	public const int LAYER_2DGUI = 12;
	public const int LAYER_2DCOMMON = 13;
	public const int LAYER_FOOTERMENU = 14;
	public const int LAYER_FRONT2D = 15;
	public const int LAYER_FRONT3D = 16;
	public const int LAYER_TUTORIAL = 17;
	public const int LAYER_FRONTEFFECT = 18;
}
