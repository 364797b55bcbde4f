using System;

namespace TigerNet
{
	// Prints the Tiger hash of the first argument, or of "abc".
	class Example
	{
		static void Main(string[] args)
		{
			string hash = "";
			new Digest().DigestString(ref hash, args.Length > 0 ? args[0] : "abc");
			Console.WriteLine(hash);
		}
	}
}
