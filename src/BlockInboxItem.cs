/*
 * An inbox entry whose delete action asks InboxManager to unblock the stored friend by ID; the
 * lifecycle hooks only forward to InboxItem.
 */
using UnityEngine;
using System;

public class BlockInboxItem : InboxItem
{
    void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        base.OnEnable();
    }

    void OnDisable()
    {
        base.OnDisable();
    }

    public override void SetupOverride()
    {
        
    }

    void OnDelete()
    {
        // Throws when no friend is assigned.
        if (friend == null)
            throw new System.ArgumentNullException();
        Debug.Log("OnDelete : " + friend.name);
		InboxManager.instance.UnBlockFriend(friend.friendID);
    }
}
