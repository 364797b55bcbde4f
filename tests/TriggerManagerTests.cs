/*
 * Runs the same kinds of checks against the older TriggerManager window, loaded through the extern
 * alias older. In that window, each event's dialog is reached through an Add Trigger dialog. Open
 * clears the events file through TriggerManager2's classes before showing the older window, so
 * each test starts without triggers. Trigger registers nested dialog handlers, then opens Triggers
 * from a document row or from the Cars node, and the tests then compare the values Stored returns
 * for each command path.
 */
extern alias older;
using System.Windows.Forms;
using older::TriggerManager;
using Xunit;
using static Suite.Tests.Suite;

namespace Suite.Tests
{
	public class TriggerManagerTests
	{
		static ObjectTree Open()
		{
			new TriggerManager2.PropertyManagerInterface().DeleteProperty(TriggerManager2.Trigger.GetEventsXmlFilePath(), "Events", false);
			ObjectTree tree = new ObjectTree();
			tree.Show();
			TreeView view = Suite.Get<TreeView>(tree, "treeView1");
			// Waits until the root has children and the form is enabled before any handler is
			// called.
			Suite.PumpUntil(() => view.Nodes.Count > 0 && view.Nodes[0].Nodes.Count > 0 && tree.Enabled);
			return tree;
		}

