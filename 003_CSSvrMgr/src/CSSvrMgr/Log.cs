/*
 * Shows the LogHistory table in a read-only grid, with raw IDs replaced by names. The constructor
 * calls FillLogTable, which opens an ODBC connection from configured properties and reads every
 * row. It builds a new "Log" table that holds only the displayed columns, then fills it row by
 * row. Users and object IDs are resolved with EVOdatabase lookups on that same connection. The
 * shared LogColumnIndex map turns each column name into a case of the per-row switch.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;

namespace CSSvrMgr
{
	/// <summary>
	/// Summary description for Log.
	/// </summary>
	public class Log : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGrid dataGridLog;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonHelp;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Log()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs before the form is shown. Open is called outside the try, so a database that
			// cannot be opened throws out of this constructor.
			FillLogTable();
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
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Log));
			this.dataGridLog = new System.Windows.Forms.DataGrid();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridLog)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridLog
			// 
			this.dataGridLog.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.dataGridLog.CaptionText = "Event Log";
			this.dataGridLog.DataMember = "";
			this.dataGridLog.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridLog.Location = new System.Drawing.Point(6, 7);
			this.dataGridLog.Name = "dataGridLog";
			this.dataGridLog.PreferredColumnWidth = 64;
			this.dataGridLog.ReadOnly = true;
			this.dataGridLog.Size = new System.Drawing.Size(620, 312);
			this.dataGridLog.TabIndex = 15;
			this.dataGridLog.Navigate += new System.Windows.Forms.NavigateEventHandler(this.dataGridLog_Navigate);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonOK.Location = new System.Drawing.Point(550, 333);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 16;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonHelp.Location = new System.Drawing.Point(467, 335);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.TabIndex = 17;
			this.buttonHelp.Text = "&Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Location = new System.Drawing.Point(7, 324);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(618, 4);
			this.pictureBox1.TabIndex = 18;
			this.pictureBox1.TabStop = false;
			// 
			// Log
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 366);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.dataGridLog);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Log";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "pelleVio Server Log";
			((System.ComponentModel.ISupportInitialize)(this.dataGridLog)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void dataGridLog_Navigate(object sender, System.Windows.Forms.NavigateEventArgs ne)
		{
		}

		private bool FillLogTable()
		{
			// The map is static, so only the first Log form builds it and later forms reuse it.
			// Column names missing from it get -1 below.
			if (LogColumnIndex.ColumnIndexMap == null)
			{
				Hashtable htColumns = new Hashtable(20, .5f);
				htColumns.Add("ObjectType", 0);
				htColumns.Add("ChildType", 1);
				htColumns.Add("User", 2);
				htColumns.Add("ObjectID", 3);
				htColumns.Add("ChildID", 4);
				htColumns.Add("TimeCreated", 5);
				htColumns.Add("Computer", 6);
				htColumns.Add("ObjectVersion", 7);
				htColumns.Add("ChildVersion", 8);
				LogColumnIndex.ColumnIndexMap = htColumns;
			}
			// If the DSN property is missing, the data source name "pelleVioDS" is used.
			string lsConn = "DSN=" + EVOpropertyManager.GetProperty("GlobalProperties/DatabaseParameters/DSN", "pelleVioDS")+
				";UID=" + EVOpropertyManager.GetProperty("GlobalProperties/DatabaseParameters/UID", "")+
				";PWD=" + EVOpropertyManager.GetProperty("GlobalProperties/DatabaseParameters/PWD", "");

			OdbcConnection conn = new OdbcConnection(lsConn);
			
			
			conn.Open();
			try
			{
				DataSet dsLog = new DataSet();
				OdbcDataAdapter daLog =  new OdbcDataAdapter("SELECT * FROM LogHistory", conn);
				daLog.Fill(dsLog, "RawLog");
			
			
				DataTable dtLog = new DataTable("Log");
				DataGridTableStyle dstLog = new DataGridTableStyle();
				// Must equal the new table's name "Log", or the grid will not apply these column
				// styles to it.
				dstLog.MappingName = "Log";
				foreach (DataColumn dc in dsLog.Tables[0].Columns)
				{
					string colText = "Text";
					int colWidth = 64;
					// Sets the header text and width. Unlisted columns use their own name as the
					// header and a width of 64.
					switch(dc.ColumnName)
					{
						case "TimeCreated":
							colText = "Event Time";
							colWidth = 140;
							break;
						case "ObjectID":
							colText = "Event Object";
							colWidth = 128;
							break;
						case "ChildID":
							colText = "Child Object";
							colWidth = 128;
							break;
						case "Action":
							colText = "Event";
							colWidth = 64;
							break;
						case "ErrorCode":
							colText = "Error";
							colWidth = 40;
							break;
						default:
							colText = dc.ColumnName;
							break;
					}

					// Type, computer and version columns are left out of the new table and the
					// grid. Their values are still read from the raw rows below.
					switch(dc.ColumnName)
					{
						case "ObjectType":
						case "ChildType":
						case "Computer":
						case "ObjectVersion":
						case "ChildVersion":
							break;
						default:
							DataColumn dcNew = new DataColumn(dc.ColumnName, dc.DataType);
							dtLog.Columns.Add(dcNew);
							DataGridTextBoxColumn textBoxColumn = new DataGridTextBoxColumn();
							textBoxColumn.MappingName = dc.ColumnName;
							textBoxColumn.HeaderText = colText;
							textBoxColumn.Width = colWidth;
							dstLog.GridColumnStyles.Add(textBoxColumn);
							break;
					}
				}
				dataGridLog.TableStyles.Add(dstLog);
				foreach (DataRow drow in dsLog.Tables[0].Rows)
				{
					DataRow dNewRow = dtLog.NewRow();
					// Reset for each row. An ID column uses whichever ObjectType or ChildType
					// value was read last before it in column order. If neither came earlier, it
					// stays "-1".
					string lsIDtype = "-1";
					foreach (DataColumn dc in dsLog.Tables[0].Columns)
					{
						object loIndex = LogColumnIndex.ColumnIndexMap[dc.ColumnName];
						int liIndex = (loIndex == null) ? -1 : (int)loIndex;
						switch (liIndex)
						{
							case 0: // ObjectType
							case 1: // ChildType
								lsIDtype = drow[dc].ToString();
								break;
							case 2: // User
								// The SID becomes a full name, or "<None>" when the lookup fails.
								dNewRow["User"] = EVOdatabase.GetUserName(conn, drow[dc].ToString());
								break;
							case 3: // ObjectID
							case 4: // ChildID
								string lsVersion = "ObjectVersion";
								if (dc.ColumnName == "ChildID")
									lsVersion = "ChildVersion";
								// Type "1" means a production and "0" a document. A found name
								// gets the matching version appended: production "Main" with
								// ObjectVersion 3 shows as "Main- v 3". A failed lookup stores
								// "<None>" with no version.
								if (lsIDtype == "1")
								{
									string lsName = EVOdatabase.GetProductionName(conn, drow[dc].ToString());
									if (lsName != "<None>")
										lsName += "- v " + drow[lsVersion].ToString();
									dNewRow[dc.ColumnName] = lsName;
								}
								else if (lsIDtype == "0")
								{
									string lsName = EVOdatabase.GetFileName(conn, drow[dc].ToString());
									if (lsName != "<None>")
										lsName += "- v " + drow[lsVersion].ToString();
									dNewRow[dc.ColumnName] = lsName;
								}
								else if (lsIDtype == "-1" && drow[dc].ToString().Length == 36)
								{
									string lsName = EVOdatabase.GetFileName(conn, drow[dc].ToString());
									if (lsName == "<None>")
										lsName = EVOdatabase.GetProductionName(conn, drow[dc].ToString());
									if (lsName != "<None>")
										dNewRow[dc.ColumnName] = lsName;
									else
										dNewRow[dc.ColumnName] = drow[dc];
								}
								else
									dNewRow[dc.ColumnName] = drow[dc];
								break;
							case 5: // TimeCreated
								// The raw value is passed as a string to EVOpropertyManager, which
								// formats it for display.
								dNewRow[dc.ColumnName] = EVOpropertyManager.EVOserverDateToDisplayDate(drow[dc].ToString());
								break;
							case 6: // Computer
							case 7: // ObjectVersion
							case 8: // ChildVersion
								break;
							default:
								dNewRow[dc.ColumnName] = drow[dc];
								break;
						}
					}
					dtLog.Rows.Add(dNewRow);
				}
				DataSet dsNew = new DataSet();
				dsNew.Tables.Add(dtLog);
				dataGridLog.DataSource = dsNew.Tables["Log"];
				return true;
			}
			finally
			{
				// The lookups use this connection, so it is closed once the table is filled or fails.
				conn.Close();
			}
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Opens the Logging.htm topic of the help file under the application's startup folder.
			Help.ShowHelp(this, Application.StartupPath + "\\Languages\\English\\Help\\CSSVHelp.chm", "Logging.htm");
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
