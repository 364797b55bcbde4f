using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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

		static OdbcCommand Command(OdbcConnection odbc, string sql, object[] values)
		{
			OdbcCommand command = new OdbcCommand(sql, odbc);
			foreach (object value in values)
				command.Parameters.AddWithValue("@p", value);
			return command;
		}

		public static void Exec(OdbcConnection odbc, string sql, params object[] values)
		{
			Command(odbc, sql, values).ExecuteNonQuery();
		}

		public static object Scalar(OdbcConnection odbc, string sql, params object[] values)
		{
			return Command(odbc, sql, values).ExecuteScalar();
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

		public const string Root = "aaaaaaaa-0000-0000-0000-000000000000", Cars = "aaaaaaaa-0000-0000-0000-000000000001",
			Draft = "aaaaaaaa-0000-0000-0000-000000000002", Wheels = "aaaaaaaa-0000-0000-0000-000000000003",
			Wheel = "dddddddd-0000-0000-0000-000000000001", Notes = "dddddddd-0000-0000-0000-000000000002",
			Ann = "uuuuuuuu-0000-0000-0000-000000000001", Bob = "uuuuuuuu-0000-0000-0000-000000000002",
			Designers = "gggggggg-0000-0000-0000-000000000001", Managers = "gggggggg-0000-0000-0000-000000000002";

		/// <summary>
		/// The root production with Cars (committed, holding Wheels and two documents of two
		/// versions each) and Draft (uncommitted); two users, Bob disabled; two groups; the ladder
		/// Release of three steps, recorded for Cars.
		/// </summary>
		public static OdbcConnection Sample(params object[][] more)
		{
			OdbcConnection odbc = Db(new object[] { "INSERT INTO Productions VALUES (?, 'Root Production', 0)", Root },
				new object[] { "INSERT INTO Productions VALUES (?, 'Cars', 0)", Cars },
				new object[] { "INSERT INTO Productions VALUES (?, 'Draft', 0)", Draft },
				new object[] { "INSERT INTO Productions VALUES (?, 'Wheels', 0)", Wheels },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, 0, ?, 1)", Root, Cars },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, 0, ?, 1)", Root, Draft },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, 0, ?, 1)", Cars, Wheels },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, 0, ?, 2)", Cars, Wheel },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, 0, ?, 2)", Cars, Notes },
				new object[] { "INSERT INTO ProductionVersionInfo VALUES (?, 0, 1, ?)", Cars, Ann },
				new object[] { "INSERT INTO ProductionVersionInfo VALUES (?, 0, 0, ?)", Draft, Ann },
				new object[] { "INSERT INTO ProductionVersionInfo VALUES (?, 0, 1, ?)", Wheels, Ann },
				new object[] { "INSERT INTO Documents VALUES (?, 'wheel.dwg')", Wheel },
				new object[] { "INSERT INTO Documents VALUES (?, 'notes.txt')", Notes },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, 1, 'wheel_old.dwg')", Wheel },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, 2, 'wheel.dwg')", Wheel },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, 1, 'notes_old.txt')", Notes },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, 2, 'notes.txt')", Notes },
				new object[] { "INSERT INTO users VALUES (?, 'Ann Smith', '0')", Ann },
				new object[] { "INSERT INTO users VALUES (?, 'Bob Jones', '1')", Bob },
				new object[] { "INSERT INTO groups VALUES (?, 'Designers')", Designers },
				new object[] { "INSERT INTO groups VALUES (?, 'Managers')", Managers },
				new object[] { "INSERT INTO PromotionLadders VALUES ('Release', 1, 'Draft')" },
				new object[] { "INSERT INTO PromotionLadders VALUES ('Release', 2, 'Review')" },
				new object[] { "INSERT INTO PromotionLadders VALUES ('Release', 3, 'Final')" },
				new object[] { "INSERT INTO ProductionState VALUES (?, 'Release', 1)", Cars });
			foreach (object[] row in more)
				Exec(odbc, (string)row[0], System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(row, 1)));
			return odbc;
		}

		/// <summary>A private field of a form or control.</summary>
		public static T Get<T>(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
					return (T)field.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		/// <summary>Calls a private method, as the control it is wired to would.</summary>
		public static void Call(object target, string name, params object[] args)
		{
			target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
		}

		/// <summary>Clicks the button of root, or of a control inside it, that shows text.</summary>
		public static void Click(Control root, string text)
		{
			foreach (Control control in root.Controls)
			{
				if (control is Button && control.Text == text && control.Visible && control.Enabled)
				{
					((Button)control).PerformClick();
					return;
				}
			}
			foreach (Control control in root.Controls)
				if (Find(control, text))
				{
					Click(control, text);
					return;
				}
			throw new InvalidOperationException("no button " + text);
		}

		static bool Find(Control root, string text)
		{
			foreach (Control control in root.Controls)
				if ((control is Button && control.Text == text && control.Visible && control.Enabled) || Find(control, text))
					return true;
			return false;
		}

		/// <summary>Runs act on the modal window titled title once it shows.</summary>
		public static Timer OnDialog(string title, Action<Form> act)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
					if (form.Text == title && form.Visible && form.Modal)
					{
						timer.Stop();
						try
						{
							act(form);
						}
						catch
						{
							form.Close();
							throw;
						}
						return;
					}
			};
			timer.Start();
			return timer;
		}

		/// <summary>Pumps messages until done, for 20 s at the most.</summary>
		public static void PumpUntil(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!done() && DateTime.Now < end)
				Application.DoEvents();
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
