/*
 * Exercises the server manager's forms and its property store against the suite database. Log rows
 * are seeded with Suite.Db and read back from the DataTable bound to the log grid. The program
 * itself runs as a child process whose log window is closed by a key press. The start and stop
 * dialogs are driven through their ServiceController property, and property lookups read a
 * temporary XML file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using CSSvrMgr;
using Xunit;

namespace Suite.Tests
{
	public class CSSvrMgrTests
	{
		/// <summary>
		/// Fixed ID strings: the first three match seeded rows, while Unknown matches no row in any
		/// table, so it can only be shown as stored.
		/// </summary>
		const string User = "11111111-1111-1111-1111-111111111111";
		const string Prod = "22222222-2222-2222-2222-222222222222";
		const string Doc = "33333333-3333-3333-3333-333333333333";
		const string Unknown = "44444444-4444-4444-4444-444444444444";

		[Fact]
		public void LogShowsNamesVersionsAndDisplayDates()
		{
			// Three log rows: one whose IDs all resolve, one holding NULLs, an unknown user and an
			// unknown child, and one with unresolvable IDs and a time that does not parse.
			Suite.Db(new object[] { "INSERT INTO users VALUES (?, ?, ?)", User, "Ann Smith", "0" },
				new object[] { "INSERT INTO Productions VALUES (?, ?, ?)", Prod, "Cars", 0 },
				new object[] { "INSERT INTO Documents VALUES (?, ?)", Doc, "wheel.dwg" },
				new object[] { "INSERT INTO LogHistory VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", 1, "Promote", 1, Prod, 3, 0, Doc, 2, User, "PC1", "20261214013000", 0 },
				new object[] { "INSERT INTO LogHistory VALUES (?, ?, NULL, ?, ?, NULL, ?, ?, ?, ?, ?, ?)", 2, "Add", Doc, 1, Unknown, 4, "nobody", "PC2", "20261214020000", 5 },
				new object[] { "INSERT INTO LogHistory VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", 3, "Add", 1, Unknown, 1, 0, "short", 1, User, "PC2", "soon", 0 });
			using (Log log = new Log())
			{
				DataTable table = (DataTable)Suite.Get<DataGrid>(log, "dataGridLog").DataSource;
				// The grid keeps seven columns in this order; resolved names replace the stored
				// IDs in the same cells.
				Assert.Equal(new[] { "LogID", "Action", "ObjectID", "ChildID", "User", "TimeCreated", "ErrorCode" },
					table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
				// A resolved production or document shows as its name, "- v ", then the version
				// from its row.
				Assert.Equal("Cars- v 3", table.Rows[0]["ObjectID"]);
				Assert.Equal("wheel.dwg- v 2", table.Rows[0]["ChildID"]);
				Assert.Equal("Ann Smith", table.Rows[0]["User"]);
				// The stored stamp is read as UTC and shown as a local time string, so the
				// expected value is built the same way and holds in any time zone.
				Assert.Equal(new DateTime(2026, 12, 14, 1, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString(), table.Rows[0]["TimeCreated"]);
				// In the second row the IDs stay as stored, and a user that matches no users row
				// shows "<None>".
				Assert.Equal(Doc, table.Rows[1]["ObjectID"]);
				Assert.Equal(Unknown, table.Rows[1]["ChildID"]);
				Assert.Equal("<None>", table.Rows[1]["User"]);
				// Here both IDs show "<None>", and a time that does not parse is passed through
				// unchanged.
				Assert.Equal("<None>", table.Rows[2]["ObjectID"]);
				Assert.Equal("<None>", table.Rows[2]["ChildID"]);
				Assert.Equal("soon", table.Rows[2]["TimeCreated"]);
			}
		}

		[Fact]
		public void TheProgramOpensTheLogOnAnEmptyHistoryAndOkCloses()
		{
			// With no rows, Db only empties every table, so the log opens on an empty history.
			Suite.Db();
			// Waits for the log window by its title and presses Return; Run also requires the
			// program to exit within 60 seconds.
			Suite.Run("CSSvrMgr", "", "pelleVio Server Log", "Return");
			Assert.True(Suite.Shown);
		}

		[Fact]
		public void StartDialogReportsAServiceItCannotStart()
		{
			using (StartService form = new StartService())
			{
				// Assigning the controller for a service that cannot start is enough to put the
				// failure text in the label.
				form.ServiceController = new ServiceController("pelleVio");
				Assert.Equal("The server could not be started.  It may not be installed correctly.", Suite.Get<Label>(form, "labelServerStartupPleaseWait").Text);
			}
		}

		[Fact]
		public void StopDialogCountsDownAndHidesWhenTheServiceCannotBeReached()
		{
			using (StopService form = new StopService())
			{
				form.ServiceController = new ServiceController("pelleVio");
				// The bar's maximum follows from the delay: 1.5 gives 1100.
				form.ShutdownDelay = 1.5m;
				Assert.Equal(1100, Suite.Get<ProgressBar>(form, "progressBar1").Maximum);
				form.Show();
				// 600 ms is well short of the delay, yet the form hides because the service cannot
				// be reached.
				Suite.Pump(600);
				Assert.False(form.Visible);
			}
		}

		[Fact]
		public void PropertiesComeFromTheStoreAndFallBackToTheDefault()
		{
			// A unique temporary file, so runs never share a store.
			string store = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			File.WriteAllText(store, "<Properties><Secure><Users><Allowed>25</Allowed></Users></Secure><Name>x</Name></Properties>");
			// A path that is present returns its text, and a path that is absent returns the
			// default.
			Assert.Equal("x", EVOpropertyManager.GetProperty(store, "Name", "d", false));
			Assert.Equal("d", EVOpropertyManager.GetProperty(store, "Missing/Name", "d", false));
			// With the last argument true, the default comes back even though the store holds a
			// value under this path.
			Assert.Equal("d", EVOpropertyManager.GetProperty(store, "Secure/Users/Allowed", "d", true));
		}
	}
}
