using System;

namespace dbconv
{
	// Keeps a set of VSS files: adds them, reports a duplicate, looks one up and lists them all.
	class Example
	{
		static void Main()
		{
			VSSFileCollection files = new VSSFileCollection();
			files.AddVSSFile("readme.txt", false, false);
			files.AddVSSFile("logo.bmp", true, true);
			Console.WriteLine("duplicate: " + files.AddVSSFile("readme.txt", false, false));
			Console.WriteLine("found: " + files.GetVSSFile("logo.bmp"));
			foreach (VSSFile file in files)
				Console.WriteLine(file);
		}
	}
}
