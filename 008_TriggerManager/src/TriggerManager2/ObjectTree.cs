/*
 * Shows a tree of productions read over ODBC on the left and, for a chosen production, its files
 * on the right, and opens a trigger wizard for a file or a production. The constructor starts the
 * property store and opens one ODBC connection with one command and adapter, which most queries
 * reuse. It then starts a worker thread that waits for the window handle, disables the form and
 * animates a progress window while AddProductionsNode runs on the UI thread. AddProductionsNode
 * finds or creates the root production, guarded across processes by a named mutex, and then adds
 * the contained productions recursively. Left selection fills the file list, while a right click
 * records the node that the tree's context menu acts on.
 */
namespace TriggerManager2
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Odbc;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using TriggerManager;

    public class ObjectTree : Form
    {
        [DllImport("Languages\\SVEng.DLL")]
        public static extern int LoadString(string sControlName, string sId, ref string sValue);
        /// <summary>
        /// These entry points are imported by ordinal rather than by name.
        /// </summary>
        [DllImport("CSPM.DLL", EntryPoint = "#107")]
        public static extern char PMInitialize(string tsPassword);
        [DllImport("CSPM.DLL", EntryPoint = "#108")]
        public static extern bool PMSetProperty(string tsType, string tsPropertyPath, string tsPropertyValue, bool tbEncrypt);
        [DllImport("CSPM.DLL", EntryPoint = "#109")]
        public static extern bool PMGetProperty(string tsType, string tsPropertyPath, ref string tsPropertyValue, bool tbDecrypt);
        [DllImport("CSPM.DLL", EntryPoint = "#111")]
        public static extern bool PMFlush(string tsType);

        private ImageList imageList1;
        private ImageList imageList2;
        private ImageList imageList3;
        private IContainer components;

        /// <summary>
        /// Root node of the tree, with the text "\". Its Tag holds the root production's ID, and
        /// fillListView lists files only for nodes below it, not for this node itself.
        /// </summary>
        private TreeNode _ProductionsNode = null;

        /// <summary>
        /// Set only by a right click, and only to a node with a non-null Tag. It is separate from
        /// the tree's selection and is read by contextMenu2_Popup and treeProperties_Click.
        /// </summary>
        private TreeNode _SelectedNode = null;

        /// <summary>
        /// The connection, command and adapter are shared by the queries below, so each query
        /// resets the command text and parameters before it runs.
        /// </summary>
        private OdbcConnection _Odbc;
        private OdbcDataAdapter _Adapter;
        private OdbcCommand _Command;

        public delegate void AddProductionsNodeDelegate();
        /// <summary>
        /// Set in the constructor and passed to BeginInvoke by LoadProductions, so the tree is
        /// built on the form's thread.
        /// </summary>
        public AddProductionsNodeDelegate CallAddProductionsNode;
        private PropertyManagerInterface pm;
        private TreeView treeView1;
        private Splitter splitter1;
        private FileSystemImageList _fileSystemImageList;
        private ListView listView1;
        private ContextMenu contextMenu1;
        private ContextMenu contextMenu2;
        private MainMenu mainMenu1;
        private MenuItem menuMainFile;
        private MenuItem menuMainViewTriggers;
        private MenuItem menuMainExit;

        [STAThread]
        static void Main()
        {
            Application.Run(new ObjectTree());
        }


        /// <summary>
        /// The tree is Sorted, so child productions appear in alphabetical order whatever order the
        /// query returns.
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
            this.menuMainFile = new System.Windows.Forms.MenuItem();
            this.menuMainViewTriggers = new System.Windows.Forms.MenuItem();
            this.menuMainExit = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Sorted = true;
            this.treeView1.ContextMenu = this.contextMenu2;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeView1.ImageIndex = -1;
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = -1;
            this.treeView1.Size = new System.Drawing.Size(230, 573);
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
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imageList2
            // 
            this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imageList3
            // 
            this.imageList3.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList3.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList3.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.menuMainFile});
            // 
            // menuMainFile
            // 
            this.menuMainFile.Index = 0;
            this.menuMainFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.menuMainViewTriggers,
                                                                                         this.menuMainExit});
            this.menuMainFile.Text = "File";
            // 
            // menuMainViewTriggers
            // 
            this.menuMainViewTriggers.Index = 0;
            this.menuMainViewTriggers.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuMainViewTriggers.Text = "View Triggers";
            this.menuMainViewTriggers.Click += new System.EventHandler(this.menuMainViewTriggers_Click);
            // 
            // menuMainExit
            // 
            this.menuMainExit.Index = 1;
            this.menuMainExit.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.menuMainExit.Text = "Exit";
            this.menuMainExit.Click += new System.EventHandler(this.menuMainExit_Click);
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
            this.Text = "pelleVio Trigger Manager";
            this.ResumeLayout(false);

        }

        public ObjectTree()
        {
            InitializeComponent();

            // Initialize the property manager
            pm = new PropertyManagerInterface();
            // A zero result means failure. The constructor then returns with no connection and no
            // loading thread, leaving an empty form, which is why Dispose checks _Odbc for null.
            char cRet = PMInitialize("INIT");
            if (cRet == 0)
            {
                MessageBox.Show("Could not initialize the property manager server!", "Critical Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _fileSystemImageList = new FileSystemImageList();
            // The DSN name read from the property store is prefixed with "DSN=" to form the ODBC
            // connection string; Open throws if that source cannot be reached.
            string strSQLDSN = "DSN=" + pm.GetProperty(@"GlobalProperties/DatabaseParameters/DSN", "pelleVioDS");
            _Odbc = new OdbcConnection(strSQLDSN);
            _Odbc.Open();
            _Adapter = new OdbcDataAdapter();
            _Command = new OdbcCommand();
            _Command.Connection = _Odbc;

            listView1.SmallImageList = _fileSystemImageList.SmallImageList;
            listView1.LargeImageList = _fileSystemImageList.LargeImageList;

			treeView1.ImageList = _fileSystemImageList.SmallImageList;
			// The open folder icon of the shared small image list is used for every selected tree node.
			treeView1.SelectedImageIndex = FileSystemImageList.FolderOpenIconIndex;

			CallAddProductionsNode = new AddProductionsNodeDelegate( this.AddProductionsNode );
			LoadProductions lp = new LoadProductions(this);
			// The worker thread only polls until this form's handle exists, which happens once
			// Application.Run shows the form.
			Thread t = new Thread( new ThreadStart(lp.ThreadProc) );
			t.Start();			
		}

		protected override void Dispose( bool disposing )
		{
			// Runs whether or not disposing is true, passing the events XML file path.
			PMFlush(Trigger.GetEventsXmlFilePath());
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

		/// <summary>
		/// Adds one node per committed production contained in sProdID at version tnVersion, with
		/// the child's ID in its Tag, then recurses into each child at version 0. The rows are
		/// fully read into ds before the loop starts, because the nested call rewrites the shared
		/// command.
		/// </summary>
		private void AddProductionsContainedByProduction(
			string sProdID,
			int tnVersion,
			TreeNode tnParent )
		{
			DataSet ds = new DataSet();

			string sSQL = "SELECT p.ProdID, p.Name, pv.Version FROM Productions p, ProductionVersions pv, ProductionVersionInfo pi WHERE pv.ProdID=? AND p.ProdID=pv.ID AND p.ProdID=pi.ProdID AND pv.ProdVersion=? AND pi.Committed=1 AND pi.ProdVersion=?";

			_Command.CommandText = sSQL;
			_Command.Parameters.Clear();
			// ODBC binds parameters by position to the ? marks, so the order of these Add calls
			// must match the SQL. The version is bound twice because it appears in two places.
			_Command.Parameters.Add( "@ProdID", OdbcType.VarChar ).Value = sProdID;
			_Command.Parameters.Add( "@ProdVersion", OdbcType.Int ).Value = tnVersion;
			_Command.Parameters.Add( "@InfoProdVersion", OdbcType.Int ).Value = tnVersion;
			_Adapter.SelectCommand = _Command;

			_Adapter.Fill( ds, "Productions" );

			foreach( DataRow ProductionRow in ds.Tables[ "Productions"].Rows )
			{
				// This runs on the UI thread, so pumping messages here keeps the window and the
				// progress animation responsive during a deep load.
				Application.DoEvents();

				string sName = (string)ProductionRow[ "Name"];
				string sProdID2 = (string)ProductionRow[ "ProdID"];
				
				TreeNode tnProduction = new TreeNode(sName);
				tnProduction.Tag = sProdID2;
				tnParent.Nodes.Add(tnProduction);
	
				AddProductionsContainedByProduction(
					sProdID2,
					0,
					tnProduction );
			}
		}

		public void AddProductionsNode()
		{
			_ProductionsNode = this.treeView1.Nodes.Add( @"\" );

			DataSet ds = new DataSet();

			// Get the ID of the root production...
			_Command.CommandText = "SELECT ProdID FROM productions WHERE Name='Root Production'";
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill( ds, "Productions" );

			// No production named Root Production exists yet.
			if( ds.Tables[ "Productions" ].Rows.Count == 0 )
			{
				// Need to create the root production.

				bool bCreatedMutex = false;
				// With initiallyOwned true, a process that creates the named mutex also owns it at
				// once. Any other process gets the existing mutex unowned and waits in the else
				// branch.
				Mutex mutex = new Mutex( true, "ROOT_PRODUCTION_MUTEX", out bCreatedMutex );
				if( bCreatedMutex == true )
				{
					// Only one app will create the Root Production.  Otherwise, there would be many Productions named "Root Production."
					System.Diagnostics.Debug.WriteLine( "Creating root production" );
					Guid guidRootProdID = System.Guid.NewGuid();
					string sNewProdID = guidRootProdID.ToString();

					_Command.CommandText = "INSERT INTO Productions (ProdID, Name, Status) VALUES (?, 'Root Production', 0)";
					_Command.Parameters.Clear();
					_Command.Parameters.Add( "@ProdID", OdbcType.VarChar ).Value = sNewProdID;
					_Command.ExecuteNonQuery();

					// Point the privileges of the Root Production at its new ID.
					DataSet dsAllow = new DataSet();
					DataSet dsDeny = new DataSet();

					// Privilege rows refer to the root by the literal name until they are moved
					// onto the new GUID below.
					OdbcDataAdapter AdapterAllow = new OdbcDataAdapter( @"SELECT ObjectID FROM AllowedPrivileges WHERE ObjectID='Root Production'", _Odbc );
					AdapterAllow.Fill( dsAllow, "Allowed" );

					OdbcDataAdapter AdapterDeny = new OdbcDataAdapter( @"SELECT ObjectID FROM DeniedPrivileges WHERE ObjectID='Root Production'", _Odbc );
					AdapterDeny.Fill( dsDeny, "Denied" );

					if( dsAllow.Tables[ "Allowed" ].Rows.Count > 0 )
					{
						// Only row 0 is changed, but the UPDATE's WHERE matches every row with
						// that name. For example, with three such rows, Update runs one statement
						// and all three get the GUID; with none, Update sends nothing.
						dsAllow.Tables[ "Allowed" ].Rows[ 0 ][ "ObjectID"] = sNewProdID;
					}

					if( dsDeny.Tables[ "Denied" ].Rows.Count > 0 )
					{
						dsDeny.Tables[ "Denied" ].Rows[ 0 ][ "ObjectID"] = sNewProdID;
					}

					OdbcCommand ocAllow = new OdbcCommand( @"UPDATE AllowedPrivileges SET ObjectID=(?) WHERE ObjectID='Root Production'", _Odbc );
					AdapterAllow.UpdateCommand = ocAllow;
					// The value comes from each row's current ObjectID. A GUID's default string
					// form is 36 characters, which matches the size given.
					AdapterAllow.UpdateCommand.Parameters.Add( "@ObjectID", OdbcType.VarChar, 36, "ObjectID" );

					OdbcCommand ocDeny = new OdbcCommand( @"UPDATE DeniedPrivileges SET ObjectID=(?) WHERE ObjectID='Root Production'", _Odbc );
					AdapterDeny.UpdateCommand = ocDeny;
					AdapterDeny.UpdateCommand.Parameters.Add( "@ObjectID", OdbcType.VarChar, 36, "ObjectID" );

					AdapterAllow.Update( dsAllow.Tables[ "Allowed" ] );
					AdapterDeny.Update( dsDeny.Tables[ "Denied" ] );

					// Read back the productions table again, since we just created a row in it.
					_Command.CommandText = "SELECT ProdID FROM productions WHERE Name='Root Production'";
					_Command.Parameters.Clear();
					_Adapter.SelectCommand = _Command;
					// ds still holds the empty Productions table from the first query, so this
					// fills it with the new row.
					_Adapter.Fill( ds, "Productions" );

					// Releasing lets any waiting instance go on and read the row.
					mutex.ReleaseMutex();
				}
				else
				{
					// Mutex object is owned by someone else, wait for them to finish creating the row, then load it.
					mutex.WaitOne(); // this will lock us out until the other instance of our app finishes and releases the mutex
					_Adapter.SelectCommand = _Command;
					_Adapter.Fill( ds, "Productions" );
					mutex.ReleaseMutex();
				}
			}

			// When several rows carry the root name, the first one returned is used.
			string sProdID = (string)ds.Tables[ "Productions" ].Rows[ 0 ][ "ProdID" ];
			_ProductionsNode.Tag = sProdID;

			AddProductionsContainedByProduction(
				sProdID,
				0,
				_ProductionsNode );
		}

		/// <summary>
		/// Puts into dsFiles a Files table with one Name/ID row per document of the production at
		/// version 0. dsFiles must not already hold a Files table, because Clear empties data but
		/// keeps tables and Tables.Add would then throw.
		/// </summary>
		private void GetProductionFileList( string sProdID, ref DataSet dsFiles )
		{
			DataSet ds = new DataSet();

			// Load the latest document for each native file...
			_Command.CommandText = "SELECT DocumentVersions.Name, DocumentVersions.ID FROM DocumentVersions LEFT JOIN ProductionVersions ON DocumentVersions.ID = ProductionVersions.ID WHERE (((ProductionVersions.ProdID)=?) AND ((ProductionVersions.ProdVersion)=0)) ORDER BY DocumentVersions.ID, DocumentVersions.Version DESC";
			_Command.Parameters.Clear();
			_Command.Parameters.Add( "@ProdID", OdbcType.VarChar ).Value = sProdID;
			_Adapter.SelectCommand = _Command;

			_Adapter.Fill( ds, "Documents" );

			// we need create a datatable out of distinct documents
			// Since its ordered by ID, Version Desc, we can just walk the list and only pick out one file

			dsFiles.Clear();
			dsFiles.Tables.Add( "Files" );
			dsFiles.Tables["Files"].Columns.Add( "Name" );
			dsFiles.Tables["Files"].Columns.Add( "ID" );

			string sLastID = "";

			// Rows arrive sorted by ID, then by Version descending, so the first row of each ID is
			// its newest version. For example, A v3, A v2 and B v1 give A (with v3's name) and B.
			// Only consecutive IDs are compared.
			foreach( DataRow row in ds.Tables[ "Documents" ].Rows )
			{
				DataRow newrow = dsFiles.Tables["Files"].NewRow();

				string sID = row["ID"].ToString();
				if( sID != sLastID )
				{
					newrow["Name"] = row["Name"];
					newrow["ID"]   = sID;
					dsFiles.Tables["Files"].Rows.Add( newrow );
					sLastID = sID;
				}
			}
		}

		/// <summary>
		/// Always clears the list first. Nodes outside the root's descendants, including the root
		/// itself, leave it empty.
		/// </summary>
		private void fillListView( TreeNode n )
		{
			listView1.Clear();
			if( IsChildNode( this._ProductionsNode, n ) == true )
			{
				DataSet dsFiles = new DataSet();
				Cursor oldCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				// The wait cursor covers only the database query.
				GetProductionFileList( (string)n.Tag, ref dsFiles );
				Cursor.Current = oldCursor;

				SortedList sortedListView = new SortedList();

				foreach (DataRow row in dsFiles.Tables[ "Files" ].Rows)
				{
					string strFileName = (string) row["Name"];
					
					ListViewItem li = new ListViewItem(strFileName);
					li.Tag = (string)row["ID"];
					// The icon is chosen from the shared image list by file name.
					li.ImageIndex = _fileSystemImageList.get_FileIconIndex(strFileName);
					// SortedList orders the items by file name. A second file of the same name is
					// keyed by its name and ID, so it is listed too.
					sortedListView.Add(sortedListView.ContainsKey(li.Text) ? li.Text + li.Tag : li.Text, li);
				}

				IDictionaryEnumerator en = sortedListView.GetEnumerator();
				while( en.MoveNext() )
				{
					ListViewItem li = (ListViewItem)en.Value;
					listView1.Items.Add( li );
				}
			}		
		}

		/// <summary>
		/// Depth-first search through all descendants of Parent; it returns false when Child is
		/// Parent itself.
		/// </summary>
		private bool IsChildNode( TreeNode Parent, TreeNode Child )
		{
			foreach (TreeNode treeNode in Parent.Nodes)
			{
				if (treeNode == Child)
				{
					return true;
				}
				else
				{
					if ((treeNode.GetNodeCount(false) > 0) && (IsChildNode(treeNode, Child)))
					{
						return true;
					}
				}
			}
			return false;
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			fillListView( e.Node );
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			// When nothing is selected, the menu is not rebuilt, so any earlier item stays, and
			// listProperties_Click then returns at once.
			if (listView1.SelectedItems.Count > 0)
			{
				MenuItem mnuProperties = new MenuItem("Create Triggers", new EventHandler(this.listProperties_Click));
				this.contextMenu1.MenuItems.Clear();
				this.contextMenu1.MenuItems.Add(mnuProperties);
			}			
		}
		/// <summary>
		/// Builds a trigger for the selected file from its name and document ID and runs the
		/// wizard. On OK, or on a cancel after trigger.OK was set, it writes the trigger, passing
		/// what GetLastNumberedTrigger returns for its event command and the events file.
		/// </summary>
		private void listProperties_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0) return;
			ListViewItem lvi = listView1.SelectedItems[0];
			Trigger trigger = new Trigger();
			trigger.ObjectName = lvi.Text;
			trigger.ObjectID = (string)lvi.Tag;
			TriggerAction triggerAction = new TriggerAction();

			TriggerWizard form = new TriggerWizard( ref trigger, Trigger.ObjectTypes.OBJECTTYPE_FILE, ref triggerAction );
			if( form.ShowDialog() == DialogResult.OK )
			{
				// user succeeded in completing the wizard
				trigger.WriteNewTrigger( Trigger.GetLastNumberedTrigger( trigger.EventCommand, Trigger.GetEventsXmlFilePath() ) );
			}
			else
			{
				// user was canceled.
				if( trigger.OK )
				{
					// user has created an action, but never added a condition, so it was cancelled.
					// write out whatever we have.
					trigger.WriteNewTrigger( Trigger.GetLastNumberedTrigger( trigger.EventCommand, Trigger.GetEventsXmlFilePath() ) );
				}
			}
		}
		
		/// <summary>
		/// Does the same as listProperties_Click for the right-clicked production. Both checks
		/// guard against a menu opened with no tagged node.
		/// </summary>
		private void treeProperties_Click(object sender, System.EventArgs e)
		{
			if( _SelectedNode == null )
			{
				MessageBox.Show( this, "The selected item has no triggers to display", "pelleVio Trigger Manager" );
				return;
			}

			if( _SelectedNode.Tag == null )
			{
				MessageBox.Show( this, "The selected item has no triggers to display", "pelleVio Trigger Manager" );
				return;
			}

			Trigger trigger = new Trigger();
			trigger.ObjectName = _SelectedNode.Text;
			trigger.ObjectID = (string)_SelectedNode.Tag;
			TriggerAction triggerAction = new TriggerAction();

			TriggerWizard form = new TriggerWizard( ref trigger, Trigger.ObjectTypes.OBJECTTYPE_PRODUCTION, ref triggerAction );
			if( form.ShowDialog() == DialogResult.OK )
			{
				// user succeeded in completing the wizard
				trigger.WriteNewTrigger( Trigger.GetLastNumberedTrigger( trigger.EventCommand, Trigger.GetEventsXmlFilePath() ) );
			}
			else
			{
				// user was canceled.
				if( trigger.OK )
				{
					// user has created an action, but never added a condition, so it was cancelled.
					// write out whatever we have.
					trigger.WriteNewTrigger( Trigger.GetLastNumberedTrigger( trigger.EventCommand, Trigger.GetEventsXmlFilePath() ) );
				}
			}
		}
		
		/// <summary>
		/// A double-click acts like choosing Create Triggers.
		/// </summary>
		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			listProperties_Click(sender, e);
		}

		private void contextMenu2_Popup(object sender, System.EventArgs e)
		{
			// The menu is rebuilt on each popup, so it is left empty unless a tagged node was
			// right-clicked.
			contextMenu2.MenuItems.Clear();

			if( this._SelectedNode != null )
			{
				if( _SelectedNode.Tag != null )
				{
					MenuItem mnuProperties = new MenuItem("Create Triggers", new EventHandler(this.treeProperties_Click));
					this.contextMenu2.MenuItems.Add(mnuProperties);
				}				
			}
		}


		/// <summary>
		/// A right click records the node under the pointer without changing the tree's selection.
		/// Empty space or an untagged node clears it.
		/// </summary>
		private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// If the right button was clicked...
			if( e.Button == MouseButtons.Right )
			{
				TreeNode nodeTemp = treeView1.GetNodeAt(e.X, e.Y);
				
				if( nodeTemp != null )
				{
					if( nodeTemp.Tag != null )
					{
						_SelectedNode = nodeTemp;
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

		private void menuMainViewTriggers_Click(object sender, System.EventArgs e)
		{
			ViewTriggers vt = new ViewTriggers();
			vt.ShowDialog();
		}

		private void menuMainExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
	
	/// <summary>
	/// Runs on the worker thread started by the form's constructor and drives the progress window
	/// during tree loading.
	/// </summary>
	class LoadProductions
	{
		private ObjectTree _ObjectTree;

		public LoadProductions( ObjectTree tObjectTree )
		{
			_ObjectTree = tObjectTree;
		}

		public void ThreadProc()
		{
 			// BeginInvoke needs a window handle, so the thread polls every millisecond until the
 			// form has one.
 			while( _ObjectTree.IsHandleCreated == false ) { System.Threading.Thread.Sleep( 1 ); }

			// The form may still be creating its handle, so it is disabled on its own thread once that
			// is done; a form disabled meanwhile stays disabled to the mouse under Mono. Its layout is
			// suspended there too, as the form belongs to that thread.
			_ObjectTree.EndInvoke(_ObjectTree.BeginInvoke(new MethodInvoker(delegate { _ObjectTree.Enabled = false; _ObjectTree.SuspendLayout(); })));
			// The progress window is created on this worker thread, and the DoEvents in the loop
			// below pumps its messages.
			Progress p = new Progress();
			p.CreateControl();
			p.Show();
			p.Activate();

			// AddProductionsNode runs asynchronously on the form's thread, and the loop ends when
			// it completes.
			IAsyncResult ar = _ObjectTree.BeginInvoke( _ObjectTree.CallAddProductionsNode );

			int nProgressValue = 1;
			int nIndexIncrement = 1;

			// The bar bounces: its value climbs 1 to 100, then falls back to 1. When the value
			// reaches 0 it is reset to 1 before being shown, so 0 never appears. Each step sleeps
			// 10 ms, so one sweep takes at least about a second.
			while( ar.IsCompleted != true )
			{
				Application.DoEvents();
				p.progressBar.Value = nProgressValue;
				nProgressValue += nIndexIncrement;

				if( nProgressValue == 0 )
				{
					nIndexIncrement = 1;
					nProgressValue = 1;
				}
				else if( nProgressValue == 100 )
				{
					nIndexIncrement = -1;
				}

				System.Threading.Thread.Sleep( 10 );
			}

			// The progress window is removed before the form is re-enabled.
			p.Hide();
			p.Dispose();
			// The form is changed on its own thread; Mono fails when this thread does it.
			_ObjectTree.Invoke(new MethodInvoker(delegate {
			_ObjectTree.Enabled = true;
			_ObjectTree.ResumeLayout( true );
			_ObjectTree.Activate();
			}));
		}
	}
}
