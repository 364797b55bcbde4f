/*
 * Runs a multi-page Windows Forms wizard that fills in a Trigger for a production or document
 * object. The user picks an event and an action, optionally a promotion ladder and step, and then
 * either builds an email command line or names a custom executable with its parameters. The
 * close-from-next and close-from-back handlers redirect navigation by replacing the target page,
 * so the typeSelector and actionSelector pages act only as routing points and are not left on
 * screen. Every edit on the email page rebuilds the trigger's Action and ActionParameters and
 * decides whether the wizard may finish. A PropertyManagerInterface connection opened in the
 * constructor supplies ladders, steps and groups, and Dispose closes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Gui.Wizard;

namespace TriggerManager2
{
	public class TriggerWizard : System.Windows.Forms.Form
	{
		private Gui.Wizard.WizardPage Welcome;
		private Gui.Wizard.WizardPage selectTypeAndAction;
		private System.Windows.Forms.Label introTextLabel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox triggerEventDropdown;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label objectTextLabel;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox actionDropdown;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Object kind given by the caller. It decides which event list fills the first dropdown
		/// and whether the apply-to-all box can be changed.
		/// </summary>
		private Trigger.ObjectTypes eventType;
		private Gui.Wizard.WizardPage actionEmail;
		private Gui.Wizard.WizardPage actionCustom;
		private Gui.Wizard.Header header1;
		
		/// <summary>
		/// Opened at the end of the constructor and closed in Dispose. Used for ladder, step and
		/// group lookups.
		/// </summary>
		private PropertyManagerInterface pm;
		/// <summary>
		/// The caller's trigger. Every page writes its choices straight into it, and CloseFromBack
		/// reads its PromotionLadder to tell which route the user took.
		/// </summary>
		private Trigger trigger;
		private TriggerAction action;
		private Gui.Wizard.Wizard trigWiz;
		private Gui.Wizard.WizardPage actionSelector;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ListBox existingGroupsListbox;
		private System.Windows.Forms.ListBox groupsAddedListbox;
		private System.Windows.Forms.TextBox genCommandLine;
		private System.Windows.Forms.Button addGroupButton;
		private System.Windows.Forms.Button removeGroupButton;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox htmlCheckbox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox subjectTextbox;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button objectNameInsertButton;
		private System.Windows.Forms.Button versionInsertButton;
		private System.Windows.Forms.Button userNameInsertButton;
		private Gui.Wizard.WizardPage typeSelector;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private Gui.Wizard.WizardPage promotionLadderChooser;
		private System.Windows.Forms.ListBox ladderListbox;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.ListBox stepListbox;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label directionsLabel;
		private System.Windows.Forms.TextBox actionTextbox;
		private System.Windows.Forms.TextBox paramTextbox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.OpenFileDialog browser;

		/// <summary>
		/// Path of the mail executable, ending in a space so it can be shown directly before the
		/// parameters. It is trimmed when stored as trigger.Action.
		/// </summary>
		string evoMailLoc;
		private Gui.Wizard.Header header2;
		private Gui.Wizard.Header header3;
		private Gui.Wizard.Header header4;
		private Gui.Wizard.Header header5;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.TextBox smtpPortTextbox;
		private System.Windows.Forms.TextBox smtpUsernameTextbox;
		private System.Windows.Forms.TextBox smtpPasswordTextbox;
		private System.Windows.Forms.Button dateTimeInsertButton;
		private System.Windows.Forms.Button commentInsertButton;
		private System.Windows.Forms.Button stepInsertButton;
		private System.Windows.Forms.Button ladderInsertButton;
		private System.Windows.Forms.Button name2InsertButton;
		private System.Windows.Forms.CheckBox applyToAllCheckbox;
		private System.Windows.Forms.TextBox messageTextbox;
		/// <summary>
		/// Full command line shown read-only in genCommandLine. refreshEmailCommand rebuilds it
		/// from scratch on every call.
		/// </summary>
		private string emailCommand;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True while the email page is showing. The dropdown and show handlers check it so they
		/// cannot turn Next on there, which leaves that decision to refreshEmailCommand.
		/// </summary>
		bool isEmailPage = false;

		/// <summary>
		/// InitializeComponent must run before any control is touched. For document objects the
		/// apply-to-all box is unticked and locked. Any object type other than production or
		/// document closes the form.
		/// </summary>
		public TriggerWizard(ref Trigger t, Trigger.ObjectTypes in_eventType, ref TriggerAction a)
		{
			eventType = in_eventType;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			CenterToParent();

			if(eventType == Trigger.ObjectTypes.OBJECTTYPE_FILE)
			{
				applyToAllCheckbox.Checked = false;
				applyToAllCheckbox.Enabled = false;
			}

			// The mail executable is expected beside this program. Its path is the folder of the
			// assembly's first module plus the file name; for example "C:\app\tm.exe" cuts at the
			// last separator to give "C:\app".
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			System.Reflection.Module[] modules = asm.GetModules();
			string modulename = modules[0].FullyQualifiedName;

			int sep = modulename.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
			string path = modulename.Substring(0, sep);
			evoMailLoc = path + "\\ionemail.exe ";

			trigger = t;
			action = a;
			pm = new PropertyManagerInterface();
			if(eventType == Trigger.ObjectTypes.OBJECTTYPE_PRODUCTION)
			{
				objectTextLabel.Text = "Production: " + trigger.ObjectName;
				triggerEventDropdown.Items.AddRange(Trigger.getProdTriggerDescriptions());
			}
			else if(eventType == Trigger.ObjectTypes.OBJECTTYPE_FILE)
			{
				objectTextLabel.Text = "Document: " + trigger.ObjectName;
				triggerEventDropdown.Items.AddRange(Trigger.getFileTriggerDescriptions());
			}
			else
			{
				Close();
			}

			

			// Every page shares the same two navigation handlers. Only the type-and-action page
			// also gets a show handler, which sets Next from the dropdowns.
			foreach(Gui.Wizard.WizardPage p in trigWiz.Pages)
			{
				p.CloseFromNext +=new PageEventHandler(trigWiz_CloseFromNext);
				p.CloseFromBack+=new PageEventHandler(trigWiz_CloseFromBack);
			}
			selectTypeAndAction.ShowFromNext+=new System.EventHandler(trigWiz_OpenFromNext);

			actionDropdown.Items.AddRange(action.getActionList());

			// Must be balanced by closeConnection, which Dispose calls.
			pm.openConnection();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Runs whether disposing is true or false, pairing with openConnection in the
			// constructor.
			pm.closeConnection();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TriggerWizard));
			this.introTextLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.triggerEventDropdown = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.objectTextLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.actionDropdown = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.trigWiz = new Gui.Wizard.Wizard();
			this.actionEmail = new Gui.Wizard.WizardPage();
			this.ladderInsertButton = new System.Windows.Forms.Button();
			this.stepInsertButton = new System.Windows.Forms.Button();
			this.commentInsertButton = new System.Windows.Forms.Button();
			this.smtpPasswordTextbox = new System.Windows.Forms.TextBox();
			this.smtpUsernameTextbox = new System.Windows.Forms.TextBox();
			this.smtpPortTextbox = new System.Windows.Forms.TextBox();
			this.label28 = new System.Windows.Forms.Label();
			this.label27 = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.label25 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.header4 = new Gui.Wizard.Header();
			this.dateTimeInsertButton = new System.Windows.Forms.Button();
			this.userNameInsertButton = new System.Windows.Forms.Button();
			this.name2InsertButton = new System.Windows.Forms.Button();
			this.versionInsertButton = new System.Windows.Forms.Button();
			this.objectNameInsertButton = new System.Windows.Forms.Button();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.messageTextbox = new System.Windows.Forms.TextBox();
			this.subjectTextbox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.htmlCheckbox = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.genCommandLine = new System.Windows.Forms.TextBox();
			this.removeGroupButton = new System.Windows.Forms.Button();
			this.addGroupButton = new System.Windows.Forms.Button();
			this.groupsAddedListbox = new System.Windows.Forms.ListBox();
			this.existingGroupsListbox = new System.Windows.Forms.ListBox();
			this.label9 = new System.Windows.Forms.Label();
			this.actionSelector = new Gui.Wizard.WizardPage();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.promotionLadderChooser = new Gui.Wizard.WizardPage();
			this.header3 = new Gui.Wizard.Header();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label21 = new System.Windows.Forms.Label();
			this.stepListbox = new System.Windows.Forms.ListBox();
			this.label18 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.ladderListbox = new System.Windows.Forms.ListBox();
			this.label17 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.label22 = new System.Windows.Forms.Label();
			this.typeSelector = new Gui.Wizard.WizardPage();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.selectTypeAndAction = new Gui.Wizard.WizardPage();
			this.header2 = new Gui.Wizard.Header();
			this.Welcome = new Gui.Wizard.WizardPage();
			this.header1 = new Gui.Wizard.Header();
			this.actionCustom = new Gui.Wizard.WizardPage();
			this.header5 = new Gui.Wizard.Header();
			this.browseButton = new System.Windows.Forms.Button();
			this.paramTextbox = new System.Windows.Forms.TextBox();
			this.actionTextbox = new System.Windows.Forms.TextBox();
			this.directionsLabel = new System.Windows.Forms.Label();
			this.label24 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.browser = new System.Windows.Forms.OpenFileDialog();
			this.applyToAllCheckbox = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.trigWiz.SuspendLayout();
			this.actionEmail.SuspendLayout();
			this.actionSelector.SuspendLayout();
			this.promotionLadderChooser.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.typeSelector.SuspendLayout();
			this.selectTypeAndAction.SuspendLayout();
			this.Welcome.SuspendLayout();
			this.actionCustom.SuspendLayout();
			this.SuspendLayout();
			// 
			// introTextLabel
			// 
			this.introTextLabel.Location = new System.Drawing.Point(16, 32);
			this.introTextLabel.Name = "introTextLabel";
			this.introTextLabel.Size = new System.Drawing.Size(360, 64);
			this.introTextLabel.TabIndex = 3;
			this.introTextLabel.Text = "This wizard is used to define triggers on the object you selected.\r\nYou can selec" +
				"t a predefined action to occur or you can create a new action, which allows you" +
				" to customize the effect of a trigger.";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.introTextLabel);
			this.groupBox1.Location = new System.Drawing.Point(104, 138);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 100);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Welcome to the Trigger Setup Wizard";
			// 
			// triggerEventDropdown
			// 
			this.triggerEventDropdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.triggerEventDropdown.Location = new System.Drawing.Point(152, 80);
			this.triggerEventDropdown.Name = "triggerEventDropdown";
			this.triggerEventDropdown.Size = new System.Drawing.Size(272, 21);
			this.triggerEventDropdown.TabIndex = 0;
			this.triggerEventDropdown.SelectedIndexChanged += new System.EventHandler(this.triggerEventDropdown_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 83);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 18);
			this.label1.TabIndex = 6;
			this.label1.Text = "Select a trigger event";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.objectTextLabel);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.triggerEventDropdown);
			this.groupBox2.Location = new System.Drawing.Point(76, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(440, 120);
			this.groupBox2.TabIndex = 8;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Step 1";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(24, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 9;
			this.label5.Text = "Object Selected:";
			// 
			// objectTextLabel
			// 
			this.objectTextLabel.Location = new System.Drawing.Point(160, 56);
			this.objectTextLabel.Name = "objectTextLabel";
			this.objectTextLabel.Size = new System.Drawing.Size(264, 16);
			this.objectTextLabel.TabIndex = 8;
			this.objectTextLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(424, 32);
			this.label2.TabIndex = 7;
			this.label2.Text = "The first step is to select the type of event upon which you want to trigger an a" +
				"ction";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.actionDropdown);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Location = new System.Drawing.Point(76, 240);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(440, 96);
			this.groupBox3.TabIndex = 9;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Step 2";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(24, 61);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "Select an action";
			// 
			// actionDropdown
			// 
			this.actionDropdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.actionDropdown.Location = new System.Drawing.Point(152, 56);
			this.actionDropdown.Name = "actionDropdown";
			this.actionDropdown.Size = new System.Drawing.Size(264, 21);
			this.actionDropdown.TabIndex = 1;
			this.actionDropdown.SelectedIndexChanged += new System.EventHandler(this.triggerEventDropdown_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(424, 23);
			this.label3.TabIndex = 0;
			this.label3.Text = "The second step is to select from and existing action or choose to define a new o" +
				"ne";
			// 
			// trigWiz
			// 
			this.trigWiz.Controls.Add(this.selectTypeAndAction);
			this.trigWiz.Controls.Add(this.Welcome);
			this.trigWiz.Controls.Add(this.actionCustom);
			this.trigWiz.Controls.Add(this.actionEmail);
			this.trigWiz.Controls.Add(this.actionSelector);
			this.trigWiz.Controls.Add(this.promotionLadderChooser);
			this.trigWiz.Controls.Add(this.typeSelector);
			this.trigWiz.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.trigWiz.Location = new System.Drawing.Point(0, 0);
			this.trigWiz.Name = "trigWiz";
			this.trigWiz.Pages.AddRange(new Gui.Wizard.WizardPage[] {
																		this.Welcome,
																		this.selectTypeAndAction,
																		this.typeSelector,
																		this.promotionLadderChooser,
																		this.actionSelector,
																		this.actionEmail,
																		this.actionCustom});
			this.trigWiz.Size = new System.Drawing.Size(592, 456);
			this.trigWiz.TabIndex = 10;
			this.trigWiz.Load += new System.EventHandler(this.trigWiz_Load);
			// 
			// actionEmail
			// 
			this.actionEmail.Controls.Add(this.ladderInsertButton);
			this.actionEmail.Controls.Add(this.stepInsertButton);
			this.actionEmail.Controls.Add(this.commentInsertButton);
			this.actionEmail.Controls.Add(this.smtpPasswordTextbox);
			this.actionEmail.Controls.Add(this.smtpUsernameTextbox);
			this.actionEmail.Controls.Add(this.smtpPortTextbox);
			this.actionEmail.Controls.Add(this.label28);
			this.actionEmail.Controls.Add(this.label27);
			this.actionEmail.Controls.Add(this.label26);
			this.actionEmail.Controls.Add(this.label25);
			this.actionEmail.Controls.Add(this.label20);
			this.actionEmail.Controls.Add(this.header4);
			this.actionEmail.Controls.Add(this.dateTimeInsertButton);
			this.actionEmail.Controls.Add(this.userNameInsertButton);
			this.actionEmail.Controls.Add(this.name2InsertButton);
			this.actionEmail.Controls.Add(this.versionInsertButton);
			this.actionEmail.Controls.Add(this.objectNameInsertButton);
			this.actionEmail.Controls.Add(this.label11);
			this.actionEmail.Controls.Add(this.label12);
			this.actionEmail.Controls.Add(this.messageTextbox);
			this.actionEmail.Controls.Add(this.subjectTextbox);
			this.actionEmail.Controls.Add(this.label8);
			this.actionEmail.Controls.Add(this.htmlCheckbox);
			this.actionEmail.Controls.Add(this.label10);
			this.actionEmail.Controls.Add(this.genCommandLine);
			this.actionEmail.Controls.Add(this.removeGroupButton);
			this.actionEmail.Controls.Add(this.addGroupButton);
			this.actionEmail.Controls.Add(this.groupsAddedListbox);
			this.actionEmail.Controls.Add(this.existingGroupsListbox);
			this.actionEmail.Controls.Add(this.label9);
			this.actionEmail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.actionEmail.IsFinishPage = false;
			this.actionEmail.Location = new System.Drawing.Point(0, 0);
			this.actionEmail.Name = "actionEmail";
			this.actionEmail.Size = new System.Drawing.Size(592, 408);
			this.actionEmail.TabIndex = 3;
			// 
			// ladderInsertButton
			// 
			this.ladderInsertButton.Location = new System.Drawing.Point(432, 280);
			this.ladderInsertButton.Name = "ladderInsertButton";
			this.ladderInsertButton.TabIndex = 35;
			this.ladderInsertButton.Text = "Ladder";
			this.ladderInsertButton.Click += new System.EventHandler(this.ladderInsertButton_Click);
			// 
			// stepInsertButton
			// 
			this.stepInsertButton.Location = new System.Drawing.Point(216, 280);
			this.stepInsertButton.Name = "stepInsertButton";
			this.stepInsertButton.Size = new System.Drawing.Size(88, 23);
			this.stepInsertButton.TabIndex = 34;
			this.stepInsertButton.Text = "Step";
			this.stepInsertButton.Click += new System.EventHandler(this.stepInsertButton_Click);
			// 
			// commentInsertButton
			// 
			this.commentInsertButton.Location = new System.Drawing.Point(432, 248);
			this.commentInsertButton.Name = "commentInsertButton";
			this.commentInsertButton.TabIndex = 33;
			this.commentInsertButton.Text = "Comment";
			// 
			// smtpPasswordTextbox
			// 
			this.smtpPasswordTextbox.Location = new System.Drawing.Point(464, 216);
			this.smtpPasswordTextbox.Name = "smtpPasswordTextbox";
			this.smtpPasswordTextbox.PasswordChar = '*';
			this.smtpPasswordTextbox.TabIndex = 9;
			this.smtpPasswordTextbox.Text = "";
			this.smtpPasswordTextbox.TextChanged += new System.EventHandler(this.smtpPasswordTextbox_TextChanged);
			// 
			// smtpUsernameTextbox
			// 
			this.smtpUsernameTextbox.Location = new System.Drawing.Point(248, 216);
			this.smtpUsernameTextbox.Name = "smtpUsernameTextbox";
			this.smtpUsernameTextbox.TabIndex = 8;
			this.smtpUsernameTextbox.Text = "";
			this.smtpUsernameTextbox.TextChanged += new System.EventHandler(this.smtpUsernameTextbox_TextChanged);
			// 
			// smtpPortTextbox
			// 
			this.smtpPortTextbox.Location = new System.Drawing.Point(80, 216);
			this.smtpPortTextbox.Name = "smtpPortTextbox";
			this.smtpPortTextbox.Size = new System.Drawing.Size(48, 21);
			this.smtpPortTextbox.TabIndex = 7;
			this.smtpPortTextbox.Text = "25";
			this.smtpPortTextbox.TextChanged += new System.EventHandler(this.smtpPortTextbox_TextChanged);
			// 
			// label28
			// 
			this.label28.Location = new System.Drawing.Point(376, 216);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(88, 16);
			this.label28.TabIndex = 32;
			this.label28.Text = "SMTP Password:";
			// 
			// label27
			// 
			this.label27.Location = new System.Drawing.Point(152, 216);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(96, 16);
			this.label27.TabIndex = 31;
			this.label27.Text = "SMTP Username:";
			// 
			// label26
			// 
			this.label26.Location = new System.Drawing.Point(16, 216);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(64, 16);
			this.label26.TabIndex = 30;
			this.label26.Text = "SMTP Port:";
			// 
			// label25
			// 
			this.label25.Location = new System.Drawing.Point(344, 88);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(100, 16);
			this.label25.TabIndex = 29;
			this.label25.Text = "Selected Group:";
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(24, 88);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(100, 16);
			this.label20.TabIndex = 28;
			this.label20.Text = "Available Groups:";
			// 
			// header4
			// 
			this.header4.BackColor = System.Drawing.SystemColors.Control;
			this.header4.CausesValidation = false;
			this.header4.Description = "Email Setup Page";
			this.header4.Image = ((System.Drawing.Image)(resources.GetObject("header4.Image")));
			this.header4.Location = new System.Drawing.Point(0, 0);
			this.header4.Name = "header4";
			this.header4.Size = new System.Drawing.Size(592, 56);
			this.header4.TabIndex = 27;
			this.header4.Title = "Evolution Trigger Setup Wizard";
			// 
			// dateTimeInsertButton
			// 
			this.dateTimeInsertButton.Location = new System.Drawing.Point(112, 280);
			this.dateTimeInsertButton.Name = "dateTimeInsertButton";
			this.dateTimeInsertButton.Size = new System.Drawing.Size(80, 23);
			this.dateTimeInsertButton.TabIndex = 14;
			this.dateTimeInsertButton.Text = "Date/Time";
			this.dateTimeInsertButton.Click += new System.EventHandler(this.dateTimeInsertButton_Click);
			// 
			// userNameInsertButton
			// 
			this.userNameInsertButton.Location = new System.Drawing.Point(320, 248);
			this.userNameInsertButton.Name = "userNameInsertButton";
			this.userNameInsertButton.Size = new System.Drawing.Size(80, 23);
			this.userNameInsertButton.TabIndex = 13;
			this.userNameInsertButton.Text = "User Name";
			this.userNameInsertButton.Click += new System.EventHandler(this.userNameInsertButton_Click);
			// 
			// name2InsertButton
			// 
			this.name2InsertButton.Location = new System.Drawing.Point(216, 248);
			this.name2InsertButton.Name = "name2InsertButton";
			this.name2InsertButton.Size = new System.Drawing.Size(88, 23);
			this.name2InsertButton.TabIndex = 12;
			this.name2InsertButton.Text = "Context Name";
			this.name2InsertButton.Click += new System.EventHandler(this.name2InsertButton_Click);
			// 
			// versionInsertButton
			// 
			this.versionInsertButton.Location = new System.Drawing.Point(320, 280);
			this.versionInsertButton.Name = "versionInsertButton";
			this.versionInsertButton.Size = new System.Drawing.Size(80, 23);
			this.versionInsertButton.TabIndex = 11;
			this.versionInsertButton.Text = "Version";
			this.versionInsertButton.Click += new System.EventHandler(this.versionInsertButton_Click);
			// 
			// objectNameInsertButton
			// 
			this.objectNameInsertButton.Location = new System.Drawing.Point(112, 248);
			this.objectNameInsertButton.Name = "objectNameInsertButton";
			this.objectNameInsertButton.Size = new System.Drawing.Size(80, 23);
			this.objectNameInsertButton.TabIndex = 10;
			this.objectNameInsertButton.Text = "Object Name";
			this.objectNameInsertButton.Click += new System.EventHandler(this.objectNameInsertButton_Click);
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(32, 248);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(48, 16);
			this.label11.TabIndex = 18;
			this.label11.Text = "Inserts:";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(16, 312);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(56, 24);
			this.label12.TabIndex = 17;
			this.label12.Text = "Message:";
			// 
			// messageTextbox
			// 
			this.messageTextbox.Location = new System.Drawing.Point(80, 312);
			this.messageTextbox.Multiline = true;
			this.messageTextbox.Name = "messageTextbox";
			this.messageTextbox.Size = new System.Drawing.Size(488, 48);
			this.messageTextbox.TabIndex = 15;
			this.messageTextbox.Text = "";
			this.messageTextbox.TextChanged += new System.EventHandler(this.messageTextbox_TextChanged);
			// 
			// subjectTextbox
			// 
			this.subjectTextbox.Location = new System.Drawing.Point(88, 184);
			this.subjectTextbox.Name = "subjectTextbox";
			this.subjectTextbox.Size = new System.Drawing.Size(480, 21);
			this.subjectTextbox.TabIndex = 6;
			this.subjectTextbox.Text = "";
			this.subjectTextbox.TextChanged += new System.EventHandler(this.subjectTextbox_TextChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(16, 184);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(48, 23);
			this.label8.TabIndex = 14;
			this.label8.Text = "Subject:";
			// 
			// htmlCheckbox
			// 
			this.htmlCheckbox.Location = new System.Drawing.Point(8, 384);
			this.htmlCheckbox.Name = "htmlCheckbox";
			this.htmlCheckbox.Size = new System.Drawing.Size(104, 16);
			this.htmlCheckbox.TabIndex = 16;
			this.htmlCheckbox.Text = "HTML Email";
			this.htmlCheckbox.CheckedChanged += new System.EventHandler(this.htmlCheckbox_CheckedChanged);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(43, 64);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(506, 16);
			this.label10.TabIndex = 11;
			this.label10.Text = "Select Groups to be mailed to (currently only a single group per trigger is suppo" +
				"rted by ionEmail.exe):";
			// 
			// genCommandLine
			// 
			this.genCommandLine.Location = new System.Drawing.Point(144, 368);
			this.genCommandLine.Multiline = true;
			this.genCommandLine.Name = "genCommandLine";
			this.genCommandLine.ReadOnly = true;
			this.genCommandLine.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.genCommandLine.Size = new System.Drawing.Size(424, 32);
			this.genCommandLine.TabIndex = 17;
			this.genCommandLine.Text = "";
			// 
			// removeGroupButton
			// 
			this.removeGroupButton.Location = new System.Drawing.Point(272, 144);
			this.removeGroupButton.Name = "removeGroupButton";
			this.removeGroupButton.Size = new System.Drawing.Size(48, 23);
			this.removeGroupButton.TabIndex = 3;
			this.removeGroupButton.Text = "<<";
			this.removeGroupButton.Click += new System.EventHandler(this.removeGroupButton_Click);
			// 
			// addGroupButton
			// 
			this.addGroupButton.Location = new System.Drawing.Point(272, 104);
			this.addGroupButton.Name = "addGroupButton";
			this.addGroupButton.Size = new System.Drawing.Size(48, 23);
			this.addGroupButton.TabIndex = 1;
			this.addGroupButton.Text = ">>";
			this.addGroupButton.Click += new System.EventHandler(this.addGroupButton_Click);
			// 
			// groupsAddedListbox
			// 
			this.groupsAddedListbox.Location = new System.Drawing.Point(336, 104);
			this.groupsAddedListbox.Name = "groupsAddedListbox";
			this.groupsAddedListbox.ScrollAlwaysVisible = true;
			this.groupsAddedListbox.Size = new System.Drawing.Size(232, 69);
			this.groupsAddedListbox.TabIndex = 2;
			// 
			// existingGroupsListbox
			// 
			this.existingGroupsListbox.Location = new System.Drawing.Point(24, 104);
			this.existingGroupsListbox.Name = "existingGroupsListbox";
			this.existingGroupsListbox.ScrollAlwaysVisible = true;
			this.existingGroupsListbox.Size = new System.Drawing.Size(232, 69);
			this.existingGroupsListbox.TabIndex = 0;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 368);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(144, 16);
			this.label9.TabIndex = 1;
			this.label9.Text = "Generated Command Line: ";
			// 
			// actionSelector
			// 
			this.actionSelector.Controls.Add(this.label7);
			this.actionSelector.Controls.Add(this.label6);
			this.actionSelector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.actionSelector.IsFinishPage = false;
			this.actionSelector.Location = new System.Drawing.Point(0, 0);
			this.actionSelector.Name = "actionSelector";
			this.actionSelector.Size = new System.Drawing.Size(592, 408);
			this.actionSelector.TabIndex = 6;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(48, 120);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(368, 23);
			this.label7.TabIndex = 1;
			this.label7.Text = "If you see this page, there has been an error.  Please restart the wizard.";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(48, 96);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(376, 23);
			this.label6.TabIndex = 0;
			this.label6.Text = "Trigger Wizard action selector page";
			// 
			// promotionLadderChooser
			// 
			this.promotionLadderChooser.Controls.Add(this.header3);
			this.promotionLadderChooser.Controls.Add(this.groupBox5);
			this.promotionLadderChooser.Controls.Add(this.groupBox4);
			this.promotionLadderChooser.Controls.Add(this.label22);
			this.promotionLadderChooser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.promotionLadderChooser.IsFinishPage = false;
			this.promotionLadderChooser.Location = new System.Drawing.Point(0, 0);
			this.promotionLadderChooser.Name = "promotionLadderChooser";
			this.promotionLadderChooser.Size = new System.Drawing.Size(592, 408);
			this.promotionLadderChooser.TabIndex = 8;
			// 
			// header3
			// 
			this.header3.BackColor = System.Drawing.SystemColors.Control;
			this.header3.CausesValidation = false;
			this.header3.Description = "Promotion Ladder and Step Selection Page";
			this.header3.Image = ((System.Drawing.Image)(resources.GetObject("header3.Image")));
			this.header3.Location = new System.Drawing.Point(0, 0);
			this.header3.Name = "header3";
			this.header3.Size = new System.Drawing.Size(592, 64);
			this.header3.TabIndex = 10;
			this.header3.Title = "Evolution Trigger Setup Wizard";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.label21);
			this.groupBox5.Controls.Add(this.stepListbox);
			this.groupBox5.Controls.Add(this.label18);
			this.groupBox5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox5.Location = new System.Drawing.Point(320, 144);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(224, 232);
			this.groupBox5.TabIndex = 9;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Step 2:";
			// 
			// label21
			// 
			this.label21.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label21.Location = new System.Drawing.Point(16, 24);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(192, 56);
			this.label21.TabIndex = 6;
			this.label21.Text = "Once you have selected a ladder, any steps defined for that ladder will appear in" +
				" the list below.  Select one to continue.";
			// 
			// stepListbox
			// 
			this.stepListbox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.stepListbox.Location = new System.Drawing.Point(16, 112);
			this.stepListbox.Name = "stepListbox";
			this.stepListbox.Size = new System.Drawing.Size(192, 108);
			this.stepListbox.TabIndex = 1;
			this.stepListbox.SelectedIndexChanged += new System.EventHandler(this.stepListbox_SelectedIndexChanged);
			// 
			// label18
			// 
			this.label18.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label18.Location = new System.Drawing.Point(8, 88);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(100, 16);
			this.label18.TabIndex = 3;
			this.label18.Text = "Select a Step:";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.ladderListbox);
			this.groupBox4.Controls.Add(this.label17);
			this.groupBox4.Controls.Add(this.label19);
			this.groupBox4.Location = new System.Drawing.Point(48, 144);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(224, 232);
			this.groupBox4.TabIndex = 8;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Step 1:";
			// 
			// ladderListbox
			// 
			this.ladderListbox.Location = new System.Drawing.Point(16, 112);
			this.ladderListbox.Name = "ladderListbox";
			this.ladderListbox.Size = new System.Drawing.Size(192, 108);
			this.ladderListbox.TabIndex = 0;
			this.ladderListbox.SelectedIndexChanged += new System.EventHandler(this.ladderListbox_SelectedIndexChanged);
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(16, 88);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(100, 16);
			this.label17.TabIndex = 2;
			this.label17.Text = "Select a Ladder:";
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(16, 24);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(192, 56);
			this.label19.TabIndex = 4;
			this.label19.Text = "Any ladders already defined will appear in the listbox below. Select one now, or " +
				"press the back button.";
			// 
			// label22
			// 
			this.label22.Location = new System.Drawing.Point(88, 80);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(416, 40);
			this.label22.TabIndex = 7;
			this.label22.Text = "You selected a trigger on promotion event.  To trigger on a promotion event, ther" +
				"e must be at least one ladder with at least one step already defined.";
			this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// typeSelector
			// 
			this.typeSelector.Controls.Add(this.label16);
			this.typeSelector.Controls.Add(this.label15);
			this.typeSelector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.typeSelector.IsFinishPage = false;
			this.typeSelector.Location = new System.Drawing.Point(0, 0);
			this.typeSelector.Name = "typeSelector";
			this.typeSelector.Size = new System.Drawing.Size(592, 408);
			this.typeSelector.TabIndex = 7;
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(112, 112);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(168, 23);
			this.label16.TabIndex = 1;
			this.label16.Text = "Trigger Type Selector";
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(112, 136);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(400, 23);
			this.label15.TabIndex = 0;
			this.label15.Text = "If you see this page, there has been an error.  Please restart the wizard.";
			// 
			// selectTypeAndAction
			// 
			this.selectTypeAndAction.Controls.Add(this.applyToAllCheckbox);
			this.selectTypeAndAction.Controls.Add(this.header2);
			this.selectTypeAndAction.Controls.Add(this.groupBox2);
			this.selectTypeAndAction.Controls.Add(this.groupBox3);
			this.selectTypeAndAction.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectTypeAndAction.IsFinishPage = false;
			this.selectTypeAndAction.Location = new System.Drawing.Point(0, 0);
			this.selectTypeAndAction.Name = "selectTypeAndAction";
			this.selectTypeAndAction.Size = new System.Drawing.Size(592, 408);
			this.selectTypeAndAction.TabIndex = 2;
			// 
			// header2
			// 
			this.header2.BackColor = System.Drawing.SystemColors.Control;
			this.header2.CausesValidation = false;
			this.header2.Description = "Type and Action Selection Page";
			this.header2.Image = ((System.Drawing.Image)(resources.GetObject("header2.Image")));
			this.header2.Location = new System.Drawing.Point(0, 0);
			this.header2.Name = "header2";
			this.header2.Size = new System.Drawing.Size(592, 64);
			this.header2.TabIndex = 10;
			this.header2.Title = "Evolution Trigger Setup Wizard";
			// 
			// Welcome
			// 
			this.Welcome.Controls.Add(this.header1);
			this.Welcome.Controls.Add(this.groupBox1);
			this.Welcome.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Welcome.IsFinishPage = false;
			this.Welcome.Location = new System.Drawing.Point(0, 0);
			this.Welcome.Name = "Welcome";
			this.Welcome.Size = new System.Drawing.Size(592, 408);
			this.Welcome.TabIndex = 1;
			// 
			// header1
			// 
			this.header1.BackColor = System.Drawing.SystemColors.Control;
			this.header1.CausesValidation = false;
			this.header1.Description = "Assists in the creation of triggers";
			this.header1.Image = ((System.Drawing.Image)(resources.GetObject("header1.Image")));
			this.header1.Location = new System.Drawing.Point(0, 0);
			this.header1.Name = "header1";
			this.header1.Size = new System.Drawing.Size(592, 64);
			this.header1.TabIndex = 5;
			this.header1.Title = "Evolution Trigger Setup Wizard";
			// 
			// actionCustom
			// 
			this.actionCustom.Controls.Add(this.header5);
			this.actionCustom.Controls.Add(this.browseButton);
			this.actionCustom.Controls.Add(this.paramTextbox);
			this.actionCustom.Controls.Add(this.actionTextbox);
			this.actionCustom.Controls.Add(this.directionsLabel);
			this.actionCustom.Controls.Add(this.label24);
			this.actionCustom.Controls.Add(this.label23);
			this.actionCustom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.actionCustom.IsFinishPage = false;
			this.actionCustom.Location = new System.Drawing.Point(0, 0);
			this.actionCustom.Name = "actionCustom";
			this.actionCustom.Size = new System.Drawing.Size(592, 408);
			this.actionCustom.TabIndex = 5;
			// 
			// header5
			// 
			this.header5.BackColor = System.Drawing.SystemColors.Control;
			this.header5.CausesValidation = false;
			this.header5.Description = "Custom Action Setup Page";
			this.header5.Image = ((System.Drawing.Image)(resources.GetObject("header5.Image")));
			this.header5.Location = new System.Drawing.Point(0, 0);
			this.header5.Name = "header5";
			this.header5.Size = new System.Drawing.Size(592, 64);
			this.header5.TabIndex = 6;
			this.header5.Title = "Evolution Trigger Setup Wizard";
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(480, 192);
			this.browseButton.Name = "browseButton";
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = "Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// paramTextbox
			// 
			this.paramTextbox.Location = new System.Drawing.Point(120, 240);
			this.paramTextbox.Name = "paramTextbox";
			this.paramTextbox.Size = new System.Drawing.Size(424, 21);
			this.paramTextbox.TabIndex = 2;
			this.paramTextbox.Text = "";
			this.paramTextbox.TextChanged += new System.EventHandler(this.paramTextbox_TextChanged);
			// 
			// actionTextbox
			// 
			this.actionTextbox.Location = new System.Drawing.Point(120, 192);
			this.actionTextbox.Name = "actionTextbox";
			this.actionTextbox.Size = new System.Drawing.Size(344, 21);
			this.actionTextbox.TabIndex = 0;
			this.actionTextbox.Text = "";
			this.actionTextbox.TextChanged += new System.EventHandler(this.actionTextbox_TextChanged);
			// 
			// directionsLabel
			// 
			this.directionsLabel.Location = new System.Drawing.Point(64, 112);
			this.directionsLabel.Name = "directionsLabel";
			this.directionsLabel.Size = new System.Drawing.Size(464, 40);
			this.directionsLabel.TabIndex = 2;
			this.directionsLabel.Text = "For the action type you selected, you must enter the location of the executable " +
				"file ( the Action field ), and the command line parameters to that executable ( the Parameters field ).";
			// 
			// label24
			// 
			this.label24.Location = new System.Drawing.Point(40, 240);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(72, 16);
			this.label24.TabIndex = 1;
			this.label24.Text = "Parameters:";
			// 
			// label23
			// 
			this.label23.Location = new System.Drawing.Point(40, 192);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(40, 16);
			this.label23.TabIndex = 0;
			this.label23.Text = "Action:";
			// 
			// applyToAllCheckbox
			// 
			this.applyToAllCheckbox.Location = new System.Drawing.Point(200, 368);
			this.applyToAllCheckbox.Name = "applyToAllCheckbox";
			this.applyToAllCheckbox.Size = new System.Drawing.Size(192, 24);
			this.applyToAllCheckbox.TabIndex = 11;
			this.applyToAllCheckbox.Text = "Apply this Trigger to All Objects?";
			// 
			// TriggerWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 452);
			this.Controls.Add(this.trigWiz);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "TriggerWizard";
			this.Text = "Trigger Setup Wizard";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.trigWiz.ResumeLayout(false);
			this.actionEmail.ResumeLayout(false);
			this.actionSelector.ResumeLayout(false);
			this.promotionLadderChooser.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.typeSelector.ResumeLayout(false);
			this.selectTypeAndAction.ResumeLayout(false);
			this.Welcome.ResumeLayout(false);
			this.actionCustom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Mirrors the Next routing when going Back, so that the hidden routing pages
		/// (typeSelector, actionSelector) are never shown. A non-null PromotionLadder means the
		/// user went through the ladder page, so Back returns there and reloads its lists; Back
		/// from the ladder page leaves the ladder behind.
		/// </summary>
		private void trigWiz_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
		{
			if(e.Page == promotionLadderChooser)
			{
				e.Page = selectTypeAndAction;
			}
			else
			{
				if(trigger.PromotionLadder != null)
				{
					if(e.Page == typeSelector)
					{
						e.Page = selectTypeAndAction;
						trigger.PromotionLadder = null;
					}
					else
					{
						e.Page = promotionLadderChooser;
						clearPromotions();
						initPromotionPage();
					}
				}
				else
				{
					if(e.Page != Welcome)
					{
						e.Page = selectTypeAndAction;
					}
				}
			}
			// Leaving any page backwards empties the email form. That also turns Next off and
			// clears trigger.OK, so Next is turned back on only after this call.
			clearEmailForm();
			trigWiz.NextEnabled = true;

			if(e.Page != actionEmail)
				isEmailPage = false;
		
			
		}

		private void clearPromotions()
		{
			ladderListbox.Items.Clear();
			stepListbox.Items.Clear();
		}

		/// <summary>
		/// Resets every email input, then rebuilds the command. refreshEmailCommand rewrites
		/// ActionParameters, so blanking it has to come after that call.
		/// </summary>
		private void clearEmailForm()
		{
			groupsAddedListbox.Items.Clear();
			existingGroupsListbox.Items.Clear();
			htmlCheckbox.Checked = false;
			subjectTextbox.Text = "";
			messageTextbox.Text = "";
			refreshEmailCommand();
			trigger.ActionParameters = "";
		}

		private void trigWiz_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
		{
			string selected;

			// Copied on every forward move, so the last state of the checkbox is the one kept.
			trigger.ApplyToAll = applyToAllCheckbox.Checked;

			// e.Page is the page about to be shown, and assigning it redirects navigation.
			// Arriving at the type-and-action page from Welcome needs no routing.
			if(e.Page == selectTypeAndAction)
			{				
				//nothing
			}
			else if(e.Page == typeSelector)
			{
				// Leaving the type-and-action page targets typeSelector, which is never shown. The
				// chosen event index and object type set up the trigger, and the event's text
				// picks the next page.
				trigger.init(triggerEventDropdown.SelectedIndex,eventType);
				trigger.EventDescription = (string) triggerEventDropdown.SelectedItem;

				selected = trigger.EventDescription;
				switch(selected)
				{
					// A Promotion event needs a ladder and step first, so the ladder list is
					// emptied and reloaded before that page appears.
					case "Promotion":
						clearPromotions();
						initPromotionPage();
						e.Page = promotionLadderChooser;
						break;
					default:
						e.Page = actionSelector;
						break;
				}
			}
				
			// Reached straight from the routing above in the same call, and also when leaving the
			// ladder page, since actionSelector follows it in page order. The action's text picks
			// the real page.
			if(e.Page == actionSelector)
			{
				trigger.ActionName = (string) actionDropdown.SelectedItem;
				

				selected = trigger.ActionName;

				switch(selected)
				{
					// The email form is emptied and refilled each time. Next stays off until
					// refreshEmailCommand finds every required field filled in.
					case "email":
						e.Page = actionEmail;
						clearEmailForm();
						initEmailPage();
						trigWiz.NextEnabled = false;
						isEmailPage = true;
						setupReplacementButtons();
						break;
					default:
						e.Page = actionCustom;
						// The custom page becomes a finish page, so Finish is offered there
						// without further checks.
						actionCustom.IsFinishPage = true;
						// Back cleared the trigger's action for the email form; the page's boxes
						// still hold the custom one.
						trigger.Action = actionTextbox.Text;
						trigger.ActionParameters = paramTextbox.Text;
						break;
				}
			}

			// Final state for every route. Landing on the email page always disables Next here,
			// and refreshEmailCommand turns it back on.
			if(e.Page == actionEmail)
			{
				trigWiz.NextEnabled = false;
				isEmailPage = true;
			}
			else
			{
				isEmailPage = false;
			}
			
			
		}

		/// <summary>
		/// Runs when the type-and-action page is shown after a Next. Next is enabled only when both
		/// dropdowns have a selection.
		/// </summary>
		private void trigWiz_OpenFromNext(object sender, System.EventArgs e)
		{
			if(!isEmailPage && triggerEventDropdown.SelectedIndex != -1
				&& actionDropdown.SelectedIndex != -1)
			{
				trigWiz.NextEnabled = true;
			}
			else
			{
				trigWiz.NextEnabled = false;
			}

			if(trigWiz.Page == actionEmail)
			{
				trigWiz.NextEnabled = false;
			}
		}

		/// <summary>
		/// Shared by both dropdowns. After both checks, Next is on only when the event and action
		/// dropdowns both have a selection, and it is off while the email page is showing.
		/// </summary>
		private void triggerEventDropdown_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(triggerEventDropdown.SelectedIndex == -1
				|| actionDropdown.SelectedIndex == -1)
			{
				trigWiz.NextEnabled = false;
			}
			else
			{
				trigWiz.NextEnabled = true;
			}

			if(triggerEventDropdown.SelectedIndex >= 0 && actionDropdown.SelectedIndex >= 0)
			{
				trigWiz.NextEnabled = true;
			}

			if(isEmailPage)
				trigWiz.NextEnabled = false;

			// For production objects, index 6 of the event list forces apply-to-all on and locks
			// it, while other production events leave it to the user. Document objects keep it
			// unticked and locked.
			bool isProduction = (object.Equals(eventType, Trigger.ObjectTypes.OBJECTTYPE_PRODUCTION));
			if(isProduction && triggerEventDropdown.SelectedIndex == 6)
			{
				applyToAllCheckbox.Checked = true;
				applyToAllCheckbox.Enabled = false;
			}
			else if(!isProduction)
			{
				applyToAllCheckbox.Checked = false;
				applyToAllCheckbox.Enabled = false;
			}
			else
				applyToAllCheckbox.Enabled = true;
		}

		/// <summary>
		/// Moves the selected group from one list to the other, so a group sits in at most one
		/// list. With no selection only the command is refreshed.
		/// </summary>
		private void addGroupButton_Click(object sender, System.EventArgs e)
		{
			if(existingGroupsListbox.SelectedIndex >= 0)
			{
				groupsAddedListbox.Items.Add(existingGroupsListbox.SelectedItem.ToString());
				existingGroupsListbox.Items.Remove(existingGroupsListbox.SelectedItem);
			}
			refreshEmailCommand();
		}

		/// <summary>
		/// Reverse of addGroupButton_Click, returning the selected group to the available list.
		/// </summary>
		private void removeGroupButton_Click(object sender, System.EventArgs e)
		{
			if(groupsAddedListbox.SelectedIndex >= 0)
			{
				existingGroupsListbox.Items.Add(groupsAddedListbox.SelectedItem.ToString());
				groupsAddedListbox.Items.Remove(groupsAddedListbox.SelectedItem);
			}
			
			refreshEmailCommand();
		}

		/// <summary>
		/// Each insert button places a placeholder token at the caret, then rebuilds the command so
		/// genCommandLine shows it.
		/// </summary>
		private void objectNameInsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%NAME%");
			refreshEmailCommand();
		}

		private void versionInsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%VERSION%");
			refreshEmailCommand();
		}

		private void name2InsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%NAME2%");
			refreshEmailCommand();
		}

		private void userNameInsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%USER%");
			refreshEmailCommand();
		}

		private void dateTimeInsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%DATETIME%");
			refreshEmailCommand();
		}

	

		private void htmlCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			refreshEmailCommand();
		}

		private void messageTextbox_TextChanged(object sender, System.EventArgs e)
		{
			refreshEmailCommand();
		}

		private void subjectTextbox_TextChanged(object sender, System.EventArgs e)
		{
			refreshEmailCommand();
		}

		/// <summary>
		/// The chosen ladder's steps replace those listed. Clearing the list leaves no selection,
		/// and then nothing is looked up.
		/// </summary>
		private void ladderListbox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(ladderListbox.SelectedItem == null)
				return;
			string[] steps = pm.getSteps(ladderListbox.SelectedItem.ToString());
			stepListbox.Items.Clear();
			stepListbox.Items.AddRange(steps);
			// A non-null ladder is what CloseFromBack uses to route back through the ladder page.
			trigger.PromotionLadder = ladderListbox.SelectedItem.ToString();
			
		}

		private void stepListbox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(stepListbox.SelectedItem == null)
				return;
			// Stores both the step's text and its position in the list.
			trigger.PromotionStep = stepListbox.SelectedItem.ToString();
			trigger.PromotionStepIndex = stepListbox.SelectedIndex;
		}

		private void stepInsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%STEP%");
			refreshEmailCommand();
		}

		private void ladderInsertButton_Click(object sender, System.EventArgs e)
		{
			messageInsert("%LADDER%");
			refreshEmailCommand();
		}

		/// <summary>
		/// Escapes a value for use inside double quotes under the usual Windows command-line
		/// parsing rules. Backslashes are counted and written out only when the next character is
		/// known. Before a quote they become 2n+1 so the quote stays literal, so a\"b becomes
		/// a\\\"b. At the end they are doubled so the caller's closing quote still closes, so C:\d\
		/// becomes C:\d\\. A null value gives an empty string.
		/// </summary>
		private static string quoteArgument(string value)
		{
			if(value == null)
				return "";

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int backslashes = 0;
			foreach(char c in value)
			{
				if(c == '\\')
				{
					backslashes++;
					continue;
				}
				if(c == '"')
					sb.Append('\\', backslashes * 2 + 1);
				else
					sb.Append('\\', backslashes);
				backslashes = 0;
				sb.Append(c);
			}
			sb.Append('\\', backslashes * 2);
			return sb.ToString();
		}

		/// <summary>
		/// Rebuilds Action and ActionParameters from scratch on every call, so edits never pile up.
		/// With subject Hi, message Done, port 25, user u, password p, group Dev and HTML unticked,
		/// the parameters are -subject "Hi" -mb "Done" -port 25 -user "u" -pw "p" -group "Dev"
		/// -asHTML false.
		/// </summary>
		private void refreshEmailCommand()
		{
			trigger.ActionParameters = "";
			trigger.Action = evoMailLoc.Trim();

			emailCommand = "";
			emailCommand += evoMailLoc;

			trigger.ActionParameters += " -subject \"" + quoteArgument(subjectTextbox.Text) + "\"";
			trigger.ActionParameters += " -mb \"" + quoteArgument(messageTextbox.Text) + "\"";
			// The port is written without quotes or escaping.
			trigger.ActionParameters += " -port " + smtpPortTextbox.Text;
			
			if(smtpUsernameTextbox.Text != null)
			{
				trigger.ActionParameters += " -user \"" + quoteArgument(smtpUsernameTextbox.Text) + "\"";
				trigger.ActionParameters += " -pw \"" + quoteArgument(smtpPasswordTextbox.Text) + "\"";
			}

			// Only the first added group is passed to the mail tool.
			if(groupsAddedListbox.Items.Count > 0)
				trigger.ActionParameters += " -group \"" + quoteArgument(groupsAddedListbox.Items[0].ToString()) + "\"";

			if(htmlCheckbox.Checked)
				trigger.ActionParameters += " -asHTML true";
			else
				trigger.ActionParameters += " -asHTML false";

			emailCommand += trigger.ActionParameters;

			genCommandLine.Text = emailCommand;

			// Finish is offered and trigger.OK set only when a group, username, password, port,
			// message and subject are all present. Otherwise the email page blocks both Next and
			// Finish.
			if(groupsAddedListbox.Items.Count > 0
				&& smtpUsernameTextbox.Text.Length > 0
				&& smtpPasswordTextbox.Text.Length > 0
				&& smtpPortTextbox.Text.Length > 0
				&& messageTextbox.Text.Length > 0
				&& subjectTextbox.Text.Length > 0 )
			{
				actionEmail.IsFinishPage = true;
				trigWiz.NextEnabled = true;
				trigger.OK = true;
			}
			else
			{
				actionEmail.IsFinishPage = false;
				trigWiz.NextEnabled = false;
				trigger.OK = false;
			
				}
		}



		/// <summary>
		/// AddRange appends, so callers empty the lists with clearPromotions before calling this.
		/// </summary>
		private void initPromotionPage()
		{

			ladderListbox.Items.AddRange(pm.getLadders(trigger.ObjectID));
 
		}

		/// <summary>
		/// Enables only the insert buttons whose placeholders suit the chosen event, matched by the
		/// event's exact text. Any text not listed leaves the buttons as they were.
		/// </summary>
		private void setupReplacementButtons()
		{
			string selected;

			selected = trigger.EventDescription;

			switch(selected)
			{
				case "Promotion":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = true;
					name2InsertButton.Enabled = false;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = true;
					stepInsertButton.Enabled = true;
					break;
				case "Object Added to Production":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = false;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Object Removed from Production":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = false;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Document Created":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = true;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = true;
					dateTimeInsertButton.Enabled = true;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Production Created":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = true;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Object Renamed":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = true;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Document Obliterated":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = true;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Document Checked In":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = false;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = true;
					dateTimeInsertButton.Enabled = true;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				case "Document Checked Out":
					objectNameInsertButton.Enabled = true;
					versionInsertButton.Enabled = false;
					name2InsertButton.Enabled = false;
					userNameInsertButton.Enabled = true;
					commentInsertButton.Enabled = false;
					dateTimeInsertButton.Enabled = false;
					ladderInsertButton.Enabled = false;
					stepInsertButton.Enabled = false;
					break;
				default:
					break;
			}
			
		}

		private void initEmailPage()
		{
			// Recomputes the mail executable path the same way the constructor does.
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			System.Reflection.Module[] modules = asm.GetModules();
			string modulename = modules[0].FullyQualifiedName;

			int sep = modulename.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
			string path = modulename.Substring(0, sep);
			evoMailLoc = path + "\\ionemail.exe ";


			// Items are appended, so this relies on clearEmailForm having emptied the list first,
			// as CloseFromNext does.
			string[] groups = pm.getGroups();
			foreach(string s in groups)
			{
				existingGroupsListbox.Items.Add(s);
			}

			refreshEmailCommand();
		}

		/// <summary>
		/// Splits the text at the caret and puts the token plus a space between the two parts. For
		/// example, "abc" with the caret at 1 and "%USER%" gives "a%USER% bc". Setting Text raises
		/// TextChanged, which also refreshes the command.
		/// </summary>
		private void messageInsert(string insert)
		{
			int caretpos, restlength;
			string beginning, end;

			caretpos = messageTextbox.SelectionStart;
			restlength = (messageTextbox.Text.Length - caretpos);
			beginning = messageTextbox.Text.Substring(0,(messageTextbox.Text.Length-restlength));
			beginning = beginning + insert + " ";
			end = messageTextbox.Text.Substring(messageTextbox.SelectionStart, messageTextbox.Text.Length-caretpos);
			
			beginning += end;
			messageTextbox.Text = beginning;
		}

		/// <summary>
		/// Only an OK result changes anything. The chosen file goes into both the box and
		/// trigger.Action.
		/// </summary>
		private void browseButton_Click(object sender, System.EventArgs e)
		{
			DialogResult result = browser.ShowDialog();
			if(result == DialogResult.OK)
			{
				actionTextbox.Text = browser.FileName;
				trigger.Action = browser.FileName;
			}
			
		}

		private void actionTextbox_TextChanged(object sender, System.EventArgs e)
		{
			// The custom action's boxes write straight through to the trigger on every keystroke.
			trigger.Action = actionTextbox.Text;
		}

		private void paramTextbox_TextChanged(object sender, System.EventArgs e)
		{
			trigger.ActionParameters = paramTextbox.Text;
		}

		private void smtpPortTextbox_TextChanged(object sender, System.EventArgs e)
		{
			// Each SMTP field rebuilds the command, so the finish check sees its current value.
			refreshEmailCommand();
		}

		private void smtpUsernameTextbox_TextChanged(object sender, System.EventArgs e)
		{
			refreshEmailCommand();
		}

		private void smtpPasswordTextbox_TextChanged(object sender, System.EventArgs e)
		{
			refreshEmailCommand();
		}

		private void trigWiz_Load(object sender, System.EventArgs e)
		{
		
		}

	}
}
