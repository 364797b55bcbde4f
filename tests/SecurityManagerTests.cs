/*
 * Drives the security manager's ObjectTree and its dialogs in this process against the suite
 * database. The tree is shown and pumped until it has loaded. Dialogs are modal, so each handler
 * is armed with Suite.OnDialog before the action that opens them; its timer ticks inside the
 * dialog's modal loop and acts on the dialog from there. Private handlers are called by name, as
 * their controls would call them, and the results are read back as PrivilegeLevel rows.
 */
using System;
using System.Data.Odbc;
using System.Windows.Forms;
using SecurityManager;
using Xunit;

namespace Suite.Tests
{
	public class SecurityManagerTests
	{
		/// <summary>
		/// Loading is done once the tree has more than its first node and the form is enabled
		/// again.
		/// </summary>
		static ObjectTree Open()
		{
			ObjectTree tree = new ObjectTree();
			tree.Show();
			TreeView view = Suite.Get<TreeView>(tree, "treeView1");
			Suite.PumpUntil(() => view.Nodes.Count > 1 && tree.Enabled);
			return tree;
		}

		static TreeNode Node(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
				if (node.Text == text)
					return node;
			return null;
		}

		static string[] Texts(TreeNodeCollection nodes)
		{
			string[] texts = new string[nodes.Count];
			for (int i = 0; i < nodes.Count; i++)
				texts[i] = nodes[i].Text;
			return texts;
		}

		/// <summary>
		/// With a context, only the row for that HashedObjectContext counts; with no matching row,
		/// Scalar returns null.
		/// </summary>
		static object Level(OdbcConnection odbc, string table, string objectID, string userOrGroup, string context = null)
		{
			return Suite.Scalar(odbc, "SELECT PrivilegeLevel FROM " + table + " WHERE ObjectID=? AND UserOrGroupID=?" + (context == null ? "" : " AND HashedObjectContext=?"),
				context == null ? new object[] { objectID, userOrGroup } : new object[] { objectID, userOrGroup, context });
		}

