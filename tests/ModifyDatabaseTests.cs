/*
 * Tests ModifyDatabase, which renames the User column of LogHistory and ProductionVersionInfo to
 * UserID. Each test builds a SQLite file from the shipped schema, registers the DSN in the
 * registry with a driver name and a DBQ path, runs the program as a child process, and reads the
 * columns back over ODBC.
 */
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests
{
	public class ModifyDatabaseTests
	{
		/// <summary>
		/// Sources maps the DSN name to its driver name, and Source holds the DSN's own settings,
		/// among them DBQ.
		/// </summary>
		const string Sources = "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources";
		const string Source = "SOFTWARE\\ODBC\\ODBC.INI\\pelleVioDS";

		/// <summary>A database made from the shipped schema, with a row in each table it upgrades.</summary>
		static string Database()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
			string schema = File.ReadAllText(Path.Combine(Suite.Bin, "..", "db", "schema.sql"));
			// The schema goes to sqlite3 on its standard input, and closing that input lets
			// sqlite3 finish and exit.
			Process sqlite = Process.Start(new ProcessStartInfo("sqlite3", file) { UseShellExecute = false, RedirectStandardInput = true });
			sqlite.StandardInput.Write(schema);
			sqlite.StandardInput.Close();
			sqlite.WaitForExit();
			using (OdbcConnection odbc = new OdbcConnection("Driver=SQLite3;Database=" + file))
			{
				odbc.Open();
				// One row in each table that is upgraded, so the rename can be checked by value.
				Suite.Exec(odbc, "INSERT INTO LogHistory (LogID, User) VALUES (?, ?)", 1, "ann");
				Suite.Exec(odbc, "INSERT INTO ProductionVersionInfo (ProdID, User) VALUES (?, ?)", "p", "bob");
			}
			return file;
		}

		static void Register(string driver, string dbq)
		{
			// The DSN key is deleted before it is recreated, so a DBQ from an earlier test is gone
			// when dbq is null.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Sources))
				key.SetValue("pelleVioDS", driver);
			Registry.LocalMachine.DeleteSubKeyTree(Source, false);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Source))
				if (dbq != null)
					key.SetValue("DBQ", dbq);
		}

		static string Read(string file, string sql)
		{
			using (OdbcConnection odbc = new OdbcConnection("Driver=SQLite3;Database=" + file))
			{
				odbc.Open();
				// ExecuteScalar gives the first column of the first row, and Convert.ToString
				// turns a null or DBNull into "".
				return Convert.ToString(new OdbcCommand(sql, odbc).ExecuteScalar());
			}
		}

		[Fact]
		public void UpgradesAnAccessDatabaseOnceThenFindsItCurrent()
		{
			string file = Database();
			// Only the registered driver name is the .mdb one; the file itself stays SQLite.
			Register("Microsoft Access Driver (*.mdb)", file);
			Assert.StartsWith("Updating database format...", Suite.Run("ModifyDatabase", ""));
			Assert.Equal("ann", Read(file, "SELECT UserID FROM LogHistory"));
			Assert.Equal("bob", Read(file, "SELECT UserID FROM ProductionVersionInfo"));
			// The old column no longer exists.
			Assert.Throws<OdbcException>(() => Read(file, "SELECT User FROM LogHistory"));
			// Running again changes nothing and reports that the database is current.
			Assert.StartsWith("Updating is not necessary. Database is current.", Suite.Run("ModifyDatabase", ""));
		}

		[Fact]
		public void FinishesAnUpgradeThatStoppedAfterLogHistory()
		{
			string file = Database();
			using (OdbcConnection odbc = new OdbcConnection("Driver=SQLite3;Database=" + file))
			{
				odbc.Open();
				// Applies the LogHistory half of the upgrade by hand, leaving
				// ProductionVersionInfo with its User column.
				Suite.Exec(odbc, "ALTER TABLE LogHistory ADD COLUMN UserID TEXT(50)");
				Suite.Exec(odbc, "UPDATE LogHistory SET UserID = User");
				Suite.Exec(odbc, "ALTER TABLE LogHistory DROP COLUMN User");
			}
			Register("Microsoft Access Driver (*.mdb)", file);
			Assert.StartsWith("Updating database format...", Suite.Run("ModifyDatabase", ""));
			Assert.Equal("ann", Read(file, "SELECT UserID FROM LogHistory"));
			Assert.Equal("bob", Read(file, "SELECT UserID FROM ProductionVersionInfo"));
		}

		[Fact]
		public void LeavesOtherDriversAloneAndEndsQuietlyWithoutDbq()
		{
			string file = Database();
			Register("SQLite3", file);
			// This message has two spaces after the full stop, while the current-database message
			// above has one.
			Assert.StartsWith("Updating is not necessary.  Database is current.", Suite.Run("ModifyDatabase", ""));
			Register("Microsoft Access Driver (*.mdb)", null);
			// With no DBQ value the program ends without printing anything.
			Assert.Equal("", Suite.Run("ModifyDatabase", ""));
			// LogHistory still has User, so the database was not touched.
			Assert.Equal("ann", Read(file, "SELECT User FROM LogHistory"));
		}
	}
}