		/// <summary>Opens Triggers on the document or production, picks the event and fills its dialog.</summary>
		static string[] Trigger(ObjectTree tree, string document, string production, string eventName, string program, bool applyToAll = false, string button = "Save")
		{
			// Filled inside the Add Trigger handler with every event the combo box offers, and
			// returned so callers can check that list.
			string[] offered = null;
			Suite.OnDialog("Add Trigger", add =>
			{
				ComboBox events = Suite.Get<ComboBox>(add, "comboEventType");
				offered = new string[events.Items.Count];
				events.Items.CopyTo(offered, 0);
				// The event dialog's handler is registered before the event is selected below,
				// which is where that dialog is expected to open.
				Suite.OnDialog("Trigger on " + eventName + " Event", dialog =>
				{
					Suite.Get<TextBox>(dialog, "textAction").Text = program;
					Suite.Get<TextBox>(dialog, "textActionParameters").Text = "-q";
					Suite.Get<CheckBox>(dialog, "checkBoxApplyToAll").Checked = applyToAll;
					// Only Promotion has ladder and step boxes, and Release and Final are picked
					// by item text.
					if (eventName == "Promotion")
					{
						Suite.Get<ComboBox>(dialog, "comboLadders").SelectedItem = "Release";
						Suite.Get<ComboBox>(dialog, "comboSteps").SelectedItem = "Final";
					}
					Suite.Click(dialog, button);
				});
				events.SelectedItem = eventName;
				// Add Trigger is closed after the event dialog has been handled.
				add.Close();
			});
			TreeView view = Suite.Get<TreeView>(tree, "treeView1");
			// Both branches act on the first child of the root node.
			TreeNode cars = view.Nodes[0].Nodes[0];
			if (document != null)
			{
				view.SelectedNode = cars;
				foreach (ListViewItem item in Suite.Get<ListView>(tree, "listView1").Items)
					item.Selected = item.Text == document;
				Suite.Call(tree, "listView1_DoubleClick", tree, System.EventArgs.Empty);
			}
			else
			{
				// As in the newer window's tests, the node is placed in the private _SelectedNode
				// field before the properties handler runs.
				typeof(ObjectTree).GetField("_SelectedNode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tree, cars);
				Suite.Call(tree, "treeProperties_Click", tree, System.EventArgs.Empty);
			}
			return offered;
		}

		[Fact]
		public void FileEventsWriteTheirCommandSubtypesAndFileParameter()
		{
			Suite.Sample(Suite.SecondNotes);
			using (ObjectTree tree = Open())
			{
				// Document rows offer exactly three events, in this order.
				Assert.Equal(new[] { "Check In", "Check Out", "Rename Document" }, Trigger(tree, "wheel.dwg", null, "Check In", "/bin/in"));
				Trigger(tree, "wheel.dwg", null, "Check Out", "/bin/out");
				Trigger(tree, "wheel.dwg", null, "Rename Document", "/bin/renamed");
				// Two documents of one name are both listed.
				Assert.Equal(3, Suite.Get<ListView>(tree, "listView1").Items.Count);
				Assert.Equal("2", Stored("DOCUMENTCMDR/Trigger1/SubtypeTrigger"));
				Assert.Equal("File Name", Stored("DOCUMENTCMDR/Trigger1/Param1Name"));
				Assert.Equal("DocID", Stored("DOCUMENTCMDR/Trigger1/Param1Type"));
				Assert.Equal(Suite.Wheel, Stored("DOCUMENTCMDR/Trigger1/Param1"));
				// MatchSubtype is 1 for DOCUMENTCMDR and 0 for ACQUIRELOCKR, where Check Out
				// lands. Rename Document becomes DOCUMENTCMDR Trigger2 with subtype 7.
				Assert.Equal("1", Stored("DOCUMENTCMDR/MatchSubtype"));
				Assert.Equal("0", Stored("ACQUIRELOCKR/MatchSubtype"));
				Assert.Equal("/bin/out", Stored("ACQUIRELOCKR/Trigger1/Action/Custom"));
				Assert.Equal("7", Stored("DOCUMENTCMDR/Trigger2/SubtypeTrigger"));
			}
		}

		[Fact]
		public void ProductionEventsAndPromotionWithLadderStepAndApplyToAll()
		{
			Suite.Sample();
			using (ObjectTree tree = Open())
			{
				// Productions offer seven events, in this order, and the first call also sets
				// apply-to-all for Add Object.
				Assert.Equal(new[] { "Promotion", "Add Object", "Remove Object", "Create Document", "Create Production", "Rename Production", "Obliterate Document" },
					Trigger(tree, null, "Cars", "Add Object", "/bin/added", true));
				Trigger(tree, null, "Cars", "Remove Object", "/bin/removed");
				Trigger(tree, null, "Cars", "Create Document", "/bin/created");
				Trigger(tree, null, "Cars", "Create Production", "/bin/made");
				Trigger(tree, null, "Cars", "Obliterate Document", "/bin/gone");
				Trigger(tree, null, "Cars", "Promotion", "/bin/promoted");
				// Cancel on Rename Production must store nothing.
				Trigger(tree, null, "Cars", "Rename Production", "/bin/never", false, "Cancel");
				// Add Object stores * with subtype 1, and Remove Object stores the Cars id with
				// subtype 2. PRODUCTIONCMDR ends at Trigger3, and DOCUMENTCMDR receives two of
				// these events, one with subtype 8 and a Production Name parameter.
				Assert.Equal("*", Stored("PRODUCTIONCMDR/Trigger1/Param1"));
				Assert.Equal("1", Stored("PRODUCTIONCMDR/Trigger1/SubtypeTrigger"));
				Assert.Equal("2", Stored("PRODUCTIONCMDR/Trigger2/SubtypeTrigger"));
				Assert.Equal(Suite.Cars, Stored("PRODUCTIONCMDR/Trigger2/Param1"));
				Assert.Equal("ProdID", Stored("PRODUCTIONCMDR/Trigger3/Param1Type"));
				Assert.Equal("", Stored("PRODUCTIONCMDR/Trigger4"));
				Assert.Equal("1", Stored("DOCUMENTCMDR/Trigger1/SubtypeTrigger"));
				Assert.Equal("8", Stored("DOCUMENTCMDR/Trigger2/SubtypeTrigger"));
				Assert.Equal("Production Name", Stored("DOCUMENTCMDR/Trigger2/Param1Name"));
				// Final is the third step of Release, so it is stored one-based as 3 with type
				// StepStage.
				Assert.Equal("Release", Stored("PMCMDR/Trigger1/Param2"));
				Assert.Equal("3", Stored("PMCMDR/Trigger1/Param3"));
				Assert.Equal("StepStage", Stored("PMCMDR/Trigger1/Param3Type"));
			}
		}

		[Fact]
		public void ViewTriggersListsWhatTheDialogsWroteAndExitCloses()
		{
			Suite.Sample();
			ObjectTree tree = Open();
			Trigger(tree, null, "Cars", "Promotion", "/bin/promoted");
			string[] row = null;
			Suite.OnDialog("View Triggers", view =>
			{
				// The Promote view lists the promotion trigger as production, ladder, step and
				// program.
				Suite.Get<ComboBox>(view, "comboViewTriggerType").SelectedItem = "Promote";
				ListViewItem item = Suite.Get<ListView>(view, "listViewTriggers").Items[0];
				row = new[] { item.Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text };
				view.Close();
			});
			Suite.Call(tree, "menuMainViewTriggers_Click", tree, System.EventArgs.Empty);
			Assert.Equal(new[] { "Cars", "Release", "Final", "/bin/promoted" }, row);
			// Exit disposes the form, which is why this test opens it without a using block.
			Suite.Call(tree, "menuMainExit_Click", tree, System.EventArgs.Empty);
			Assert.True(tree.IsDisposed);
		}
	}
}