		/// <summary>Opens Properties on a tree node through its context menu.</summary>
		static void TreeProperties(ObjectTree tree, TreeNode node)
		{
			// The node goes straight into _SelectedNode, and the menu's click handler is then
			// invoked as the context menu would.
			typeof(ObjectTree).GetField("_SelectedNode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tree, node);
			Suite.Call(tree, "treeProperties_Click", tree, EventArgs.Empty);
		}

		/// <summary>Adds the named users and groups through AddUserGroup.</summary>
		static void Add(Form page, params string[] names)
		{
			// Armed before the click, because clicking Add... opens the modal picker and does not
			// return until the picker closes.
			Suite.OnDialog("Add Users and Groups", picker =>
			{
				foreach (ListViewItem item in Suite.Get<ListView>(picker, "listViewChoices").Items)
					item.Selected = Array.IndexOf(names, item.Text) >= 0;
				Suite.Click(picker, "OK");
			});
			Suite.Click(page, "Add...");
		}

		/// <summary>Adds the named user or group to a command's entries, starting empty, allows Execute and presses OK.</summary>
		static void AllowExecute(Form page, string name)
		{
			// The break-inheritance question is answered with Remove, so the entries start empty.
			Suite.OnDialog("pelleVio Trigger Manager", choice => Suite.Click(choice, "Remove"));
			Add(page, name);
			Select(page, name);
			// Ticks the Execute allow box for the selected entry.
			Suite.Call(page, "checkReadExAllow_Click", page, EventArgs.Empty);
			Suite.Click(page, "OK");
		}

		static void Select(Form page, string name)
		{
			foreach (ListViewItem item in Suite.Get<ListView>(page, "listViewProperties").Items)
				item.Selected = item.Text == name;
		}

		[Fact]
		public void OpensOnCommittedProductionsAndTheCommandCatalog()
		{
			// Adds a second document named notes.txt to Cars.
			Suite.Sample(Suite.SecondNotes);
			using (ObjectTree tree = Open())
			{
				TreeView view = Suite.Get<TreeView>(tree, "treeView1");
				// Two top nodes: the root production shown as "\" and the command catalog.
				Assert.Equal(new[] { "\\", "Commands" }, Texts(view.Nodes));
				// Draft is left out because its info row marks it uncommitted, and Wheels sits
				// under Cars, not under the root.
				Assert.Equal(new[] { "Cars" }, Texts(Node(view.Nodes, "\\").Nodes));
				TreeNode commands = Node(view.Nodes, "Commands");
				// Commands show by display name in sorted order; an entry with subcommands gets
				// child nodes, and its Tag keeps the catalog name in upper case.
				Assert.Equal(new[] { "Check In", "Check Out", "Obliterate", "Promote" }, Texts(commands.Nodes));
				Assert.Equal(new[] { "Promote Down", "Promote Up" }, Texts(Node(commands.Nodes, "Promote").Nodes));
				Assert.Equal("PROMOTE", Node(commands.Nodes, "Promote").Tag);
				view.SelectedNode = Node(Node(view.Nodes, "\\").Nodes, "Cars");
				ListView list = Suite.Get<ListView>(tree, "listView1");
				// Two documents of one name are both listed.
				Assert.Equal(new[] { "notes.txt", "notes.txt", "wheel.dwg" }, new[] { list.Items[0].Text, list.Items[1].Text, list.Items[2].Text });
				Assert.Equal(3, list.Items.Count);
			}
		}

		[Fact]
		public void CreatesAMissingRootProductionAndRekeysItsPlaceholderRows()
		{
			// Both rows point at the "Root Production" placeholder while no Productions row
			// exists.
			OdbcConnection odbc = Suite.Db(new object[] { "INSERT INTO AllowedPrivileges VALUES (?, ?, ?, ?)", "Root Production", Suite.Ann, 1, "ALLCONTEXTS" },
				new object[] { "INSERT INTO DeniedPrivileges VALUES (?, ?, ?, ?)", "Root Production", Suite.Ann, 0, "ALLCONTEXTS" });
			using (ObjectTree tree = Open())
			{
				string root = (string)Suite.Scalar(odbc, "SELECT ProdID FROM Productions WHERE Name=?", "Root Production");
				// The created root gets a 36-character ID.
				Assert.Equal(36, root.Length);
				Assert.Equal(root, Node(Suite.Get<TreeView>(tree, "treeView1").Nodes, "\\").Tag);
				// The placeholder rows now carry the new ID.
				Assert.Equal(root, Suite.Scalar(odbc, "SELECT ObjectID FROM AllowedPrivileges"));
				Assert.Equal(root, Suite.Scalar(odbc, "SELECT ObjectID FROM DeniedPrivileges"));
			}
		}

		[Fact]
		public void DocumentPropertiesAddUsersAndGroupsSetChecksAndApply()
		{
			// Cars allows Managers Read and denies them Write under the root; wheel.dwg inherits that.
			OdbcConnection odbc = Suite.Sample(new object[] { "INSERT INTO AllowedPrivileges VALUES (?, ?, ?, ?)", Suite.Cars, Suite.Managers, 0x10, Suite.Root },
				new object[] { "INSERT INTO DeniedPrivileges VALUES (?, ?, ?, ?)", Suite.Cars, Suite.Managers, 0x20, Suite.Root });
			using (ObjectTree tree = Open())
			{
				TreeView view = Suite.Get<TreeView>(tree, "treeView1");
				view.SelectedNode = Node(Node(view.Nodes, "\\").Nodes, "Cars");
				// Armed here; the dialog opens later from the double-click on the list.
				Suite.OnDialog("Properties for wheel.dwg", page =>
				{
					// Laid out as designed: the buttons lie inside their tab page.
					TabPage tab = Suite.Get<TabPage>(page, "tabPage1");
					foreach (string button in new[] { "buttonAdd", "buttonRemove", "buttonParent" })
						Assert.True(tab.ClientRectangle.Contains(Suite.Get<Button>(page, button).Bounds), button);
					// The document inherits, so adding first asks how to break inheritance; Copy keeps Managers.
					Suite.OnDialog("pelleVio Trigger Manager", choice => Suite.Click(choice, "Copy"));
					// Copy keeps the inherited Managers entry, so two additions make three
					// entries.
					Add(page, "Ann Smith", "Designers");
					ListView entries = Suite.Get<ListView>(page, "listViewProperties");
					Assert.Equal(3, entries.Items.Count);
					Select(page, "Ann Smith");
					// Read allow and Write deny for the sample user; Apply writes rows keyed by
					// the document, the user and Cars as the context.
					Suite.Call(page, "checkReadAllow_Click", page, EventArgs.Empty);
					Suite.Call(page, "checkWriteDeny_Click", page, EventArgs.Empty);
					Suite.Click(page, "Apply");
					Assert.Equal((short)0x10, Level(odbc, "AllowedPrivileges", Suite.Wheel, Suite.Ann, Suite.Cars));
					Assert.Equal((short)0x20, Level(odbc, "DeniedPrivileges", Suite.Wheel, Suite.Ann, Suite.Cars));
					// An entry added with no boxes ticked is still saved, at level 0.
					Assert.Equal((short)0, Level(odbc, "AllowedPrivileges", Suite.Wheel, Suite.Designers, Suite.Cars));
					Assert.Equal((short)0x10, Level(odbc, "AllowedPrivileges", Suite.Wheel, Suite.Managers, Suite.Cars));
					Assert.Equal((short)0x20, Level(odbc, "DeniedPrivileges", Suite.Wheel, Suite.Managers, Suite.Cars));
					// A row that another user removed meanwhile fails the save, and the user is told.
					Suite.Exec(odbc, "DELETE FROM AllowedPrivileges WHERE ObjectID=? AND UserOrGroupID=?", Suite.Wheel, Suite.Ann);
					// Ticks the box again so the next Apply has a change to save.
					Suite.Call(page, "checkReadAllow_Click", page, EventArgs.Empty);
					bool told = false;
					Suite.OnDialog("Critical Error", box =>
					{
						told = true;
						Suite.Click(box, "OK");
					});
					Suite.Click(page, "Apply");
					Assert.True(told);
					// Inheriting again, in the same dialog, deletes the object's own settings.
					Suite.OnDialog("pelleVio Security Manager", confirm => Suite.Click(confirm, "OK"));
					// The confirmation is armed first, and OK then saves the inherited state.
					Suite.Call(page, "checkBoxInherit_Click", page, EventArgs.Empty);
					Suite.Click(page, "OK");
				});
				// Without the second notes.txt, the second list item is wheel.dwg.
				Suite.Get<ListView>(tree, "listView1").Items[1].Selected = true;
				Suite.Call(tree, "listView1_DoubleClick", tree, EventArgs.Empty);
				// After going back to inheriting, the document has no rows of its own.
				Assert.Equal(0, Convert.ToInt32(Suite.Scalar(odbc, "SELECT COUNT(*) FROM AllowedPrivileges WHERE ObjectID=?", Suite.Wheel)));
				Assert.Equal(0, Convert.ToInt32(Suite.Scalar(odbc, "SELECT COUNT(*) FROM DeniedPrivileges WHERE ObjectID=?", Suite.Wheel)));
			}
		}

		[Fact]
		public void ProductionPropertiesNameTheParentAndTheRootIsTheRootFolder()
		{
			// Grants on the root under ROOTPRODUCTIONCONTEXT, so Cars inherits the Managers entry.
			OdbcConnection odbc = Suite.Sample(new object[] { "INSERT INTO AllowedPrivileges VALUES (?, ?, ?, ?)", Suite.Root, Suite.Managers, 1, "ROOTPRODUCTIONCONTEXT" },
				new object[] { "INSERT INTO DeniedPrivileges VALUES (?, ?, ?, ?)", Suite.Root, Suite.Managers, 0, "ROOTPRODUCTIONCONTEXT" });
			using (ObjectTree tree = Open())
			{
				TreeNode root = Node(Suite.Get<TreeView>(tree, "treeView1").Nodes, "\\");
				string[] seen = null;
				Suite.OnDialog("Properties for Cars", page =>
				{
					ListView entries = Suite.Get<ListView>(page, "listViewProperties");
					seen = new[] { entries.Items[0].Text, Suite.Get<CheckBox>(page, "checkBoxInherit").Checked.ToString(), null };
					Suite.OnDialog("pelleVio Security Manager", box =>
					{
						// Reads the text of the message box from its private field.
						seen[2] = Suite.Get<string>(box, "msgbox_text");
						Suite.Click(box, "OK");
					});
					Suite.Click(page, "Parent...");
					page.Close();
				});
				TreeProperties(tree, Node(root.Nodes, "Cars"));
				Assert.Equal(new[] { "Managers", "True", "This object inherits its security from:\n\nRoot Production" }, seen);
				Suite.OnDialog("Properties for Root Production", page =>
				{
					seen = new[] { Suite.Get<CheckBox>(page, "checkBoxInherit").Checked.ToString(), Suite.Get<Button>(page, "buttonParent").Enabled.ToString() };
					page.Close();
				});
				TreeProperties(tree, root);
				// The root does not inherit, and its Parent... button is disabled.
				Assert.Equal(new[] { "False", "False" }, seen);
			}
		}

		[Fact]
		public void CommandsRootRemindsOncePerSessionAndCopiesToEveryCommand()
		{
			OdbcConnection odbc = Suite.Sample();
			using (ObjectTree tree = Open())
			{
				TreeNode commands = Node(Suite.Get<TreeView>(tree, "treeView1").Nodes, "Commands");
				int reminders = 0;
				// Ticking the session box means later opens in this session ask no more.
				Action<Form> remind = reminder =>
				{
					reminders++;
					Suite.Get<CheckBox>(reminder, "checkBoxSession").Checked = true;
					Suite.Click(reminder, "OK");
				};
				Suite.OnDialog("pelleVio Trigger Manager", remind);
				// Answered on the commands root, the entries are copied to every command and
				// subcommand.
				Suite.OnDialog("Properties for Commands", page => AllowExecute(page, "Designers"));
				TreeProperties(tree, commands);
				Assert.Equal(1, reminders);
				// 0x14 is the level this test expects once Execute is allowed.
				Assert.Equal((short)0x14, Level(odbc, "AllowedPrivileges", "CHECKIN", Suite.Designers));
				Assert.Equal((short)0x14, Level(odbc, "AllowedPrivileges", "UP", Suite.Designers));
				bool[] visible = null;
				// One command shows only Execute, and keeps its own entries under ALLCONTEXTS.
				Suite.OnDialog("Properties for Check Out", page =>
				{
					// A single command shows only the Execute allow box.
					visible = new[] { Suite.Get<CheckBox>(page, "checkReadExAllow").Visible, Suite.Get<CheckBox>(page, "checkFullControlAllow").Visible,
						Suite.Get<CheckBox>(page, "checkReadAllow").Visible };
					AllowExecute(page, "Ann Smith");
				});
				TreeProperties(tree, Node(commands.Nodes, "Check Out"));
				Assert.Equal(new[] { true, false, false }, visible);
				Assert.Equal((short)0x14, Level(odbc, "AllowedPrivileges", "CHECKOUT", Suite.Ann, "ALLCONTEXTS"));
				// The returned timer is stopped by hand, since a reminder that never comes would
				// leave it armed.
				Timer again = Suite.OnDialog("pelleVio Trigger Manager", remind);
				Suite.OnDialog("Properties for Commands", page => page.Close());
				TreeProperties(tree, commands);
				again.Stop();
				Assert.Equal(1, reminders);
			}
		}

		[Fact]
		public void PromotionGrantsAndRemovesAStep()
		{
			OdbcConnection odbc = Suite.Sample();
			using (ObjectTree tree = Open())
			{
				// Promotion opens modeless, so it is found among the open forms.
				Suite.Call(tree, "menuPromotion_Click", tree, EventArgs.Empty);
				Form promotion = null;
				foreach (Form form in Application.OpenForms)
					if (form is Promotion)
						promotion = form;
				// Review is step 2 of the ladder, and its rows take "2" as their context.
				Suite.Get<ListBox>(promotion, "listBoxLadders").SelectedItem = "Release";
				Suite.Get<ListBox>(promotion, "listBoxSteps").SelectedItem = "Review";
				Add(promotion, "Managers", "Ann Smith");
				Suite.Click(promotion, "Apply");
				Assert.Equal((short)0x04, Level(odbc, "AllowedPrivileges", "Release", Suite.Managers, "2"));
				Assert.Equal((short)0x04, Level(odbc, "AllowedPrivileges", "Release", Suite.Ann, "2"));
				ListView allowed = Suite.Get<ListView>(promotion, "listViewAllowed");
				foreach (ListViewItem item in allowed.Items)
					item.Selected = item.Text == "Ann Smith";
				Suite.Click(promotion, "Remove");
				Suite.Click(promotion, "OK");
				// Remove followed by OK deletes only the removed entry's row and closes the form.
				Assert.Equal(1, Convert.ToInt32(Suite.Scalar(odbc, "SELECT COUNT(*) FROM AllowedPrivileges WHERE ObjectID=?", "Release")));
				Assert.Null(Level(odbc, "AllowedPrivileges", "Release", Suite.Ann, "2"));
				Assert.True(promotion.IsDisposed);
			}
		}

		[Fact]
		public void HelpSaysTheViewerIsMissingAndExitCloses()
		{
			Suite.Sample();
			ObjectTree tree = Open();
			bool told = false;
			// The message box that reports the missing viewer has an empty title.
			Suite.OnDialog("", box =>
			{
				told = true;
				Suite.Click(box, "OK");
			});
			Suite.Call(tree, "menuHelpLaunch_Click", tree, EventArgs.Empty);
			Assert.True(told);
			Suite.Call(tree, "menuExit_Click", tree, EventArgs.Empty);
			Assert.True(tree.IsDisposed);
		}
	}
}
