using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Suite.Tests
{
	/// <summary>
	/// What the tests share: the suite's database (the DSN pelleVioDS that ./run sets up), the
	/// programs' folder, child runs of a program, and key presses into its window.
	/// </summary>
	public static class Suite
	{
		public static readonly string Bin = Path.GetDirectoryName(typeof(Suite).Assembly.Location);

		static readonly string[] Tables = { "Productions", "ProductionVersions", "ProductionVersionInfo", "Documents",
			"DocumentVersions", "users", "groups", "AllowedPrivileges", "DeniedPrivileges", "LogHistory",
			"PromotionLadders", "ProductionState" };

		/// <summary>Empties every table and runs the given statements, values as parameters.</summary>
		public static OdbcConnection Db(params object[][] rows)
		{
			OdbcConnection odbc = new OdbcConnection("DSN=pelleVioDS");
			odbc.Open();
			foreach (string table in Tables)
				Exec(odbc, "DELETE FROM " + table);
			foreach (object[] row in rows)
				Exec(odbc, (string)row[0], System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(row, 1)));
			return odbc;
		}

		public static void Exec(OdbcConnection odbc, string sql, params object[] values)
		{
			OdbcCommand command = new OdbcCommand(sql, odbc);
			foreach (object value in values)
				command.Parameters.AddWithValue("@p", value);
			command.ExecuteNonQuery();
		}

		public static object Scalar(OdbcConnection odbc, string sql, params object[] values)
		{
			OdbcCommand command = new OdbcCommand(sql, odbc);
			foreach (object value in values)
				command.Parameters.AddWithValue("@p", value);
			return command.ExecuteScalar();
		}

		/// <summary>
		/// Runs a program of bin/ to its end; keys, when given, go to its window named title, and
		/// Shown tells whether that window came.
		/// </summary>
		public static bool Shown;

		public static string Run(string program, string args, string title = null, params string[] keys)
		{
			Shown = false;
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, program + ".exe") + "\" " + args);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			Process process = Process.Start(start);
			if (title != null)
				Shown = Keys(title, keys);
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(60000), program + " did not end");
			return output;
		}

		/// <summary>Waits up to 20 s for a window of another process and types into it with xdotool.</summary>
		public static bool Keys(string title, params string[] keys)
		{
			Process search = Process.Start(new ProcessStartInfo("xdotool", "search --sync --onlyvisible --name \"" + title + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			if (!search.WaitForExit(20000))
			{
				search.Kill();
				return false;
			}
			string window = search.StandardOutput.ReadLine();
			Process.Start("xdotool", "windowfocus --sync " + window + " key --delay 150 " + string.Join(" ", keys)).WaitForExit(20000);
			return true;
		}

		/// <summary>Lets a form of this process handle its pending messages.</summary>
		public static void Pump(int milliseconds = 300)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
				Application.DoEvents();
		}
	}
}
