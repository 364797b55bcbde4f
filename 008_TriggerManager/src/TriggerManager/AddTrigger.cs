/*
 * Lets the user choose an event type for a production or file object and opens a matching setup
 * dialog for that event. The caller constructs the form with the object tree, event data and
 * object type, sets the public name and ID fields, then calls Initialize. Initialize reads the DSN
 * from the native global property store, opens an ODBC connection, fills the event list and hides
 * the promotion and action panels. Picking an event opens a modal dialog that shares this form's
 * connection, adapter and command. The promotion ladder and step lists query the database, and
 * Dispose closes the connection.
 */
namespace TriggerManager
{
    using System.Data.Odbc;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class AddTrigger : Form
    {
        [DllImport("Languages\\SVEng.DLL", EntryPoint="LoadString", CharSet=CharSet.Ansi)]
        public static extern int LoadString(string sControlName, string sId, ref string sValue);
        /// <summary>
        /// Opened in Initialize and owned by this form. The same connection, adapter and command
        /// are handed to each event dialog, and the promotion queries also run on this connection.
        /// </summary>
        private OdbcConnection _Odbc;
        private OdbcDataAdapter _Adapter;
        private OdbcCommand _Command;
        private Label labelObjectName;
        private Label labelObjectID;
        private Label labelEventType;
        private ComboBox comboEventType;
        private Panel panelEvent1;
        /// <summary>
        /// Set by the caller before Initialize, which copies it into the name label. Changing it
        /// later does not update the label.
        /// </summary>
        public string _sObjectName;
        private Button buttonAddTrigger;
        private Button buttonCancel;
        /// <summary>
        /// Set by the caller before Initialize. It becomes the label's ID text, the ProdID bound
        /// into the ladder query, and an argument to each event dialog. A null value is sent to the
        /// query as an empty string.
        /// </summary>
        public string _sObjectID;
        private ComboBox comboPromotionLadders;
        private Panel panelPromotion;
        private ComboBox comboPromotionSteps;
        private Label labelPromotionStep;
        private Label labelPromotionLadder;
        private Label labelAction;
        private Panel panelAction;
        private TextBox textActionParameters;
        private TextBox textAction;
        private Label labelActionParameters;
        private ObjectTree _ObjectTree;
        private EventData _EventData;
        private ObjectTypes _ObjectType;
        private Container components = null;
        /// <summary>
        /// Chooses which event names GetEventNames returns for the event combo.
        /// </summary>
        public enum ObjectTypes
        {
            ObjectType_Production = 1,
            ObjectType_File = 2
        }
        [DllImport("CSPM.DLL", EntryPoint="#107", CharSet=CharSet.Ansi)]
        public static extern char PMInitialize(string tsPassword);
        [DllImport("CSPM.DLL", EntryPoint="#108", CharSet=CharSet.Ansi)]
        public static extern bool PMSetProperty(
                string tsType,
                string tsPropertyPath,
                string tsPropertyValue,
                bool tbEncrypt);
        /// <summary>
        /// Fills tsPropertyValue through a caller-allocated ANSI buffer. GetProperty supplies 256
        /// NUL characters, so a value the call leaves untouched reads as empty.
        /// </summary>
        [DllImport("CSPM.DLL", EntryPoint="#109", CharSet=CharSet.Ansi)]
        public static extern bool PMGetProperty(
                string tsType,
                string tsPropertyPath,
                ref string tsPropertyValue,
                bool tbDecrypt);

        /// <summary>
        /// Only stores the collaborators and builds the controls; no database work happens here.
        /// Initialize must be called before the handlers run, or the connection fields are still
        /// null.
        /// </summary>
        public AddTrigger(ObjectTree tObjectTree, EventData tEventData, ObjectTypes tObjectType)
        {
            _ObjectTree = tObjectTree;
            _EventData = tEventData;
            _ObjectType = tObjectType;

            InitializeComponent();
            CenterToParent();
        }

        public void Initialize()
        {
            // The DSN name comes from the global property store, with a fixed default when the
            // store returns nothing or the native call fails. For example, a stored value X yields
            // the connection string DSN=X.
            string sConnect = "DSN=" + GetProperty("GlobalProperties/DatabaseParameters/DSN", "pelleVioDS");
            _Odbc = new OdbcConnection(sConnect);
            // Opening here means an unreachable data source throws out of Initialize. Otherwise
            // the connection stays open until Dispose.
            _Odbc.Open();
            _Adapter = new OdbcDataAdapter();
            _Command = new OdbcCommand();
            _Command.Connection = _Odbc;

            panelEvent1.Controls.Add(labelObjectName);
            panelEvent1.Controls.Add(labelObjectID);
            panelEvent1.Controls.Add(comboEventType);

            labelObjectName.Text = "Object Name: " + _sObjectName;
            labelObjectID.Text = "Object ID: " + _sObjectID;

            comboEventType.DropDownStyle = ComboBoxStyle.DropDownList;

            // Names are added in the order returned. The switch in
            // comboEventType_SelectedIndexChanged matches them by exact text, so a name spelled or
            // cased differently opens no dialog.
            string[] asEventTypes = _EventData.GetEventNames(_ObjectType);
            comboEventType.Items.AddRange(asEventTypes);

            panelPromotion.Controls.Add(labelPromotionLadder);
            panelPromotion.Controls.Add(labelPromotionStep);
            panelPromotion.Controls.Add(comboPromotionLadders);
            panelPromotion.Controls.Add(comboPromotionSteps);

            comboPromotionLadders.DropDownStyle = ComboBoxStyle.DropDownList;
            comboPromotionSteps.DropDownStyle = ComboBoxStyle.DropDownList;

            panelAction.Controls.Add(labelAction);
            panelAction.Controls.Add(labelActionParameters);
            panelAction.Controls.Add(textAction);
            panelAction.Controls.Add(textActionParameters);

            comboPromotionLadders.DropDownStyle = ComboBoxStyle.DropDownList;
            comboPromotionSteps.DropDownStyle = ComboBoxStyle.DropDownList;

            // Runs last so the form starts with only the event panel active. The promotion panel
            // reappears only through ShowPromotionOptions, and the action panel only through the
            // step combo's handler.
            HideCriteriaSelectors();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The connection opened in Initialize.
            if (disposing && _Odbc != null)
                _Odbc.Close();
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// The layout places the event panel at the top, the promotion panel at y 104, the action
		/// panel at y 200 and the buttons at y 312. The Add Trigger button starts hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelObjectName = new System.Windows.Forms.Label();
			this.labelObjectID = new System.Windows.Forms.Label();
			this.comboEventType = new System.Windows.Forms.ComboBox();
			this.labelEventType = new System.Windows.Forms.Label();
			this.panelEvent1 = new System.Windows.Forms.Panel();
			this.buttonAddTrigger = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboPromotionLadders = new System.Windows.Forms.ComboBox();
			this.panelPromotion = new System.Windows.Forms.Panel();
			this.comboPromotionSteps = new System.Windows.Forms.ComboBox();
			this.labelPromotionStep = new System.Windows.Forms.Label();
			this.labelPromotionLadder = new System.Windows.Forms.Label();
			this.labelAction = new System.Windows.Forms.Label();
			this.panelAction = new System.Windows.Forms.Panel();
			this.textActionParameters = new System.Windows.Forms.TextBox();
			this.textAction = new System.Windows.Forms.TextBox();
			this.labelActionParameters = new System.Windows.Forms.Label();
			this.panelEvent1.SuspendLayout();
			this.panelPromotion.SuspendLayout();
			this.panelAction.SuspendLayout();
			this.SuspendLayout();
		
			// labelObjectName
			// 
			this.labelObjectName.Location = new System.Drawing.Point(8, 8);
			this.labelObjectName.Name = "labelObjectName";
			this.labelObjectName.Size = new System.Drawing.Size(336, 16);
			this.labelObjectName.TabIndex = 0;
			this.labelObjectName.Text = "Object Name";
		
			// labelObjectID
			// 
			this.labelObjectID.Location = new System.Drawing.Point(8, 32);
			this.labelObjectID.Name = "labelObjectID";
			this.labelObjectID.Size = new System.Drawing.Size(336, 16);
			this.labelObjectID.TabIndex = 1;
			this.labelObjectID.Text = "ObjectID";
		
			// comboEventType
			// 
			this.comboEventType.Location = new System.Drawing.Point(120, 56);
			this.comboEventType.Name = "comboEventType";
			this.comboEventType.Size = new System.Drawing.Size(224, 21);
			this.comboEventType.TabIndex = 2;
			this.comboEventType.Text = "Select Event";
			this.comboEventType.SelectedIndexChanged += new System.EventHandler(this.comboEventType_SelectedIndexChanged);
		
			// labelEventType
			// 
			this.labelEventType.Location = new System.Drawing.Point(8, 56);
			this.labelEventType.Name = "labelEventType";
			this.labelEventType.Size = new System.Drawing.Size(104, 16);
			this.labelEventType.TabIndex = 3;
			this.labelEventType.Text = "Event Type";
		
			// panelEvent1
			// 
			this.panelEvent1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.labelEventType, 
                                                                                      this.labelObjectName, 
                                                                                      this.comboEventType, 
                                                                                      this.labelObjectID});
			this.panelEvent1.Name = "panelEvent1";
			this.panelEvent1.Size = new System.Drawing.Size(352, 88);
			this.panelEvent1.TabIndex = 4;
		
