/*
 * Shows a reminder dialog with a check box that asks not to show it again this session.
 * ShowSession reports the inverse of that box and is true until the box is checked. The caller
 * reads it after the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TriggerManager
{
	/// <summary>
	/// Summary description for dontshow.
	/// </summary>
	public class dontshow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxSession;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Starts true, so an unchecked box reports that the reminder should keep showing.
		/// </summary>
		private bool _bShowSession = true;

		private System.ComponentModel.Container components = null;

		public dontshow()
		{
			InitializeComponent();
		}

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

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxSession = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(8, 198);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 2);
			this.label1.TabIndex = 0;
			// 
			// checkBoxSession
			// 
			this.checkBoxSession.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.checkBoxSession.Location = new System.Drawing.Point(8, 206);
			this.checkBoxSession.Name = "checkBoxSession";
			this.checkBoxSession.Size = new System.Drawing.Size(256, 24);
			this.checkBoxSession.TabIndex = 2;
			this.checkBoxSession.Text = "Do not display this reminder again this session";
			this.checkBoxSession.CheckedChanged += new System.EventHandler(this.checkBoxSession_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(296, 48);
			this.label2.TabIndex = 3;
			this.label2.Text = "Reminder:  Editing security attributes at this level affects all commands.  To se" +
				"e the effect of applying changes at this level, you must look at each command in" +
				"dividually.";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Location = new System.Drawing.Point(118, 164);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(296, 40);
			this.label3.TabIndex = 5;
			this.label3.Text = "This is a convenient way to add additional user and group permissions to all comm" +
				"ands simultaneously.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 112);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(296, 40);
			this.label4.TabIndex = 6;
			this.label4.Text = "Note that you can only add permissions using this method.  You change and delete p" +
				"ermissions from the commands individually.";
			// 
			// dontshow
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(310, 236);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label4,
																		  this.label3,
																		  this.buttonOK,
																		  this.label2,
																		  this.label1,
																		  this.checkBoxSession});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dontshow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "pelleVio Trigger Manager";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs on each toggle, so ShowSession always mirrors the box's final state at close.
		/// </summary>
		private void checkBoxSession_CheckedChanged(object sender, System.EventArgs e)
		{
			if(checkBoxSession.Checked == true)
			{
				_bShowSession = false;
			}
			else
			{
				_bShowSession = true;
			}
		}

		public bool ShowSession
		{
			get
			{
				return _bShowSession;
			}
		}
	}
}
