/*
 * Drives the TriggerManager2 window and its Trigger Setup Wizard through WinForms controls,
 * private handlers and reflection, then compares the values Stored returns for command paths such
 * as DOCUMENTCMDR/Trigger1. Each test seeds data with Suite.Sample and opens the window with an
 * emptied events file. It registers a dialog handler with OnDialog before making the call that
 * opens that dialog, because that call is what runs the handler. Custom fills the wizard, while
 * OnDocument and OnProduction open it from a document row or from a production node. Trigger
 * numbers are counted per command and start again at 1 in each test.
 */
using System.IO;
using System.Windows.Forms;
using TriggerManager2;
using Xunit;
using static Suite.Tests.Suite;

namespace Suite.Tests
{
	public class TriggerManager2Tests
	{
		/// <summary>The program's window, loaded, with events.xml emptied.</summary>
		static ObjectTree Open()
		{
			// Removing the Events property first means every test begins with no triggers, so the
			// first trigger written under a command is Trigger1.
			new PropertyManagerInterface().DeleteProperty(Trigger.GetEventsXmlFilePath(), "Events", false);
			ObjectTree tree = new ObjectTree();
			tree.Show();
			TreeView view = Suite.Get<TreeView>(tree, "treeView1");
			// Waits until the root has at least one child and the form is enabled; checking the
			// tree any earlier could find it still empty.
			Suite.PumpUntil(() => view.Nodes.Count > 0 && view.Nodes[0].Nodes.Count > 0 && tree.Enabled);
			return tree;
		}

		/// <summary>
		/// Looks only one level below the root and returns the first node whose text matches, or
		/// null when none does.
		/// </summary>
		static TreeNode Node(ObjectTree tree, string name)
		{
			foreach (TreeNode node in Suite.Get<TreeView>(tree, "treeView1").Nodes[0].Nodes)
				if (node.Text == name)
					return node;
			return null;
		}

		/// <summary>
		/// Steps through the wizard: an event, then the custom action with program and arguments,
		/// and when asked Back to the event and Next to the action again.
		/// </summary>
		static void Custom(string eventText, bool applyToAll, string program, bool back = false)
		{
			// This only registers the handler; the wizard opens on the next OnDocument or
			// OnProduction call. The first Next leaves the welcome page. When back is set, the
			// Back/Next pair steps off the action page and returns to it before Finish, so the
			// program and arguments must survive the round trip.
			Suite.OnDialog("Trigger Setup Wizard", wizard =>
			{
				Suite.Click(wizard, "Next >");
				Suite.Get<ComboBox>(wizard, "triggerEventDropdown").SelectedItem = eventText;
				Suite.Get<ComboBox>(wizard, "actionDropdown").SelectedItem = "custom";
				Suite.Get<CheckBox>(wizard, "applyToAllCheckbox").Checked = applyToAll;
				Suite.Click(wizard, "Next >");
				Suite.Get<TextBox>(wizard, "actionTextbox").Text = program;
				// The fixed arguments contain quotes, which CustomCommandLine is expected to hold
				// unchanged.
				Suite.Get<TextBox>(wizard, "paramTextbox").Text = "-v \"x\"";
				if (back)
				{
					Suite.Click(wizard, "< Back");
					Suite.Click(wizard, "Next >");
				}
				Suite.Click(wizard, "Finish");
			});
		}

		/// <summary>
		/// Selecting Cars fills listView1 with its documents. Each row is then selected or cleared
		/// by its text, so two rows with the same name would both be selected when the double-click
		/// handler runs.
		/// </summary>
		static void OnDocument(ObjectTree tree, string document)
		{
			Suite.Get<TreeView>(tree, "treeView1").SelectedNode = Node(tree, "Cars");
			ListView list = Suite.Get<ListView>(tree, "listView1");
			foreach (ListViewItem item in list.Items)
				item.Selected = item.Text == document;
			Suite.Call(tree, "listView1_DoubleClick", list, System.EventArgs.Empty);
		}