			// buttonAddTrigger
			// 
			this.buttonAddTrigger.Location = new System.Drawing.Point(184, 312);
			this.buttonAddTrigger.Name = "buttonAddTrigger";
			this.buttonAddTrigger.TabIndex = 7;
			this.buttonAddTrigger.Text = "Add Trigger";
			this.buttonAddTrigger.Visible = false;
			this.buttonAddTrigger.Click += new System.EventHandler(this.buttonAddTrigger_Click);
		
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(272, 312);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Close";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
		
			// comboPromotionLadders
			// 
			this.comboPromotionLadders.ItemHeight = 13;
			this.comboPromotionLadders.Location = new System.Drawing.Point(8, 32);
			this.comboPromotionLadders.Name = "comboPromotionLadders";
			this.comboPromotionLadders.Size = new System.Drawing.Size(168, 21);
			this.comboPromotionLadders.TabIndex = 2;
			this.comboPromotionLadders.Text = "Ladder";
			this.comboPromotionLadders.SelectedIndexChanged += new System.EventHandler(this.comboPromotionLadders_SelectedIndexChanged);
		
			// panelPromotion
			// 
			this.panelPromotion.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.comboPromotionLadders, 
                                                                                         this.comboPromotionSteps, 
                                                                                         this.labelPromotionStep, 
                                                                                         this.labelPromotionLadder});
			this.panelPromotion.Location = new System.Drawing.Point(0, 104);
			this.panelPromotion.Name = "panelPromotion";
			this.panelPromotion.Size = new System.Drawing.Size(352, 80);
			this.panelPromotion.TabIndex = 5;
		
			// comboPromotionSteps
			// 
			this.comboPromotionSteps.Location = new System.Drawing.Point(176, 32);
			this.comboPromotionSteps.Name = "comboPromotionSteps";
			this.comboPromotionSteps.Size = new System.Drawing.Size(168, 21);
			this.comboPromotionSteps.TabIndex = 3;
			this.comboPromotionSteps.SelectedIndexChanged += new System.EventHandler(this.comboPromotionSteps_SelectedIndexChanged);
		
			// labelPromotionStep
			// 
			this.labelPromotionStep.Location = new System.Drawing.Point(176, 8);
			this.labelPromotionStep.Name = "labelPromotionStep";
			this.labelPromotionStep.Size = new System.Drawing.Size(168, 16);
			this.labelPromotionStep.TabIndex = 1;

			// labelPromotionLadder
			// 
			this.labelPromotionLadder.Location = new System.Drawing.Point(8, 8);
			this.labelPromotionLadder.Name = "labelPromotionLadder";
			this.labelPromotionLadder.Size = new System.Drawing.Size(168, 16);
			this.labelPromotionLadder.TabIndex = 0;
		
			// labelAction
			// 
			this.labelAction.Location = new System.Drawing.Point(8, 8);
			this.labelAction.Name = "labelAction";
			this.labelAction.Size = new System.Drawing.Size(100, 16);
			this.labelAction.TabIndex = 0;
			this.labelAction.Text = "Action";
		
			// panelAction
			// 
			this.panelAction.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.textActionParameters, 
                                                                                      this.textAction, 
                                                                                      this.labelActionParameters, 
                                                                                      this.labelAction});
			this.panelAction.Location = new System.Drawing.Point(0, 200);
			this.panelAction.Name = "panelAction";
			this.panelAction.Size = new System.Drawing.Size(352, 104);
			this.panelAction.TabIndex = 6;
		
			// textActionParameters
			// 
			this.textActionParameters.Location = new System.Drawing.Point(8, 48);
			this.textActionParameters.Multiline = true;
			this.textActionParameters.Name = "textActionParameters";
			this.textActionParameters.Size = new System.Drawing.Size(336, 48);
			this.textActionParameters.TabIndex = 3;
			this.textActionParameters.Text = "";
		
			// textAction
			// 
			this.textAction.Location = new System.Drawing.Point(120, 8);
			this.textAction.Name = "textAction";
			this.textAction.Size = new System.Drawing.Size(224, 20);
			this.textAction.TabIndex = 2;
			this.textAction.Text = "";
		
			// labelActionParameters
			// 
			this.labelActionParameters.Location = new System.Drawing.Point(8, 32);
			this.labelActionParameters.Name = "labelActionParameters";
			this.labelActionParameters.Size = new System.Drawing.Size(168, 16);
			this.labelActionParameters.TabIndex = 1;
		
			// AddTrigger
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 88);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.buttonCancel, 
                                                                          this.buttonAddTrigger, 
                                                                          this.panelAction, 
                                                                          this.panelPromotion, 
                                                                          this.panelEvent1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "AddTrigger";
			this.Text = "Add Trigger";
			this.panelEvent1.ResumeLayout(false);
			this.panelPromotion.ResumeLayout(false);
			this.panelAction.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Events
		
		/// <summary>
		/// Lists the distinct ladders recorded for the current object. Under ODBC the ? placeholder
		/// is positional, so the parameter name is ignored and only the order of parameters counts.
		/// Clearing first stops ladders from an earlier call from piling up in the combo.
		/// </summary>
		private void ShowPromotionOptions()
		{
            comboPromotionLadders.Items.Clear();

            panelPromotion.Enabled = true;
            panelPromotion.Visible = true;

            DataSet dsLadders = new DataSet();
            OdbcDataAdapter aLadders = new OdbcDataAdapter("SELECT DISTINCT LadderName FROM ProductionState WHERE ProdID=?", _Odbc);
            aLadders.SelectCommand.Parameters.Add(new OdbcParameter("ProdID", _sObjectID ?? ""));
            aLadders.Fill(dsLadders, "Ladders");
            foreach (DataRow row in dsLadders.Tables["Ladders"].Rows)
            {
                comboPromotionLadders.Items.Add((string)row["LadderName"]);
            }
		}

        private void ShowCheckInOptions()
		{
		}
				
		private void ShowProductionVersionOptions()
		{
		}

		#endregion

        #region FormEvents
		private void comboEventType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Each event name opens its own modal setup dialog that shares this form's connection,
            // adapter and command, and is disposed once closed. Names not listed here do nothing.
            switch ((string)comboEventType.SelectedItem)
            {
                case "Promotion":
                    {
                        // ShowDialog blocks until the dialog closes, so Dispose runs only after
                        // the user finishes. The shared connection is not disposed here, so it
                        // stays usable for the next selection.
                        AddTriggerPromotionLadder addTrigger = new AddTriggerPromotionLadder(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Check In":
                    {
                        AddTriggerCheckIn addTrigger = new AddTriggerCheckIn(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Check Out":
                    {
                        AddTriggerCheckOut addTrigger = new AddTriggerCheckOut(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Add Object":
                    {
                        AddTriggerAddObjectToProduction addTrigger = new AddTriggerAddObjectToProduction(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Remove Object":
                    {
                        AddTriggerRemoveObjectFromProduction addTrigger = new AddTriggerRemoveObjectFromProduction(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Create Document":
                    {
                        AddTriggerCreateDocument addTrigger = new AddTriggerCreateDocument(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Create Production":
                    {
                        AddTriggerCreateProduction addTrigger = new AddTriggerCreateProduction(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Rename Document":
                    {
                        AddTriggerRenameDocument addTrigger = new AddTriggerRenameDocument(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Rename Production":
                    {
                        AddTriggerRenameProduction addTrigger = new AddTriggerRenameProduction(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Obliterate Document":
                    {
                        AddTriggerObliterateDocument addTrigger = new AddTriggerObliterateDocument(_ObjectTree, _sObjectID, _Odbc, _Adapter, _Command);
                        addTrigger.ShowDialog();
                        addTrigger.Dispose();

                        break;
                    }
                case "Production version":
                    {
                        ShowProductionVersionOptions();
                        break;
                    }
            }
		}
		
        /// <summary>
        /// Reloads the step list for the chosen ladder, sorted by the Step column so steps appear
        /// in ladder order. Clearing first drops the previous ladder's steps. A null selection
        /// queries with an empty name, which matches only a ladder stored under that name.
        /// </summary>
        private void comboPromotionLadders_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            comboPromotionSteps.Items.Clear();

            DataSet dsSteps = new DataSet();
            OdbcDataAdapter aSteps = new OdbcDataAdapter("SELECT StepName FROM PromotionLadders WHERE LadderName=? ORDER BY Step", _Odbc);
            aSteps.SelectCommand.Parameters.Add(new OdbcParameter("LadderName", (string)comboPromotionLadders.SelectedItem ?? ""));
            aSteps.Fill(dsSteps, "Steps");
            foreach (DataRow row in dsSteps.Tables["Steps"].Rows)
            {
                comboPromotionSteps.Items.Add((string)row["StepName"]);
            }
		}

        /// <summary>
        /// Reads a property from the GLOBAL scope of the native store. The buffer is prefilled with
        /// NUL characters, so if the call writes nothing the first character is still NUL and the
        /// default is returned. Any exception, such as the DLL failing to load, also returns the
        /// default.
        /// </summary>
        private string GetProperty(string tsPath, string tsDefaultValue, bool tbDecrypt)
        {
            try
            {
                string sValue = "".PadRight(256, '\x0');
                PMGetProperty("GLOBAL", tsPath, ref sValue, tbDecrypt);

                if (sValue == null || sValue[0] == '\x0')
                    return tsDefaultValue;

                return sValue;
            }
            catch
            {
                return tsDefaultValue;
            }
        }

        /// <summary>
        /// Shorthand that reads the value without decryption.
        /// </summary>
        private string GetProperty(string tsPath, string tsDefaultValue)
        {
            return GetProperty(tsPath, tsDefaultValue, false);
        }

        /// <summary>
        /// Disables the panels as well as hiding them, so their controls cannot take focus or
        /// input.
        /// </summary>
        private void HideCriteriaSelectors()
        {
            panelPromotion.Enabled = false;
            panelPromotion.Visible = false;

            panelAction.Enabled = false;
            panelAction.Visible = false;
        }

        /// <summary>
        /// Reveals the action inputs once a step is picked. HideCriteriaSelectors is what hides
        /// them again.
        /// </summary>
        private void comboPromotionSteps_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            panelAction.Enabled = true;
            panelAction.Visible = true;
        }
        #endregion
        #region ButtonEvents
        /// <summary>
        /// Requires a ladder, a step and an action text. With DropDownList combos, Text stays empty
        /// until an item is chosen, so this effectively checks that both selections were made. On
        /// failure the message is shown and the form stays open.
        /// </summary>
        private void buttonAddTrigger_Click(object sender, System.EventArgs e)
        {
            if (comboPromotionLadders.Text.Length == 0
                || comboPromotionSteps.Text.Length == 0
                || textAction.Text.Length == 0)
            {
                MessageBox.Show(this, "There is an error with one of your trigger criteria.", "pelleVio Trigger Manager", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                return;
            }
		
		
            // Resolves the events XML path, the event ID for the selected event name, and the last
            // trigger number recorded for that ID in the file, then closes the form.
            string sEventsXmlFile = _ObjectTree.GetEventsXmlFilePath();
            // Get the Event ID from the Selected Item.
            string sEventType = comboEventType.SelectedItem.ToString();
            string sEventId = _EventData.GetEventID(sEventType);
            string sTriggerName = _ObjectTree.GetLastNumberedTrigger(sEventId, sEventsXmlFile).ToString();

            Close();
        }
		
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion

    }
}
