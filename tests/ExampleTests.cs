/*
 * Feeds typed lines to Program.Run and checks the output blocks split at "--" lines: the first
 * shows the sent line, the repeated line reprints the previous block, and the newest row comes
 * first.
 */
using System.IO;
using Xunit;

public class ExampleTests : GameTest
{
	[Fact]
	public void TypedLinesComeBackInTheRowsBlankAndRepeatedOnesAreNotSent ()
	{
		StringWriter output = new StringWriter ();
		Assert.Equal (0, Program.Run (new StringReader ("hello world\n \nhello world\nbye\n"), output));
		string[] blocks = output.ToString ().Replace ("\r", "").Split ("--\n");
		Assert.Contains ("Player : hello world (now)", blocks[0]);
		Assert.Equal (blocks[0].Trim ().Split ('\n').Length, blocks[1].Trim ().Split ('\n').Length + 1);
		Assert.Equal (blocks[1].Trim (), blocks[2].Trim ());
		Assert.StartsWith ("Player : bye (now)\nPlayer : hello world (now)", blocks[3].Trim ());
	}
}
