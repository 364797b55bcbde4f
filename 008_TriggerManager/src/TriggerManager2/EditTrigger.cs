/*
 * Lets the user change the program and arguments of a stored trigger. The caller fills Number,
 * EventName, EventCommand, Action and Parameters before showing the dialog. Number and EventName
 * feed the caption built on load, and EventCommand with Number picks the key that Save writes.
 * Save writes both values through PropertyManagerInterface into the file that
 * Trigger.GetEventsXmlFilePath gives and closes with OK. Cancel or Escape closes without writing
 * anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TriggerManager2
{
	/// <summary>
	/// Edits the action of one stored trigger: Save writes its program and arguments back to the
	/// events file; Cancel leaves the trigger as it was.
	/// </summary>
	public class EditTrigger : System.Windows.Forms.Form
	{
		private Label labelTrigger = new Label();
		private Label labelAction = new Label();
		private Label labelParameters = new Label();
		private TextBox textAction = new TextBox();
		private TextBox textParameters = new TextBox();
		private Button buttonSave = new Button();
		private Button buttonCancel = new Button();

		/// <summary>The digits of the trigger's TriggerN name.</summary>
		public string Number;
		public string ObjectID;
		public string EventName;
		public string EventCommand;

		public EditTrigger()
		{
			labelTrigger.SetBounds(8, 8, 384, 20);
			labelAction.Text = "Action:";
			labelAction.SetBounds(8, 36, 80, 20);
			textAction.SetBounds(96, 34, 296, 20);
			labelParameters.Text = "Action Options:";
			labelParameters.SetBounds(8, 64, 88, 20);
			textParameters.SetBounds(96, 62, 296, 20);
			buttonSave.Text = "Save";
			buttonSave.Location = new Point(232, 96);
			buttonSave.Click += new EventHandler(buttonSave_Click);
			buttonCancel.Text = "Cancel";
			buttonCancel.Location = new Point(316, 96);
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { labelTrigger, labelAction, textAction, labelParameters, textParameters, buttonSave, buttonCancel });
			AcceptButton = buttonSave;
			CancelButton = buttonCancel;
			ClientSize = new Size(400, 128);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Edit Trigger";
		}

		public string Action
		{
			get { return textAction.Text; }
			set { textAction.Text = value; }
		}

		public string Parameters
		{
			get { return textParameters.Text; }
			set { textParameters.Text = value; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The caption is built on load, after the caller has set EventName and Number;
			// changing them later does not change it.
			labelTrigger.Text = EventName + ", Trigger" + Number;
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			PropertyManagerInterface pm = new PropertyManagerInterface();
			// For EventCommand "7" and Number "2" the key is Events/byCommand/7/Trigger2/Action/,
			// under which Custom takes the program and CustomCommandLine takes its arguments.
			string key = "Events/byCommand/" + EventCommand + "/Trigger" + Number + "/Action/";
			pm.SetProperty(Trigger.GetEventsXmlFilePath(), key + "Custom", Action, false);
			pm.SetProperty(Trigger.GetEventsXmlFilePath(), key + "CustomCommandLine", Parameters, false);
			// Setting DialogResult closes the modal dialog, and this happens only after both
			// properties have been written.
			DialogResult = DialogResult.OK;
		}
	}
}