		static void OnProduction(ObjectTree tree, string production)
		{
			Suite.Get<TreeView>(tree, "treeView1").SelectedNode = null;
			// The properties handler is reached through the private _SelectedNode field, which is
			// set directly after the visible selection has been cleared.
			typeof(ObjectTree).GetField("_SelectedNode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tree, Node(tree, production));
			Suite.Call(tree, "treeProperties_Click", tree, System.EventArgs.Empty);
		}

		/// <summary>
		/// Matches rows by the numbered trigger name from the TriggerData tag rather than by text,
		/// because several rows can show the same document.
		/// </summary>
		static void Select(ListView list, string trigger)
		{
			foreach (ListViewItem item in list.Items)
				item.Selected = ((TriggerData)item.Tag).GetNumberedTrigger() == trigger;
		}

		[Fact]
		public void OpensOnCommittedProductionsAndListsEachDocumentOnceUnderItsNewestName()
		{
			// With Suite.SecondNotes seeded, Cars holds two documents named notes.txt, and both
			// rows are kept.
			Suite.Sample(Suite.SecondNotes);
			using (ObjectTree tree = Open())
			{
				TreeView view = Suite.Get<TreeView>(tree, "treeView1");
				// The root node's text is a single backslash, and Cars is its only child.
				Assert.Equal("\\", view.Nodes[0].Text);
				Assert.Equal(new[] { "Cars" }, new[] { view.Nodes[0].Nodes[0].Text });
				Assert.Single(view.Nodes[0].Nodes);
				view.SelectedNode = Node(tree, "Cars");
				ListView list = Suite.Get<ListView>(tree, "listView1");
				// Two documents of one name are both listed.
				Assert.Equal("notes.txt", list.Items[0].Text);
				Assert.Equal("notes.txt", list.Items[1].Text);
				Assert.Equal("wheel.dwg", list.Items[2].Text);
				Assert.Equal(3, list.Items.Count);
				// Image index 4 is expected for the .txt row and 3 for the .dwg row.
				Assert.Equal(4, list.Items[0].ImageIndex);
				Assert.Equal(3, list.Items[2].ImageIndex);
			}
		}

		[Fact]
		public void CreatesCustomTriggersAtTheNextFreeNumberAndStarForAllObjects()
		{
			Suite.Sample();
			using (ObjectTree tree = Open())
			{
				Custom("Document Checked In", false, "/usr/bin/notify", true);
				OnDocument(tree, "wheel.dwg");
				// The document trigger stores the document id as Param1 with type DocID, and
				// Document Checked In gives subtype 2.
				Assert.Equal(Suite.Wheel, Stored("DOCUMENTCMDR/Trigger1/Param1"));
				Assert.Equal("DocID", Stored("DOCUMENTCMDR/Trigger1/Param1Type"));
				Assert.Equal("2", Stored("DOCUMENTCMDR/Trigger1/SubtypeTrigger"));
				Assert.Equal("/usr/bin/notify", Stored("DOCUMENTCMDR/Trigger1/Action/Custom"));
				Assert.Equal("-v \"x\"", Stored("DOCUMENTCMDR/Trigger1/Action/CustomCommandLine"));
				// Apply-to-all stores * as Param1 in place of the production id.
				Custom("Object Added to Production", true, "/usr/bin/added");
				OnProduction(tree, "Cars");
				Assert.Equal("*", Stored("PRODUCTIONCMDR/Trigger1/Param1"));
				// The second production trigger takes the next free number, Trigger2. It keeps the
				// Cars id because apply-to-all is off, and Object Removed gives subtype 2.
				Custom("Object Removed from Production", false, "/usr/bin/removed");
				OnProduction(tree, "Cars");
				Assert.Equal(Suite.Cars, Stored("PRODUCTIONCMDR/Trigger2/Param1"));
				Assert.Equal("2", Stored("PRODUCTIONCMDR/Trigger2/SubtypeTrigger"));
			}
		}

		[Fact]
		public void EmailNeedsEveryFieldAndPromotionStoresTheLadderAndOneBasedStep()
		{
			// Seeds a Hotfix ladder row and a ProductionState row placing Cars on Hotfix,
			// alongside the Release ladder the wizard also offers.
			Suite.Sample(new object[] { "INSERT INTO PromotionLadders VALUES (?, ?, ?)", "Hotfix", 1, "Patch" },
				new object[] { "INSERT INTO ProductionState VALUES (?, ?, ?)", Suite.Cars, "Hotfix", 1 });
			using (ObjectTree tree = Open())
			{
				Suite.OnDialog("Trigger Setup Wizard", wizard =>
				{
					Gui.Wizard.Wizard steps = Suite.Get<Gui.Wizard.Wizard>(wizard, "trigWiz");
					Suite.Click(wizard, "Next >");
					Suite.Get<ComboBox>(wizard, "triggerEventDropdown").SelectedItem = "Promotion";
					Suite.Get<ComboBox>(wizard, "actionDropdown").SelectedItem = "email";
					Suite.Click(wizard, "Next >");
					ListBox ladders = Suite.Get<ListBox>(wizard, "ladderListbox");
					Assert.Equal(new[] { "Hotfix", "Release" }, System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Cast<string>(ladders.Items), name => name));
					ListBox stepList = Suite.Get<ListBox>(wizard, "stepListbox");
					// Another ladder's steps replace the first one's.
					ladders.SelectedItem = "Hotfix";
					ladders.SelectedItem = "Release";
					Assert.Equal(new object[] { "Draft", "Review", "Final" }, new System.Collections.ArrayList(stepList.Items).ToArray());
					// Index 1 is the second step, Review, which is stored one-based as Param3 "2".
					stepList.SelectedIndex = 1;
					Suite.Click(wizard, "Next >");
					// Back reloads the ladder page; Back from there leaves the ladder behind, so the
					// next Back reaches the welcome page.
					Suite.Click(wizard, "< Back");
					Assert.Same(Suite.Get<Gui.Wizard.WizardPage>(wizard, "promotionLadderChooser"), steps.Page);
					Suite.Click(wizard, "< Back");
					Suite.Click(wizard, "< Back");
					Assert.Same(Suite.Get<Gui.Wizard.WizardPage>(wizard, "Welcome"), steps.Page);
					// After going back to the welcome page, the ladder and step must be picked
					// again before moving on.
					Suite.Click(wizard, "Next >");
					Suite.Click(wizard, "Next >");
					ladders.SelectedItem = "Release";
					stepList.SelectedIndex = 1;
					Suite.Click(wizard, "Next >");
					ListBox groups = Suite.Get<ListBox>(wizard, "existingGroupsListbox");
					// Two groups are offered, and Managers is moved across by calling the private
					// add handler.
					Assert.Equal(2, groups.Items.Count);
					groups.SelectedItem = "Managers";
					Suite.Call(wizard, "addGroupButton_Click", wizard, System.EventArgs.Empty);
					Suite.Get<TextBox>(wizard, "subjectTextbox").Text = "Promoted";
					Suite.Get<TextBox>(wizard, "messageTextbox").Text = "%NAME% moved";
					Suite.Get<TextBox>(wizard, "smtpPortTextbox").Text = "25";
					Suite.Get<TextBox>(wizard, "smtpUsernameTextbox").Text = "mailer";
					// Next stays disabled while any email field is blank. The password is the last
					// field filled, so filling it alone turns NextEnabled on.
					Assert.False(steps.NextEnabled);
					Suite.Get<TextBox>(wizard, "smtpPasswordTextbox").Text = "secret";
					Assert.True(steps.NextEnabled);
					Suite.Click(wizard, "Finish");
				});
				OnProduction(tree, "Cars");
				Assert.Equal("Release", Stored("PMCMDR/Trigger1/Param2"));
				Assert.Equal("2", Stored("PMCMDR/Trigger1/Param3"));
				// Each field becomes one flag in this order, with -group taken from the added
				// group and -asHTML false. The whole string starts with a space.
				Assert.Equal(" -subject \"Promoted\" -mb \"%NAME% moved\" -port 25 -user \"mailer\" -pw \"secret\" -group \"Managers\" -asHTML false",
					Stored("PMCMDR/Trigger1/Action/CustomCommandLine"));
			}
		}

