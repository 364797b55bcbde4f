/*
 * Copies plugin files from a folder passed on the command line into the plugin folders of two host
 * applications found under the local machine registry. The constructor checks the argument, reads
 * the first matching registry version of each host, stores its plugin folder in a field and
 * enables that host's check box. If neither host is found, the process exits before the form
 * appears. The OK handler copies the file for each checked, enabled host whose folder exists, then
 * exits; Cancel exits without copying.
 */
namespace PluginInstaller
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary> 
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		//{{DECLARE_CONTROLS
		private System.Windows.Forms.CheckBox checkBoxPhotoshop;
		private System.Windows.Forms.CheckBox checkBoxMaya;
		private System.Windows.Forms.GroupBox groupBoxPlugins;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
//}}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Each flag is set only when a registry entry was found; the matching path field is filled
		/// in at the same time, and the OK handler relies on both.
		/// </summary>
		private bool m_bHasPhotoshop = false;
		private bool m_bHasMaya = false;
		private string m_sPhotoshopPath = "";
		private string m_sMayaPath = "";
		private string m_sEvolutionPath = "";

		public Form1()
		{
			InitializeComponent();
			
			string[] argv = System.Environment.GetCommandLineArgs();
			// GetCommandLineArgs puts the executable path at index 0, so a length of 2 means
			// exactly one user argument, and that argument must name an existing directory.
			if(argv.Length == 2 && System.IO.Directory.Exists(argv[1]))
			{
				m_sEvolutionPath = argv[1];
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(
					"This tool requires a valid Evolution installation path be passed in.", 
					"No path passed in.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Exiting inside the constructor ends the process, so Main never shows the form.
				System.Environment.Exit(0);
			}

			//
			// Check the Photoshop path
			//
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Adobe\\Photoshop");
			if(rk != null)
			{
				string[] asVersions = rk.GetSubKeyNames();
				// Version subkeys are tried in the order the registry returns them; the first one
				// that has a PluginPath subkey is used.
				foreach(string sVer in asVersions)
				{
					if(m_bHasPhotoshop)
						continue;

					string sSubKey = sVer + "\\PluginPath";
					Microsoft.Win32.RegistryKey rkPluginPath = rk.OpenSubKey(sSubKey);
					if(rkPluginPath != null)
					{
						m_bHasPhotoshop = true;
						this.checkBoxPhotoshop.Text = "Adobe Photoshop " + sVer;
						// GetValue("") reads the key's default value, which holds the plugin
						// folder.
						m_sPhotoshopPath = rkPluginPath.GetValue("").ToString();
						rkPluginPath.Close();
						break;
					}
				}
				rk.Close();
			}
			this.checkBoxPhotoshop.Enabled = m_bHasPhotoshop;

			Microsoft.Win32.RegistryKey rkMaya = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Alias\\Maya");
			if(rkMaya != null)
			{
				string[] asVersions = rkMaya.GetSubKeyNames();
				foreach(string sVer in asVersions)
				{
					if(m_bHasMaya)
						continue;

					string sSubKey = sVer + "\\Setup\\InstallPath\\";
					Microsoft.Win32.RegistryKey rkMayaPath = rkMaya.OpenSubKey(sSubKey);
					if(rkMayaPath != null)
					{
						m_bHasMaya = true;
						this.checkBoxMaya.Text = "Alias Maya " + sVer;
						// The install location is joined with bin\Plug-Ins, so a location of
						// C:\App gives C:\App\bin\Plug-Ins.
						m_sMayaPath = System.IO.Path.Combine(rkMayaPath.GetValue("MAYA_INSTALL_LOCATION").ToString(), "bin\\Plug-Ins");
						rkMayaPath.Close();
						break;
					}
				}
				rkMaya.Close();
			}
			this.checkBoxMaya.Enabled = m_bHasMaya;

			// With no host found there is nothing to install, so the process exits without any
			// message.
			if(m_bHasPhotoshop == false && m_bHasMaya == false)
			{
				System.Environment.Exit(0);
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxPhotoshop = new System.Windows.Forms.CheckBox();
			this.checkBoxMaya = new System.Windows.Forms.CheckBox();
			this.groupBoxPlugins = new System.Windows.Forms.GroupBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBoxPhotoshop
			// 
			this.checkBoxPhotoshop.Location = new System.Drawing.Point(16, 40);
			this.checkBoxPhotoshop.Name = "checkBoxPhotoshop";
			this.checkBoxPhotoshop.TabIndex = 0;
			this.checkBoxPhotoshop.Text = "Adobe Photoshop";
			this.checkBoxPhotoshop.Size = new System.Drawing.Size(280, 24);
			// 
			// checkBoxMaya
			// 
			this.checkBoxMaya.Location = new System.Drawing.Point(16, 72);
			this.checkBoxMaya.Name = "checkBoxMaya";
			this.checkBoxMaya.TabIndex = 1;
			this.checkBoxMaya.Text = "Alias Maya";
			this.checkBoxMaya.Size = new System.Drawing.Size(280, 24);
			// 
			// groupBoxPlugins
			// 
			this.groupBoxPlugins.Location = new System.Drawing.Point(8, 8);
			this.groupBoxPlugins.Name = "groupBoxPlugins";
			this.groupBoxPlugins.Size = new System.Drawing.Size(296, 104);
			this.groupBoxPlugins.TabIndex = 2;
			this.groupBoxPlugins.TabStop = false;
			this.groupBoxPlugins.Text = "Install Evolution for:";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(224, 120);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(144, 120);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 4;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// Form1
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 150); 
			this.Controls.Add(this.buttonOk); 
			this.Controls.Add(this.buttonCancel); 
			this.Controls.Add(this.checkBoxMaya); 
			this.Controls.Add(this.checkBoxPhotoshop); 
			this.Controls.Add(this.groupBoxPlugins); 
			this.Name = "Form1"; 
			this.Text = "pelleVio Evolution Plugin Installer"; 
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		//{{HANDLERS
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			System.Environment.Exit(0);
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// A checked box is ignored when its folder no longer exists on disk.
			if(checkBoxPhotoshop.Enabled && checkBoxPhotoshop.Checked &&
				m_bHasPhotoshop==true && System.IO.Directory.Exists(m_sPhotoshopPath))
			{
				string sFileName = "pelleVio Evolution for Photoshop.8li";

				string sSourcePath = System.IO.Path.Combine(m_sEvolutionPath, sFileName);
				bool bSourceExists = System.IO.File.Exists(sSourcePath);

				string sDestPath = System.IO.Path.Combine(m_sPhotoshopPath, sFileName);
				// A missing source file is skipped without notice, and an existing destination
				// file is replaced.
				if(bSourceExists)
					System.IO.File.Copy(sSourcePath, sDestPath, true); //overwrite by default		
			}

			if(checkBoxMaya.Enabled && checkBoxMaya.Checked &&
				m_bHasMaya==true && System.IO.Directory.Exists(m_sMayaPath))
			{
				string sFileName = "evolution.mll";
				string sSourcePath = System.IO.Path.Combine(m_sEvolutionPath, sFileName);
				bool bSourceExists = System.IO.File.Exists(sSourcePath);

				string sDestPath = System.IO.Path.Combine(m_sMayaPath, sFileName);
				if(bSourceExists)
					System.IO.File.Copy(sSourcePath, sDestPath, true); //overwrite by default		
			}
			
			// The process exits whether or not any file was copied.
			System.Environment.Exit(0);
		}
		//}}
	}
}
