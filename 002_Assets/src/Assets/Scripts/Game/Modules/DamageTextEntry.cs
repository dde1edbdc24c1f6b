/*
 * Holds one pooled damage text's widgets and timing. movementStart is when its rise and fade
 * begin: its checkout time plus the stay duration.
 */
using UnityEngine;

public class DamageTextEntry
{
    public float time;
    public float stay = 0f;
    public float alphaScale = 1f;
    public float textScale = 1f;

    public Vector3 position = Vector3.zero;
    public float offset;
    public float val;
    public InvisibleUIWidget invisibleRoot;
    public Transform parent;
    public GameObject root;
    public UILabel label;
    public InvisibleUIWidget invisibleSprite;
    public UISprite sprite;
    public DamageText owner;

    public float movementStart
    {
        get { return time + stay; }
    }
}
