/*
 * Shows floating numbers or text over a unit, using pooled entries from the context's
 * DamageTextFactory. Add takes an entry, lays out its label and optional icon, and keeps the list
 * sorted by when each entry starts moving. Update animates every entry from the factory's curves,
 * returns finished ones to the pool and stacks the rest upward so they do not overlap. The factory
 * may take an entry back early through OnRecycleEntry when its pool runs dry.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageText : BattleBehaviour
{
    private DamageTextFactory _factory;
    private List<DamageTextEntry> _list = new List<DamageTextEntry>();

    /// <summary>
    /// Orders entries by movementStart ascending, which the stacking pass in Update relies on.
    /// </summary>
    private static int Comparison(DamageTextEntry a, DamageTextEntry b)
    {
        if (a.movementStart < b.movementStart)
        {
            return -1;
        }
        else if (a.movementStart > b.movementStart)
        {
            return 1;
        }
        return 0;
    }

    protected override void OnInit()
    {
        _factory = context.damageTextFactory;
    }

	/// 今見えているダメージ表示があるかどうか
	public bool isVisible { get{ return (_list.Count != 0); } }

    /// <summary>
    /// Ints and floats are shown as signed whole numbers; any other object shows its ToString text.
    /// </summary>
    public void Add(object obj, Color c, string spriteName, float stayDuration, float textScale)
    {
        if (!enabled) return;

        float now = Time.realtimeSinceStartup;
        bool isValue = false;
        float val = 0f;
        if (obj is float)
        {
            isValue = true;
            val = (float)obj;
        }
        else if (obj is int)
        {
            isValue = true;
            val = (int)obj;
        }

        // Older entries are dimmed to a fixed alphaReduction rather than multiplied by it, so
        // repeated hits do not fade them further.
        for (int i = 0, max = _list.Count; i < max; ++i)
        {
            _list[i].alphaScale = _factory.alphaReduction;
        }

        DamageTextEntry entry = _factory.GetEntry();
        _list.Add(entry);

        Vector3 pos = Vector3.zero;
        if (_list.Count > 0)
        {
            pos = new Vector3(
                        Random.Range(-_factory.positionRandomRange.x, _factory.positionRandomRange.x),
                        Random.Range(-_factory.positionRandomRange.y, _factory.positionRandomRange.y),
                        Random.Range(-_factory.positionRandomRange.z, _factory.positionRandomRange.z));
        }

        entry.root.transform.parent = transform;
        entry.root.transform.localRotation = Quaternion.identity;

        entry.parent = transform;
        entry.owner = this;
        entry.position = pos;
        entry.stay = stayDuration;
        entry.label.color = c;
        entry.textScale = textScale;

        entry.val = val;

        UISpriteData spriteData = null;
        if (!string.IsNullOrEmpty(spriteName))
        {
            spriteData = _factory.atlas.GetSprite(spriteName);
        }

        if (spriteData != null)
        {
            entry.sprite.width = spriteData.width * 2;
            entry.sprite.height = spriteData.height * 2;
            entry.sprite.spriteName = spriteName;
            // The label and the doubled-size sprite are centred as one row, sprite on the left.
            // Label width 40 and sprite width 20 give halfWidth 30, label x 10 and sprite x -20,
            // so the row spans -30 to 30.
            float halfWidth = (entry.label.width + entry.sprite.width) / 2f;
            entry.label.cachedTransform.localPosition = new Vector3(halfWidth - (float)entry.label.width / 2f, 0f, 0f);
            entry.sprite.cachedTransform.localPosition = new Vector3(-(halfWidth - (float)entry.sprite.width / 2f), 0f, 0f);

            entry.invisibleSprite.Visible();
        }
        else
        {
            entry.label.cachedTransform.localPosition = Vector3.zero;
            entry.invisibleSprite.Invisible();
        }

        if (isValue)
        {
            // Zero and positive values get a plus sign; for example 4.2 shows +4 and -12.6 shows
            // -13.
            entry.label.text = (val < 0f) ? Mathf.RoundToInt(entry.val).ToString() : "+" + Mathf.RoundToInt(entry.val);
        }
        else
        {
            entry.label.text = obj.ToString();
        }
        // Entries with different stay durations can start moving out of insertion order, hence the
        // re-sort.
        _list.Sort(Comparison);
    }

    public void DeleteAllEntry()
    {
        int i = _list.Count;
        while (i > 0)
        {
            Delete(_list[--i]);
        }
    }

    private void Update()
    {
        // Cancels parent mirroring and roll so the text is not flipped and stays level.
        if (transform.lossyScale.x < 0)
        {
            var scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }

        var rotation = transform.rotation.eulerAngles;
        rotation.z = 0;
        transform.rotation = Quaternion.Euler(rotation);

        float now = Time.realtimeSinceStartup;
        Keyframe[] offset_keys = _factory.offsetCurve.keys;
        Keyframe[] alpha_keys = _factory.alphaCurve.keys;
        Keyframe[] scale_keys = _factory.scaleCurve.keys;
        float offset_end = offset_keys[offset_keys.Length - 1].time;
        float alpha_end = alpha_keys[alpha_keys.Length - 1].time;
        float scale_end = scale_keys[scale_keys.Length - 1].time;
        float maxTime = Mathf.Max(scale_end, Mathf.Max(offset_end, alpha_end));

        // Walking backwards lets Delete remove the current entry without skipping the next one.
        int i = _list.Count;
        while (i > 0)
        {
            DamageTextEntry entry = _list[--i];
            // Offset and alpha are timed from the end of the stay, while scale is timed from
            // checkout. The text therefore pops in at once, holds, then rises and fades.
            float movePassedTime = now - entry.movementStart;

            entry.offset = _factory.offsetCurve.Evaluate(movePassedTime);
            float alpha = _factory.alphaCurve.Evaluate(movePassedTime);
            entry.label.alpha = Mathf.Max(0.002f, alpha * entry.alphaScale);
            entry.sprite.alpha = Mathf.Max(0.002f, alpha * entry.alphaScale);

            float scale = _factory.scaleCurve.Evaluate(now - entry.time) * _factory.baseScale * entry.textScale;
            var scaleVec = scale * Vector3.one;
            if (entry.root.transform.parent.lossyScale.x < 0f)
            {
                scaleVec.x *= -1f;
            }
            entry.root.transform.localScale = scaleVec;

            // With the default curves maxTime is 3, so an entry lives for its stay plus 3 seconds.
            if (movePassedTime > maxTime)
            {
                Delete(entry);
            }
        }

        // Stacks from the latest-moving entry down: each older entry sits at least one rounded
        // text height above the one before it. For example, a newest entry at offset 0 with height
        // 10 pushes an older entry with offset 5 up to 10.
        float offset = 0;
        int j = _list.Count;
        while (j > 0)
        {
            DamageTextEntry entry = _list[--j];
            offset = Mathf.Max(offset, entry.offset);
            entry.root.transform.localPosition = new Vector3(entry.position.x, entry.position.y + offset, entry.position.z);
            offset += Mathf.Round(entry.root.transform.localScale.y);
        }
    }

    private void Delete(DamageTextEntry ent)
    {
        _factory.StashEntry(ent);
        _list.Remove(ent);
    }

    /// <summary>
    /// The factory calls this when it reclaims the entry for reuse; the factory already holds it
    /// again, so it is only dropped from this list.
    /// </summary>
    public void OnRecycleEntry(DamageTextEntry ent)
    {
        _list.Remove(ent);
        ent.owner = null;
    }
}
