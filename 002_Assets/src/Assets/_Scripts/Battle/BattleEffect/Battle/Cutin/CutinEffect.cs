/*
 * Holds the sprite and label references for a skill cut-in, plus a height setting.
 */
using UnityEngine;

public class CutinEffect : MonoBehaviour
{
    public SpriteRenderer cutinImage;
    public SpriteRenderer skillName;

    public UILabel skillLabel;
    public UILabel skillSubLabel;
    public int NoSubHeight = 30;
}
