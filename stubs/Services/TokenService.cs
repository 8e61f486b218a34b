// Stand-in for the game server's session-token service (the server can't be had here): hands out a fresh
// session token and reports what the player has paid for, which here is nothing.
using UnityEngine;

public class TokenReply
{
	public string Token;
	public bool Vip;
	public bool SandKing;
	public bool Beast;
	public bool ClubCar;
	public string Error;
}

public static class InAppRecieptManager
{
	// A test may put the next answer here; it is used once. Otherwise the answer is a new token, unpaid.
	public static TokenReply NextReply;

	// Answers at once with receiver.SendMessage(method, reply).
	public static void GiveMeToken (GameObject receiver, string method)
	{
		TokenReply reply = NextReply;
		NextReply = null;
		if (reply == null)
			reply = new TokenReply { Token = System.Guid.NewGuid ().ToString ("N") };
		receiver.SendMessage (method, reply);
	}
}
