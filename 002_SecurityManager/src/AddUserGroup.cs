/*
 * Lets the user pick users and groups from the database through a modal list. The caller sets
 * odbcConnection and SelectedItems before showing it, because Load runs both queries and filters
 * them against that list. Users are added before groups, each showing its name and carrying its
 * prefixed ID in Tag. OK swaps in a fresh list of the chosen tags, while Cancel leaves
 * SelectedItems as the caller passed it, so callers must check the dialog result before reading
 * it.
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
	/// Picks users (by FullName) and groups (by GroupName). SelectedItems holds, going in, the IDs
	/// already listed, which are left out, and after OK each chosen ID prefixed 'U' for a user or
	/// 'G' for a group.
	/// </summary>
	public class AddUserGroup : System.Windows.Forms.Form
	{
		private ListView listViewChoices = new ListView();
		private Button buttonOK = new Button();
		private Button buttonCancel = new Button();
		private OdbcConnection _Odbc;
		private ArrayList _alSelected = new ArrayList();

		public AddUserGroup()
		{
			listViewChoices.SetBounds(8, 8, 280, 216);
			listViewChoices.View = View.List;
			buttonOK.Text = "OK";
			buttonOK.Location = new Point(132, 232);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = "Cancel";
			buttonCancel.Location = new Point(212, 232);
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { listViewChoices, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(296, 264);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Add Users and Groups";
			Load += new EventHandler(AddUserGroup_Load);
		}

		public OdbcConnection odbcConnection
		{
			set { _Odbc = value; }
		}

		public ArrayList SelectedItems
		{
			get { return _alSelected; }
			set { _alSelected = value; }
		}

		private void AddUserGroup_Load(object sender, EventArgs e)
		{
			AddChoices("SELECT SID, FullName FROM users", "U");
			AddChoices("SELECT GID, GroupName FROM groups", "G");
		}

		private void AddChoices(string sSelect, string sPrefix)
		{
			DataSet ds = new DataSet();
			// Each query must return the ID first and the display name second, since rows are read
			// by position.
			new OdbcDataAdapter(sSelect, _Odbc).Fill(ds, "Choices");
			foreach (DataRow row in ds.Tables["Choices"].Rows)
			{
				// The check compares the raw, unprefixed ID, so an entry already on the caller's
				// list is not offered again.
				if (_alSelected.Contains(row[0].ToString()))
					continue;
				ListViewItem item = listViewChoices.Items.Add(row[1].ToString());
				item.Tag = sPrefix + row[0];
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			_alSelected = new ArrayList();
			foreach (ListViewItem item in listViewChoices.SelectedItems)
				_alSelected.Add(item.Tag);
			DialogResult = DialogResult.OK;
		}
	}
}
