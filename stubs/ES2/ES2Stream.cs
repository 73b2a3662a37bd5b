// Stand-in for Easy Save 2 (ES2): the buffer a writer fills; ReadAllBytes gives what was written so far.
using System.IO;

public class ES2Stream
{
	public readonly MemoryStream stream = new MemoryStream();

	public byte[] ReadAllBytes()
	{
		return stream.ToArray();
	}
}
