/*
 * Shows either the leader skill or the friend skill in one shared pair of labels. Each property
 * setter stores its string or the mode and then calls Refresh, so the labels follow the latest
 * values whatever order the setters run in. leaderState starts true, so the leader strings show
 * first. EnableSkillGroupClick turns taps on the two toggles on or off. SetAlphaAnimation fades
 * the frame and, when the fade ends, notifies every object from here up to the root.
 */
using UnityEngine;

// The leader / friend skill popup of the party pages: two toggles choose which skill's
// title and statement the labels show.
public class PartySkillGroup : MonoBehaviour
{
    public GameObject Frame;
    public GameObject CloseButton;
    public UIToggle LeaderSkill;
    public UIToggle FriendSkill;
    public UISprite LeaderSkillSprite;
    public UISprite FriendSkillSprite;
    public UILabel SkillTitleLabel;
    public UILabel SkillStatementLabel;
    public int CachedPageSettings;

    private bool leaderState = true;
    private string leaderSkillTitle = string.Empty;
    private string leaderSkillStatement = string.Empty;
    private string friendSkillTitle = string.Empty;
    private string friendSkillStatement = string.Empty;

    public bool LeaderState
    {
        get { return leaderState; }
        set { leaderState = value; Refresh(); }
    }

    public string LeaderSkillTitleString
    {
        get { return leaderSkillTitle; }
        set { leaderSkillTitle = value; Refresh(); }
    }

    public string LeaderSkillStatementString
    {
        get { return leaderSkillStatement; }
        set { leaderSkillStatement = value; Refresh(); }
    }

    public string FriendSkillTitleString
    {
        get { return friendSkillTitle; }
        set { friendSkillTitle = value; Refresh(); }
    }

    public string FriendSkillStatementString
    {
        get { return friendSkillStatement; }
        set { friendSkillStatement = value; Refresh(); }
    }

    public void EnableSkillGroupClick(bool enable)
    {
        LeaderSkill.collider.enabled = enable;
        // The friend toggle stays untappable while its object is inactive, even when enable is
        // true.
        FriendSkill.collider.enabled = enable && FriendSkill.gameObject.activeSelf;
    }

    // Fades the frame in or out, then tells the page (an ancestor) with OnSetAlphaAnimationFinished.
    public void SetAlphaAnimation(bool show)
    {
        TweenAlpha tween = TweenAlpha.Begin(Frame, 0.3f, show ? 1f : 0f);
        // The final true makes the callback one-shot, so repeated fades don't pile up
        // notifications on the same tween.
        EventDelegate.Add(tween.onFinished, () =>
        {
            // Walks from this object through each parent, so the page receives the message
            // whatever its depth; DontRequireReceiver keeps objects without the handler from
            // raising errors.
            for (Transform t = transform; t != null; t = t.parent)
            {
                t.gameObject.SendMessage("OnSetAlphaAnimationFinished", null, SendMessageOptions.DontRequireReceiver);
            }
        }, true);
    }

    private void Refresh()
    {
        SkillTitleLabel.text = leaderState ? leaderSkillTitle : friendSkillTitle;
        SkillStatementLabel.text = leaderState ? leaderSkillStatement : friendSkillStatement;
    }
}
