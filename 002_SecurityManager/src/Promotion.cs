/*
 * Edits which users and groups may promote into one step of one promotion ladder at a time.
 * Choosing a ladder fills the step list, and the parallel _alSteps with step numbers in Step
 * order. Choosing a step loads that step's rows into the list view, each item naming a user or
 * group and carrying its raw ID in Tag. Add opens AddUserGroup with the listed IDs and appends the
 * chosen ones, and Apply replaces the step's stored rows with the list. All SQL goes through
 * Command, so every value is bound as a parameter.
 */
namespace SecurityManager
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.Odbc;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Who may promote into each step of a promotion ladder. The users and groups of a step are
	/// AllowedPrivileges rows with ObjectID = the ladder name, HashedObjectContext = the step number
	/// and PrivilegeLevel = the Execute bit; Apply and OK store the step's list.
	/// </summary>
	public class Promotion : System.Windows.Forms.Form
	{
		private const int PrivilegeExecute = 0x04;

		private ListBox listBoxLadders = new ListBox();
		private ListBox listBoxSteps = new ListBox();
		private ListView listViewAllowed = new ListView();
		private Button buttonAdd = new Button();
		private Button buttonRemove = new Button();
		private Button buttonOK = new Button();
		private Button buttonApply = new Button();
		private Button buttonClose = new Button();
		private OdbcConnection _Odbc;
		/// <summary>
		/// Holds the step numbers at the same indexes as the step names in listBoxSteps; both are
		/// cleared and refilled together.
		/// </summary>
		private ArrayList _alSteps = new ArrayList();

		public Promotion(OdbcConnection odbc)
		{
			_Odbc = odbc;
			Label labelLadders = new Label();
			labelLadders.Text = "Ladders";
			labelLadders.SetBounds(8, 8, 160, 16);
			listBoxLadders.SetBounds(8, 24, 160, 96);
			Label labelSteps = new Label();
			labelSteps.Text = "Steps";
			labelSteps.SetBounds(8, 128, 160, 16);
			listBoxSteps.SetBounds(8, 144, 160, 120);
			Label labelAllowed = new Label();
			labelAllowed.Text = "May promote into the step";
			labelAllowed.SetBounds(184, 8, 240, 16);
			listViewAllowed.SetBounds(184, 24, 240, 208);
			listViewAllowed.View = View.List;
			buttonAdd.Text = "Add...";
			buttonAdd.Location = new Point(184, 240);
			buttonRemove.Text = "Remove";
			buttonRemove.Location = new Point(264, 240);
			buttonOK.Text = "OK";
			buttonOK.Location = new Point(184, 280);
			buttonApply.Text = "Apply";
			buttonApply.Location = new Point(264, 280);
			buttonClose.Text = "Close";
			buttonClose.Location = new Point(344, 280);
			Controls.AddRange(new Control[] { labelLadders, listBoxLadders, labelSteps, listBoxSteps, labelAllowed,
				listViewAllowed, buttonAdd, buttonRemove, buttonOK, buttonApply, buttonClose });
			ClientSize = new Size(432, 312);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Promotion Ladder Permissions";

			listBoxLadders.SelectedIndexChanged += new EventHandler(listBoxLadders_SelectedIndexChanged);
			listBoxSteps.SelectedIndexChanged += new EventHandler(listBoxSteps_SelectedIndexChanged);
			buttonAdd.Click += new EventHandler(buttonAdd_Click);
			buttonRemove.Click += new EventHandler(buttonRemove_Click);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonApply.Click += new EventHandler(buttonApply_Click);
			buttonClose.Click += new EventHandler(buttonClose_Click);

			foreach (DataRow row in Select("SELECT DISTINCT LadderName FROM PromotionLadders").Rows)
				listBoxLadders.Items.Add(row["LadderName"].ToString());
		}

		/// <summary>The statement with its values bound, in order, to its ? markers.</summary>
		private OdbcCommand Command(string sSql, object[] values)
		{
			OdbcCommand command = new OdbcCommand(sSql, _Odbc);
			// ODBC binds ? markers by position, so every parameter can share one name, but the
			// values must be passed in the order the markers appear.
			foreach (object value in values)
				command.Parameters.AddWithValue("@Value", value);
			return command;
		}

		private DataTable Select(string sSelect, params object[] values)
		{
			DataSet ds = new DataSet();
			new OdbcDataAdapter(Command(sSelect, values)).Fill(ds, "Rows");
			return ds.Tables["Rows"];
		}

		private void Execute(string sSql, params object[] values)
		{
			Command(sSql, values).ExecuteNonQuery();
		}

		/// <summary>The chosen step's number.</summary>
		private string Step
		{
			get { return listBoxSteps.SelectedIndex < 0 ? null : (string)_alSteps[listBoxSteps.SelectedIndex]; }
		}

		private void listBoxLadders_SelectedIndexChanged(object sender, EventArgs e)
		{
			listBoxSteps.Items.Clear();
			_alSteps.Clear();
			listViewAllowed.Items.Clear();
			// The allowed list is emptied above, since no step of the new ladder is chosen yet.
			foreach (DataRow row in Select("SELECT Step, StepName FROM PromotionLadders WHERE LadderName=? ORDER BY Step", listBoxLadders.SelectedItem).Rows)
			{
				_alSteps.Add(row["Step"].ToString());
				listBoxSteps.Items.Add(row["StepName"].ToString());
			}
		}

		private void listBoxSteps_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list is rebuilt from the table, so adds and removes that were not applied are
			// dropped when another step is chosen.
			listViewAllowed.Items.Clear();
			if (Step == null)
				return;
			foreach (DataRow row in Select("SELECT UserOrGroupID FROM AllowedPrivileges WHERE ObjectID=? AND HashedObjectContext=?", listBoxLadders.SelectedItem, Step).Rows)
				AddEntry(row["UserOrGroupID"].ToString());
		}

		/// <summary>
		/// Shows the user's full name if the ID matches a user, else the group's name, else the
		/// bare ID. The Tag keeps the ID in every case, and Apply stores that value.
		/// </summary>
		private void AddEntry(string sID)
		{
			DataTable names = Select("SELECT FullName FROM users WHERE SID=?", sID);
			if (names.Rows.Count == 0)
				names = Select("SELECT GroupName FROM groups WHERE GID=?", sID);
			string sName = names.Rows.Count > 0 ? names.Rows[0][0].ToString() : sID;
			listViewAllowed.Items.Add(sName).Tag = sID;
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (Step == null)
				return;
			AddUserGroup f = new AddUserGroup();
			ArrayList al = new ArrayList();
			foreach (ListViewItem item in listViewAllowed.Items)
				al.Add((string)item.Tag);
			f.odbcConnection = _Odbc;
			f.SelectedItems = al;
			if (f.ShowDialog() == DialogResult.OK)
				foreach (string sItem in f.SelectedItems)
					AddEntry(sItem.Substring(1));
			f.Dispose();
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in listViewAllowed.SelectedItems)
				listViewAllowed.Items.Remove(item);
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			if (Step == null)
				return;
			// Deleting first and then inserting every listed item makes the stored rows match the
			// list exactly, removals included.
			Execute("DELETE FROM AllowedPrivileges WHERE ObjectID=? AND HashedObjectContext=?", listBoxLadders.SelectedItem, Step);
			foreach (ListViewItem item in listViewAllowed.Items)
				Execute("INSERT INTO AllowedPrivileges (ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext) VALUES (?, ?, ?, ?)",
					listBoxLadders.SelectedItem, item.Tag, PrivilegeExecute, Step);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// With no step chosen Apply does nothing, but the form still closes.
			buttonApply_Click(sender, e);
			Close();
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
