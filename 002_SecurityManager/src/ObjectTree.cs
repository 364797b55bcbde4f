/*
 * Security browser window: a tree of productions read over ODBC and a tree of commands from a COM
 * object, a list of the selected production's documents, and Properties dialogs for both. The
 * constructor initializes the native property manager, reads DSN, user and password from it, and
 * opens one connection. A single command and adapter are shared across every query, so each query
 * resets CommandText and parameters before use. It then starts a background thread and exposes a
 * delegate that runs AddProductionsNode and then AddCommandsNode. Right-click, popup and click
 * handlers pass the chosen tree node through _SelectedNode, and both Properties handlers build a
 * backslash-separated context path from node tags before opening PropertiesPage.
 */
using System.Data.Odbc;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CSComIntLib;

namespace SecurityManager
{
	/// <summary>
	/// Summary description for ObjectTree.
	/// </summary>
	public class ObjectTree : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Data.Odbc.OdbcConnection _Odbc;
		private FileSystemImageList _fileSystemImageList;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ImageList imageList3;
		private System.ComponentModel.IContainer components;
		private System.Data.Odbc.OdbcDataAdapter _Adapter;
		private System.Data.Odbc.OdbcCommand _Command;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuPromotion;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuHelpLaunch;
		/// <summary>
		/// Root of the command nodes; IsChildNode checks against it to tell command nodes from
		/// production nodes.
		/// </summary>
		private TreeNode _CommandsNode = null;
		/// <summary>
		/// Root production node, labelled with a backslash and tagged with the root production's
		/// ID; fillListView lists documents only for nodes below it.
		/// </summary>
		private TreeNode _ProductionsNode = null;
		/// <summary>
		/// Node a Properties action works on: set by a right-click on a tagged node, or by
		/// listProperties_Click to the tree's selection; null when the click hit nothing or an
		/// untagged node.
		/// </summary>
		private TreeNode _SelectedNode = null;

		/// <summary>
		/// Position of the production icon appended to the small image list in the constructor.
		/// </summary>
		private int _ProductionIndex = 0;
		/// <summary>
		/// Show-session flag handed to every properties page and read back only when that page was
		/// opened for the command root.
		/// </summary>
		private bool _bShowSession = true;

		/// <summary>
		/// delegate to call methods of this class thru another thread.
		/// </summary>
		public delegate void AddProductionsNodeDelegate();
		/// <summary>
		/// here we store the address of the delegate.
		/// used to call back the functions in this class.
		/// We get error when using Control.Invoke() since the
		/// control used was created in a different thread
		/// </summary>
		public AddProductionsNodeDelegate CallAddProductionsNode;
        #region Language calls

        /// <summary>
        /// Looks up a display string by section and ID into sValue; callers treat a return of 0 as
        /// found and pass a pre-filled 256-char string as the buffer.
        /// </summary>
        [DllImport("Languages\\SVEng.DLL", EntryPoint = "LoadString", CharSet = CharSet.Ansi)]
        public static extern int LoadString(string sControlName, string sId, ref string sValue);
        #endregion
        #region DLLImports

        /// <summary>
        /// Returns '\0' on failure, which the constructor checks before any property is read.
        /// </summary>
        [DllImport("CSPM.DLL", EntryPoint = "#107", CharSet=CharSet.Ansi)]
		public static extern char PMInitialize(string tsPassword);

		[DllImport("CSPM.DLL", EntryPoint = "#108", CharSet=CharSet.Ansi)]
		public static extern char PMSetProperty(string tsType, string tsPropertyPath, string tsPropertyValue, bool tbEncrypt);

		/// <summary>
		/// Fills tsPropertyValue in place, so the caller must pass a string long enough to hold the
		/// result.
		/// </summary>
		[DllImport("CSPM.DLL", EntryPoint = "#109", CharSet=CharSet.Ansi)]
		public static extern char PMGetProperty(string tsType, string tsPropertyPath, ref string tsPropertyValue, bool tbDecrypt);

