/*
 * On Awake, styles the UILabel on this object with the battle UI's cut-in font and this
 * component's effect, pivot and size values. Subtitles are also shrunk uniformly by subScale.
 * Nothing changes if there is no label or no BattleUI in the scene.
 */
using UnityEngine;

public class CutinFontInitializer : MonoBehaviour
{
    public int height;
    public int width;
    public bool isSubtitle;
    public UIWidget.Pivot povit;
    public UILabel.Effect effectStyle;
    public Color effectColor;
    public Vector2 effectDistance;

	public float subScale = 0.8f;
	
    private UILabel label;

    void Awake()
    {
        Init();
    }

    public void Init( )
    {
        label = GetComponent<UILabel>();
        if (label != null)
        {
            // FindObjectOfType returns only an active BattleUI, so calling Init again later
            // restyles the label once one exists.
            var battle = FindObjectOfType<BattleUI>();
            if (battle != null)
            {
                label.font = battle.cutinFont;
                label.effectStyle = effectStyle;
                label.effectColor = effectColor;
                label.effectDistance = effectDistance;
                label.pivot = povit;
                label.height = height;
                label.width = width;

                if (isSubtitle)
                {
                    transform.localScale = new Vector3(subScale, subScale, subScale);
                }
            }
        }
    }
}
