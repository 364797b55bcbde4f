using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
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
			object[][] rows = { new object[] { "INSERT INTO Productions VALUES (?, ?, ?)", Root, "Root Production", 0 },
				new object[] { "INSERT INTO Productions VALUES (?, ?, ?)", Cars, "Cars", 0 },
				new object[] { "INSERT INTO Productions VALUES (?, ?, ?)", Draft, "Draft", 0 },
				new object[] { "INSERT INTO Productions VALUES (?, ?, ?)", Wheels, "Wheels", 0 },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, ?, ?, ?)", Root, 0, Cars, 1 },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, ?, ?, ?)", Root, 0, Draft, 1 },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, ?, ?, ?)", Cars, 0, Wheels, 1 },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, ?, ?, ?)", Cars, 0, Wheel, 2 },
				new object[] { "INSERT INTO ProductionVersions VALUES (?, ?, ?, ?)", Cars, 0, Notes, 2 },
				new object[] { "INSERT INTO ProductionVersionInfo VALUES (?, ?, ?, ?)", Cars, 0, 1, Ann },
				new object[] { "INSERT INTO ProductionVersionInfo VALUES (?, ?, ?, ?)", Draft, 0, 0, Ann },
				new object[] { "INSERT INTO ProductionVersionInfo VALUES (?, ?, ?, ?)", Wheels, 0, 1, Ann },
				new object[] { "INSERT INTO Documents VALUES (?, ?)", Wheel, "wheel.dwg" },
				new object[] { "INSERT INTO Documents VALUES (?, ?)", Notes, "notes.txt" },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, ?, ?)", Wheel, 1, "wheel_old.dwg" },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, ?, ?)", Wheel, 2, "wheel.dwg" },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, ?, ?)", Notes, 1, "notes_old.txt" },
				new object[] { "INSERT INTO DocumentVersions VALUES (?, ?, ?)", Notes, 2, "notes.txt" },
				new object[] { "INSERT INTO users VALUES (?, ?, ?)", Ann, "Ann Smith", "0" },
				new object[] { "INSERT INTO users VALUES (?, ?, ?)", Bob, "Bob Jones", "1" },
				new object[] { "INSERT INTO groups VALUES (?, ?)", Designers, "Designers" },
				new object[] { "INSERT INTO groups VALUES (?, ?)", Managers, "Managers" },
				new object[] { "INSERT INTO PromotionLadders VALUES (?, ?, ?)", "Release", 1, "Draft" },
				new object[] { "INSERT INTO PromotionLadders VALUES (?, ?, ?)", "Release", 2, "Review" },
				new object[] { "INSERT INTO PromotionLadders VALUES (?, ?, ?)", "Release", 3, "Final" },
				new object[] { "INSERT INTO ProductionState VALUES (?, ?, ?)", Cars, "Release", 1 } };
			return Db(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(rows, more)));
		}

		/// <summary>A second document named notes.txt in Cars.</summary>
		public static readonly object[][] SecondNotes = { new object[] { "INSERT INTO Documents VALUES (?, ?)", "dddddddd-0000-0000-0000-000000000003", "notes.txt" },
			new object[] { "INSERT INTO DocumentVersions VALUES (?, ?, ?)", "dddddddd-0000-0000-0000-000000000003", 1, "notes.txt" },
			new object[] { "INSERT INTO ProductionVersions VALUES (?, ?, ?, ?)", Cars, 0, "dddddddd-0000-0000-0000-000000000003", 1 } };

		/// <summary>An empty folder of that name in the temporary folder.</summary>
		public static string Folder(string name)
		{
			string path = Path.Combine(Path.GetTempPath(), "suite-" + name);
			if (Directory.Exists(path))
				Directory.Delete(path, true);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>The value stored under Events/byCommand/path in events.xml, or "" when none is.</summary>
		public static string Stored(string path)
		{
			XmlDocument events = new XmlDocument();
			if (!File.Exists(TriggerManager2.Trigger.GetEventsXmlFilePath()))
				return "";
			events.Load(TriggerManager2.Trigger.GetEventsXmlFilePath());
			XmlNode node = events.SelectSingleNode("/Properties/Events/byCommand/" + path);
			return node == null ? "" : node.InnerText;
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
