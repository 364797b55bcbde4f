/*
 * Runs a desktop form that collects a CVSROOT, a checkout folder and an output folder, then runs
 * an export on a background thread. GO copies the three text boxes into a CVSBridge and starts a
 * worker that calls getRepositoryHistory. The bridge receives the progress bar, output box,
 * percent label and two ManualResetEvents shared with the form. Cancel and the close box both call
 * StopThread, which sets the stop event and waits for the worker while still pumping window
 * messages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Win32;

namespace cvs2evo
{
	/// <summary>
	/// Main form of the export tool.
	/// </summary>
	public class cvs2evo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label cvsDirectoryLabel;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.TextBox outputTextField;
		private System.Windows.Forms.Button goButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.FolderBrowserDialog browseDialog;
		private CVSBridge cvsBridge;
		private System.Windows.Forms.TextBox finishedLocationTextbox;
		private System.Windows.Forms.Button finishedLocationBrowseButton;
		private System.Windows.Forms.Label finishedLocationLabel;
		private System.Windows.Forms.FolderBrowserDialog finishedLocationBrowseDialog;
		private System.Windows.Forms.Label checkoutLocationLabel;
		private System.Windows.Forms.TextBox checkoutLocationTextbox;
		private System.Windows.Forms.Button checkoutLocationBrowse;
		private System.Windows.Forms.FolderBrowserDialog checkoutLocationBrowseDialog;
		private System.Windows.Forms.TextBox cvsRootTextbox;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Stays null until the first GO, so every check on it tests for null first.
		/// </summary>
		private System.Threading.Thread workerThread;
		private System.Threading.ManualResetEvent eventStopThread;
		private System.Threading.ManualResetEvent eventThreadStopped ;
		private System.Windows.Forms.Label percentLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public cvs2evo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			eventStopThread = new System.Threading.ManualResetEvent(false);	// Sychronization events.
			eventThreadStopped = new System.Threading.ManualResetEvent(false);
			// InitializeComponent must run first, because the bridge is handed controls that only
			// exist after it runs, and the events must be created before this call.
			cvsBridge = new CVSBridge(progressBar1, eventStopThread, eventThreadStopped, outputTextField,percentLabel);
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
			this.cvsDirectoryLabel = new System.Windows.Forms.Label();
			this.browseDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.cvsRootTextbox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.outputTextField = new System.Windows.Forms.TextBox();
			this.goButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.finishedLocationTextbox = new System.Windows.Forms.TextBox();
			this.finishedLocationBrowseButton = new System.Windows.Forms.Button();
			this.finishedLocationLabel = new System.Windows.Forms.Label();
			this.finishedLocationBrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.checkoutLocationLabel = new System.Windows.Forms.Label();
			this.checkoutLocationTextbox = new System.Windows.Forms.TextBox();
			this.checkoutLocationBrowse = new System.Windows.Forms.Button();
			this.checkoutLocationBrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.percentLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cvsDirectoryLabel
			// 
			this.cvsDirectoryLabel.Location = new System.Drawing.Point(16, 24);
			this.cvsDirectoryLabel.Name = "cvsDirectoryLabel";
			this.cvsDirectoryLabel.Size = new System.Drawing.Size(136, 16);
			this.cvsDirectoryLabel.TabIndex = 0;
			this.cvsDirectoryLabel.Text = "CVSROOT";
			// 
			// browseDialog
			// 
			this.browseDialog.SelectedPath = "c:\\";
			this.browseDialog.ShowNewFolderButton = false;
			// 
			// cvsRootTextbox
			// 
			this.cvsRootTextbox.Location = new System.Drawing.Point(168, 24);
			this.cvsRootTextbox.Name = "cvsRootTextbox";
			this.cvsRootTextbox.Size = new System.Drawing.Size(280, 20);
			this.cvsRootTextbox.TabIndex = 1;
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(464, 24);
			this.browseButton.Name = "browseButton";
			this.browseButton.TabIndex = 2;
			this.browseButton.Text = "Browse";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// outputTextField
			// 
			this.outputTextField.Location = new System.Drawing.Point(16, 184);
			this.outputTextField.Multiline = true;
			this.outputTextField.Name = "outputTextField";
			this.outputTextField.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.outputTextField.Size = new System.Drawing.Size(520, 240);
			this.outputTextField.TabIndex = 3;
			this.outputTextField.Text = "";
			// 
			// goButton
			// 
			this.goButton.Location = new System.Drawing.Point(464, 432);
			this.goButton.Name = "goButton";
			this.goButton.TabIndex = 4;
			this.goButton.Text = "GO!";
			this.goButton.Click += new System.EventHandler(this.goButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(376, 432);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// finishedLocationTextbox
			// 
			this.finishedLocationTextbox.Location = new System.Drawing.Point(168, 88);
			this.finishedLocationTextbox.Name = "finishedLocationTextbox";
			this.finishedLocationTextbox.Size = new System.Drawing.Size(280, 20);
			this.finishedLocationTextbox.TabIndex = 10;
			// 
			// finishedLocationBrowseButton
			// 
			this.finishedLocationBrowseButton.Location = new System.Drawing.Point(464, 88);
			this.finishedLocationBrowseButton.Name = "finishedLocationBrowseButton";
			this.finishedLocationBrowseButton.TabIndex = 11;
			this.finishedLocationBrowseButton.Text = "Browse";
			this.finishedLocationBrowseButton.Click += new System.EventHandler(this.finishedLocationBrowseButton_Click);
			// 
			// finishedLocationLabel
			// 
			this.finishedLocationLabel.Location = new System.Drawing.Point(16, 88);
			this.finishedLocationLabel.Name = "finishedLocationLabel";
			this.finishedLocationLabel.Size = new System.Drawing.Size(144, 16);
			this.finishedLocationLabel.TabIndex = 12;
			this.finishedLocationLabel.Text = "Location of Finished Export";
			// 
			// checkoutLocationLabel
			// 
			this.checkoutLocationLabel.Location = new System.Drawing.Point(16, 56);
			this.checkoutLocationLabel.Name = "checkoutLocationLabel";
			this.checkoutLocationLabel.Size = new System.Drawing.Size(136, 23);
			this.checkoutLocationLabel.TabIndex = 13;
			this.checkoutLocationLabel.Text = "CVS Checkout Location";
			// 
			// checkoutLocationTextbox
			// 
			this.checkoutLocationTextbox.Location = new System.Drawing.Point(168, 56);
			this.checkoutLocationTextbox.Name = "checkoutLocationTextbox";
			this.checkoutLocationTextbox.Size = new System.Drawing.Size(280, 20);
			this.checkoutLocationTextbox.TabIndex = 14;
			// 
			// checkoutLocationBrowse
			// 
			this.checkoutLocationBrowse.Location = new System.Drawing.Point(464, 56);
			this.checkoutLocationBrowse.Name = "checkoutLocationBrowse";
			this.checkoutLocationBrowse.TabIndex = 15;
			this.checkoutLocationBrowse.Text = "Browse";
			this.checkoutLocationBrowse.Click += new System.EventHandler(this.checkoutLocationBrowse_Click);
			// 
			// checkoutLocationBrowseDialog
			// 
			this.checkoutLocationBrowseDialog.SelectedPath = "c:\\";
			this.checkoutLocationBrowseDialog.ShowNewFolderButton = false;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(80, 136);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(376, 23);
			this.progressBar1.TabIndex = 16;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 17;
			this.label1.Text = "Progress:";
			// 
			// percentLabel
			// 
			this.percentLabel.Location = new System.Drawing.Point(480, 136);
			this.percentLabel.Name = "percentLabel";
			this.percentLabel.Size = new System.Drawing.Size(48, 23);
			this.percentLabel.TabIndex = 18;
			// 
			// cvs2evo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(552, 462);
			this.Controls.Add(this.percentLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.checkoutLocationBrowse);
			this.Controls.Add(this.checkoutLocationTextbox);
			this.Controls.Add(this.finishedLocationTextbox);
			this.Controls.Add(this.outputTextField);
			this.Controls.Add(this.cvsRootTextbox);
			this.Controls.Add(this.checkoutLocationLabel);
			this.Controls.Add(this.finishedLocationLabel);
			this.Controls.Add(this.finishedLocationBrowseButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.goButton);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.cvsDirectoryLabel);
			this.Name = "cvs2evo";
			this.Text = "cvs2evo";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new cvs2evo());
		}

		private void goButton_Click(object sender, System.EventArgs e)
		{
			// An export still running is not started again, so its worker stays the one Cancel
			// stops.
			if ( workerThread != null && workerThread.IsAlive )
				return;
			// The values are copied on the window's thread before the worker starts, so the worker
			// reads the bridge's properties, not the controls.
			cvsBridge.CVSRoot = cvsRootTextbox.Text;
			cvsBridge.FinishedLocation = finishedLocationTextbox.Text;
			cvsBridge.CVSCheckoutLocation = checkoutLocationTextbox.Text;
			// Both events are cleared so a Set left over from an earlier cancelled run does not
			// reach the new worker or end a later StopThread wait early.
			eventStopThread.Reset();
			eventThreadStopped.Reset();
			workerThread = new System.Threading.Thread( new System.Threading.ThreadStart( workerThreadFunction ) );
			workerThread.Start();
		}

		private void workerThreadFunction()
		{
			// The completion text is written only when the export returns true; a false result
			// adds nothing here.
			// The text box is changed on the window's thread; Mono fails when this thread does it.
			if(cvsBridge.getRepositoryHistory())
			{
				Invoke(new MethodInvoker(delegate {
				outputTextField.Text += "\r\nJob Finished Successfully." ;
				outputTextField.Text += "\r\nFiles Saved to " + cvsBridge.FinishedLocation;
				outputTextField.Text += "\r\nYou may now exit the application.";
				}));
			}
		}

		//
		// Stops the worker thread
		//
		private void StopThread()
		{
			if ( workerThread != null && workerThread.IsAlive )
			{
				// The event only asks the worker to stop; the thread is not aborted.
				eventStopThread.Set();
			
				// Each pass waits up to 100 ms for the stopped event. The loop ends when that
				// event is set or the thread has exited, so a worker that never signals still ends
				// the wait once it finishes.
				while ( workerThread.IsAlive )
				{
					// Give the thread 100ms to terminate. 
					if ( System.Threading.WaitHandle.WaitAll( new System.Threading.ManualResetEvent[] { eventThreadStopped }, 100, true ) )
						break;
					// Pumping messages lets a worker blocked in Invoke get its call run on this
					// thread; without it, both threads could wait on each other.
					Application.DoEvents();
				}
			}
		}

		private void browseButton_Click(object sender, System.EventArgs e)
		{
			// The chosen folder replaces the text only when the dialog returns OK; any other
			// result leaves the box unchanged.
			if(browseDialog.ShowDialog() == DialogResult.OK)
				cvsRootTextbox.Text = browseDialog.SelectedPath;
		}

		private void finishedLocationBrowseButton_Click(object sender, System.EventArgs e)
		{
			if(finishedLocationBrowseDialog.ShowDialog() == DialogResult.OK)
				finishedLocationTextbox.Text = finishedLocationBrowseDialog.SelectedPath;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Close raises OnClosing, which calls StopThread again; that second call does nothing
			// once the worker has ended.
			StopThread();
			this.Close ();
		}

		/// <summary>
		/// The close box stops the worker as Cancel does.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// This runs before the base handler, so the worker is stopped before closing goes on.
			StopThread();
			base.OnClosing(e);
		}

		private void checkoutLocationBrowse_Click(object sender, System.EventArgs e)
		{
			if(checkoutLocationBrowseDialog.ShowDialog() == DialogResult.OK)
				checkoutLocationTextbox.Text = checkoutLocationBrowseDialog.SelectedPath;
		}
	}
}
