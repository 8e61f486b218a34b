// Stand-in for the NGUI UI kit's UILabel (the kit can't be had here): a text widget that reports the
// size its text prints at.
using UnityEngine;

public class UILabel : UIWidget
{
	// Width of one printed character, in line heights.
	const float CharWidth = 0.5f;

	// The game's build of the kit reshapes Arabic text when this is on; here the text is kept as given.
	public bool mFixArabic;

	string mText = "";

	public string text {
		get { return mText; }
		set { mText = value ?? ""; }
	}

	// Printed size relative to the font size: y is the number of lines, x the longest line's width.
	// Colour codes such as [FF0000] and [-] are not printed; empty text counts as (1, 1), as in the kit.
	public Vector2 relativeSize {
		get {
			if (mText.Length == 0)
				return Vector2.one;
			string[] lines = StripCodes (mText).Split ('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = System.Math.Max (longest, line.Length);
			return new Vector2 (longest * CharWidth, lines.Length);
		}
	}

	static string StripCodes (string s)
	{
		return System.Text.RegularExpressions.Regex.Replace (s, @"\[-\]|\[[^\]\n]{6}\]", "");
	}
}
