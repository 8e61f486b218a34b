/*
 * Pairs a chat message's text with a DateTime value and has no behavior of its own.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using Time = UnityEngine.Time;

public class ChatHistory
{
    public string Message;
    public DateTime Time;
}
