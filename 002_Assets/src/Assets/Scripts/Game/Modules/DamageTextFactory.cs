/*
 * Pools a fixed set of 20 damage text entries shared by DamageText components. Start builds each
 * entry's hidden root, label and sprite once. GetEntry hands out a free entry or, when none is
 * free, reclaims the oldest one in use. StashEntry returns an entry to the factory and hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageTextFactory : MonoBehaviour
{
    const int EntryCount = 20;

    public UIFont font;
    public Color color;
    public UIAtlas atlas;
    public UILabel.Effect effect;
    public float baseScale;
    public Vector3 positionRandomRange;

    /// <summary>
    /// With these defaults, text rises 40 units over 3 seconds, fades out between 1 and 3 seconds,
    /// and grows to full size in 0.25 seconds.
    /// </summary>
    public AnimationCurve offsetCurve = new AnimationCurve(new Keyframe[]
    {
		new Keyframe(0f,0f),
		new Keyframe(3f,40f)
    });
    public float alphaReduction = 0.2f;

    public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe[]
    {
		new Keyframe(1f,1f),
		new Keyframe(3f,0f)
    });

    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe[]
    {
		new Keyframe(0f,0f),
		new Keyframe(0.25f,1f)
    });

    /// <summary>
    /// Holds entries in use in checkout order, since GetEntry only appends, so First is the oldest.
    /// </summary>
    LinkedList<DamageTextEntry> _usedList = new LinkedList<DamageTextEntry>();
    List<DamageTextEntry> _unusedList = new List<DamageTextEntry>();

    void Start()
    {
        for (int i = 0; i < EntryCount; i++)
        {
            DamageTextEntry ent = new DamageTextEntry();
            ent.time = Time.realtimeSinceStartup;
            ent.root = GameObjectUtility.AddChild(i.ToString(), gameObject);
            ent.root.layer = Config.LAYER_FRONT3D;
            ent.invisibleRoot = ent.root.AddComponent<InvisibleUIWidget>();
            ent.invisibleRoot.invisibleScale = 0.000001f;

            ent.label = NGUITools.AddWidget<UILabel>(ent.root);
            ent.label.name = "Label";
            ent.label.effectStyle = effect;
            ent.label.font = font;
            ent.label.text = "0";
            ent.sprite = NGUITools.AddWidget<UISprite>(ent.root);
            ent.invisibleSprite = ent.sprite.gameObject.AddComponent<InvisibleUIWidget>();
            ent.sprite.name = "Sprite";
            ent.sprite.atlas = atlas;
            ent.sprite.spriteName = "miss";
            ent.position = Vector3.zero;
            ent.alphaScale = 1f;

            _unusedList.Add(ent);
        }
    }

    /// <summary>
    /// Needs Start to have filled the pool first. Reclaiming tells the old owner to forget the
    /// entry, and each checkout resets its timing, offset and dimming.
    /// </summary>
    public DamageTextEntry GetEntry()
    {
        DamageTextEntry ent = null;
        if (_unusedList.Count > 0)
        {
            ent = _unusedList[_unusedList.Count - 1];
            _unusedList.RemoveAt(_unusedList.Count - 1);
        }
        else
        {
            ent = _usedList.First.Value;
            _usedList.RemoveFirst();
            ent.owner.OnRecycleEntry(ent);
        }
        ent.time = Time.realtimeSinceStartup;
        ent.invisibleRoot.Visible();
        ent.offset = 0;
        ent.alphaScale = 1f;
        _usedList.AddLast(ent);

        return ent;
    }

    public void StashEntry(DamageTextEntry ent)
    {
        _usedList.Remove(ent);
        _unusedList.Add(ent);
        ent.invisibleRoot.Invisible();
        // Reparenting the entry back to the factory keeps it out of the DamageText's hierarchy
        // while it is idle.
        ent.root.transform.parent = transform;
        ent.parent = null;
        ent.owner = null;
    }
}
