/*
 * Pauses a Windows service, counts down a delay, then stops the service while showing progress.
 * Assigning ServiceController calls Pause. Assigning ShutdownDelay starts a 100 ms timer whose
 * ticks run TimerCheck. TimerCheck counts down to zero, calls Stop once, and hides the form when
 * the service reports Stopped. Cancel calls Continue instead. If the controller is still null when
 * a tick runs, TimerCheck throws and its catch hides the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;


namespace CSSvrMgr
{
	public class StopService : System.Windows.Forms.Form
	{
		ServiceController serviceControllerControlSuite;
		private System.Windows.Forms.Timer timerShutdown;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelStopping;
		private System.Windows.Forms.Button buttonCancel;


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar progressBar1;
		/// <summary>
		/// Counts the remaining 100 ms ticks before Stop is called. It goes negative afterwards.
		/// </summary>
		decimal _dDelay = 0;

		public StopService()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public ServiceController ServiceController
		{
			set
			{
				serviceControllerControlSuite = value;
				try
				{
					// Failures, such as a service that does not accept a pause, are ignored.
					serviceControllerControlSuite.Pause();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The delay is in minutes and is converted to 100 ms ticks, 600 per minute. For example,
		/// 1.5 minutes gives 900 ticks and a bar maximum of 1100, which leaves 200 ticks of
		/// progress for the stop itself. A part of a tick counts as a whole one, so the countdown
		/// reaches 0.
		/// </summary>
		public decimal ShutdownDelay
		{
			set
			{
				_dDelay = Math.Ceiling(value * 600);
				timerShutdown.Interval = 100;
				timerShutdown.Start();
				progressBar1.Maximum = (int)_dDelay + 200;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StopService));
			this.labelStopping = new System.Windows.Forms.Label();
			this.timerShutdown = new System.Windows.Forms.Timer(this.components);
			this.label2 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// labelStopping
			// 
			this.labelStopping.Location = new System.Drawing.Point(7, 16);
			this.labelStopping.Name = "labelStopping";
			this.labelStopping.Size = new System.Drawing.Size(192, 16);
			this.labelStopping.TabIndex = 0;
			this.labelStopping.Text = "Stopping service.  Please wait...";
			// 
			// timerShutdown
			// 
			this.timerShutdown.Tick += new System.EventHandler(this.timerShutdown_Tick);
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.Location = new System.Drawing.Point(10, 74);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(198, 3);
			this.label2.TabIndex = 1;
			this.label2.Text = "label2";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(132, 83);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(10, 40);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(198, 23);
			this.progressBar1.TabIndex = 3;
			// 
			// StopService
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(217, 116);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labelStopping);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StopService";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Stopping pelleVio Service";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		private void TimerCheck()
		{
			try
			{
				serviceControllerControlSuite.Refresh();
				if(serviceControllerControlSuite.Status == ServiceControllerStatus.Stopped)
				{
					timerShutdown.Stop();
					this.Hide();
				}
				else
				{
					string lsText = "Stopping the service.  Please Wait...";
					if (_dDelay > 0)
					{
						// For example, 900 remaining ticks shows as 1.50 minutes.
						lsText = string.Format("Stopping service in {0:#,##.00} minute(s).", _dDelay/600);
					}
					labelStopping.Text = lsText;
					progressBar1.Increment(1);
					// Stop is sent only on the tick where the count is exactly 0. The decrement
					// after it makes the count negative, so later ticks just wait for Stopped.
					if (_dDelay == 0)
						serviceControllerControlSuite.Stop();
					_dDelay -= 1;
				}
			}
			catch(Exception)
			{
				this.Hide();
			}
		}

		private void timerShutdown_Tick(object sender, System.EventArgs e)
		{
			TimerCheck();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Resumes the paused service. If that fails, the timer is still stopped and the
				// form still hidden.
				serviceControllerControlSuite.Continue();
			}
			catch(Exception)
			{
			}
			timerShutdown.Stop();
			this.Hide();
		}
	}
}
