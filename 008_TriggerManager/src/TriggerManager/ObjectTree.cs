/*
 * Shows the productions stored in an ODBC database as a tree and lets the user attach triggers to
 * a production or to one of its documents. The constructor starts the property manager, opens the
 * connection named by its DSN property and starts a LoadProductions thread. That thread waits for
 * the form's handle and then runs AddProductionsNode on the form's thread through
 * CallAddProductionsNode; that method finds or creates the "Root Production" row and fills the
 * tree recursively. Selecting a tree node fills the list view with that production's documents,
 * and the context menus or a double-click open an AddTrigger dialog. Every query goes through the
 * shared _Command and _Adapter, so each parameterised query clears the parameter collection before
 * and after use.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Data;
using System.Data.Odbc;

namespace TriggerManager
{
	///<summary>
	/// Summary description for ObjectTree.
	///</summary>
	public class ObjectTree : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Splitter splitter1;
		private OdbcConnection _Odbc;
		private FileSystemImageList _fileSystemImageList;

		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ImageList imageList3;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// One adapter and one command shared by every query on the form's connection; their
		/// CommandText and parameters are overwritten on each use.
		/// </summary>
		private OdbcDataAdapter _Adapter;
		private OdbcCommand _Command;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuMainFile;
		private System.Windows.Forms.MenuItem menuMainViewTriggers;
		private EventData _EventData;
		private System.Windows.Forms.MenuItem menuMainExit;
		/// <summary>
		/// Handed to LoadProductions, which calls it with BeginInvoke so that AddProductionsNode
		/// runs on the thread that owns the tree view.
		/// </summary>
		public AddProductionsNodeDelegate CallAddProductionsNode;

		/// <summary>
		/// Tree root whose Tag holds the root production's ID; only nodes below it list documents
		/// in fillListView.
		/// </summary>
		private TreeNode _ProductionsNode=null;
		/// <summary>
		/// Node last right-clicked whose Tag is set, or null; read by contextMenu2_Popup and
		/// treeProperties_Click.
		/// </summary>
		private TreeNode _SelectedNode=null;
		/// <summary>
		/// Position of the image appended from imageList2 to the shared small image list, set in
		/// the constructor.
		/// </summary>
		private int _ProductionIndex = 0;

		
		public ObjectTree()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_EventData = new EventData();

			// A result of '\0' means failure; the constructor then returns before the connection
			// is opened and before the loading thread starts, so the form shows an empty tree.
			char cRet = PMInitialize("INIT");
			if (cRet == '\0')
			{
				MessageBox.Show("Could not initialize the property manager server!", "Critical Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			_fileSystemImageList = new FileSystemImageList();

			// Falls back to the default DSN when the property is missing or empty.
			string DbSource = "DSN="+GetProperty("GlobalProperties/DatabaseParameters/DSN", "pelleVioDS");
			_Odbc = new OdbcConnection(DbSource);

			_Odbc.Open();
			_Adapter = new OdbcDataAdapter();
			_Command = new OdbcCommand();
			_Command.Connection = _Odbc;

			listView1.SmallImageList = _fileSystemImageList.SmallImageList;
			// The image is appended last, so its index is Count - 1; with 10 images already
			// present it lands at 10.
			listView1.SmallImageList.Images.Add(imageList2.Images[0]);
			_ProductionIndex = listView1.SmallImageList.Images.Count - 1;
			listView1.LargeImageList = _fileSystemImageList.LargeImageList;

			treeView1.ImageList = _fileSystemImageList.SmallImageList;
			treeView1.SelectedImageIndex = FileSystemImageList.FolderOpenIconIndex;

			CallAddProductionsNode = new AddProductionsNodeDelegate(this.AddProductionsNode);
			LoadProductions LP = new LoadProductions(this);

			// Started before Application.Run shows the form; ThreadProc polls IsHandleCreated
			// until the handle exists.
			Thread LoadProductionsThread = new Thread(new ThreadStart(LP.ThreadProc));
			LoadProductionsThread.Start();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				// The form's one connection, opened in the constructor unless the store failed.
				if(_Odbc != null)
					_Odbc.Close();
			}
			base.Dispose( disposing );
		}

		public delegate void AddProductionsNodeDelegate();
			
		/// <summary>
		/// Adds a child node for each committed production listed for sProdID at version tnVersion,
		/// then recurses into each child, so the whole subtree is built depth-first. Every call
		/// shown passes version 0.
		/// </summary>
		private void AddProductionsContainedByProduction(string sProdID, int tnVersion, TreeNode tnParent)
		{
			string sSQL = "SELECT p.ProdID, p.Name, pv.Version FROM Productions p, ProductionVersions pv, ProductionVersionInfo pi WHERE pv.ProdID=? AND p.ProdID=pv.ID AND p.ProdID=pi.ProdID AND pv.ProdVersion={0} AND pi.Committed=1 AND pi.ProdVersion={1}";
			// Only the version goes into the text through Format, filling both {0} and {1}; the
			// production ID is bound as the ? parameter below.
			sSQL = string.Format(sSQL, tnVersion, tnVersion);
			DataSet dsParent = new DataSet();
			_Command.CommandText = sSQL;
			// Cleared because _Command is shared; a leftover parameter would be bound to the ? of
			// the next query.
			_Command.Parameters.Clear();
			_Command.Parameters.Add("@ProdID", OdbcType.VarChar).Value = sProdID;
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(dsParent, "Productions");
			_Command.Parameters.Clear();

			foreach (DataRow dr in dsParent.Tables["Productions"].Rows)
			{
				// This runs on the form's thread, so pumping messages here keeps the window and
				// the progress loop responsive while a deep tree loads.
				Application.DoEvents();
				string sName = (string)dr["Name"];
				string sID = (string)dr["ProdID"];
				int nVersion = (int)dr["Version"];

				TreeNode childNode = new TreeNode(sName);
				childNode.Tag = sID;
				tnParent.Nodes.Add(childNode);

				//Recursive call here
				AddProductionsContainedByProduction(sID, 0, childNode);
			}
		}

		/// <summary>
		/// Finds the ID of the row named "Root Production", creating that row if it is absent, then
		/// builds the tree under a root node shown as a backslash.
		/// </summary>
		public void AddProductionsNode()
		{
			_ProductionsNode = treeView1.Nodes.Add("\\");
			DataSet dsProductions = new DataSet();

			_Command.CommandText = "SELECT ProdID FROM productions WHERE Name='Root Production'";
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(dsProductions, "Productions");

			if (dsProductions.Tables["Productions"].Rows.Count == 0)
			{
				bool CreatedNew = false;
				// A named mutex lets one process create the root row: the creator owns it at once,
				// and any other process blocks in WaitOne until the creator releases it and then
				// rereads the row.
				Mutex RootProductionMutex = new Mutex(true, "ROOT_PRODUCTION_MUTEX", out CreatedNew);

				if (CreatedNew)
				{
					System.Guid guid = System.Guid.NewGuid();
					string sGUID = guid.ToString();

					string sSQL = string.Format("INSERT INTO Productions (ProdID, Name, Status) VALUES ('{0}', 'Root Production', 0)", sGUID);

					_Command.CommandText = sSQL;
					_Command.ExecuteNonQuery();

					DataSet dsAllowed = new DataSet();
					DataSet dsDenied = new DataSet();

					// Privilege rows stored under the name "Root Production" are re-keyed to the
					// new GUID so that they follow the created row.
					OdbcDataAdapter QueryAllowed = new OdbcDataAdapter("SELECT ObjectID FROM AllowedPrivileges WHERE ObjectID='Root Production'", _Odbc);
					QueryAllowed.Fill(dsAllowed, "Allowed");
					OdbcDataAdapter QueryDenied = new OdbcDataAdapter("SELECT ObjectID FROM DeniedPrivileges WHERE ObjectID='Root Production'", _Odbc);
					QueryDenied.Fill(dsDenied, "Denied");

					if (dsAllowed.Tables["Allowed"].Rows.Count > 0)
					{
						// Only the first row of each table is changed, but the UPDATE below
						// matches by the old key, so every row still carrying "Root Production"
						// receives the GUID.
						dsAllowed.Tables["Allowed"].Rows[0]["ObjectID"] = sGUID;
					}

					if (dsDenied.Tables["Denied"].Rows.Count > 0)
					{
						dsDenied.Tables["Denied"].Rows[0]["ObjectID"] = sGUID;
					}

					OdbcCommandBuilder AllowedBuilder = new OdbcCommandBuilder(QueryAllowed);
					OdbcCommandBuilder DeniedBuilder = new OdbcCommandBuilder(QueryDenied);

					OdbcCommand UpdateCommandAllowed = new OdbcCommand("UPDATE AllowedPrivileges SET ObjectID=(?) WHERE ObjectID='Root Production'", _Odbc);
					QueryAllowed.UpdateCommand = UpdateCommandAllowed;
					// Size 36 fits a GUID in its default hyphenated text form.
					QueryAllowed.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.VarChar, 36, "ObjectID");
				
					OdbcCommand UpdateCommandDenied = new OdbcCommand("UPDATE DeniedPrivileges SET ObjectID=(?) WHERE ObjectID='Root Production'", _Odbc);
					QueryDenied.UpdateCommand = UpdateCommandDenied;
					QueryDenied.UpdateCommand.Parameters.Add("@ObjectID", OdbcType.VarChar, 36, "ObjectID");

					QueryAllowed.Update(dsAllowed.Tables["Allowed"]);
					QueryDenied.Update(dsDenied.Tables["Denied"]);

					_Command.CommandText = "SELECT ProdID FROM productions WHERE Name='Root Production'";
					_Adapter.SelectCommand = _Command;
					// Refills the table that was empty so the new row's ID can be read below.
					_Adapter.Fill(dsProductions, "Productions");

					RootProductionMutex.ReleaseMutex();
				}
				else
				{
					RootProductionMutex.WaitOne();

					// CommandText still holds the root query set before the branch, so the same
					// select is repeated after the creator has finished.
					_Adapter.SelectCommand = _Command;
					_Adapter.Fill(dsProductions, "Productions");
					RootProductionMutex.ReleaseMutex();
				}
			}

			// Expects the table to hold the root row by now; with no row, Rows[0] throws.
			string sProdID = (string)dsProductions.Tables["Productions"].Rows[0]["ProdID"];
			_ProductionsNode.Tag = sProdID;

			AddProductionsContainedByProduction(sProdID, 0, _ProductionsNode);
		}
			
		/// <summary>
		/// Fills dsFiles with a single Files table holding the Name and ID of each document joined
		/// to the production's version 0. The caller passes a fresh DataSet, since Tables.Add
		/// throws if a Files table already exists.
		/// </summary>
		void GetProductionFileList(string sProdID, ref DataSet dsFiles)
		{
			DataSet dsDocuments = new DataSet();

			_Command.CommandText = "SELECT Documents.Name, Documents.ID FROM Documents LEFT JOIN ProductionVersions ON Documents.ID = ProductionVersions.ID WHERE (((ProductionVersions.ProdID)=?) AND ((ProductionVersions.ProdVersion)=0))";
			_Command.Parameters.Clear();
			_Command.Parameters.Add("@ProdID", OdbcType.VarChar).Value = sProdID;
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(dsDocuments, "Documents");
			_Command.Parameters.Clear();
			
			dsFiles.Clear();
			dsFiles.Tables.Add("Files");
			dsFiles.Tables["Files"].Columns.Add("Name");
			dsFiles.Tables["Files"].Columns.Add("ID");

			foreach (DataRow dRow in dsDocuments.Tables["Documents"].Rows)
			{
				DataRow dr1;
				dr1 = dsFiles.Tables["Files"].NewRow();
				dr1["Name"]= dRow["Name"];
				dr1["ID"]= dRow["ID"];
				dsFiles.Tables["Files"].Rows.Add(dr1);
			}
		}

		/// <summary>
		/// Lists the documents of a production node. The root node itself is not a child of
		/// _ProductionsNode, so selecting it leaves the list empty.
		/// </summary>
		private void fillListView(TreeNode n)
		{
			listView1.Clear();

			if (IsChildNode(_ProductionsNode, n))
			{
				DataSet dsFiles = new DataSet();
				Cursor cOldCursor = Cursor.Current;
				Cursor.Current=Cursors.WaitCursor;

				GetProductionFileList((string)n.Tag, ref dsFiles);

				Cursor.Current = cOldCursor;

				// SortedList orders the items by name. A second document of the same name is keyed by
				// its name and ID, so it is listed too.
				System.Collections.SortedList sList = new System.Collections.SortedList();
				foreach (DataRow dr in dsFiles.Tables["Files"].Rows)
				{
					string FileName = (string) dr["Name"];
					ListViewItem lvItem = new ListViewItem(FileName);
					lvItem.Tag = (string) dr["ID"];
					lvItem.ImageIndex = _fileSystemImageList.get_FileIconIndex(FileName);

					sList.Add(sList.ContainsKey(lvItem.Text) ? lvItem.Text + lvItem.Tag : lvItem.Text, lvItem);
				}

				IDictionaryEnumerator myEnumerator = sList.GetEnumerator();
            
				while (myEnumerator.MoveNext())
				{
					ListViewItem lvTemp = (ListViewItem)myEnumerator.Value;
					listView1.Items.Add(lvTemp);
				}

			}

		}
	
		/// <summary>
		/// Depth-first search of Parent's descendants; Parent itself is never a match, and a
		/// childless Parent returns false.
		/// </summary>
		private bool IsChildNode(TreeNode Parent, TreeNode Child)
		{
			foreach(TreeNode tn in Parent.Nodes)
			{
				if(tn == Child)
					return true;
            
				if(tn.GetNodeCount(false) > 0)
					if(IsChildNode(tn, Child))
						return true;
			}
			return false;
		}

		#region dll imports
		[DllImport("Languages\\SVEng.DLL", EntryPoint="LoadString", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=false)] 
		public static extern int LoadString(string sControlName, string sId, ref string sValue);
		
		/// <summary>
		/// Returns a char whose value '\0' is treated as failure in the constructor.
		/// </summary>
		[DllImport("CSPM.DLL", EntryPoint="#107", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=false)] 
		public static extern char PMInitialize(string tsPassword);

		[DllImport("CSPM.DLL", EntryPoint="#108", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=false)]
		public static extern bool PMSetProperty(string tsType, string tsPropertyPath, string tsPropertyValue, [MarshalAs(UnmanagedType.Bool)] bool tbEncrypt);
	
		[DllImport("CSPM.DLL", EntryPoint="#109", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=false)]
		public static extern bool PMGetProperty(string tsType, string tsPropertyPath, ref string tsPropertyValue, [MarshalAs(UnmanagedType.Bool)] bool tbDecrypt);
		#endregion

		/// <summary>
		/// Passes a 256-character buffer of '\0' by reference; when the call leaves it null or its
		/// first character is still '\0', or when the call throws, the default is returned instead.
		/// </summary>
		private string GetProperty(string tsPath, string tsDefaultValue, bool tbDecrypt)
		{
			try
			{
				string FinalProperty = new string('\0', 256);
				PMGetProperty("GLOBAL", tsPath, ref FinalProperty, tbDecrypt);
				if (FinalProperty == null || FinalProperty[0] == '\0')
				{
					return tsDefaultValue;
				}
				else
				{
					return FinalProperty;
				}
			}
			catch
			{
				return tsDefaultValue;
			}
		}

		private string GetProperty(string tsPath, string tsDefaultValue)
		{
			return GetProperty(tsPath, tsDefaultValue, false);
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			fillListView(e.Node);
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count > 0)
			{
				// The menu is rebuilt only when an item is selected; with nothing selected it
				// keeps whatever items it last held.
				MenuItem menuprops = new MenuItem("Triggers", new System.EventHandler(this.listProperties_Click));

				contextMenu1.MenuItems.Clear();
				contextMenu1.MenuItems.Add(menuprops);
			}
		}

		private void listProperties_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
				return;

			// The list view is set to single selection, so index 0 is the only selected item.
			ListViewItem li = listView1.SelectedItems[0]; // For now we only allow 1 selection.
	
			AddTrigger addTrigger = new AddTrigger(this, _EventData, AddTrigger.ObjectTypes.ObjectType_File);

			addTrigger._sObjectName = li.Text;
            addTrigger._sObjectID = (string)li.Tag;
            
			addTrigger.Initialize();
			addTrigger.ShowDialog();
			addTrigger.Dispose();
		}

		private void treeProperties_Click(object sender, System.EventArgs e)
		{
			// Only nodes with a Tag, which are the production nodes, carry an ID to pass to
			// AddTrigger.
			if (_SelectedNode == null || _SelectedNode.Tag == null)
			{
				MessageBox.Show(this, "The selected item has no triggers to display", "pelleVio Trigger Manager");
				return;
			}

			AddTrigger addTrigger = new AddTrigger(this, _EventData, AddTrigger.ObjectTypes.ObjectType_Production);

			addTrigger._sObjectName = this._SelectedNode.Text;
            addTrigger._sObjectID = (string)_SelectedNode.Tag;
			
			addTrigger.Initialize();
			addTrigger.ShowDialog();
			addTrigger.Dispose();
		}

		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click reuses the context menu action, so it opens the trigger dialog for
			// the selected document.
			listProperties_Click(sender, e);
		}

		private void contextMenu2_Popup(object sender, System.EventArgs e)
		{
			contextMenu2.MenuItems.Clear();

			// The menu is cleared first, so right-clicking an empty spot or an untagged node shows
			// no items.
			if (_SelectedNode != null && _SelectedNode.Tag != null)
			{
				MenuItem menuprops = new MenuItem("Triggers", new System.EventHandler(this.treeProperties_Click));
				contextMenu2.MenuItems.Add(menuprops);
			}
		}
		/// <summary>
		/// Records the right-clicked node before the context menu pops up, because a right click
		/// does not change the tree's selection.
		/// </summary>
		private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				//get the node that was right-clicked
				TreeNode tn = treeView1.GetNodeAt(e.X,e.Y);

				//select the node that was clicked
			
				if (tn != null)
				{
					if(tn.Tag!=null)
					{
						_SelectedNode = tn;
					}
					else
					{
						_SelectedNode=null;
					}
				}
				else
				{
					_SelectedNode=null;	
				}
			}
		}

		private void treeView1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_SelectedNode = null;	
		}

		#region Getting Triggers...


		/// <summary>
		/// Probes Trigger1, Trigger2 and so on under the event until a probe fails, and returns the
		/// number that failed. With Trigger1 and Trigger2 present it checks 1, 2 and 3 and returns
		/// 3, the first free number.
		/// </summary>
		public int GetLastNumberedTrigger(string tsEventID, string tsPath)
		{
			string sSearch;

			bool bFoundTrigger = true;
			int iNumberOfTriggers = 0;

			while (bFoundTrigger)
			{
				iNumberOfTriggers++;

				sSearch = String.Format("Trigger{0}", iNumberOfTriggers);

				string sTemp = new string('\0', 256);
				string sTempPath = String.Format("Events/byCommand/{0}/{1}/Action/Type", tsEventID, sSearch);

				if (PMGetProperty(tsPath, sTempPath, ref sTemp, false) != false && sTemp.Length>0)
				{
					bFoundTrigger = true;
				}
				else
				{
					bFoundTrigger= false;
				}
			}
			return iNumberOfTriggers;
		}

		/// <summary>
		/// Builds the path of events.xml next to the executing module. With a module path of
		/// C:\App\tm.exe it gives C:\App\events.xml; a path without a backslash gives the relative
		/// name events.xml.
		/// </summary>
		public string GetEventsXmlFilePath()
		{
			Module m = Assembly.GetExecutingAssembly().GetModules()[0];
			string sExecutablePath = m.FullyQualifiedName;

			int iLastBackslash = sExecutablePath.LastIndexOf("\\");
			string sEventsXmlLocation;

			if (iLastBackslash >= 0)
			{
				sEventsXmlLocation = sExecutablePath.Substring(0, iLastBackslash);
				sEventsXmlLocation += "\\events.xml";
			}
			else
			{
				sEventsXmlLocation = "events.xml";
			}

			return sEventsXmlLocation;
		}
		#endregion

		#region Writing a new trigger
		/// <summary>
		/// Writes one trigger under Events/byCommand/&lt;event type&gt;/&lt;numbered trigger&gt;. For
		/// GetLastNumberedTrigger to find it, tsNumberedTrigger must have the form "Trigger3". The
		/// method always returns 0.
		/// </summary>
		public int WriteNewTrigger(string tsEventType, string tsEventName, string tsMatchSubtype, bool tbApplyToAll, string tsObjectID, string tsTextAction, string tsTextActionParameters, string tsPath, string tsNumberedTrigger)
		{
			String sPropertyPath ;

			EventData TempEventData = new EventData();

			// write the subtype to match
			sPropertyPath = String.Format("Events/byCommand/{0}/MatchSubtype/", tsEventType);
			// MatchSubtype sits at the event level, not under the numbered trigger, so each call
			// overwrites the value shared by all of that event's triggers.
			PMSetProperty(tsPath, sPropertyPath, tsMatchSubtype, false);

			// Everything must be enabled
			sPropertyPath = String.Format("Events/byCommand/{0}/{1}/Enabled", tsEventType, tsNumberedTrigger);
			PMSetProperty(tsPath,sPropertyPath, "1", false);

			// write the match parameters
			sPropertyPath = String.Format("Events/byCommand/{0}/{1}/MatchParams", tsEventType, tsNumberedTrigger);
			PMSetProperty(tsPath,sPropertyPath, TempEventData.GetParametersFromName(tsEventName), false);
		
			// write the subtype to match
			sPropertyPath = String.Format("Events/byCommand/{0}/{1}/SubtypeTrigger", tsEventType, tsNumberedTrigger);
			PMSetProperty(tsPath,sPropertyPath, TempEventData.GetSubtypesToMatchFromName(tsEventName), false);

			// "*" makes the trigger apply to every object; otherwise Param1 limits it to
			// tsObjectID.
			if (tbApplyToAll)
			{
				// Apply to all and just say it is so
				sPropertyPath = String.Format("Events/byCommand/{0}/{1}/Param1", tsEventType, tsNumberedTrigger);
				PMSetProperty(tsPath,sPropertyPath, "*", false);
			}
			else
			{
				// Apply to this object - make sure it has the object ID in it
				sPropertyPath = String.Format("Events/byCommand/{0}/{1}/Param1", tsEventType, tsNumberedTrigger);
				PMSetProperty(tsPath,sPropertyPath, tsObjectID, false);
			}
			// write the action script values - they don't know the object ID.
			sPropertyPath = String.Format("Events/byCommand/{0}/{1}/Action/Type", tsEventType, tsNumberedTrigger);
			// Action/Type is the key GetLastNumberedTrigger probes, so writing it marks this
			// trigger number as taken.
			PMSetProperty(tsPath,sPropertyPath, "1", false); // vbs

			sPropertyPath = String.Format("Events/byCommand/{0}/{1}/Action/Custom", tsEventType, tsNumberedTrigger);
			PMSetProperty(tsPath,sPropertyPath, tsTextAction, false);

			sPropertyPath = String.Format("Events/byCommand/{0}/{1}/Action/CustomCommandLine", tsEventType, tsNumberedTrigger);
			PMSetProperty(tsPath,sPropertyPath, tsTextActionParameters, false);

			return 0;
			
		}
		#endregion

		private void menuMainViewTriggers_Click(object sender, System.EventArgs e)
		{
			TriggerManager2.ViewTriggers vt = new TriggerManager2.ViewTriggers();
			vt.ShowDialog();
		}

		private void menuMainExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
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
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listView1,
																		  this.splitter1,
																		  this.treeView1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "ObjectTree";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "pelleVio Trigger Manager";
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// The form's constructor starts the loading thread, so the tree fills while the
			// message loop runs.
			Application.Run(new ObjectTree());
		}

	}
}
