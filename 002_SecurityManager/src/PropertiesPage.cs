/*
 * Dialog that shows and edits the allowed and denied privilege masks of one object for each user
 * or group, read from and written back to the AllowedPrivileges and DeniedPrivileges tables over
 * an ODBC connection. The caller sets the connection and the object and context properties before
 * showing it. Load fills in-memory copies of both whole tables, and PopulateList then decides
 * whose rows apply by walking up the backslash-separated context path until some object has rows,
 * marking the object as inheriting when they come from an ancestor. Ten three-state check boxes
 * and their click handlers convert between checks and bit masks, and SetObjectSecurity stores each
 * change in the in-memory rows. Nothing reaches the database until Apply or OK, which saves
 * pending rows, may copy them under the ALLCONTEXTS key, and for a command root copies them to
 * every node below the selected tree node before refilling the DataSets.
 */
namespace SecurityManager
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
    using TigerNet;
	using TriggerManager;
	using System.Data.Odbc;

	/// <summary>
	/// Modal form. The caller must assign odbcConnection, ObjectID and the context properties
	/// before ShowDialog, because Load queries the database with them straight away.
	/// </summary>
	public class PropertiesPage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.ListView listViewProperties;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		/// <summary>
		/// The ten permission boxes are ThreeState with AutoCheck off, so a click never toggles
		/// them by itself. Only the click handlers and CheckAllowed or CheckDenied change their
		/// state.
		/// </summary>
		private System.Windows.Forms.CheckBox checkFullControlAllow;
		private System.Windows.Forms.CheckBox checkFullControlDeny;
		private System.Windows.Forms.CheckBox checkReadExAllow;
		private System.Windows.Forms.CheckBox checkModifyDeny;
		private System.Windows.Forms.CheckBox checkReadAllow;
		private System.Windows.Forms.CheckBox checkReadExDeny;
		private System.Windows.Forms.CheckBox checkWriteAllow;
		private System.Windows.Forms.CheckBox checkReadDeny;
		private System.Windows.Forms.CheckBox checkModifyAllow;
		private System.Windows.Forms.CheckBox checkWriteDeny;
		/// <summary>
		/// Every adapter and command in this class uses this connection, and it is only set through
		/// odbcConnection. Fill and Update open and close it themselves when it is closed.
		/// </summary>
		private OdbcConnection _Odbc = null;
		private DataSet _dsDocuments;
		/// <summary>
		/// Hold the whole AllowedPrivileges and DeniedPrivileges tables, not only this object's
		/// rows. Ancestor lookups in _GetPrivileges are therefore DataView filters that need no
		/// further queries. Edits stay pending here until Apply.
		/// </summary>
		private DataSet _dsAllowed;
		private DataSet _dsDenied;
		private OdbcDataAdapter _daDocuments;
		private OdbcDataAdapter _daAllowed;
		private OdbcDataAdapter _daDenied;
		/// <summary>
		/// Privilege entries of the object whose rows currently apply, which may be an ancestor.
		/// PopulateList builds the list view from this list, and a selection looks up its masks
		/// here and in _alDenied.
		/// </summary>
		private ArrayList _alAllowed;
		private ImageList imageList1;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.CheckBox checkBoxInherit;
		private ArrayList _alDenied;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Object being edited. It is also the ObjectID of every row this form adds, updates or
		/// removes.
		/// </summary>
		String _ObjectID = null;
		String _ObjectName = null;
		/// <summary>
		/// True when the shown privileges were found on an ancestor rather than on _ObjectID. While
		/// true, the permission boxes ignore clicks, and Add, Remove and the inherit box first ask
		/// how to end inheritance.
		/// </summary>
		bool _bInherits = false;
		/// <summary>
		/// When set, Apply copies the saved rows to every node under _SelectedNode and then deletes
		/// the COMMANDS rows.
		/// </summary>
		bool _bCommandRoot = false;
		/// <summary>
		/// Command objects show only the Execute row laid out by Rearrange and read and write under
		/// the ALLCONTEXTS key.
		/// </summary>
		bool _bCommand = false;
		private System.Windows.Forms.Button buttonApply;
		bool _bProductionNode = false;
		private System.Windows.Forms.Button buttonParent;
		/// <summary>
		/// Object ID and context path of the last ancestor _GetPrivileges examined.
		/// RemoveInheritance copies that ancestor's rows, and the Parent button names it.
		/// </summary>
		String _sUltimateParent = string.Empty;
		String _sUltimateParentContextPath = string.Empty;
		private System.Windows.Forms.Label labelModify;
		private System.Windows.Forms.Label labelReadEx;
		private System.Windows.Forms.Label labelRead;
		private System.Windows.Forms.Label labelWrite;
		private System.Windows.Forms.Label labelFullControl;
		/// <summary>
		/// A root folder never inherits, so PopulateList clears and disables the inherit controls
		/// for it.
		/// </summary>
		bool _bRootFolder = false;
		string _sProduction;
		string _sProductionName;
		/// <summary>
		/// Whether Load offers the dontshow dialog for a command root. Load replaces it with the
		/// dialog's ShowSession answer.
		/// </summary>
		bool _bShowSession = false;
		/// <summary>
		/// Key written into HashedObjectContext for the rows this form adds or edits. Load replaces
		/// it with ALLCONTEXTS for commands.
		/// </summary>
		string _sContext;
		string _sParentContext;
		/// <summary>
		/// Backslash-separated path. Its last segment is the key the object's rows are read under,
		/// and the earlier segments are walked as ancestors.
		/// </summary>
		string _sContextPath;
		string _sParentContextPath;
		/// <summary>
		/// Set by RemoveInheritance so that later PopulateList calls keep the in-memory lists
		/// instead of resolving rows again. Apply clears it.
		/// </summary>
		bool _bEditing = false;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Tree node whose child subtree receives copies when a command root is applied.
		/// </summary>
		System.Windows.Forms.TreeNode _SelectedNode;
		/// <summary>
		/// Shows whether the object has ALLCONTEXTS allowed rows. It is enabled only for an object
		/// that is neither root nor command and does not inherit.
		/// </summary>
		System.Windows.Forms.CheckBox checkBoxAllContexts;
		/// <summary>
		/// Pending change to the all-contexts box, chosen in checkBoxAllContexts_Click. The next
		/// Apply consumes it and resets it to NEITHER.
		/// </summary>
		Contexts _Contexts = Contexts.NEITHER;

		/// <summary>
		/// Bit flags stored in PrivilegeLevel, one mask per user or group, object and key in each
		/// table. For example, Full Control Allow from its handler gives 0x01|0x02|0x04|0x10|0x20 =
		/// 0x37, which is 55.
		/// </summary>
		private enum Permissions
		{
			fullControlPermission = 0x01,
			modifyPermission = 0x02,
			readExPermission = 0x04,
			traversePermission = 0x08,
			readPermission = 0x10,
			writePermission = 0x20
		}

		/// <summary>
		/// Pending action for the all-contexts setting: none, add, or remove.
		/// </summary>
		private enum Contexts
		{
			NEITHER = 0,
			ADDING,
			REMOVING
		}

		/// <summary>
		/// One allowed or denied entry. sID is the user or group ID, nLevel is the Permissions
		/// mask, and bUser picks the icon and the name lookup.
		/// </summary>
		internal class Privilege
		{
			public string sID;
			public short nLevel;
			public bool bUser;

			public Privilege() 
			{
				sID = string.Empty;
				nLevel = 0;
				bUser = false;
			}
		}

		/// <summary>
		/// Only builds the controls and the two lists. No data is loaded until Load, so the
		/// property setters may run in any order before the form is shown.
		/// </summary>
		public PropertiesPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_alAllowed = new ArrayList();
			_alDenied = new ArrayList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesPage));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.buttonParent = new System.Windows.Forms.Button();
			this.checkBoxInherit = new System.Windows.Forms.CheckBox();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.listViewProperties = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkWriteDeny = new System.Windows.Forms.CheckBox();
			this.checkModifyAllow = new System.Windows.Forms.CheckBox();
			this.checkReadDeny = new System.Windows.Forms.CheckBox();
			this.checkWriteAllow = new System.Windows.Forms.CheckBox();
			this.checkReadExDeny = new System.Windows.Forms.CheckBox();
			this.checkReadAllow = new System.Windows.Forms.CheckBox();
			this.checkModifyDeny = new System.Windows.Forms.CheckBox();
			this.checkReadExAllow = new System.Windows.Forms.CheckBox();
			this.checkFullControlDeny = new System.Windows.Forms.CheckBox();
			this.checkFullControlAllow = new System.Windows.Forms.CheckBox();
			this.labelModify = new System.Windows.Forms.Label();
			this.labelReadEx = new System.Windows.Forms.Label();
			this.labelRead = new System.Windows.Forms.Label();
			this.labelWrite = new System.Windows.Forms.Label();
			this.labelFullControl = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.checkBoxAllContexts = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Location = new System.Drawing.Point(8, 16);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(352, 385);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.checkBoxAllContexts);
			this.tabPage1.Controls.Add(this.buttonParent);
			this.tabPage1.Controls.Add(this.checkBoxInherit);
			this.tabPage1.Controls.Add(this.buttonRemove);
			this.tabPage1.Controls.Add(this.buttonAdd);
			this.tabPage1.Controls.Add(this.listViewProperties);
			this.tabPage1.Controls.Add(this.label8);
			this.tabPage1.Controls.Add(this.label7);
			this.tabPage1.Controls.Add(this.label6);
			this.tabPage1.Controls.Add(this.panel1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(344, 359);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Security";
			// 
			// buttonParent
			// 
			this.buttonParent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonParent.Enabled = false;
			this.buttonParent.Location = new System.Drawing.Point(262, 329);
			this.buttonParent.Name = "buttonParent";
			this.buttonParent.TabIndex = 8;
			this.buttonParent.Text = "Parent...";
			this.buttonParent.Click += new System.EventHandler(this.buttonParent_Click);
			// 
			// checkBoxInherit
			// 
			this.checkBoxInherit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxInherit.Enabled = false;
			this.checkBoxInherit.Location = new System.Drawing.Point(8, 329);
			this.checkBoxInherit.Name = "checkBoxInherit";
			this.checkBoxInherit.Size = new System.Drawing.Size(232, 24);
			this.checkBoxInherit.TabIndex = 7;
			this.checkBoxInherit.Text = "Inherits security settings from parent";
			this.checkBoxInherit.Click += new System.EventHandler(this.checkBoxInherit_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRemove.Enabled = false;
			this.buttonRemove.Location = new System.Drawing.Point(256, 40);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 6;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonAdd.Location = new System.Drawing.Point(256, 8);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TabIndex = 5;
			this.buttonAdd.Text = "Add...";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// listViewProperties
			// 
			this.listViewProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewProperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								  this.columnName});
			this.listViewProperties.HideSelection = false;
			this.listViewProperties.Location = new System.Drawing.Point(8, 8);
			this.listViewProperties.MultiSelect = false;
			this.listViewProperties.Name = "listViewProperties";
			this.listViewProperties.Size = new System.Drawing.Size(232, 120);
			this.listViewProperties.SmallImageList = this.imageList1;
			this.listViewProperties.TabIndex = 4;
			this.listViewProperties.View = System.Windows.Forms.View.Details;
			this.listViewProperties.SelectedIndexChanged += new System.EventHandler(this.listViewProperties_SelectedIndexChanged);
			// 
			// columnName
			// 
			this.columnName.Text = "Name";
			this.columnName.Width = 228;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(296, 136);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(32, 16);
			this.label8.TabIndex = 3;
			this.label8.Text = "Deny";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(224, 136);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(32, 16);
			this.label7.TabIndex = 2;
			this.label7.Text = "Allow";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 136);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 16);
			this.label6.TabIndex = 1;
			this.label6.Text = "&Permissions";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.checkWriteDeny);
			this.panel1.Controls.Add(this.checkModifyAllow);
			this.panel1.Controls.Add(this.checkReadDeny);
			this.panel1.Controls.Add(this.checkWriteAllow);
			this.panel1.Controls.Add(this.checkReadExDeny);
			this.panel1.Controls.Add(this.checkReadAllow);
			this.panel1.Controls.Add(this.checkModifyDeny);
			this.panel1.Controls.Add(this.checkReadExAllow);
			this.panel1.Controls.Add(this.checkFullControlDeny);
			this.panel1.Controls.Add(this.checkFullControlAllow);
			this.panel1.Controls.Add(this.labelModify);
			this.panel1.Controls.Add(this.labelReadEx);
			this.panel1.Controls.Add(this.labelRead);
			this.panel1.Controls.Add(this.labelWrite);
			this.panel1.Controls.Add(this.labelFullControl);
			this.panel1.Location = new System.Drawing.Point(8, 160);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(328, 136);
			this.panel1.TabIndex = 0;
			// 
			// checkWriteDeny
			// 
			this.checkWriteDeny.AutoCheck = false;
			this.checkWriteDeny.Location = new System.Drawing.Point(296, 96);
			this.checkWriteDeny.Name = "checkWriteDeny";
			this.checkWriteDeny.Size = new System.Drawing.Size(16, 16);
			this.checkWriteDeny.TabIndex = 9;
			this.checkWriteDeny.ThreeState = true;
			this.checkWriteDeny.Click += new System.EventHandler(this.checkWriteDeny_Click);
			// 
			// checkModifyAllow
			// 
			this.checkModifyAllow.AutoCheck = false;
			this.checkModifyAllow.Location = new System.Drawing.Point(224, 30);
			this.checkModifyAllow.Name = "checkModifyAllow";
			this.checkModifyAllow.Size = new System.Drawing.Size(16, 16);
			this.checkModifyAllow.TabIndex = 2;
			this.checkModifyAllow.ThreeState = true;
			this.checkModifyAllow.Click += new System.EventHandler(this.checkModifyAllow_Click);
			// 
			// checkReadDeny
			// 
			this.checkReadDeny.AutoCheck = false;
			this.checkReadDeny.Location = new System.Drawing.Point(296, 74);
			this.checkReadDeny.Name = "checkReadDeny";
			this.checkReadDeny.Size = new System.Drawing.Size(16, 16);
			this.checkReadDeny.TabIndex = 7;
			this.checkReadDeny.ThreeState = true;
			this.checkReadDeny.Click += new System.EventHandler(this.checkReadDeny_Click);
			// 
			// checkWriteAllow
			// 
			this.checkWriteAllow.AutoCheck = false;
			this.checkWriteAllow.Location = new System.Drawing.Point(224, 96);
			this.checkWriteAllow.Name = "checkWriteAllow";
			this.checkWriteAllow.Size = new System.Drawing.Size(16, 16);
			this.checkWriteAllow.TabIndex = 8;
			this.checkWriteAllow.ThreeState = true;
			this.checkWriteAllow.Click += new System.EventHandler(this.checkWriteAllow_Click);
			// 
			// checkReadExDeny
			// 
			this.checkReadExDeny.AutoCheck = false;
			this.checkReadExDeny.Location = new System.Drawing.Point(296, 52);
			this.checkReadExDeny.Name = "checkReadExDeny";
			this.checkReadExDeny.Size = new System.Drawing.Size(16, 16);
			this.checkReadExDeny.TabIndex = 5;
			this.checkReadExDeny.ThreeState = true;
			this.checkReadExDeny.Click += new System.EventHandler(this.checkReadExDeny_Click);
			// 
			// checkReadAllow
			// 
			this.checkReadAllow.AutoCheck = false;
			this.checkReadAllow.Location = new System.Drawing.Point(224, 74);
			this.checkReadAllow.Name = "checkReadAllow";
			this.checkReadAllow.Size = new System.Drawing.Size(16, 16);
			this.checkReadAllow.TabIndex = 6;
			this.checkReadAllow.ThreeState = true;
			this.checkReadAllow.Click += new System.EventHandler(this.checkReadAllow_Click);
			// 
			// checkModifyDeny
			// 
			this.checkModifyDeny.AutoCheck = false;
			this.checkModifyDeny.Location = new System.Drawing.Point(296, 30);
			this.checkModifyDeny.Name = "checkModifyDeny";
			this.checkModifyDeny.Size = new System.Drawing.Size(16, 16);
			this.checkModifyDeny.TabIndex = 3;
			this.checkModifyDeny.ThreeState = true;
			this.checkModifyDeny.Click += new System.EventHandler(this.checkModifyDeny_Click);
			// 
			// checkReadExAllow
			// 
			this.checkReadExAllow.AutoCheck = false;
			this.checkReadExAllow.Location = new System.Drawing.Point(224, 52);
			this.checkReadExAllow.Name = "checkReadExAllow";
			this.checkReadExAllow.Size = new System.Drawing.Size(16, 16);
			this.checkReadExAllow.TabIndex = 4;
			this.checkReadExAllow.ThreeState = true;
			this.checkReadExAllow.Click += new System.EventHandler(this.checkReadExAllow_Click);
			// 
			// checkFullControlDeny
			// 
			this.checkFullControlDeny.AutoCheck = false;
			this.checkFullControlDeny.Location = new System.Drawing.Point(296, 8);
			this.checkFullControlDeny.Name = "checkFullControlDeny";
			this.checkFullControlDeny.Size = new System.Drawing.Size(16, 16);
			this.checkFullControlDeny.TabIndex = 1;
			this.checkFullControlDeny.ThreeState = true;
			this.checkFullControlDeny.Click += new System.EventHandler(this.checkFullControlDeny_Click);
			// 
			// checkFullControlAllow
			// 
			this.checkFullControlAllow.AutoCheck = false;
			this.checkFullControlAllow.Location = new System.Drawing.Point(224, 8);
			this.checkFullControlAllow.Name = "checkFullControlAllow";
			this.checkFullControlAllow.Size = new System.Drawing.Size(16, 16);
			this.checkFullControlAllow.TabIndex = 0;
			this.checkFullControlAllow.ThreeState = true;
			this.checkFullControlAllow.Click += new System.EventHandler(this.checkFullControlAllow_Click);
			// 
			// labelModify
			// 
			this.labelModify.Location = new System.Drawing.Point(8, 30);
			this.labelModify.Name = "labelModify";
			this.labelModify.Size = new System.Drawing.Size(100, 16);
			this.labelModify.TabIndex = 4;
			this.labelModify.Text = "Modify";
			// 
			// labelReadEx
			// 
			this.labelReadEx.Location = new System.Drawing.Point(8, 52);
			this.labelReadEx.Name = "labelReadEx";
			this.labelReadEx.Size = new System.Drawing.Size(100, 16);
			this.labelReadEx.TabIndex = 3;
			this.labelReadEx.Text = "Read && Execute";
			// 
			// labelRead
			// 
			this.labelRead.Location = new System.Drawing.Point(8, 74);
			this.labelRead.Name = "labelRead";
			this.labelRead.Size = new System.Drawing.Size(100, 16);
			this.labelRead.TabIndex = 2;
			this.labelRead.Text = "Read";
			// 
			// labelWrite
			// 
			this.labelWrite.Location = new System.Drawing.Point(8, 96);
			this.labelWrite.Name = "labelWrite";
			this.labelWrite.Size = new System.Drawing.Size(100, 16);
			this.labelWrite.TabIndex = 1;
			this.labelWrite.Text = "Write";
			// 
			// labelFullControl
			// 
			this.labelFullControl.Location = new System.Drawing.Point(8, 8);
			this.labelFullControl.Name = "labelFullControl";
			this.labelFullControl.Size = new System.Drawing.Size(100, 16);
			this.labelFullControl.TabIndex = 0;
			this.labelFullControl.Text = "Full Control";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(113, 409);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(199, 409);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonApply
			// 
			this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonApply.Enabled = false;
			this.buttonApply.Location = new System.Drawing.Point(285, 409);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.TabIndex = 3;
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// checkBoxAllContexts
			// 
			this.checkBoxAllContexts.Enabled = false;
			this.checkBoxAllContexts.Location = new System.Drawing.Point(8, 304);
			this.checkBoxAllContexts.Name = "checkBoxAllContexts";
			this.checkBoxAllContexts.Size = new System.Drawing.Size(224, 24);
			this.checkBoxAllContexts.TabIndex = 9;
			this.checkBoxAllContexts.Text = "Settings apply to all contexts";
			this.checkBoxAllContexts.Click += new System.EventHandler(this.checkBoxAllContexts_Click);
			// 
			// PropertiesPage
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(368, 438);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tabControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(376, 432);
			this.Name = "PropertiesPage";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "pelleVio Securiy Manager";
			this.Load += new System.EventHandler(this.PropertiesPage_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs when the form is first shown. The context override must come before the reads, and
		/// all three tables must be filled before PopulateList, because resolution, names and icons
		/// read them.
		/// </summary>
		private void PropertiesPage_Load(object sender, System.EventArgs e)
		{
			// Offers the dontshow dialog only for a command root with ShowSession on, and keeps
			// the dialog's answer so the caller can read ShowSession afterwards.
			if(_bCommandRoot && _bShowSession)
			{
				dontshow d = new dontshow();
				d.ShowDialog();
				_bShowSession = d.ShowSession;
				d.Dispose();
			}

			//Force nothing to inherit a context other than ALLCONTEXTS
			if(_bCommand)
			{
				// Commands read and write under ALLCONTEXTS only. This must precede PopulateList,
				// because SetObjectSecurity and Add use _sContext.
				_sContext = "ALLCONTEXTS";
			}

			// A root folder shows a fixed title instead of its object name.
			this.Text =  "Properties for " + (_bRootFolder?"Root Production":_ObjectName);

			// Create the ADO.NET objects.
			_dsDocuments = new DataSet();
			_dsAllowed = new DataSet();
			_dsDenied = new DataSet();

			// Only the Documents query is parameterised; both privilege tables are read in full.
			_daDocuments  = CreateAdapter("SELECT * FROM documents WHERE ID=?", _ObjectID);
			_daDocuments.Fill(_dsDocuments,"Documents");
			_daAllowed = new OdbcDataAdapter("SELECT * FROM AllowedPrivileges", _Odbc);
			_daAllowed.Fill(_dsAllowed,"Allowed");
			_daDenied = new OdbcDataAdapter("SELECT * FROM DeniedPrivileges", _Odbc);
			_daDenied.Fill(_dsDenied,"Denied");

			PopulateList();
		}

		/// <summary>
		/// Write-only. It must be set before Load, since every query here uses this connection.
		/// </summary>
		public OdbcConnection odbcConnection
		{
			set{_Odbc = value;}
		}

		#region Properties
		public string ObjectID
		{
			get {return _ObjectID;}
			set{_ObjectID = value;}
		}

		public string ObjectName
		{
			get {return _ObjectName;}
			set{_ObjectName = value;}
		}

		public bool CommandRoot
		{
			get {return _bCommandRoot;}
			set {_bCommandRoot = value;}
		}

		public bool Command
		{
			get{return _bCommand;}
			set {_bCommand = value;}
		}

		public string Production
		{
			get {return _sProduction;}
			set{_sProduction = value;}
		}

		public string ProductionName
		{
			get{return _sProductionName;}
			set {_sProductionName = value;}
		}

		public bool ProductionNode
		{
			get {return _bProductionNode;}
			set {_bProductionNode = value;}
		}

		/// <summary>
		/// Write-only flag that turns off inheritance handling in PopulateList.
		/// </summary>
		public bool RootFolder
		{
			set{
				   _bRootFolder = value;
			}
		}

		/// <summary>
		/// Must be set when CommandRoot is set, because Apply walks this node's children.
		/// </summary>
		public TreeNode SelectedNode
		{
			set
			{
				_SelectedNode = value;
			}
		}

		/// <summary>
		/// May be changed during Load by the dontshow dialog, so the caller reads it back after the
		/// form closes.
		/// </summary>
		public bool ShowSession
		{
			get
			{
				return _bShowSession;
			}
			set
			{
				_bShowSession = value;
			}
		}

		#endregion
		/// <summary>
		/// Sets the key new and edited rows are stored under. For commands, Load overrides it.
		/// </summary>
		public string Context
		{
			set{_sContext = value;}
		}

		public string ParentContext
		{
			set{_sParentContext = value;}
		}

		/// <summary>
		/// Sets the path that resolution walks. The form has no other way to set it, so it must be
		/// set before Load.
		/// </summary>
		public string ContextPath
		{
			set{_sContextPath = value;}
		}

		public string ParentContextPath
		{
			set{_sParentContextPath = value;}
		}

		/// <summary>
		/// Rebuilds the list view and the control states from the DataSets. It resolves the
		/// applying rows into _alAllowed and _alDenied, sets the inherit and all-contexts boxes,
		/// then adds one item per allowed entry. Any exception in these steps, such as IsUserID
		/// rejecting an unknown ID, is caught here, and the list keeps the items added before it.
		/// </summary>
		private void PopulateList()
		{
			try
			{
				listViewProperties.Items.Clear();
				// The boxes are cleared and disabled first. They are enabled again only when at
				// least one item is shown.
				ResetChecks();
				EnableChecks(false);

				// Must run before the inherit controls below, which read the _bInherits it sets.
				GetPrivileges(_ObjectID,_sContextPath);

				// Commands never show inheritance, and Rearrange reduces the panel to the Execute
				// row.
				if(_bCommand)
				{
					checkBoxInherit.Checked = false;
					Rearrange();
				}
				else
					if(_bRootFolder)
				{
					checkBoxInherit.Checked = false;
					buttonParent.Enabled = false;
				}
				else
				{
					checkBoxInherit.Checked = _bInherits;
					buttonParent.Enabled = _bInherits;
					checkBoxInherit.Enabled = true;
				}

				// Checks _ObjectID itself, not the ancestor whose rows may be shown.
				if(IsAllContexts(_ObjectID))
				{
					checkBoxAllContexts.Checked = true;
				}
				else
				{
					checkBoxAllContexts.Checked = false;
				}

				if(_bRootFolder || _bCommand)
				{
					checkBoxAllContexts.Enabled = false;
				}
				else
				{
					// An inheriting object cannot switch to all contexts until it has its own
					// settings.
					checkBoxAllContexts.Enabled = !_bInherits;
				}

				// Only allowed entries make list items. Add always creates an allowed and a denied
				// row together, so each ID added here has both.
				foreach(Privilege privilege in _alAllowed)
				{
					ListViewItem item = new ListViewItem();
					item.Tag = privilege.sID;
					if(privilege.bUser)
					{
						item.Text = GetUserName(privilege.sID);
						// Index 2 is the user image and 1 the group image, the same indexes
						// buttonAdd_Click uses.
						item.ImageIndex = 2;
					}
					else
					{
						item.Text = GetGroupName(privilege.sID);
						item.ImageIndex = 1;
					}
					listViewProperties.Items.Add(item);
				}
				if(listViewProperties.Items.Count>0)
				{
					EnableChecks(true);
					// Selecting the first item raises SelectedIndexChanged, which sets the boxes
					// for that entry.
					listViewProperties.Items[0].Selected = true;
					listViewProperties.Items[0].Focused = true;
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Command objects have only an Execute permission. The Read &amp; Execute row is renamed
		/// and moved to the Full Control position, and the other four rows are hidden. This changes
		/// layout only; with _bCommand set, CheckAllowed and CheckDenied touch only the Execute
		/// boxes.
		/// </summary>
		private void Rearrange()
		{
			labelReadEx.Text = "Execute";
			labelReadEx.Location = labelFullControl.Location;
			labelFullControl.Visible = false;
			labelModify.Visible = false;
			labelRead.Visible = false;
			labelWrite.Visible = false;

			checkReadExAllow.Location = checkFullControlAllow.Location;
			checkReadExDeny.Location = checkFullControlDeny.Location;
			checkFullControlAllow.Visible = false;
			checkFullControlDeny.Visible = false;
			checkModifyAllow.Visible = false;
			checkModifyDeny.Visible = false;
			checkReadAllow.Visible= false;
			checkReadDeny.Visible = false;
			checkWriteAllow.Visible = false;
			checkWriteDeny.Visible = false;
		}

		/// <summary>
		/// Entry point of resolution. _bInherits must start false, because _GetPrivileges sets it
		/// once the first level yields no rows and then relies on it in deeper calls.
		/// </summary>
		string GetPrivileges(string sObjectID, string sContextPath)
		{
			_bInherits = false;
			return _GetPrivileges(sObjectID,sContextPath);
		}

		/// <summary>
		/// Finds the nearest object along the path that has rows and loads them through
		/// UpdatePrivilegesArray. It returns that object's ID, or empty when none is found or
		/// _bEditing is set. An object's ALLCONTEXTS rows win over its context rows. For object X
		/// with path P\Q: the key read is Q. If X has no rows, _bInherits is set and the call
		/// recurses as (Q, P). If Q has no rows under ALLCONTEXTS or P, it recurses as (P,
		/// ROOTPRODUCTIONCONTEXT), which returns empty when P has none.
		/// </summary>
		string _GetPrivileges(string sObjectID, string sContextPath)
		{
			string sAncestor = string.Empty;
			if(!_bEditing)
			{
				// In a recursive call _bInherits is already true, so each level overwrites these.
				// They end as the last object examined: the one whose rows were found, or the
				// final root attempt.
				if(_bInherits)
				{
					_sUltimateParent = sObjectID;
					_sUltimateParentContextPath = sContextPath;
				}
				string sContextID = string.Empty;
				// With no backslash, LastIndexOf returns -1 and the Substring takes the whole
				// path. ROOTPRODUCTIONCONTEXT therefore reads under ROOTPRODUCTIONCONTEXT itself.
				int nStart = sContextPath.LastIndexOf("\\");
				int nLength = sContextPath.Length;
				sContextID = sContextPath.Substring(nStart+1,nLength-nStart-1);

				DataView dvAllContexts = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + sObjectID + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);

				if(dvAllContexts.Count == 0)
				{
					DataView dvCurrentContext = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + sObjectID + "' AND HashedObjectContext='" + sContextID + "'","ObjectID",DataViewRowState.CurrentRows);
					if(dvCurrentContext.Count == 0)
					{
						// An empty path has no ancestors, so the object is not marked as
						// inheriting and the walk ends with an empty result.
						if(sContextPath.Length>0)
						{
							_bInherits = true;

						}
						string [] PathItems = sContextPath.Split('\\');
						if(PathItems.Length>1)
						{
							//one level up
							sContextPath = sContextPath.Substring(0,sContextPath.LastIndexOf("\\"));
							string sObject = PathItems[PathItems.Length-1];
							sAncestor = _GetPrivileges(sObject,sContextPath);
						}
						else
							//root node
							if(sContextPath.Length>0)
						{
							// ROOTPRODUCTIONCONTEXT ends the walk. Any other single segment is a
							// top-level object, looked up next under that root key.
							if(sContextPath == "ROOTPRODUCTIONCONTEXT")
							{
								sAncestor = string.Empty;
							}
							else
							{
								sAncestor = _GetPrivileges(sContextPath,"ROOTPRODUCTIONCONTEXT");
							}
						}			
						else
							sAncestor = string.Empty;
					}
					else
					{
						sAncestor = sObjectID;
						UpdatePrivilegesArray(sAncestor,sContextID);
					}
				}
				else
				{
					sAncestor = sObjectID;
					UpdatePrivilegesArray(sAncestor,"ALLCONTEXTS");
				}
			}
			return sAncestor;
		}

		/// <summary>
		/// Replaces both lists with the rows for the given object ID and context key. CurrentRows
		/// leaves out rows already deleted in the DataSet, so pending removals stay hidden.
		/// </summary>
		private void UpdatePrivilegesArray(string sObjectID,string sContext)
		{
			_alAllowed.Clear();
			_alDenied.Clear();

			DataViewRowState row = DataViewRowState.CurrentRows;
			DataView dv;
			string sPath = string.Empty;

			if(sContext != "ALLCONTEXTS")
			{
				sPath = sContext;
			}
			else
				sPath = "ALLCONTEXTS";

			dv = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + sObjectID + "' AND HashedObjectContext='" + sPath + "'","ObjectID",row);

			foreach(DataRowView rowView in dv)
			{
				Privilege privilege = new Privilege();
					// IsUserID queries the database for each row and throws for an ID found in
					// neither users nor groups. The throw stops the fill with the lists partly
					// built.
					privilege.bUser = IsUserID((string)rowView["UserOrGroupID"]);
					privilege.sID = (string)rowView["UserOrGroupID"];
					privilege.nLevel = (short)rowView["PrivilegeLevel"];
				_alAllowed.Add(privilege);
			}

			dv = new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + sObjectID + "' AND HashedObjectContext='" + sPath + "'","ObjectID",row);
			foreach(DataRowView rowView in dv)
			{
				Privilege privilege = new Privilege();
					privilege.bUser = IsUserID((string)rowView["UserOrGroupID"]);
					privilege.sID = (string)rowView["UserOrGroupID"];
					privilege.nLevel = (short)rowView["PrivilegeLevel"];

				_alDenied.Add(privilege);
			}
		}

		/// <summary>
		/// Builds a one-parameter query. ODBC binds '?' markers by position, so the parameter name
		/// is not matched against the text. A null value is sent as an empty string.
		/// </summary>
		private OdbcDataAdapter CreateAdapter(string sSelect, string sValue)
		{
			OdbcCommand command = new OdbcCommand(sSelect, _Odbc);
			command.Parameters.Add("@Value", OdbcType.VarChar).Value = (sValue == null ? string.Empty : sValue);
			return new OdbcDataAdapter(command);
		}

		/// <summary>
		/// Classifies an ID by looking it up in users and then in groups, so a user match wins if
		/// the ID is in both. One fixed ID returns false without a query; GetGroupName names that
		/// same ID Everyone. An ID found in neither table throws.
		/// </summary>
		public bool IsUserID(string sID)
		{
			if(sID == "00000010-0010-0010-0010-000000000010")
				return false;
			DataSet ds = new DataSet ();
			DataSet ds2 = new DataSet();
			OdbcDataAdapter da = CreateAdapter("SELECT SID FROM users WHERE SID=?", sID);
			OdbcDataAdapter da2 = CreateAdapter("SELECT GID FROM groups WHERE GID=?", sID);
			da.Fill(ds,"Users");
			da2.Fill(ds2,"Groups");
			if(ds.Tables["Users"].Rows.Count>0)
			{
				return true;
			}
			else if(ds2.Tables["Groups"].Rows.Count>0)
			{
				return false;
			}
			else {
				throw new Exception(sID + " is not a valid user or group ID");
			}
		}

		/// <summary>
		/// True when _dsAllowed holds at least one current row for the ID under ALLCONTEXTS. Denied
		/// rows are not consulted, and rows marked deleted are ignored.
		/// </summary>
		bool IsAllContexts(string sID)
		{
			DataView dv;
			DataViewRowState row = DataViewRowState.CurrentRows;
			dv = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + sID + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",row);

			if(dv.Count == 0)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Returns true when Documents has the ID and throws otherwise, so it never returns false.
		/// </summary>
		bool IsDocumentID(string sID)
		{
			DataSet ds = new DataSet();
			OdbcDataAdapter da = CreateAdapter("SELECT ID FROM Documents WHERE ID=?", sID);
			da.Fill(ds,"Documents");
			if(ds.Tables["Documents"].Rows.Count>0)
			{
				return true;
			}
			else
			{
				throw new Exception(sID + " is not a valid Document ID");
			}
		}

		/// <summary>
		/// Looks up FullName. Unlike IsUserID, an unknown ID gives placeholder text instead of an
		/// error.
		/// </summary>
		public string GetUserName(string sID)
		{
			DataSet ds = new DataSet ();
			OdbcDataAdapter da = CreateAdapter("SELECT FullName FROM users where SID=?", sID);
			da.Fill(ds,"Users");
			if(ds.Tables["Users"].Rows.Count>0)
			{
				return (string)ds.Tables["Users"].Rows[0]["FullName"];
			}
			else
			{
				return "[Invalid User]";
			}
		}

		/// <summary>
		/// The fixed ID that IsUserID treats as a group is named here without a query.
		/// </summary>
		public string GetGroupName(string sID)
		{
			if(sID == "00000010-0010-0010-0010-000000000010")
				return "Everyone";
			DataSet ds = new DataSet ();
			OdbcDataAdapter da = CreateAdapter("SELECT GroupName FROM groups where GID=?", sID);
			da.Fill(ds,"Groups");
			if(ds.Tables["Groups"].Rows.Count>0)
			{
				return (string)ds.Tables["Groups"].Rows[0]["GroupName"];
			}
			else
			{
				return "[Invalid Group]";
			}
		}

		/// <summary>
		/// Names the object the Parent button reports. An empty ID, as left when no ancestor was
		/// examined, is shown as the root production.
		/// </summary>
		private string GetProductionName(string sID)
		{
			if (sID == "")
				return "Root Production";

			DataSet ds = new DataSet ();
			OdbcDataAdapter da = CreateAdapter("SELECT Name FROM Productions where ProdID=?", sID);
			da.Fill(ds,"Productions");
			if(ds.Tables["Productions"].Rows.Count>0)
			{
				string sName = (string)ds.Tables["Productions"].Rows[0]["Name"];
				if(sName == "Root Production")
				{
					sName = "Root Production";
				}
				return sName;
			}
			else
			{
				return "[Invalid Production]";
			}
		}

		/// <summary>
		/// Setting Checked to false sets CheckState to Unchecked, which clears indeterminate marks
		/// too. Programmatic changes raise no Click, so none of these helpers re-enters the click
		/// handlers.
		/// </summary>
		private void ResetChecks()
		{
			checkFullControlAllow.Checked = false;
			checkModifyAllow.Checked = false;
			checkReadExAllow.Checked = false;
			checkReadAllow.Checked = false;
			checkWriteAllow.Checked = false;
			checkFullControlDeny.Checked = false;
			checkModifyDeny.Checked = false;
			checkReadExDeny.Checked = false;
			checkReadDeny.Checked = false;
			checkWriteDeny.Checked = false;
		}

		private void EnableChecks(bool bEnable)
		{
			checkFullControlAllow.Enabled = bEnable;
			checkModifyAllow.Enabled = bEnable;
			checkReadExAllow.Enabled = bEnable;
			checkReadAllow.Enabled = bEnable;
			checkWriteAllow.Enabled = bEnable;
			checkFullControlDeny.Enabled = bEnable;
			checkModifyDeny.Enabled = bEnable;
			checkReadExDeny.Enabled = bEnable;
			checkReadDeny.Enabled = bEnable;
			checkWriteDeny.Enabled = bEnable;
		}

		private void ResetAllowedChecks()
		{
			checkFullControlAllow.Checked = false;
			checkModifyAllow.Checked = false;
			checkReadExAllow.Checked = false;
			checkReadAllow.Checked = false;
			checkWriteAllow.Checked = false;
		}

		private void ResetDeniedChecks()
		{
			checkFullControlDeny.Checked = false;
			checkModifyDeny.Checked = false;
			checkReadExDeny.Checked = false;
			checkReadDeny.Checked = false;
			checkWriteDeny.Checked = false;
		}

		/// <summary>
		/// Shows an allowed mask on the boxes. The object's own entry is shown as Indeterminate and
		/// an inherited one as Checked. With ThreeState boxes both states make Checked return true,
		/// which is what SetObjectSecurity reads back. Full control marks all five rows; otherwise
		/// each bit marks its own row, so a mask of 0x14 marks Read &amp; Execute and Read only.
		/// Boxes are only ever set here, never cleared, so callers reset them first.
		/// </summary>
		private void CheckAllowed(int nLevel)
		{
			if(_bCommand)
			{
				// Commands show one Execute row, and either the full-control bit or the
				// read-and-execute bit marks it.
				if((nLevel & (int)Permissions.fullControlPermission) == (int)Permissions.fullControlPermission ||
					(nLevel & (int)Permissions.readExPermission) == (int)Permissions.readExPermission)
				{
					checkReadExAllow.CheckState = CheckState.Indeterminate;
				}
			}
			else
			{
				if((nLevel & (int)Permissions.fullControlPermission) == (int)Permissions.fullControlPermission)
				{
					checkFullControlAllow.Checked = true;
					checkModifyAllow.Checked = true;
					checkReadExAllow.Checked = true;
					checkReadAllow.Checked = true;
					checkWriteAllow.Checked = true;

					if(_bInherits)
					{
						checkFullControlAllow.CheckState = CheckState.Checked;
						checkModifyAllow.CheckState = CheckState.Checked;
						checkReadExAllow.CheckState = CheckState.Checked;
						checkReadAllow.CheckState = CheckState.Checked;
						checkWriteAllow.CheckState = CheckState.Checked;
					}
					else
					{
						checkFullControlAllow.CheckState = CheckState.Indeterminate;
						checkModifyAllow.CheckState = CheckState.Indeterminate;
						checkReadExAllow.CheckState = CheckState.Indeterminate;
						checkReadAllow.CheckState = CheckState.Indeterminate;
						checkWriteAllow.CheckState = CheckState.Indeterminate; 
					}
				}
				else
				{
					if((nLevel & (int)Permissions.modifyPermission) == (int)Permissions.modifyPermission)
					{
						checkModifyAllow.Checked = true;
						if(_bInherits)
						{
							checkModifyAllow.CheckState = CheckState.Checked;
						}
						else
						{
							checkModifyAllow.CheckState = CheckState.Indeterminate;
						}
					}
					if((nLevel & (int)Permissions.readExPermission) == (int)Permissions.readExPermission)
					{
						checkReadExAllow.Checked = true;
						if(_bInherits)
						{
							checkReadExAllow.CheckState = CheckState.Checked;
						}
						else
						{
							checkReadExAllow.CheckState = CheckState.Indeterminate;
						}
					}
					if((nLevel & (int)Permissions.readPermission) == (int)Permissions.readPermission)
					{
						checkReadAllow.Checked = true;
						if(_bInherits)
						{
							checkReadAllow.CheckState = CheckState.Checked;
						}
						else
						{
							checkReadAllow.CheckState = CheckState.Indeterminate;
						}
					}
					if((nLevel & (int)Permissions.writePermission) == (int)Permissions.writePermission)
					{
						checkWriteAllow.Checked = true;
						if(_bInherits)
						{
							checkWriteAllow.CheckState = CheckState.Checked;
						}
						else
						{
							checkWriteAllow.CheckState = CheckState.Indeterminate;
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirror of CheckAllowed for the Deny column and the denied mask, with the same rule of
		/// Indeterminate for the object's own entry and Checked for an inherited one.
		/// </summary>
		private void CheckDenied(int nLevel)
		{
			if(_bCommand)
			{
				if((nLevel & (int)Permissions.fullControlPermission) == (int)Permissions.fullControlPermission ||
					(nLevel & (int)Permissions.readExPermission) == (int)Permissions.readExPermission)
				{
					checkReadExDeny.CheckState = CheckState.Indeterminate;
				}
			}
			else
			{
				if((nLevel & (int)Permissions.fullControlPermission) == (int)Permissions.fullControlPermission)
				{
					checkFullControlDeny.Checked = true;
					checkModifyDeny.Checked = true;
					checkReadExDeny.Checked = true;
					checkReadDeny.Checked = true;
					checkWriteDeny.Checked = true;

					if(_bInherits)
					{
						checkFullControlDeny.CheckState = CheckState.Checked;
						checkModifyDeny.CheckState = CheckState.Checked;
						checkReadExDeny.CheckState = CheckState.Checked;
						checkReadDeny.CheckState = CheckState.Checked;
						checkWriteDeny.CheckState = CheckState.Checked;
					}
					else
					{
						checkFullControlDeny.CheckState = CheckState.Indeterminate;
						checkModifyDeny.CheckState = CheckState.Indeterminate;
						checkReadExDeny.CheckState = CheckState.Indeterminate;
						checkReadDeny.CheckState = CheckState.Indeterminate;
						checkWriteDeny.CheckState = CheckState.Indeterminate; 
					}
				}
				else
				{
					if((nLevel & (int)Permissions.modifyPermission) == (int)Permissions.modifyPermission)
					{
						checkModifyDeny.Checked = true;
						if(_bInherits)
						{
							checkModifyDeny.CheckState = CheckState.Checked;
						}
						else
						{
							checkModifyDeny.CheckState = CheckState.Indeterminate;
						}
					}
					if((nLevel & (int)Permissions.readExPermission) == (int)Permissions.readExPermission)
					{
						checkReadExDeny.Checked = true;
						if(_bInherits)
						{
							checkReadExDeny.CheckState = CheckState.Checked;
						}
						else
						{
							checkReadExDeny.CheckState = CheckState.Indeterminate;
						}
					}
					if((nLevel & (int)Permissions.readPermission) == (int)Permissions.readPermission)
					{
						checkReadDeny.Checked = true;
						if(_bInherits)
						{
							checkReadDeny.CheckState = CheckState.Checked;
						}
						else
						{
							checkReadDeny.CheckState = CheckState.Indeterminate;
						}
					}
					if((nLevel & (int)Permissions.writePermission) == (int)Permissions.writePermission)
					{
						checkWriteDeny.Checked = true;
						if(_bInherits)
						{
							checkWriteDeny.CheckState = CheckState.Checked;
						}
						else
						{
							checkWriteDeny.CheckState = CheckState.Indeterminate;
						}
					}
				}
			}
		}

		/// <summary>
		/// Ends inheritance for the edited object. With bCopy and a known ancestor, the ancestor's
		/// rows are copied in memory to sDestID: its ALLCONTEXTS rows stay under ALLCONTEXTS, and
		/// its rows under its own context key are rekeyed to _sContext. Otherwise RemoveSecurity
		/// runs, which also empties both lists. In both cases _bEditing is set, so the following
		/// PopulateList keeps the lists.
		/// </summary>
		private void RemoveInheritance(string sDestID,bool bCopy)
		{
			// An empty _sUltimateParent means no ancestor was examined, so a copy request falls
			// through to the removal branch.
			if(bCopy && _sUltimateParent != null && _sUltimateParent.Length>0)
			{
				// The parent's rows stand under the last part of its path, the key _GetPrivileges read.
				string sUltimateParentContextPath = _sUltimateParentContextPath.Substring(_sUltimateParentContextPath.LastIndexOf("\\")+1);

				DataView dv = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + _sUltimateParent + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);
				foreach(DataRowView rowView in dv)
				{
					DataRow newRow = _dsAllowed.Tables["Allowed"].NewRow();
					newRow["ObjectID"] = sDestID;
					newRow["UserOrGroupID"] = (string)rowView["UserOrGroupID"];
					newRow["PrivilegeLevel"] = (short)rowView["PrivilegeLevel"];
					newRow["HashedObjectContext"] = "ALLCONTEXTS";
					_dsAllowed.Tables["Allowed"].Rows.Add(newRow);
				}
				dv = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + _sUltimateParent + "' AND HashedObjectContext='" + sUltimateParentContextPath + "'","ObjectID",DataViewRowState.CurrentRows);
				foreach(DataRowView rowView in dv)
				{
					DataRow newRow = _dsAllowed.Tables["Allowed"].NewRow();
					newRow["ObjectID"] = sDestID;
					newRow["UserOrGroupID"] = (string)rowView["UserOrGroupID"];
					newRow["PrivilegeLevel"] = (short)rowView["PrivilegeLevel"];
					// Rekeyed to the edited object's own context, not the ancestor's.
					newRow["HashedObjectContext"] = _sContext;
					_dsAllowed.Tables["Allowed"].Rows.Add(newRow);
				}
				dv = new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + _sUltimateParent + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);
				foreach(DataRowView rowView in dv)
				{
					DataRow newRow = _dsDenied.Tables["Denied"].NewRow();
					newRow["ObjectID"] = sDestID;
					newRow["UserOrGroupID"] = (string)rowView["UserOrGroupID"];
					newRow["PrivilegeLevel"] = (short)rowView["PrivilegeLevel"];
					newRow["HashedObjectContext"] = "ALLCONTEXTS";
					_dsDenied.Tables["Denied"].Rows.Add(newRow);
				}
				dv = new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + _sUltimateParent + "' AND HashedObjectContext='" + sUltimateParentContextPath + "'","ObjectID",DataViewRowState.CurrentRows);
				foreach(DataRowView rowView in dv)
				{
					DataRow newRow = _dsDenied.Tables["Denied"].NewRow();
					newRow["ObjectID"] = sDestID;
					newRow["UserOrGroupID"] = (string)rowView["UserOrGroupID"];
					newRow["PrivilegeLevel"] = (short)rowView["PrivilegeLevel"];
					newRow["HashedObjectContext"] = _sContext;
					_dsDenied.Tables["Denied"].Rows.Add(newRow);
				}
			}
			else
			{
				RemoveSecurity(_ObjectID);
			}

			checkBoxInherit.Checked = false;
			_bInherits = false;
			// Set before UpdateList so that PopulateList shows the lists as they stand here
			// instead of resolving from the DataSets again.
			_bEditing = true;
			UpdateList();
		}

		/// <summary>
		/// Marks as deleted, in memory, the edited object's rows for one user or group under
		/// ALLCONTEXTS and under _sContext, in both tables. It then clears both lists and disables
		/// Remove. A deleted row drops out of a CurrentRows view, so each while loop brings Count
		/// down to zero. Rows added since the last save vanish at once; loaded rows stay marked
		/// until Apply sends the deletes.
		/// </summary>
		private void RemoveSecurity(string sID)
		{
			DataView dvAllowed;
			DataView dvDenied;
			dvAllowed = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + _ObjectID +  "' AND UserOrGroupID='" + sID + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);
			dvAllowed.AllowDelete = true;
			while(dvAllowed.Count>0)
			{
				dvAllowed.Delete(0);
			}


			dvAllowed = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + _ObjectID +  "' AND UserOrGroupID='" + sID + "' AND HashedObjectContext='" + _sContext + "'","ObjectID",DataViewRowState.CurrentRows);
			while(dvAllowed.Count>0)
			{
				dvAllowed.Delete(0);
			}




			dvDenied= new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + _ObjectID +  "' AND UserOrGroupID='" + sID + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);
			dvDenied.AllowDelete = true;
			while(dvDenied.Count>0)
			{
				dvDenied.Delete(0);
			}
			dvDenied = new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + _ObjectID +  "' AND UserOrGroupID='" + sID + "' AND HashedObjectContext='" + _sContext + "'","ObjectID",DataViewRowState.CurrentRows);
			while(dvDenied.Count>0)
			{
				dvDenied.Delete(0);
			}


			buttonRemove.Enabled = false;
			_alAllowed.Clear();
			_alDenied.Clear();
		}

		/// <summary>
		/// Marks as deleted every row whose ObjectID is COMMANDS, in any context and for any user
		/// or group, in both tables. Apply's command-root branch calls it after the copy.
		/// </summary>
		private void RemoveCommands()
		{
			DataView dvAllowed;
			DataView dvDenied;
			dvAllowed = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='COMMANDS'","ObjectID",DataViewRowState.CurrentRows);
			dvAllowed.AllowDelete = true;
			while(dvAllowed.Count>0)
			{
				dvAllowed.Delete(0);
			}

			dvDenied= new DataView(_dsDenied.Tables["Denied"],"ObjectID='COMMANDS'","ObjectID",DataViewRowState.CurrentRows);
			dvDenied.AllowDelete = true;
			while(dvDenied.Count>0)
			{
				dvDenied.Delete(0);
			}
		}
		/// <summary>
		/// Enables Apply before rebuilding, since every caller has just changed rows in memory.
		/// </summary>
		private void UpdateList()
		{
			buttonApply.Enabled = true;
			PopulateList();
		}

		/// <summary>
		/// Folds the current boxes into an allowed mask and a denied mask and stores them for the
		/// selected item under _sContext, updating an existing row or adding one. It then reloads
		/// both lists from that key and requires a selected item. For example, Modify, Read &amp;
		/// Execute, Read and Write allowed gives 0x02|0x04|0x10|0x20 = 0x36 allowed and 0 denied.
		/// Because Checked is true for Indeterminate too, entries shown from the object's own rows
		/// keep their bits.
		/// </summary>
		private void SetObjectSecurity()
		{
			int permissionLevel=0;
			int permissionLevel2=0;
			string sPath = _sContext;

			if(checkFullControlAllow.Checked)
			{
				permissionLevel |= (int)Permissions.fullControlPermission;
			}
		
			if(checkModifyAllow.Checked)
			{
				permissionLevel |= (int)Permissions.modifyPermission;
			}

			if(checkReadExAllow.Checked)
			{
				permissionLevel |= (int)Permissions.readExPermission;
			}

			if(checkReadAllow.Checked)
			{
				permissionLevel |= (int)Permissions.readPermission;
			}

			if(checkWriteAllow.Checked)
			{
				permissionLevel |= (int)Permissions.writePermission;
			}

			if(checkFullControlDeny.Checked)
			{
				permissionLevel2 |= (int)Permissions.fullControlPermission;
			}
		
			if(checkModifyDeny.Checked)
			{
				permissionLevel2 |= (int)Permissions.modifyPermission;
			}

			if(checkReadExDeny.Checked)
			{
				permissionLevel2 |= (int)Permissions.readExPermission;
			}

			if(checkReadDeny.Checked)
			{
				permissionLevel2 |= (int)Permissions.readPermission;
			}

			if(checkWriteDeny.Checked)
			{
				permissionLevel2 |= (int)Permissions.writePermission;
			}

			// Tag holds the user or group ID set when the item was created.
			string sSID = (string)listViewProperties.SelectedItems[0].Tag;
				DataView dv;
				dv = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + _ObjectID +  "' AND UserOrGroupID='" + sSID + "' AND HashedObjectContext='" + sPath + "'","ObjectID",DataViewRowState.CurrentRows);
				dv.AllowEdit = true;
				if(dv.Count > 0)
				{
					dv[0]["PrivilegeLevel"] = permissionLevel;
				}
				else
				{
					DataRow row = _dsAllowed.Tables["Allowed"].NewRow();
					row["ObjectID"] = _ObjectID;
					row["UserOrGroupID"] = sSID;
					row["PrivilegeLevel"] = permissionLevel;
					row["HashedObjectContext"] = sPath;
					_dsAllowed.Tables["Allowed"].Rows.Add(row);
				}

				dv = new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + _ObjectID +  "' AND UserOrGroupID='" + sSID + "' AND UserOrGroupID='" + sSID + "' AND HashedObjectContext='" + sPath + "'","ObjectID",DataViewRowState.CurrentRows);
				dv.AllowEdit = true;
				if(dv.Count > 0)
				{
					dv[0]["PrivilegeLevel"] = permissionLevel2;
				}
				else
				{
					DataRow row = _dsDenied.Tables["Denied"].NewRow();
					row["ObjectID"] = _ObjectID;
					row["UserOrGroupID"] = sSID;
					row["PrivilegeLevel"] = permissionLevel2;
					row["HashedObjectContext"] = sPath;
					_dsDenied.Tables["Denied"].Rows.Add(row);
				}
				// The lists now hold only the rows under _sContext, which the next selection
				// reads.
				UpdatePrivilegesArray(_ObjectID,_sContext);
				buttonApply.Enabled = true;

		}

		/// <summary>
		/// Copies every allowed and denied row of sSourceObject, from any context, onto the node's
		/// object under one context key. It saves both tables at once through fresh adapters rather
		/// than the form's DataSets. If the user or group already has a row for that object and
		/// key, only its level is updated; otherwise a row is inserted. Source rows for one user or
		/// group under different keys land on the same target row, so the last one read sets its
		/// level.
		/// </summary>
		private void CopyObjectSecurity(TreeNode tTreeNode,string sSourceObject)
		{
			string sDestObject = (string)tTreeNode.Tag;
			string sContextPath = "";
			// Outside a command root, the key is built from the tags of the node's ancestors,
			// nearest last, each followed by :0 and joined by backslashes, then passed by ref to
			// DigestString. For example, ancestor A above parent B gives A:0\B:0 before that call.
			// A command root uses _sContext.
			if(!_bCommandRoot)
			{
				for(TreeNode tdTempNode = tTreeNode.Parent;tdTempNode != null;tdTempNode=tdTempNode.Parent)
				{
					if(sContextPath.Length>0)
					{
						sContextPath = (string)tdTempNode.Tag + ":0\\" + sContextPath;
					}
					else
						sContextPath = (string)tdTempNode.Tag + ":0";
				}


				TigerNet.Digest digest = new TigerNet.Digest();
				digest.DigestString(ref sContextPath,sContextPath);
			}
			else
				sContextPath	= _sContext;

			DataSet dsAllowed = new DataSet ();
			DataSet dsDenied = new DataSet();
			OdbcDataAdapter da = CreateAdapter("SELECT UserOrGroupID, PrivilegeLevel, HashedObjectContext FROM AllowedPrivileges WHERE ObjectID=?", sSourceObject);
			da.Fill(dsAllowed,"Allowed");
			OdbcDataAdapter da2 = CreateAdapter("SELECT UserOrGroupID, PrivilegeLevel, HashedObjectContext FROM DeniedPrivileges WHERE ObjectID=?", sSourceObject);
			da2.Fill(dsDenied,"Denied");

			DataSet dsAllowed2 = new DataSet();
			DataSet dsDenied2 = new DataSet();

			// Whole tables are read so that the DataView lookups below see existing target rows
			// and the adapters have rows to update.
			OdbcDataAdapter da3 = new OdbcDataAdapter("SELECT * FROM AllowedPrivileges", _Odbc);
			da3.Fill(dsAllowed2,"Allowed");
			OdbcDataAdapter da4 = new OdbcDataAdapter("SELECT * FROM DeniedPrivileges", _Odbc);
			da4.Fill(dsDenied2,"Denied");

			foreach(DataRow row in dsAllowed.Tables["Allowed"].Rows)
			{
				string sUserOrGroupID = (string)row["UserOrGroupID"];
				short nPrivilegeLevel = (short)row["PrivilegeLevel"];

				DataView dv = new DataView(dsAllowed2.Tables["Allowed"],"ObjectID='" + sDestObject + "' AND UserOrGroupID='" + sUserOrGroupID + "' AND HashedObjectContext='" + sContextPath + "'","ObjectID",DataViewRowState.CurrentRows);
				dv.AllowEdit = true;
				if(dv.Count > 0)
				{
					dv[0]["PrivilegeLevel"] = nPrivilegeLevel;
				}
				else
				{
					DataRow newrow = dsAllowed2.Tables["Allowed"].NewRow();
					newrow["ObjectID"] = sDestObject;
					newrow["UserOrGroupID"] = sUserOrGroupID;
					newrow["PrivilegeLevel"] = nPrivilegeLevel;
					newrow["HashedObjectContext"] = sContextPath;
					dsAllowed2.Tables["Allowed"].Rows.Add(newrow);
				}
			}

			foreach(DataRow row in dsDenied.Tables["Denied"].Rows)
			{
				string sUserOrGroupID = (string)row["UserOrGroupID"];
				short nPrivilegeLevel = (short)row["PrivilegeLevel"];

				DataView dv = new DataView(dsDenied2.Tables["Denied"],"ObjectID='" + sDestObject + "' AND UserOrGroupID='" + sUserOrGroupID  + "' AND HashedObjectContext='" + sContextPath + "'","ObjectID",DataViewRowState.CurrentRows);
				dv.AllowEdit = true;
				if(dv.Count > 0)
				{
					dv[0]["PrivilegeLevel"] = nPrivilegeLevel;
				}
				else
				{
					DataRow newrow = dsDenied2.Tables["Denied"].NewRow();
					newrow["ObjectID"] = sDestObject;
					newrow["UserOrGroupID"] = sUserOrGroupID;
					newrow["PrivilegeLevel"] = nPrivilegeLevel;
					newrow["HashedObjectContext"] = sContextPath;
					dsDenied2.Tables["Denied"].Rows.Add(newrow);
				}
			}

			// The explicit commands bind columns to the '?' markers by position, so the
			// Parameters.Add order must match the column order in each statement.
			OdbcCommand InsertCommand = new OdbcCommand("INSERT INTO AllowedPrivileges ( ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext ) " +
				"VALUES( ?, ?, ?, ? )", this._Odbc);
			da3.InsertCommand = InsertCommand;

			da3.InsertCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da3.InsertCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
			da3.InsertCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
			da3.InsertCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

			OdbcCommand InsertCommand2 = new OdbcCommand("INSERT INTO DeniedPrivileges ( ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext ) " +
				"VALUES( ?, ?, ?, ? )", this._Odbc);
			da4.InsertCommand = InsertCommand2;
			da4.InsertCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da4.InsertCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
			da4.InsertCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
			da4.InsertCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");


			OdbcCommand UpdateCommand = new OdbcCommand("UPDATE AllowedPrivileges SET PrivilegeLevel=(?) WHERE ObjectID=? AND UserOrGroupID=? AND HashedObjectContext=?", this._Odbc);
			da3.UpdateCommand = UpdateCommand;

			da3.UpdateCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
			da3.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da3.UpdateCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
			da3.UpdateCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

			OdbcCommand UpdateCommand2 = new OdbcCommand("UPDATE DeniedPrivileges SET PrivilegeLevel=? WHERE ObjectID=? AND UserOrGroupID=? AND HashedObjectContext=?", this._Odbc);
			da4.UpdateCommand = UpdateCommand2;
			da4.UpdateCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
			da4.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da4.UpdateCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
			da4.UpdateCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

			OdbcCommand DeleteCommand = new OdbcCommand("DELETE from AllowedPrivileges WHERE ObjectID=? AND UserOrGroupID=?", this._Odbc);
			da3.DeleteCommand = DeleteCommand;
			da3.DeleteCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da3.DeleteCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");

			OdbcCommand DeleteCommand2 = new OdbcCommand("DELETE from DeniedPrivileges WHERE ObjectID=? AND UserOrGroupID=?", this._Odbc);
			da4.DeleteCommand = DeleteCommand2;
			da4.DeleteCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da4.DeleteCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");

			// Only ODBC errors are caught. The user sees the message and this node's copy stops,
			// while RecursiveCopyObjectSecurity goes on with the next node. If the allowed save
			// succeeded before the denied one failed, the allowed rows stay saved.
			try{
				da3.Update(dsAllowed2.Tables["Allowed"]);
				da4.Update(dsDenied2.Tables["Denied"]);
			}
			catch(OdbcException OE)
			{
				if(OE.Message.EndsWith("updateable query."))
					System.Windows.Forms.MessageBox.Show(this,string.Format("The ODBC sub-system returned the following error during the database operation:\n\n{0}\n\nThe operation did not complete.\n\nNote:  A common cause of this error is a read-only database or a database that resides in a directory whose permissions do not allow files to be written to.",OE.Message),"Critical Error");
				else
					System.Windows.Forms.MessageBox.Show(this,string.Format("The ODBC sub-system returned the following error during the database operation:\n\n{0}\n\nThe operation did not complete.",OE.Message),"Critical Error");
			}
		}

		/// <summary>
		/// Reads every saved allowed and denied row of the object, from any context, and inserts
		/// each again under ALLCONTEXTS through fresh adapters. Only an insert command is set,
		/// since the new rows are the only changes. Apply calls it after deleting and saving, so
		/// the object has no ALLCONTEXTS rows left among those read.
		/// </summary>
		private void CopyToAllContexts(string sSourceObject)
		{
			// Create the ADO.NET objects.
			DataSet dsAllowed = new DataSet ();
			DataSet dsDenied = new DataSet();
			OdbcDataAdapter da = CreateAdapter("SELECT UserOrGroupID, PrivilegeLevel FROM AllowedPrivileges WHERE ObjectID=?", sSourceObject);
			da.Fill(dsAllowed,"Allowed");
			OdbcDataAdapter da2 = CreateAdapter("SELECT UserOrGroupID, PrivilegeLevel FROM DeniedPrivileges WHERE ObjectID=?", sSourceObject);
			da2.Fill(dsDenied,"Denied");

			DataSet dsAllowed2 = new DataSet();
			DataSet dsDenied2 = new DataSet();

			OdbcDataAdapter da3 = new OdbcDataAdapter("SELECT * FROM AllowedPrivileges", _Odbc);
			da3.Fill(dsAllowed2,"Allowed");
			OdbcDataAdapter da4 = new OdbcDataAdapter("SELECT * FROM DeniedPrivileges", _Odbc);
			da4.Fill(dsDenied2,"Denied");
				
			foreach(DataRow row in dsAllowed.Tables["Allowed"].Rows)
			{
				string sUserOrGroupID = (string)row["UserOrGroupID"];
				short nPrivilegeLevel = (short)row["PrivilegeLevel"];

				DataRow newrow = dsAllowed2.Tables["Allowed"].NewRow();
				newrow["ObjectID"] = sSourceObject;
				newrow["UserOrGroupID"] = sUserOrGroupID;
				newrow["PrivilegeLevel"] = nPrivilegeLevel;
				newrow["HashedObjectContext"] = "ALLCONTEXTS";
				dsAllowed2.Tables["Allowed"].Rows.Add(newrow);
			}

			foreach(DataRow row in dsDenied.Tables["Denied"].Rows)
			{
				string sUserOrGroupID = (string)row["UserOrGroupID"];
				short nPrivilegeLevel = (short)row["PrivilegeLevel"];

				DataRow newrow = dsDenied2.Tables["Denied"].NewRow();
				newrow["ObjectID"] = sSourceObject;
				newrow["UserOrGroupID"] = sUserOrGroupID;
				newrow["PrivilegeLevel"] = nPrivilegeLevel;
				newrow["HashedObjectContext"] = "ALLCONTEXTS";
				dsDenied2.Tables["Denied"].Rows.Add(newrow);
			}
			OdbcCommand InsertCommand = new OdbcCommand("INSERT INTO AllowedPrivileges ( ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext ) " +
				"VALUES( ?, ?, ?, ? )", this._Odbc);
			da3.InsertCommand = InsertCommand;

			da3.InsertCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da3.InsertCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
			da3.InsertCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
			da3.InsertCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

			OdbcCommand InsertCommand2 = new OdbcCommand("INSERT INTO DeniedPrivileges ( ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext ) " +
				"VALUES( ?, ?, ?, ? )", this._Odbc);
			da4.InsertCommand = InsertCommand2;
			da4.InsertCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
			da4.InsertCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
			da4.InsertCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
			da4.InsertCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");


			try{
				da3.Update(dsAllowed2.Tables["Allowed"]);
				da4.Update(dsDenied2.Tables["Denied"]);
			}
			catch(OdbcException OE)
			{
				if(OE.Message.EndsWith("updateable query."))
					System.Windows.Forms.MessageBox.Show(this,string.Format("The ODBC sub-system returned the following error during the database operation:\n\n{0}\n\nThe operation did not complete.\n\nNote:  A common cause of this error is a read-only database or a database that resides in a directory whose permissions do not allow files to be written to.",OE.Message),"Critical Error");
				else
					System.Windows.Forms.MessageBox.Show(this,string.Format("The ODBC sub-system returned the following error during the database operation:\n\n{0}\n\nThe operation did not complete.",OE.Message),"Critical Error");
			}
		}
		/// <summary>
		/// Also fires when the selection is cleared, so the boxes are reset and disabled first and
		/// set again only when an item is selected. The first matching entry in each list supplies
		/// its mask. An item with no entries, such as one just added, shows all boxes clear.
		/// </summary>
		private void listViewProperties_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ResetChecks();
			EnableChecks(false);

			if(listViewProperties.SelectedItems.Count>0)
			{
				foreach(Privilege privilege in _alAllowed)
				{
					if(privilege.sID == (string)listViewProperties.SelectedItems[0].Tag)
					{
						CheckAllowed(privilege.nLevel);
						break;
					}
				}
				foreach(Privilege privilege in _alDenied)
				{
					if(privilege.sID == (string)listViewProperties.SelectedItems[0].Tag)
					{
						CheckDenied(privilege.nLevel);
						break;
					}
				}

				// Under a command root, entries cannot be removed.
				if(!_bCommandRoot)
				{
					buttonRemove.Enabled = true;
				}
				EnableChecks(true);
			}
			else
			{
				buttonRemove.Enabled = false;
			}
		}

		#region Buttons
		/// <summary>
		/// Warns when the object would be left with no entries of its own and is not inheriting;
		/// Cancel keeps the dialog open. Pending changes are saved through Apply before the form
		/// closes with OK.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if(!_bInherits && _alAllowed.Count == 0 && _alDenied.Count == 0)
			{
				string sMessage = "You have not assigned any security settings to this object.  If you continue,\nthe object will begin inheriting its security settings.\n\n- To allow the object to inherit security permissions from its parent, Click OK\n- To continue editing this object, Click Cancel.";
				DialogResult response = MessageBox.Show(this, sMessage, "pelleVio Security Manager", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if(response == DialogResult.Cancel)
				{
					return;
				}
			}
			// Apply is enabled only while rows have changed in memory since the last save.
			if(buttonApply.Enabled)
			{
				buttonApply_Click(sender,e);
			}
			this.DialogResult = DialogResult.OK;		
			this.Close();
		}

		/// <summary>
		/// Names the ancestor recorded by the last resolution.
		/// </summary>
		private void buttonParent_Click(object sender, System.EventArgs e)
		{
			string sMessage = "This object inherits its security from:\n\n" + GetProductionName(_sUltimateParent) ;
			MessageBox.Show(this,sMessage,"pelleVio Security Manager",MessageBoxButtons.OK,MessageBoxIcon.Information);	
		}
		
		/// <summary>
		/// Depth-first search of Parent's subtree by Tag, checking Parent first, and returns the
		/// first match or null. Each child is compared before the search recurses into it, and only
		/// children that have nodes are searched further.
		/// </summary>
		private TreeNode FindNode(TreeNode Parent,string sPID)
		{
			if((string)Parent.Tag == sPID)
				return Parent;
			foreach(TreeNode node in Parent.Nodes)
			{
				TreeNode tn;
				if((string)node.Tag == sPID)
				{
					return node;
				}
				if(node.GetNodeCount(false)>0)
				{
					if((tn = FindNode(node,sPID))!=null)
					{
						return tn;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// When the object inherits, the user must first pick how to end inheritance: OK copies the
		/// ancestor's rows, Yes starts empty, and any other answer cancels the add. AddUserGroup
		/// receives the IDs already listed. Every new ID gets level-0 rows in both tables under
		/// _sContext, and also under ALLCONTEXTS when that box is checked and the key is not
		/// already ALLCONTEXTS. The changes stay in memory until Apply.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			if(_bInherits)
			{
				InheritChoice inherit = new InheritChoice();
				DialogResult dr = inherit.ShowDialog();
				inherit.Dispose();

				if(dr == DialogResult.OK)
				{
					RemoveInheritance(_ObjectID,true);
				}else if(dr == DialogResult.Yes)
				{
					RemoveInheritance(_ObjectID,false);
				}else
					return;
			}

			AddUserGroup f = new AddUserGroup();
			ArrayList al = new ArrayList();
			foreach(ListViewItem item in listViewProperties.Items)
			{
				al.Add((string)item.Tag);
			}
			f.odbcConnection = _Odbc;
			f.SelectedItems = al;
			if(f.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{
				ArrayList aSelected = f.SelectedItems;
				foreach(string sItem in aSelected)
				{
					// Each returned string begins with U for a user or another letter for a group,
					// and the ID follows that one-character prefix.
					string sUserOrGroupID = sItem.Substring(1);
					ListViewItem newItem = new ListViewItem();

					if(sItem[0] == 'U')
					{
						newItem.Text = GetUserName(sUserOrGroupID);
						newItem.ImageIndex = 2;
					}
					else
					{
						newItem.Text = GetGroupName(sUserOrGroupID);
						newItem.ImageIndex = 1;
					}

					newItem.Tag = sUserOrGroupID;

					listViewProperties.Items.Add(newItem);

					// New entries are not added to _alAllowed, so they show cleared boxes until a
					// click stores a mask through SetObjectSecurity.
					DataRow row = _dsAllowed.Tables["Allowed"].NewRow();
					_dsAllowed.Tables["Allowed"].Rows.Add(row);
					row["ObjectID"] = _ObjectID;
					row["UserOrGroupID"] = sUserOrGroupID;
					row["PrivilegeLevel"] = 0;
					row["HashedObjectContext"] = _sContext;
					if(checkBoxAllContexts.Checked && _sContext != "ALLCONTEXTS")
					{
						row = _dsAllowed.Tables["Allowed"].NewRow();
						_dsAllowed.Tables["Allowed"].Rows.Add(row);
						row["ObjectID"] = _ObjectID;
						row["UserOrGroupID"] = sUserOrGroupID;
						row["PrivilegeLevel"] = 0;
						row["HashedObjectContext"] = "ALLCONTEXTS";
					}

					
					row = _dsDenied.Tables["Denied"].NewRow();
					row["ObjectID"] = _ObjectID;
					row["UserOrGroupID"] = sUserOrGroupID;
					row["PrivilegeLevel"] = 0;
					row["HashedObjectContext"] = _sContext;
					_dsDenied.Tables["Denied"].Rows.Add(row);
					if(checkBoxAllContexts.Checked && _sContext != "ALLCONTEXTS")
					{
						row = _dsDenied.Tables["Denied"].NewRow();
						row["ObjectID"] = _ObjectID;
						row["UserOrGroupID"] = sUserOrGroupID;
						row["PrivilegeLevel"] = 0;
						row["HashedObjectContext"] = "ALLCONTEXTS";
						_dsDenied.Tables["Denied"].Rows.Add(row);
					}
					buttonApply.Enabled = true;
				}
				if(listViewProperties.Items.Count>0)
				{
					EnableChecks(true);
					listViewProperties.Items[0].Selected = true;
					listViewProperties.Items[0].Focused = true;
				}
			}

			f.Dispose();
		}
		/// <summary>
		/// Pre-order walk: each node gets a copy of the edited object's saved rows before its own
		/// children are visited.
		/// </summary>
		private void RecursiveCopyObjectSecurity(TreeNodeCollection theNodes)
		{
			foreach(TreeNode tn in theNodes)
			{
				CopyObjectSecurity(tn,_ObjectID);
				RecursiveCopyObjectSecurity(tn.Nodes);
			}
		}

		/// <summary>
		/// Saves the pending rows, runs the all-contexts copy and the command-root copy, and
		/// finally refills the DataSets. An ODBC error shows a message and returns early: pending
		/// rows stay in the DataSets, Apply is disabled and _bEditing stays set. A concurrency
		/// error shows a message and falls through to the refill, which drops unsaved edits.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			// Every ALLCONTEXTS row for this object is dropped before each save. They come back
			// only through CopyToAllContexts below, so the all-contexts box, not these rows,
			// decides what is stored under ALLCONTEXTS. A command keeps them: ALLCONTEXTS is its
			// own context.
			if(!_bCommand)
			{
				DataView dv = new DataView(_dsAllowed.Tables["Allowed"],"ObjectID='" + _ObjectID + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);
				dv.AllowDelete = true;
				while(dv.Count>0)
				{
					dv.Delete(0);
				}
				dv = new DataView(_dsDenied.Tables["Denied"],"ObjectID='" + _ObjectID + "' AND HashedObjectContext='ALLCONTEXTS'","ObjectID",DataViewRowState.CurrentRows);
				dv.AllowDelete = true;
				while(dv.Count>0)
				{
					dv.Delete(0);
				}
			}

			// The explicit commands below serve the two privilege tables. _daDocuments gets none
			// here, so its changes go through the commands its builder generates.
			OdbcCommandBuilder cbAllowed = new OdbcCommandBuilder(_daAllowed);
			OdbcCommandBuilder cbDenied = new OdbcCommandBuilder(_daDenied);
			OdbcCommandBuilder cbDocuments = new OdbcCommandBuilder(_daDocuments);

			try{
				OdbcCommand InsertCommand = new OdbcCommand("INSERT INTO AllowedPrivileges ( ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext ) " +
				"VALUES( ?, ?, ?, ? )", this._Odbc);
				_daAllowed.InsertCommand = InsertCommand;

				_daAllowed.InsertCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
				_daAllowed.InsertCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
				_daAllowed.InsertCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
				_daAllowed.InsertCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

				OdbcCommand InsertCommand2 = new OdbcCommand("INSERT INTO DeniedPrivileges ( ObjectID, UserOrGroupID, PrivilegeLevel, HashedObjectContext ) " +
					"VALUES( ?, ?, ?, ? )", this._Odbc);
				_daDenied.InsertCommand = InsertCommand2;
				_daDenied.InsertCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
				_daDenied.InsertCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
				_daDenied.InsertCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
				_daDenied.InsertCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");


				OdbcCommand UpdateCommand = new OdbcCommand("UPDATE AllowedPrivileges SET PrivilegeLevel=(?) WHERE ObjectID=(?) AND UserOrGroupID=(?) AND HashedObjectContext=(?)", this._Odbc);
				_daAllowed.UpdateCommand = UpdateCommand;

				_daAllowed.UpdateCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
				_daAllowed.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
				_daAllowed.UpdateCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
				_daAllowed.UpdateCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

				OdbcCommand UpdateCommand2 = new OdbcCommand("UPDATE DeniedPrivileges SET PrivilegeLevel=(?) WHERE ObjectID=(?) AND UserOrGroupID=(?) AND HashedObjectContext=(?)", this._Odbc);
				_daDenied.UpdateCommand = UpdateCommand2;
				_daDenied.UpdateCommand.Parameters.Add("@PrivilegeLevel", OdbcType.Int, 4, "PrivilegeLevel");
				_daDenied.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
				_daDenied.UpdateCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
				_daDenied.UpdateCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

				// Deletes match on all three key columns, so removing one key's row leaves the
				// same user or group's rows under other keys.
				OdbcCommand DeleteCommand = new OdbcCommand("DELETE from AllowedPrivileges WHERE ObjectID=(?) AND UserOrGroupID=(?) AND HashedObjectContext=(?)", this._Odbc);
				_daAllowed.DeleteCommand = DeleteCommand;
				_daAllowed.DeleteCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
				_daAllowed.DeleteCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
				_daAllowed.DeleteCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

				OdbcCommand DeleteCommand2 = new OdbcCommand("DELETE from DeniedPrivileges WHERE ObjectID=(?) AND UserOrGroupID=(?) AND HashedObjectContext=(?)", this._Odbc);
				_daDenied.DeleteCommand = DeleteCommand2;
				_daDenied.DeleteCommand.Parameters.Add("@ObjectID", OdbcType.Char, 36, "ObjectID");
				_daDenied.DeleteCommand.Parameters.Add("@UserOrGroupID", OdbcType.Char, 36, "UserOrGroupID");
				_daDenied.DeleteCommand.Parameters.Add("@HashedObjectContext", OdbcType.Char, 48, "HashedObjectContext");

				try
				{
					// Saved in this order: allowed, denied, documents. A failure in a later save
					// leaves the earlier ones saved.
					_daAllowed.Update(_dsAllowed.Tables["Allowed"]);
					_daDenied.Update(_dsDenied.Tables["Denied"]);
					_daDocuments.Update(_dsDocuments.Tables["Documents"]);
				}
				catch(OdbcException OE)
				{
					if(OE.Message.EndsWith("updateable query."))
						System.Windows.Forms.MessageBox.Show(this,string.Format("The ODBC sub-system returned the following error during the database operation:\n\n{0}\n\nThe operation did not complete.\n\nNote:  A common cause of this error is a read-only database or a database that resides in a directory whose permissions do not allow files to be written to.",OE.Message),"Critical Error");
					else
						System.Windows.Forms.MessageBox.Show(this,string.Format("The ODBC sub-system returned the following error during the database operation:\n\n{0}\n\nThe operation did not complete.",OE.Message),"Critical Error");
					buttonApply.Enabled = false;
					return;
				}

				// This runs after the save, so CopyToAllContexts reads the rows just written. The
				// object's ALLCONTEXTS rows were deleted at the top of this method, so they are
				// not among the rows it copies. When the box is being cleared (REMOVING), no
				// ALLCONTEXTS rows are recreated, which leaves them removed. A command's rows
				// already stand under ALLCONTEXTS.
				if(!_bCommand && _Contexts != Contexts.REMOVING && checkBoxAllContexts.Checked)
					CopyToAllContexts(_ObjectID);

				//if copying, copy sub nodes
				if(_bCommandRoot)
				{
					// For a command root, this copies the object's saved rows to every node below
					// the selected one and deletes the COMMANDS rows in memory. It saves those
					// deletes by re-entering Apply with _bCommandRoot cleared, so the inner call
					// does not copy again. The inner call also refreshes the DataSets and resets
					// the pending state.
					Cursor c = this.Cursor;
					this.Cursor = Cursors.WaitCursor;
					this.RecursiveCopyObjectSecurity(_SelectedNode.Nodes);
					RemoveCommands();
					_bCommandRoot = false;
					buttonApply_Click(sender,e);
					_bCommandRoot = true;
					this.Cursor = c;
				}
			}
			catch(DBConcurrencyException DE)
			{
				System.Windows.Forms.MessageBox.Show(this,string.Format("The following error occurred during the database operation:\n\n{0}\n\nThe operation did not complete.",DE.Message),"Critical Error");
			}

			// Runs on every path except the early ODBC return, so the next edit starts from what
			// the database holds.
			RefreshDataSets();
			
			_Contexts = Contexts.NEITHER;

			buttonApply.Enabled = false;
			_bEditing = false;
		}

		/// <summary>
		/// Restores the select texts and the Documents parameter, then clears and refills the three
		/// tables, which discards any rows still pending.
		/// </summary>
		private void RefreshDataSets()
		{
			_daDocuments.SelectCommand.CommandText = "SELECT * FROM documents WHERE ID=?";
			_daDocuments.SelectCommand.Parameters[0].Value = (_ObjectID == null ? string.Empty : _ObjectID);
			_dsDocuments.Tables["Documents"].Clear();
			_daDocuments.Fill(_dsDocuments,"Documents");
			_daAllowed.SelectCommand.CommandText = "SELECT * FROM AllowedPrivileges";
			_dsAllowed.Tables["Allowed"].Clear();
			_daAllowed.Fill(_dsAllowed,"Allowed");
			_daDenied.SelectCommand.CommandText = "SELECT * FROM DeniedPrivileges";
			_dsDenied.Tables["Denied"].Clear();
			_daDenied.Fill(_dsDenied,"Denied");
		}

		/// <summary>
		/// Requires a selected item, which is why Remove is only enabled while an item is selected.
		/// When the object inherits, the same choice as in Add is offered first. The index is taken
		/// before RemoveInheritance rebuilds the list; if that left the list empty, as after the
		/// Yes choice, Count is 0 and RemoveAt is skipped. The rows are only marked deleted until
		/// Apply.
		/// </summary>
		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			ListViewItem item = listViewProperties.SelectedItems[0];
			string sItemID = (string)item.Tag;
			int nIndex = item.Index;
			if(_bInherits)
			{
				InheritChoice inherit = new InheritChoice();
				DialogResult dr = inherit.ShowDialog();
				inherit.Dispose();

				if(dr == DialogResult.OK)
				{
					RemoveInheritance(_ObjectID,true);
				}
				else if(dr == DialogResult.Yes)
				{
					RemoveInheritance(_ObjectID,false);
				}
				else
					return;
				checkBoxInherit.Enabled = false;
			}
			RemoveSecurity(sItemID);

			if(listViewProperties.Items.Count != 0)
				listViewProperties.Items.RemoveAt(nIndex);

			buttonApply.Enabled = true;
		}

		/// <summary>
		/// With AutoCheck off, Checked still holds the state before the click, and each handler
		/// sets the new states itself. Clicks are ignored when nothing is selected or while
		/// inheriting. Turning Full Control on clears all ten boxes and checks the five Allow
		/// boxes, mask 0x37. Turning it off clears all ten, Deny included.
		/// </summary>
		private void checkFullControlAllow_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkFullControlAllow.Checked)
			{
				ResetChecks();
			}
			else
			{
				ResetChecks();
				checkFullControlAllow.Checked = true;
				checkModifyAllow.Checked = true;
				checkReadExAllow.Checked = true;
				checkReadAllow.Checked = true;
				checkWriteAllow.Checked = true;
			}
			SetObjectSecurity();

		}

		/// <summary>
		/// Turning Modify off clears only Full Control and Modify Allow and leaves the lower rows.
		/// Turning it on clears all ten boxes and checks Modify and the three rows below it, mask
		/// 0x36.
		/// </summary>
		private void checkModifyAllow_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkModifyAllow.Checked)
			{
				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
			}
			else
			{
				ResetChecks();
				checkModifyAllow.Checked = true;
				checkReadExAllow.Checked = true;
				checkReadAllow.Checked = true;
				checkWriteAllow.Checked = true;
			}
			SetObjectSecurity();
		}

		/// <summary>
		/// Turning it on also checks Read and clears the Deny boxes of Full Control, Modify, Read
		/// &amp; Execute and Read, leaving Write Deny. Turning it off also clears Full Control and
		/// Modify Allow, which include it.
		/// </summary>
		private void checkReadExAllow_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkReadExAllow.Checked)
			{
				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
				checkReadExAllow.Checked = false;

			}
			else
			{
				checkReadExAllow.Checked = true;
				checkReadAllow.Checked = true;

				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
				checkReadExDeny.Checked = false;
				checkReadDeny.Checked = false;
			}
			SetObjectSecurity();
		}

		/// <summary>
		/// Turning it on clears the Deny boxes of Full Control, Modify, Read &amp; Execute and
		/// Read. Turning it off clears Read Allow and every Allow row that includes it.
		/// </summary>
		private void checkReadAllow_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkReadAllow.Checked)
			{
				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
				checkReadExAllow.Checked = false;
				checkReadAllow.Checked = false;
			}
			else
			{
				checkReadAllow.Checked = true;
				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
				checkReadExDeny.Checked = false;
				checkReadDeny.Checked = false;
			}
			SetObjectSecurity();
		}
		/// <summary>
		/// Turning it on clears Full Control, Modify and Write in the Deny column. Turning it off
		/// clears Write Allow together with Full Control and Modify Allow.
		/// </summary>
		private void checkWriteAllow_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkWriteAllow.Checked)
			{
				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
				checkWriteAllow.Checked = false;

			}
			else
			{
				checkWriteAllow.Checked = true;

				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
				checkWriteDeny.Checked = false;
			}
			SetObjectSecurity();
		}
		/// <summary>
		/// Deny-column counterpart of Full Control Allow. Turning it on leaves only the five Deny
		/// boxes checked, giving a denied mask of 0x37 and an allowed mask of 0.
		/// </summary>
		private void checkFullControlDeny_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkFullControlDeny.Checked)
			{
				ResetChecks();
			}
			else
			{
				ResetChecks();
				checkFullControlDeny.Checked = true;
				checkModifyDeny.Checked = true;
				checkReadExDeny.Checked = true;
				checkReadDeny.Checked = true;
				checkWriteDeny.Checked = true;
			}
			SetObjectSecurity();
		}

		/// <summary>
		/// Turning it off clears Full Control and Modify Deny. Turning it on clears all ten boxes
		/// and checks Modify Deny and the three rows below it.
		/// </summary>
		private void checkModifyDeny_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkModifyDeny.Checked)
			{
				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
			}
			else
			{
				ResetChecks();
				checkModifyDeny.Checked = true;
				checkReadExDeny.Checked = true;
				checkReadDeny.Checked = true;
				checkWriteDeny.Checked = true;
			}
			SetObjectSecurity();
		}
		/// <summary>
		/// Turning it on adds Read Deny and clears the Allow boxes of Full Control, Modify, Read
		/// &amp; Execute and Read. Turning it off clears it together with Full Control and Modify
		/// Deny.
		/// </summary>
		private void checkReadExDeny_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkReadExDeny.Checked)
			{
				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
				checkReadExDeny.Checked = false;
			}
			else
			{
				checkReadExDeny.Checked = true;
				checkReadDeny.Checked = true;

				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
				checkReadExAllow.Checked = false;
				checkReadAllow.Checked = false;

			
			}
			SetObjectSecurity();
		}

		/// <summary>
		/// Turning it on clears the Allow boxes of Full Control, Modify, Read &amp; Execute and
		/// Read. Turning it off clears Read Deny and every Deny row that includes it.
		/// </summary>
		private void checkReadDeny_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkReadDeny.Checked)
			{
				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
				checkReadExDeny.Checked = false;
				checkReadDeny.Checked = false;
			}
			else
			{
				checkReadDeny.Checked = true;
				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
				checkReadExAllow.Checked = false;
				checkReadAllow.Checked = false;
			}
			SetObjectSecurity();
		}
		/// <summary>
		/// Turning it on clears Full Control, Modify and Write in the Allow column. Turning it off
		/// clears Write Deny together with Full Control and Modify Deny.
		/// </summary>
		private void checkWriteDeny_Click(object sender, System.EventArgs e)
		{
			if(listViewProperties.SelectedItems.Count == 0)
				return;
			if(_bInherits)
				return;
			if(checkWriteDeny.Checked)
			{
				checkFullControlDeny.Checked = false;
				checkModifyDeny.Checked = false;
				checkWriteDeny.Checked = false;

			}
			else
			{
				checkWriteDeny.Checked = true;
				checkFullControlAllow.Checked = false;
				checkModifyAllow.Checked = false;
				checkWriteAllow.Checked = false;

			}
			SetObjectSecurity();
		}
		#endregion

		/// <summary>
		/// AutoCheck is on for this box, so Checked already shows the new state, and every branch
		/// that cancels sets it back. When the object inherits, a click offers to end inheritance
		/// with the same choice as Add: OK copies, Yes starts empty. Otherwise it asks to delete
		/// the rows of every listed entry. Unless _bEditing is set, the rebuild that follows
		/// resolves again without those rows and walks up to the ancestor.
		/// </summary>
		private void checkBoxInherit_Click(object sender, System.EventArgs e)
		{
			if(_bInherits)
			{
				InheritChoice inherit = new InheritChoice();
				DialogResult dr = inherit.ShowDialog();
				inherit.Dispose();

				if(dr == DialogResult.OK)
				{
					RemoveInheritance(_ObjectID,true);
					// RemoveInheritance has already cleared _bInherits and rebuilt the list.
					_bInherits = false;
					return;
				}
				else if(dr == DialogResult.Yes)
				{
					RemoveInheritance(_ObjectID,false);
					_bInherits = false;
					return;
				}
				else
				{
					checkBoxInherit.Checked = true;
					return;
				}
			}
			// The item selected before the prompt is selected again at the end.
			ListViewItem item;
			if(listViewProperties.SelectedItems.Count>0)
			{
				item = listViewProperties.SelectedItems[0];
			}
			else
			{
				item = null;
			}
			string sMessage = "With this action, you are requesting that all security settings for this object be deleted\nand to begin inheritting security settings from its parent.  What do you want to do?\n\n- To allow the object to inherit security permissions from its parent, Click OK\n- To abort this operation, Click Cancel.";
			DialogResult response = MessageBox.Show(this,sMessage,"pelleVio Security Manager",MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
			if(response == DialogResult.OK)
			{
				foreach(ListViewItem litem in listViewProperties.Items)
				{
					RemoveSecurity((string)litem.Tag);
				}
				UpdateList();
				checkBoxInherit.Checked = true;
				checkBoxInherit.Enabled = false;
				buttonParent.Enabled = true;
			}
			else
			{
				checkBoxInherit.Checked = false;
			}

			if(item != null)
				item.Selected = true;
		}

		/// <summary>
		/// Checked already holds the new state when Click runs. Confirming records ADDING or
		/// REMOVING for the next Apply and enables it; cancelling puts the box back. No rows change
		/// here: Apply deletes the object's ALLCONTEXTS rows and recreates them from the saved rows
		/// only while the box stays checked.
		/// </summary>
		private void checkBoxAllContexts_Click(object sender, System.EventArgs e)
		{
			if(checkBoxAllContexts.Checked)
			{
				string sMessage = "With this action, you are requesting that these security settings be applied to\nthis object regardless of where it occurs in your production heirarchy.\n\n- To apply these security settings to all contexts, Click OK\n- To abort this operation, Click Cancel.";
				DialogResult response = MessageBox.Show(this,sMessage,"pelleVio Security Manager",MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
				if(response == DialogResult.OK)
				{
					_Contexts = Contexts.ADDING;
					buttonApply.Enabled = true;
				}
				else
				{
					checkBoxAllContexts.Checked = false;
				}
			}
			else
			{
				string sMessage = "With this action, you are requesting that these security settings no longer be applied to\nthis object regardless of where it occurs in your production heirarchy.  This will return\nthe security of this object to its previous state.\n\n- To discontinue application of these security settings to all contexts of this object, Click OK\n- To abort this operation, Click Cancel.";
				DialogResult response = MessageBox.Show(this,sMessage,"pelleVio Security Manager",MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
				if(response == DialogResult.OK)
				{
					_Contexts = Contexts.REMOVING;
					buttonApply.Enabled = true;
				}
				else
				{
					checkBoxAllContexts.Checked = true;
				}
			}
		}
	}
}
