/*
 * Holds three friend arrays and a request count, and gives a filtered view of friendList only.
 * FriendListVisibleLength and GetVisibleItem both use IsVisible, so visible indices 0 to
 * FriendListVisibleLength-1 map to entries in the same order.
 */
using System;
using UnityEngine;

[Serializable]
public class FriendListModel : ScriptableObject
{
    public FriendDataModel[] friendList;
    public FriendDataModel[] applyFriendList;
    public FriendDataModel[] applyingFriendList;
    public int friendApplyCount;

    // Friends the list shows: real users, not disabled, passing the leader unit filter.
    public int FriendListVisibleLength
    {
        get
        {
            int n = 0;
            if (friendList != null)
            {
                foreach (FriendDataModel f in friendList)
                {
                    if (IsVisible(f))
                    {
                        n++;
                    }
                }
            }
            return n;
        }
    }

    /// <summary>
    /// Walks friendList in order and counts index down only on visible entries, because &amp;&amp;
    /// skips the post-decrement when IsVisible fails. With visibility [yes, no, yes] and index 1,
    /// the first entry drops index to 0, the second is passed over, and the third is returned. A
    /// negative or too-large index gives null.
    /// </summary>
    public FriendDataModel GetVisibleItem(int index)
    {
        if (friendList != null && index >= 0)
        {
            foreach (FriendDataModel f in friendList)
            {
                if (IsVisible(f) && index-- == 0)
                {
                    return f;
                }
            }
        }
        return null;
    }

    private static bool IsVisible(FriendDataModel f)
    {
        return f.userData.uid != 0 && !f.isDisable && f.leaderUnitData.isVisible;
    }
}
