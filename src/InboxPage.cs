/*
 * Keeps the inherited friends list in step with friend updates: OnReceiveIMFriend stores the
 * newest list and sets a flag, and Update, after the base update, adds friends that have messages
 * and aren't blocked, removes those with no messages or blocked, and sets update when anything
 * changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InboxPage : InboxHandler
{
    private bool updateFriends;
    List<IMResponeFriend> iMFriends;

    void Start()
    {
        base.Start();
    }

    void OnEnable()
    {
        base.OnEnable();
    }

    void OnDisable()
    {
        base.OnDisable();
    }

    void Update()
    {
        // parent update
        base.Update();
        // local
        if (updateFriends)
        {
            updateFriends = false;
            if (iMFriends == null)
                throw new System.ArgumentNullException();
            // add friends
            var usersWithMsgs = iMFriends.FindAll(x => InboxManager.instance.GetUserMessages(x.friendID).Count > 0 && !x.isBlocked);
            bool changed = false;
            foreach (var frnd in usersWithMsgs)
            {
                if (!friends.Exists(x => x.friendID.Equals(frnd.friendID)))
                {
                    friends.Add(frnd);
                    changed = true;
                }
            }
            // remove friends
            List<IMResponeFriend> todelete = new List<IMResponeFriend>();
            // Removal checks the objects already held in friends, not those in the incoming list.
            foreach (var frnd in friends)
            {
                if (InboxManager.instance.GetUserMessages(frnd.friendID).Count == 0 || frnd.isBlocked)
                {
                    todelete.Add(frnd);
                }
            }
            foreach (var frnd in todelete)
            {
                friends.Remove(frnd);
                changed = true;
            }
            // Assigned rather than OR-ed, so a pass with no change sets update to false.
            update = changed;
        }
    }

    public override void OnReceiveIMFriend(List<IMResponeFriend> f)
    {
        iMFriends = f;
        updateFriends = true;
    }
}