		#endregion

		#region Constructors & Destructors

		public ObjectTree()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Must run before GetProperty, which reads the connection settings through the same
            // server.
            char charPM = PMInitialize("INIT");

            if (charPM == '\0')
            {
                MessageBox.Show("Could not initialize the property manager server!", "Critical Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returning here leaves the connection, command, adapter and image list unset, and
                // no loader thread is started.
                return;
            }

			_fileSystemImageList = new FileSystemImageList();
			string sConnectionString = "";

			// Each part falls back to its default when the property is empty or unreadable, so an
			// unconfigured store gives a DSN with an empty UID and PWD.
			sConnectionString = "DSN=" +
			 	GetProperty("GlobalProperties/DatabaseParameters/DSN", "pelleVioDS") +
				";UID=" +
				GetProperty("GlobalProperties/DatabaseParameters/UID", "") +
				";PWD=" +
				GetProperty("GlobalProperties/DatabaseParameters/PWD", "");

			_Odbc = new System.Data.Odbc.OdbcConnection(sConnectionString);
            // Opened once here and kept open until Dispose; every query and both child dialogs
            // reuse it.
            _Odbc.Open();

			_Adapter = new System.Data.Odbc.OdbcDataAdapter();
			_Command = new System.Data.Odbc.OdbcCommand();
			_Command.Connection = _Odbc;

			listView1.SmallImageList = _fileSystemImageList.SmallImageList;
			// imageList2's first image is appended after the file-system icons, and its position
			// is recorded so it doesn't collide with their indices.
			listView1.SmallImageList.Images.Add(imageList2.Images[0]);
			_ProductionIndex = listView1.SmallImageList.Images.Count - 1;
			listView1.LargeImageList = _fileSystemImageList.LargeImageList;

			treeView1.ImageList = _fileSystemImageList.SmallImageList;
			treeView1.SelectedImageIndex = FileSystemImageList.FolderOpenIconIndex;

			//create the delegate used to call the commands & production node functions
			CallAddProductionsNode = new AddProductionsNodeDelegate(AddProductionsNode);
			// Combining the two means one invocation adds the productions tree first, then the
			// commands tree.
			CallAddProductionsNode += new AddProductionsNodeDelegate(AddCommandsNode);
			

			//start up a loader thread that will load our production structure
			LoadProductions loadproductions = new LoadProductions(this);
			Thread loaderthread = new Thread(new ThreadStart(loadproductions.ThreadProc));
			// The thread gets a reference to this form, and the form does not wait for it, so the
			// window can appear before the trees are filled.
			loaderthread.Start();
			
		}

		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The form's one connection, opened in the constructor unless the store failed.
				if(_Odbc != null)
					_Odbc.Close();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// The tree is Sorted, so nodes appear alphabetically whatever order they are added in;
		/// controls dock in reverse order of adding, so the tree takes the left edge, the splitter
		/// sits beside it and the list fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ObjectTree));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.contextMenu2 = new System.Windows.Forms.ContextMenu();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.listView1 = new System.Windows.Forms.ListView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.imageList3 = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuPromotion = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpLaunch = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.ContextMenu = this.contextMenu2;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(230, 573);
			this.treeView1.Sorted = true;
			this.treeView1.TabIndex = 3;
			this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			// 
			// contextMenu2
			// 
			this.contextMenu2.Popup += new System.EventHandler(this.contextMenu2_Popup);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(230, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 573);
			this.splitter1.TabIndex = 4;
			this.splitter1.TabStop = false;
			// 
			// listView1
			// 
			this.listView1.ContextMenu = this.contextMenu1;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(233, 0);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(559, 573);
			this.listView1.TabIndex = 5;
			this.listView1.View = System.Windows.Forms.View.List;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			// 
			// contextMenu1
			// 
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList2
			// 
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageList3
			// 
			this.imageList3.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList3.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuOptions,
				this.menuHelp});
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 0;
			this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuPromotion,
				this.menuExit});
			this.menuOptions.Text = "Options";
			// 
			// menuPromotion
			// 
			this.menuPromotion.Index = 0;
			this.menuPromotion.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this.menuPromotion.Text = "Promotion Ladder Permissions";
			this.menuPromotion.Click += new System.EventHandler(this.menuPromotion_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 1;
			this.menuExit.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 1;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuHelpLaunch});
			this.menuHelp.Text = "Help";
			// 
			// menuHelpLaunch
			// 
			this.menuHelpLaunch.Index = 0;
			this.menuHelpLaunch.Text = "Help";
			this.menuHelpLaunch.Click += new System.EventHandler(this.menuHelpLaunch_Click);
			// 
			// ObjectTree
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.treeView1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "ObjectTree";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "pelleVio Security Manager";
			this.ResumeLayout(false);

		}

		#endregion

		#region Main

		/// <summary>
		/// WinForms and the COM object need a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new ObjectTree());
		}

		#endregion

		#region Populate Commands

		private void AddCommandsNode()
		{

			// Pre-sized buffer reused for every LoadString call; each successful lookup overwrites
			// it.
			string sDisplayName = new string('x',256);
			CSComIntLib.CSComIntClassClass pObj = new CSComIntLib.CSComIntClassClass();
			string s = string.Empty;
			
			// Returns entries separated by ';', each either a bare command or "command:sub1,sub2".
			pObj.getCommandNames(ref s);

			string[] commandarray;
			commandarray = s.Split(';');
			TreeNode commandsnode = treeView1.Nodes.Add("Commands");
			_CommandsNode = commandsnode;
			// A non-null tag lets the Commands root get a Properties menu item.
			_CommandsNode.Tag = "COMMANDS";

			foreach (string commandentry in commandarray)
			{
				int col = 0;
				// For "Open:Read,Write;Close" this gives an Open node with children from
				// IDS_DN_Open_Read and IDS_DN_Open_Write, tagged Read and Write, plus a sibling
				// node tagged Close.
				if ((col = commandentry.IndexOf(':')) != -1)
				{
					string cmd = commandentry.Substring(0, col);
					string id = "IDS_DN_" + cmd;

					// A command whose display string isn't found is dropped along with all its
					// sub-entries.
					if (ObjectTree.LoadString("APPDSdocumentServerCommands", id, ref sDisplayName) == 0)
					{
						TreeNode node = commandsnode.Nodes.Add(sDisplayName);
						node.Tag = cmd;

						string[] nodearray = commandentry.Substring(col+1).Split(',');
						foreach (string nodeentry in nodearray)
						{
							id = "IDS_DN_" + cmd;
							id += "_" + nodeentry;
							// Sub-entries without a display string are skipped; the parent command
							// node stays.
							if (ObjectTree.LoadString("APPDSdocumentServerCommands", id, ref sDisplayName) == 0)
							{
								node.Nodes.Add(sDisplayName).Tag = nodeentry;
							}
						}
					}
				}
				else
				{
					string id = "IDS_DN_" + commandentry;

					if (ObjectTree.LoadString("APPDSdocumentServerCommands", id, ref sDisplayName) == 0)
					{
						commandsnode.Nodes.Add(sDisplayName).Tag = commandentry;
					}
				}
			}
		}

		#endregion

		#region Populate Productions

		/// <summary>
		/// Recursively adds every committed child production of sProdID under tnParent; only the
		/// top call's tnVersion reaches the query, because each recursion passes 0.
		/// </summary>
		private void AddProductionsContainedByProduction(string sProdID, int tnVersion, TreeNode tnParent)
		{
			string sSQL = "SELECT p.ProdID, p.Name, pv.Version FROM Productions p, ProductionVersions pv, ProductionVersionInfo pi WHERE pv.ProdID=? AND p.ProdID=pv.ID AND p.ProdID=pi.ProdID AND pv.ProdVersion={0} AND pi.Committed=1 AND pi.ProdVersion={1}";
			// Both placeholders get the same version, matching the production-version row and its
			// info row; the ID is bound separately through the ? parameter.
			sSQL = string.Format(sSQL, tnVersion, tnVersion);
            DataSet dsProductions = new DataSet();
			_Command.CommandText = sSQL;
			// The shared command may still hold a parameter from an earlier query, and ODBC binds
			// ? by position.
			_Command.Parameters.Clear();
			_Command.Parameters.Add("@ProdID", OdbcType.VarChar).Value = sProdID;
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(dsProductions, "Productions");

			foreach(DataRow drProduction in dsProductions.Tables["Productions"].Rows)
			{
				//we're still in the thread so we should do a DoEvents
				//ObjectTree form isn't responding, we're doing this so
				//we can give the chance for the form to respond
				Application.DoEvents();
				// Name and ProdID are cast to string and Version to int, so a null in any of these
				// columns throws here.
				string sName = (string)drProduction["Name"];
				string sProd = (string)drProduction["ProdID"];
				int nVersion = (int)drProduction["Version"];

				TreeNode tnNode = new TreeNode(sName);
				tnNode.Tag = sProd;
				tnParent.Nodes.Add(tnNode);
				// Recursion goes as deep as productions are nested.
				AddProductionsContainedByProduction(sProd, 0, tnNode);
			}
		}
		/// <summary>
		/// this is where we add the list of productions to the tree
		/// </summary>
		public void AddProductionsNode()
		{	
			// The root node's text is a single backslash; its tag becomes the root production's ID
			// at the end.
			_ProductionsNode = treeView1.Nodes.Add("\\");
			DataSet _dataset = new DataSet();
			_Command.CommandText = "SELECT ProdID FROM productions WHERE Name='Root Production'";
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(_dataset, "Productions");

			// No row named 'Root Production' means none exists yet, so one is created under a
			// named system mutex to stop two instances from creating it at the same time.
			if (_dataset.Tables["Productions"].Rows.Count == 0)
			{
				Mutex mutex;
				bool bCreatedNew = false;
				// Only the instance that creates the mutex owns it and inserts; an instance that
				// finds it already existing waits below until the owner releases it.
				mutex = new Mutex(true, "ROOT_PRODUCTION_MUTEX", out bCreatedNew);

                if (bCreatedNew)
                { 
				    Guid guidProdID = Guid.NewGuid();
                    string sGuid = guidProdID.ToString();

				    // The new GUID string becomes the root's ProdID.
				    string sSQL = String.Format("INSERT INTO Productions (ProdID, Name, Status) VALUES ('{0}', 'Root Production', 0)", sGuid);
				    _Command.CommandText = sSQL;
				    _Command.ExecuteNonQuery();
				
				    DataSet dsAllowed = new DataSet();
				    DataSet dsDenied = new DataSet();

				    OdbcDataAdapter adpAllowed;
				    OdbcDataAdapter adpDenied;
                
				    // Privilege rows saved before a root existed carry the literal 'Root
				    // Production' as ObjectID and are moved to the new GUID.
				    adpAllowed = new OdbcDataAdapter("SELECT ObjectID FROM AllowedPrivileges WHERE ObjectID='Root Production'", this._Odbc);
				    adpDenied = new OdbcDataAdapter("SELECT ObjectID FROM DeniedPrivileges WHERE ObjectID='Root Production'", this._Odbc);
				    adpAllowed.Fill(dsAllowed, "Allowed");
				    adpDenied.Fill(dsDenied, "Denied");

				    if (dsAllowed.Tables["Allowed"].Rows.Count > 0)
				    {
					    // Only the first row is marked modified, but the UPDATE below matches on
					    // the literal, so that one statement rewrites every row still holding it;
					    // an empty table sends nothing.
					    dsAllowed.Tables["Allowed"].Rows[0]["ObjectID"] = sGuid;
				    }

				    if (dsDenied.Tables["Denied"].Rows.Count > 0)
				    {
					    dsDenied.Tables["Denied"].Rows[0]["ObjectID"] = sGuid;
				    }

				    OdbcCommandBuilder cb;

				    cb  = new OdbcCommandBuilder(adpAllowed);
				    cb  = new OdbcCommandBuilder(adpDenied); 

				    OdbcCommand cmdAllowed;
				    OdbcCommand cmdDenied;

				    cmdAllowed = new OdbcCommand("UPDATE AllowedPrivileges SET ObjectID=(?) WHERE ObjectID='Root Production'", this._Odbc);
				    adpAllowed.UpdateCommand = cmdAllowed; 
				    // The parameter takes the new ObjectID from the modified row's ObjectID
				    // column, up to 36 characters, the length of a GUID string.
				    adpAllowed.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.VarChar, 36, "ObjectID");

				    cmdDenied = new OdbcCommand("UPDATE DeniedPrivileges SET ObjectID=(?) WHERE ObjectID='Root Production'", this._Odbc);
				    adpDenied.UpdateCommand = cmdDenied;
				    adpDenied.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.VarChar, 36, "ObjectID");

				    adpAllowed.Update(dsAllowed.Tables["Allowed"]);
				    adpDenied.Update(dsDenied.Tables["Denied"]);

				    _Command.CommandText = "SELECT ProdID FROM productions WHERE Name='Root Production'";
				    _Adapter.SelectCommand = _Command;

				    // Fill appends to the empty Productions table, so Rows[0] below is the newly
				    // inserted root.
				    _Adapter.Fill(_dataset, "Productions");
                    mutex.ReleaseMutex();
                }
                else
                {
                    // The command text still holds the root lookup, so this re-reads the root once
                    // the creating instance has inserted it.
                    mutex.WaitOne();
                    _Adapter.SelectCommand = _Command;
                    _Adapter.Fill(_dataset, "Productions");
                    mutex.ReleaseMutex();
                }
			}

			// With several rows named 'Root Production', the first one returned is used.
			string sProdID = (string)_dataset.Tables["Productions"].Rows[0]["ProdID"];
			_ProductionsNode.Tag =  sProdID;
            AddProductionsContainedByProduction(sProdID , 0, _ProductionsNode);
		}

		#endregion

		#region Populate List View
		/// <summary>
		/// Fills dsFiles with one row per document ID in the production, taking the name of its
		/// highest version.
		/// </summary>
		private void GetProductionFileList(string sProdID, ref DataSet dsFiles)
		{
			DataSet dsDocuments = new DataSet();
			_Command.CommandText = "SELECT DocumentVersions.Name, DocumentVersions.ID FROM DocumentVersions LEFT JOIN ProductionVersions ON DocumentVersions.ID = ProductionVersions.ID WHERE (((ProductionVersions.ProdID)=?) AND ((ProductionVersions.ProdVersion)=0)) ORDER BY DocumentVersions.ID, DocumentVersions.Version DESC";
			_Command.Parameters.Clear();
			_Command.Parameters.Add("@ProdID", OdbcType.VarChar).Value = sProdID;
			_Adapter.SelectCommand = _Command;
			// Rows come ordered by ID and then newest version first, which the de-duplication
			// below relies on.
			_Adapter.Fill(dsDocuments, "Documents");

			dsFiles.Clear();
			// DataSet.Clear removes rows but not tables, so dsFiles must not already hold a Files
			// table or this Add throws.
			dsFiles.Tables.Add("Files");
			dsFiles.Tables["Files"].Columns.Add("Name");
			dsFiles.Tables["Files"].Columns.Add("ID");

			string sPrevID = "";
			foreach (DataRow dr in dsDocuments.Tables["Documents"].Rows)
			{
				DataRow drNew = dsFiles.Tables["Files"].NewRow();
				string id = dr["ID"].ToString();
				// Only the first row of each run of equal IDs is kept: rows (A,v2),(A,v1),(B,v1)
				// give A with its v2 name, then B.
				if (id != sPrevID)
				{
					drNew["Name"] = dr["Name"];
					drNew["ID"] = id;
					dsFiles.Tables["Files"].Rows.Add(drNew);
					sPrevID = id;
				}
			}
		}

		/// <summary>
		/// Clears the list, then fills it only for nodes below the productions root; the root
		/// itself and command nodes leave it empty.
		/// </summary>
		private void fillListView(TreeNode n) 
		{
			listView1.Clear();
			if (IsChildNode(_ProductionsNode, n))
			{
				DataSet DSfiles = new DataSet();

				Cursor cur = Cursor.Current;
				// The wait cursor covers only the query; the original cursor is restored before
				// the list is built.
				Cursor.Current = Cursors.WaitCursor;

				// get our data
				GetProductionFileList((string)n.Tag, ref DSfiles);

				// restore the cursor
				Cursor.Current = cur;

				// loop through, enumerate and add data to the list view
				System.Collections.SortedList sl = new System.Collections.SortedList();
				// Items go through a SortedList, so the list view shows them in key order, which
				// is by name.
				foreach(DataRow dr in DSfiles.Tables["Files"].Rows)
				{
					string sDosName = (string)dr["Name"];
					ListViewItem item = new ListViewItem(sDosName);
					item.Tag = (string)dr["ID"];
					// The icon comes from the shared file-system image list and is chosen from the
					// file name.
					item.ImageIndex = _fileSystemImageList.get_FileIconIndex(sDosName);
					// A second document of the same name is keyed by its name and ID, so it is listed too.
					sl.Add(sl.ContainsKey(item.Text) ? item.Text + item.Tag : item.Text, item);
				}
				foreach (DictionaryEntry de in sl)
				{
					ListViewItem item = (ListViewItem)de.Value;
					listView1.Items.Add(item);
				}
			}
		}
		#endregion

		#region TreeView OnAfterSelect
		/// <summary>
		/// Every selection change, including one to a command node, rebuilds the list.
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			fillListView(e.Node);
		}
		#endregion

		#region IsChildNode
		/// <summary>
		/// Depth-first search of Parent's descendants at any depth; Parent itself never counts, so
		/// IsChildNode(x, x) is false.
		/// </summary>
		private bool IsChildNode(TreeNode Parent, TreeNode Child)
		{
			foreach (TreeNode t in Parent.Nodes)
			{
				if (t == Child)
				{
					return true;
				}
				else if ((t.GetNodeCount(false) > 0) && (IsChildNode(t, Child)))
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region GetProperty
		/// <summary>
		/// Reads a global property into a 256-char null-filled buffer; an empty result or any
		/// exception yields tsDefaultValue, and the native call's return value isn't checked.
		/// </summary>
		private string GetProperty(string tsPath, string tsDefaultValue, bool tbDecrypt)
		{
			try
			{
				string sValue = new string('\0', 256);
				
				PMGetProperty("GLOBAL", tsPath, ref sValue, tbDecrypt);

				// A first character still '\0' means nothing was written.
				if (sValue==null||sValue[0]=='\0')
				{
					return tsDefaultValue;
				}
				else	
					return sValue;
			}
			catch
			{
				return tsDefaultValue;
			}
		}

		/// <summary>
		/// Unencrypted variant, used for the connection settings.
		/// </summary>
		private string GetProperty(string tsPath, string tsDefaultValue)
		{
			return GetProperty(tsPath, tsDefaultValue, false);
		}
		#endregion
		/// <summary>
		/// Rebuilt on each popup so the menu holds a single Properties item for the selected list
		/// item.
		/// </summary>
		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			// add the properties menu item
			if (listView1.SelectedItems.Count > 0)
			{
				MenuItem menuItem=new MenuItem("Properties", new EventHandler(listProperties_Click));
				contextMenu1.MenuItems.Clear();
				contextMenu1.MenuItems.Add(menuItem); 
			}
		}

		private void listProperties_Click(object sender, System.EventArgs e)
		{
			// check to see if there are items
			if (listView1.SelectedItems.Count == 0) return;
			// Only the first selected item is used; MultiSelect is off.
			ListViewItem item = listView1.SelectedItems[0];
			PropertiesPage propPage = new PropertiesPage();

			// Get the highlighted node
			_SelectedNode = treeView1.SelectedNode;
			
			string CurrentNode = "";
			string ContextPath = "";
			
			// Walks from the selected tree node up to the root: CurrentNode takes the selected
			// node's own tag and ContextPath joins tags root first. A tree of root R > P1 > P2
			// with P2 selected gives CurrentNode P2 and, after the prefix below,
			// ROOTPRODUCTIONCONTEXT\R\P1\P2.
			TreeNode node = _SelectedNode;
			while (node != null)
			{
				if (CurrentNode == "")
				{
					// Tag.ToString() requires every node on the path to have a tag.
					CurrentNode = node.Tag.ToString();
				}
				if (ContextPath.Length > 0) 
				{
					ContextPath = node.Tag.ToString() + "\\" + ContextPath;
				}
				else
				{
					ContextPath = node.Tag.ToString();
				}
				node = node.Parent;
			}
			
			// The context is ROOTPRODUCTIONCONTEXT and the
			// context path is ROOTPRODUCTIONCONTEXT \\{Proddocid}\\{ItemID}
			// where {ItemID} is the GUID assigned to the item we're clicking on
			// and {Proddocid} is the container of the item we're adding
			if (ContextPath.Length > 0) {ContextPath = "ROOTPRODUCTIONCONTEXT" + "\\" + ContextPath;}
			else {ContextPath = "ROOTPRODUCTIONCONTEXT";}
			if (CurrentNode.Length<=0)
			{
				CurrentNode = "ROOTPRODUCTIONCONTEXT";
			}
		
			// The page shares the open connection.
			propPage.odbcConnection = this._Odbc;
			propPage.ObjectName = item.Text;
			propPage.ObjectID = (string)(item.Tag);
			// Production is the tree node's ID, while ObjectID is the document's ID from the list
			// item.
			propPage.Production =	(string)(treeView1.SelectedNode.Tag);
            propPage.ProductionName = treeView1.SelectedNode.Text;

			propPage.ProductionNode = false;
			propPage.Context = CurrentNode;
			propPage.ParentContext = ContextPath;

			propPage.ContextPath = ContextPath;
			// The parent path and the object's own path are the same tree path here, since the
			// object is a document inside that production.
			propPage.ParentContextPath = ContextPath;
			
			propPage.ShowDialog();
			contextMenu1.MenuItems.Clear();

		}

		/// <summary>
		/// Opens properties for the right-clicked tree node, whether it is a production or a
		/// command.
		/// </summary>
		private void treeProperties_Click(object sender, System.EventArgs e)
		{
			if ((_SelectedNode == null) || (_SelectedNode.Tag == null))
			{
				MessageBox.Show(this, "The selected item has no properties to display", "pelleVio Security Manager");
				return;
			}

			PropertiesPage propPage = new PropertiesPage();
			
			string CurrentNode = ""; string ContextPath = "";

			propPage.ProductionNode=true;

			// Starts from the parent, so the selected node's own tag is left out of ContextPath
			// and CurrentNode is its parent's tag; a top-level node gives ROOTPRODUCTIONCONTEXT
			// for both.
			TreeNode node = _SelectedNode.Parent;
			while (node != null)
			{
				if (CurrentNode == "")
				{
					CurrentNode = node.Tag.ToString();
				}
				if (ContextPath.Length > 0) 
				{
					ContextPath = node.Tag.ToString() + "\\" + ContextPath;
				}
				else
				{
					ContextPath = node.Tag.ToString();
				}
				node = node.Parent;
			}
			
			// The context is ROOTPRODUCTIONCONTEXT and the
			// context path is ROOTPRODUCTIONCONTEXT \\{Proddocid}\\{ItemID}
			// where {ItemID} is the GUID assigned to the item we're clicking on
			// and {Proddocid} is the container of the item we're adding
			if (ContextPath.Length > 0) {ContextPath = "ROOTPRODUCTIONCONTEXT" + "\\" + ContextPath;}
			else {ContextPath = "ROOTPRODUCTIONCONTEXT";}
			if (CurrentNode.Length<=0)
			{
				CurrentNode = "ROOTPRODUCTIONCONTEXT";
			}
		
			propPage.odbcConnection = this._Odbc;
			propPage.SelectedNode = _SelectedNode;
			propPage.ObjectName = _SelectedNode.Text;
			propPage.ObjectID = (string)(_SelectedNode.Tag);
			
			// These three flags tell the page whether it shows the productions root, the commands
			// root or a command below it; any other node is a production.
			propPage.RootFolder = (_SelectedNode == _ProductionsNode);
			propPage.CommandRoot = (_SelectedNode == _CommandsNode);
			propPage.Command = IsChildNode(_CommandsNode, _SelectedNode);
			propPage.ShowSession = _bShowSession;
			propPage.Context = CurrentNode;
			propPage.ContextPath = ContextPath;
			
			propPage.ShowDialog();

			// if propPage.CommandRoot == true then
			// we probably have changed the -Command roots
			// recheck the visibility by command root settings
			if (propPage.CommandRoot == true)
			{
				// The flag is read back only after the command-root page, and it is passed to
				// every later page.
				_bShowSession = propPage.ShowSession;
			}

			contextMenu2.MenuItems.Clear();
			// Resets the target to the current tree selection after the dialog.
			_SelectedNode = treeView1.SelectedNode;

		}

		/// <summary>
		/// Opens the same dialog as the list's Properties menu item.
		/// </summary>
		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			listProperties_Click(sender, e);
		}

		/// <summary>
		/// Cleared first, so a right-click on nothing or on an untagged node shows an empty menu.
		/// </summary>
		private void contextMenu2_Popup(object sender, System.EventArgs e)
		{
			contextMenu2.MenuItems.Clear();
			// add the properties menu item
			if (_SelectedNode != null && _SelectedNode.Tag != null)
			{
				MenuItem menuItem=new MenuItem("Properties", new EventHandler(treeProperties_Click));
				contextMenu2.MenuItems.Add(menuItem); 
			}

		}

		private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            // A right-click only records the target; it doesn't change the tree's selection, which
            // is what the list shows.
            if (e.Button == MouseButtons.Right)
            {
                TreeNode n;
                if ((n = treeView1.GetNodeAt(e.X, e.Y)) != null)
                {
                    if (n.Tag != null)
                    {
                        _SelectedNode = n;
                    }
                    else
                    {
                        _SelectedNode = null;
                    }

                }
                else
                {
                    _SelectedNode = null;
                }
            }
		}
		private void treeView1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_SelectedNode = null;
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuPromotion_Click(object sender, System.EventArgs e)
		{
			// Opens a modeless window that shares this form's connection.
			Promotion promote = new Promotion(this._Odbc);
			promote.Show();		
		}

		private void menuHelpLaunch_Click(object sender, System.EventArgs e)
		{
			// Opens the compiled help file under the application folder at the Security Manager
			// topic.
			Help.ShowHelp(this, Application.StartupPath + "\\Languages\\English\\Help\\CSSVHelp.chm", "Security_Manager.htm");		
		}
	}
}
