/*
 * Asks whether a change should apply to this production only or to its sub-productions as well,
 * and reports the answer through Recursive. The OK button is both the only button and the
 * CancelButton, so it closes the dialog. Its click handler copies the radio choice into
 * _bRecursive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TriggerManager
{
	/// <summary>
	/// Summary description for apply.
	/// </summary>
	public class apply : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.RadioButton radioThis;
		/// <summary>
		/// Stays false until OK's click handler copies radioAll.Checked into it.
		/// </summary>
		private bool _bRecursive;
		private System.Windows.Forms.RadioButton radioAll;

		private System.ComponentModel.Container components = null;

		public apply()
		{
			InitializeComponent();
			_bRecursive = false;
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
			this.radioThis = new System.Windows.Forms.RadioButton();
			this.radioAll = new System.Windows.Forms.RadioButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Apply these permissions to:";
			// 
			// radioThis
			// 
			this.radioThis.Checked = true;
			this.radioThis.Location = new System.Drawing.Point(40, 32);
			this.radioThis.Name = "radioThis";
			this.radioThis.Size = new System.Drawing.Size(128, 24);
			this.radioThis.TabIndex = 1;
			this.radioThis.TabStop = true;
			this.radioThis.Text = "This production only";
			// 
			// radioAll
			// 
			this.radioAll.Location = new System.Drawing.Point(40, 56);
			this.radioAll.Name = "radioAll";
			this.radioAll.Size = new System.Drawing.Size(256, 24);
			this.radioAll.TabIndex = 2;
			this.radioAll.Text = "This production and all of its sub-productions";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Location = new System.Drawing.Point(123, 96);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// apply
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(320, 142);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonOK,
																		  this.radioAll,
																		  this.radioThis,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "apply";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "pelleVio Trigger Manager";
			this.ResumeLayout(false);

		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// radioThis starts checked, so this is false unless the user chose radioAll.
			_bRecursive = radioAll.Checked;
		}

		public bool Recursive
		{
			get
			{
				return _bRecursive;
			}
		}
	}
}
