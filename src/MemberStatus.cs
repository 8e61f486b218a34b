using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Online state of a chat member; message holds a room name when status is Playing.
/// </summary>
public class MemberStatus
{
    public int status;
    public object message;
}
