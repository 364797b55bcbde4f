/*
 * Starts a Windows service while a progress bar runs, and hides itself once the service reports
 * Running. Assigning ServiceController calls Start and begins a timer. Each tick advances the bar
 * and refreshes the service status. If Start throws, the bar is hidden and the label shows a
 * failure message instead.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;

namespace CSSvrMgr
{
	public class StartService : System.Windows.Forms.Form
	{
		ServiceController serviceControllerControlSuite;
		private System.Windows.Forms.ProgressBar progressBarStartService;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label labelServerStartupPleaseWait;


		private System.ComponentModel.IContainer components;

		public StartService()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Ticks come every 100 ms. The bar's default maximum of 100 fills after about 10
			// seconds and then stays full.
			timer1.Interval = 100;
		}

		public ServiceController ServiceController
		{
			set
			{
				serviceControllerControlSuite = value;
				// The timer starts only after Start succeeds. On failure no ticks run, and the
				// form stays visible showing the message.
				try
				{
					serviceControllerControlSuite.Start();
					timer1.Start();
				}
				catch(Exception)
				{
					progressBarStartService.Hide();
					labelServerStartupPleaseWait.Text = "The server could not be started.  It may not be installed correctly.";
				}
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StartService));
			this.labelServerStartupPleaseWait = new System.Windows.Forms.Label();
			this.progressBarStartService = new System.Windows.Forms.ProgressBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelServerStartupPleaseWait
			// 
			this.labelServerStartupPleaseWait.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelServerStartupPleaseWait.Location = new System.Drawing.Point(16, 8);
			this.labelServerStartupPleaseWait.Name = "labelServerStartupPleaseWait";
			this.labelServerStartupPleaseWait.Size = new System.Drawing.Size(200, 32);
			this.labelServerStartupPleaseWait.TabIndex = 0;
			this.labelServerStartupPleaseWait.Text = "Please wait while the service starts...";
			// 
			// progressBarStartService
			// 
			this.progressBarStartService.Location = new System.Drawing.Point(16, 40);
			this.progressBarStartService.Name = "progressBarStartService";
			this.progressBarStartService.Size = new System.Drawing.Size(192, 23);
			this.progressBarStartService.TabIndex = 1;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// StartService
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(232, 78);
			this.Controls.Add(this.progressBarStartService);
			this.Controls.Add(this.labelServerStartupPleaseWait);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "StartService";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Start pelleVio Service";
			this.TopMost = true;
			this.VisibleChanged += new System.EventHandler(this.StartService_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion

		private void StartService_VisibleChanged(object sender, System.EventArgs e)
		{
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Errors from Refresh or Status are swallowed, and the timer keeps polling.
			try
			{
				progressBarStartService.Increment(1);
				serviceControllerControlSuite.Refresh();
				if(serviceControllerControlSuite.Status == System.ServiceProcess.ServiceControllerStatus.Running)
				{
					timer1.Stop();
					this.Hide();
				}
			}
			catch
			{
			}
		}
	}
}
