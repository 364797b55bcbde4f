using System.IO;

namespace CSComIntLib
{
	/// <summary>
	/// Stand-in for the COM client of the document server, which can't be had here. The server's
	/// command catalog is read from commands.txt beside this assembly, one entry a line ("cmd" or
	/// "cmd:sub1,sub2"); Languages\SVEng.DLL's stand-in holds their display names.
	/// </summary>
	public class CSComIntClassClass
	{
		/// <summary>Sets names to the catalog's entries joined by ';'.</summary>
		public void getCommandNames(ref string names)
		{
			string catalog = Path.Combine(Path.GetDirectoryName(typeof(CSComIntClassClass).Assembly.Location), "commands.txt");
			names = string.Join(";", File.ReadAllLines(catalog));
		}
	}
}