		[Fact]
		public void CancelBeforeTheActionIsCompleteWritesNothing()
		{
			Suite.Sample();
			using (ObjectTree tree = Open())
			{
				Suite.OnDialog("Trigger Setup Wizard", wizard =>
				{
					Suite.Click(wizard, "Next >");
					// Index 0 picks the first event offered. The check below expects nothing under
					// DOCUMENTCMDR after Cancel on the half-filled email page.
					Suite.Get<ComboBox>(wizard, "triggerEventDropdown").SelectedIndex = 0;
					Suite.Get<ComboBox>(wizard, "actionDropdown").SelectedItem = "email";
					Suite.Click(wizard, "Next >");
					Suite.Get<TextBox>(wizard, "subjectTextbox").Text = "Half done";
					Suite.Click(wizard, "Cancel");
				});
				OnDocument(tree, "notes.txt");
				// Stored gives an empty string here, the same value checked below for a trigger
				// path that has been removed.
				Assert.Equal("", Stored("DOCUMENTCMDR"));
			}
		}

		[Fact]
		public void ViewTriggersNamesEditsAndDeletesMovingTheLastIntoTheGap()
		{
			Suite.Sample();
			using (ObjectTree tree = Open())
			{
				// The first trigger has no program, so its row has no action columns.
				foreach (string program in new[] { "", "/bin/two", "/bin/three" })
				{
					Custom("Document Checked In", false, program);
					OnDocument(tree, "wheel.dwg");
				}
				Suite.OnDialog("View Triggers", view =>
				{
					ComboBox type = Suite.Get<ComboBox>(view, "comboViewTriggerType");
					type.SelectedItem = "Check In";
					ListView list = Suite.Get<ListView>(view, "listViewTriggers");
					// The Check In view lists all three document triggers, each row showing
					// wheel.dwg.
					Assert.Equal(3, list.Items.Count);
					Assert.Equal("wheel.dwg", list.Items[0].Text);
					Select(list, "Trigger1");
					Suite.OnDialog("Edit Trigger", edit =>
					{
						((EditTrigger)edit).Action = "/bin/ONE";
						Suite.Click(edit, "Save");
					});
					Suite.Call(view, "buttonEdit_Click", view, System.EventArgs.Empty);
					// The edited row's position is not fixed, so any of the three rows may hold
					// the new program.
					Assert.Contains("/bin/ONE", new[] { list.Items[0].SubItems[1].Text, list.Items[1].SubItems[1].Text, list.Items[2].SubItems[1].Text });
					Select(list, "Trigger2");
					Suite.OnDialog("Confirm Deletion", confirm => Suite.Click(confirm, "Yes"));
					// Deleting Trigger2 leaves two rows. In the store, Trigger3 is renumbered into
					// the Trigger2 gap and Trigger3 is gone, as the checks after the dialog show.
					Suite.Call(view, "buttonDelete_Click", view, System.EventArgs.Empty);
					Assert.Equal(2, list.Items.Count);
					view.Close();
				});
				// Opens View Triggers, which runs the handler registered above.
				Suite.Call(tree, "menuMainViewTriggers_Click", tree, System.EventArgs.Empty);
				Assert.Equal("/bin/ONE", Stored("DOCUMENTCMDR/Trigger1/Action/Custom"));
				Assert.Equal("/bin/three", Stored("DOCUMENTCMDR/Trigger2/Action/Custom"));
				Assert.Equal("", Stored("DOCUMENTCMDR/Trigger3"));
			}
		}

		[Fact]
		public void ExitFlushesTheEventsFile()
		{
			Suite.Sample();
			ObjectTree tree = Open();
			Custom("Document Checked Out", false, "/bin/out");
			OnDocument(tree, "wheel.dwg");
			// The events file is deleted after the trigger is saved, so the value found afterwards
			// must have been written by the exit handler.
			File.Delete(Trigger.GetEventsXmlFilePath());
			Suite.Call(tree, "menuMainExit_Click", tree, System.EventArgs.Empty);
			// Document Checked Out is stored under ACQUIRELOCKR, not DOCUMENTCMDR.
			Assert.Equal("/bin/out", Stored("ACQUIRELOCKR/Trigger1/Action/Custom"));
		}
	}
}
