/// <summary>
/// Reads a text line by line; ReadLine returns null at the end.
/// </summary>
public class FastStringReader : System.IO.StringReader
{
	public FastStringReader(string text) : base(text)
	{
	}
}
