/*
 * Shows a fixed-size dialog that creates or edits a trigger on the production rename command event
 * (PRODUCTIONCMDR) and stores an action program with its arguments. Callers may set _sAction,
 * _sActionOptions and _sNumberedTrigger after construction, then call Initialize to copy them into
 * the text boxes and show an existing trigger's apply-to-all flag. Saving first calls
 * ObjectTree.WriteNewTrigger. The overridable WriteNewTrigger then records the production name
 * parameter's label and type under the same trigger node in the events file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Runtime.InteropServices;    


namespace TriggerManager
{
	/// <summary>
	/// Summary description for AddTriggerRenameProduction.
	/// </summary>
	public class AddTriggerRenameProduction : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Panel panelAction;
		private System.Windows.Forms.TextBox textActionParameters;
		private System.Windows.Forms.TextBox textAction;
		private System.Windows.Forms.Label labelActionParameters;
		private System.Windows.Forms.Label labelAction;
		protected string                     _sEventType;
		protected string                     _sEventName;
		private OdbcConnection               _Odbc;
		private OdbcDataAdapter              _Adapter;
		private OdbcCommand                  _Command;
		private ObjectTree                   _ObjectTree;
		private string                       _sObjectID;
		public  string                       _sAction;
		public  string                       _sActionOptions;
		/// <summary>
		/// Null when adding. Otherwise it names the existing trigger node that Save overwrites.
		/// </summary>
		public  string                       _sNumberedTrigger;
		private System.Windows.Forms.CheckBox checkBoxApplyToAll;
		
	    [DllImport("Languages\\SVEng.DLL")]
		public static extern int LoadString ( string sControlName, string sId, ref string sValue );
		/// <summary>
		/// These CSPM.DLL entry points are imported by ordinal rather than by name.
		/// </summary>
		[DllImport("CSPM.DLL", EntryPoint = "#107")]
		public static extern char PMInitialize(string tsPassword);
		[DllImport("CSPM.DLL", EntryPoint = "#108")]
		public static extern bool PMSetProperty(string tsType, string tsPropertyPath, 
			                                	string tsPropertyValue, bool tbEncrypt);
		[DllImport("CSPM.DLL", EntryPoint = "#109")]
		public static extern bool PMGetProperty(string tsType, string tsPropertyPath, 
			                                	ref string tsPropertyValue, bool tbDecrypt);


		private System.ComponentModel.Container components = null;

		public AddTriggerRenameProduction(ObjectTree tsObjectTree, string tsObjectID,
			                          OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter,
									  OdbcCommand tsOdbcCommand)
		{
			_sEventType = "PRODUCTIONCMDR";
			_sEventName = "Rename Production";

			InitializeComponent();
			CenterToParent();

			_ObjectTree       = tsObjectTree;
			_Odbc             = tsOdbc;
			_Adapter          = tsOdbcAdapter;
			_Command          = tsOdbcCommand;
			_sObjectID        = tsObjectID;
		}

		/// <summary>
		/// The constructor ignores the public fields, so call this only after setting them. Null
		/// fields keep the empty defaults.
		/// </summary>
		public void Initialize()
		{
			if(_sAction != null)
			{
				textAction.Text = _sAction;
			}

			if(_sActionOptions != null)
			{
				textActionParameters.Text = _sActionOptions;
			}

			if(_sNumberedTrigger != null)
			{
				// With "Trigger3", this reads "Events/byCommand/PRODUCTIONCMDR/Trigger3/Param1".
				string sPropertyPath  = "Events/byCommand/" + _sEventType + "/"
					                    + _sNumberedTrigger + "/Param1";
				// A preset 256-character '\0' buffer is handed to PMGetProperty by ref for it to
				// overwrite.
				string sApplyToAll	  = new string('\0', 256);
				PMGetProperty(_ObjectTree.GetEventsXmlFilePath(), sPropertyPath,
					ref sApplyToAll, false);

				// Only an exact "*" counts as apply-to-all.
				if(sApplyToAll == "*")
				{
					checkBoxApplyToAll.Checked = true;
				}

				// The check box becomes read-only for any existing trigger, even when it stays
				// unchecked.
				checkBoxApplyToAll.Enabled = false;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panelAction = new System.Windows.Forms.Panel();
			this.textActionParameters = new System.Windows.Forms.TextBox();
			this.textAction = new System.Windows.Forms.TextBox();
			this.labelActionParameters = new System.Windows.Forms.Label();
			this.labelAction = new System.Windows.Forms.Label();
			this.checkBoxApplyToAll = new System.Windows.Forms.CheckBox();
			this.panelAction.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(192, 144);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.TabIndex = 13;
			this.buttonSave.Text = "Save";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(272, 144);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 12;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// panelAction
			// 
			this.panelAction.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.textActionParameters,
																					  this.textAction,
																					  this.labelActionParameters,
																					  this.labelAction,
																					  this.checkBoxApplyToAll});
			this.panelAction.Name = "panelAction";
			this.panelAction.Size = new System.Drawing.Size(352, 136);
			this.panelAction.TabIndex = 11;
			// 
			// textActionParameters
			// 
			this.textActionParameters.Location = new System.Drawing.Point(8, 48);
			this.textActionParameters.Multiline = true;
			this.textActionParameters.Name = "textActionParameters";
			this.textActionParameters.Size = new System.Drawing.Size(336, 48);
			this.textActionParameters.TabIndex = 3;
			this.textActionParameters.Text = "";
			// 
			// textAction
			// 
			this.textAction.Location = new System.Drawing.Point(120, 8);
			this.textAction.Name = "textAction";
			this.textAction.Size = new System.Drawing.Size(224, 20);
			this.textAction.TabIndex = 2;
			this.textAction.Text = "";
			// 
			// labelActionParameters
			// 
			this.labelActionParameters.Location = new System.Drawing.Point(8, 32);
			this.labelActionParameters.Name = "labelActionParameters";
			this.labelActionParameters.Size = new System.Drawing.Size(168, 16);
			this.labelActionParameters.TabIndex = 1;
			this.labelActionParameters.Text = "Program Arguments";
			// 
			// labelAction
			// 
			this.labelAction.Location = new System.Drawing.Point(8, 8);
			this.labelAction.Name = "labelAction";
			this.labelAction.Size = new System.Drawing.Size(100, 16);
			this.labelAction.TabIndex = 0;
			this.labelAction.Text = "Action";
			// 
			// checkBoxApplyToAll
			// 
			this.checkBoxApplyToAll.Location = new System.Drawing.Point(8, 104);
			this.checkBoxApplyToAll.Name = "checkBoxApplyToAll";
			this.checkBoxApplyToAll.Size = new System.Drawing.Size(336, 24);
			this.checkBoxApplyToAll.TabIndex = 14;
			this.checkBoxApplyToAll.Text = "Apply this trigger to all objects";
			// 
			// AddTriggerRenameProduction
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 176);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonSave,
																		  this.buttonCancel,
																		  this.panelAction});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "AddTriggerRenameProduction";
			this.Text = "Trigger on Rename Production Event";
			this.panelAction.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			int nTriggerNumber = _ObjectTree.GetLastNumberedTrigger(_sEventType, 
				                 _ObjectTree.GetEventsXmlFilePath());

			string sPath = _ObjectTree.GetEventsXmlFilePath();

			if(_sNumberedTrigger == null)
			{
				// The node name joins "Trigger" with the number from GetLastNumberedTrigger. A
				// return of 5 gives "Trigger5".
				string sNumberedTrigger = "Trigger" + nTriggerNumber;

				// Unlike the document rename form, the match subtype here is the literal "1"
				// rather than a field.
				_ObjectTree.WriteNewTrigger(_sEventType, _sEventName, "1", 
						checkBoxApplyToAll.Checked,
						_sObjectID, textAction.Text, textActionParameters.Text,
						sPath, sNumberedTrigger);

				    WriteNewTrigger(sPath, sNumberedTrigger);
			}
			else
			{
				// When editing, the existing node name is reused for both writes, so its entries
				// are rewritten in place.
				_ObjectTree.WriteNewTrigger(_sEventType, _sEventName, "1",
						checkBoxApplyToAll.Checked,
						_sObjectID, textAction.Text, textActionParameters.Text,
						sPath, _sNumberedTrigger);

				WriteNewTrigger(sPath, _sNumberedTrigger);
			}

			// Closing happens whether or not the writes succeeded.
			this.Close();
		}

        /// <summary>
        /// Adds the first parameter's label and type under the same trigger node, unencrypted.
        /// tsNumberedTrigger is the full name, such as "Trigger3". Always returns 0.
        /// </summary>
        protected virtual int WriteNewTrigger(string tsPath, string tsNumberedTrigger)
		{
			// Same layout as the read in Initialize, but with the leaf Param1Name. For "Trigger5"
			// this gives "Events/byCommand/PRODUCTIONCMDR/Trigger5/Param1Name".
			string sPropertyPath  = "Events/byCommand/" + _sEventType + "/"
				                    + tsNumberedTrigger + "/Param1Name";
			PMSetProperty(tsPath,
				sPropertyPath, "Production Name", false);

			sPropertyPath     = "Events/byCommand/" + _sEventType + "/"
				                    + tsNumberedTrigger + "/Param1Type";
			PMSetProperty(tsPath,
				sPropertyPath, "ProdID", false);

			return 0;
		}

	}
}
