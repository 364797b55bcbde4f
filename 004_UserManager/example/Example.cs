using System;
using System.Data.Odbc;

namespace UserManager
{
	// Prints the licence state and the user counts of the suite's database.
	class Example
	{
		static void Main()
		{
			Console.WriteLine("licence valid: " + EVOlicense.IsLicenseFileValid());
			Console.WriteLine("licence expired: " + EVOlicense.HasLicenseFileExpired());
			Console.WriteLine("allowed users: " + EVOlicense.GetMaxAllowedUsers());
			OdbcConnection odbc = new OdbcConnection("DSN=pelleVioDS");
			odbc.Open();
			Console.WriteLine("active users: " + EVOlicense.GetNumActiveUsers(odbc));
		}
	}
}
