using System.Data.Odbc;
using System.Windows.Forms;

namespace TriggerManager
{
	/// <summary>
	/// The AddTriggerRenameProduction dialog for the Promotion event, which also chooses the ladder
	/// (from the production's ProductionState) and the step (that ladder's steps in order), read
	/// through TriggerManager2's PropertyManagerInterface and stored as the trigger's second and
	/// third parameters.
	/// </summary>
	public class AddTriggerPromotionLadder : AddTriggerRenameProduction
	{
		private ComboBox comboLadders = new ComboBox();
		private ComboBox comboSteps = new ComboBox();
		private TriggerManager2.PropertyManagerInterface _pm = new TriggerManager2.PropertyManagerInterface();

		public AddTriggerPromotionLadder(ObjectTree tsObjectTree, string tsObjectID,
			OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter, OdbcCommand tsOdbcCommand)
			: base(tsObjectTree, tsObjectID, tsOdbc, tsOdbcAdapter, tsOdbcCommand)
		{
			_sEventName = "Promotion";
			_sEventType = new EventData().GetEventID(_sEventName);
			Text = "Trigger on Promotion Event";

			foreach (Control control in Controls)
				control.Top += 64;
			Height += 64;
			Label labelLadder = new Label();
			labelLadder.Text = "Promotion Ladder";
			labelLadder.SetBounds(8, 8, 112, 16);
			comboLadders.SetBounds(120, 6, 224, 21);
			Label labelStep = new Label();
			labelStep.Text = "Promotion Step";
			labelStep.SetBounds(8, 40, 112, 16);
			comboSteps.SetBounds(120, 38, 224, 21);
			comboLadders.DropDownStyle = ComboBoxStyle.DropDownList;
			comboSteps.DropDownStyle = ComboBoxStyle.DropDownList;
			comboLadders.SelectedIndexChanged += new System.EventHandler(comboLadders_SelectedIndexChanged);
			Controls.AddRange(new Control[] { labelLadder, comboLadders, labelStep, comboSteps });

			_pm.openConnection();
			comboLadders.Items.AddRange(_pm.getLadders(tsObjectID));
		}

		private void comboLadders_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboSteps.Items.Clear();
			comboSteps.Items.AddRange(_pm.getSteps((string)comboLadders.SelectedItem));
		}

		/// <summary>
		/// Adds the ladder and the 1-based step as Param2 and Param3, as TriggerManager2 writes them.
		/// </summary>
		protected override int WriteNewTrigger(string tsPath, string tsNumberedTrigger)
		{
			base.WriteNewTrigger(tsPath, tsNumberedTrigger);
			string sTrigger = "Events/byCommand/" + _sEventType + "/" + tsNumberedTrigger + "/";
			PMSetProperty(tsPath, sTrigger + "Param2", (string)comboLadders.SelectedItem, false);
			PMSetProperty(tsPath, sTrigger + "Param2Name", "Ladder Name", false);
			PMSetProperty(tsPath, sTrigger + "Param2Type", "LadderName", false);
			PMSetProperty(tsPath, sTrigger + "Param3", (comboSteps.SelectedIndex + 1).ToString(), false);
			PMSetProperty(tsPath, sTrigger + "Param3Name", "Step", false);
			PMSetProperty(tsPath, sTrigger + "Param3Type", "StepStage", false);
			return 0;
		}
	}
}
