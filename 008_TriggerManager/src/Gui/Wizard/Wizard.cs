using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard {
	/// <summary>
	/// Shows its Pages one at a time above Back, Next and Cancel buttons. Next and Back raise the
	/// current page's close event, then show the page the event names and, going forward, raise
	/// that page's ShowFromNext. Next on a finish page closes the owning form with
	/// DialogResult.OK, Cancel closes it with DialogResult.Cancel.
	/// </summary>
	public class Wizard : UserControl {
		public List<WizardPage> Pages = new List<WizardPage>();

		private WizardPage page;
		private Panel buttons = new Panel();
		private Button back = new Button();
		private Button next = new Button();
		private Button cancel = new Button();

		public Wizard() {
			back.Text = "< Back";
			back.Location = new Point( 264, 12 );
			back.Click += new System.EventHandler( back_Click );
			next.Location = new Point( 344, 12 );
			next.Click += new System.EventHandler( next_Click );
			cancel.Text = "Cancel";
			cancel.Location = new Point( 440, 12 );
			cancel.Click += new System.EventHandler( cancel_Click );
			buttons.Height = 48;
			buttons.Dock = DockStyle.Bottom;
			buttons.Controls.AddRange( new Control[] { back, next, cancel } );
			Controls.Add( buttons );
		}

		public WizardPage Page {
			get { return page; }
		}

		public bool NextEnabled {
			get { return next.Enabled; }
			set { next.Enabled = value; }
		}

		protected override void OnControlAdded( ControlEventArgs e ) {
			base.OnControlAdded( e );
			// The buttons dock first, so that a page filling the wizard stays above them.
			buttons.SendToBack();
		}

		protected override void OnLoad( System.EventArgs e ) {
			base.OnLoad( e );
			if( Pages.Count > 0 )
				ShowPage( Pages[0] );
		}

		internal void ShowPage( WizardPage newPage ) {
			foreach( WizardPage p in Pages )
				p.Visible = ( p == newPage );
			page = newPage;
			back.Enabled = Pages.IndexOf( page ) > 0;
			next.Text = page.IsFinishPage ? "Finish" : "Next >";
		}

		private void next_Click( object sender, System.EventArgs e ) {
			if( page.IsFinishPage ) {
				ParentForm.DialogResult = DialogResult.OK;
				ParentForm.Close();
				return;
			}
			int index = Pages.IndexOf( page );
			PageEventArgs args = new PageEventArgs( index + 1 < Pages.Count ? Pages[index + 1] : page );
			page.OnCloseFromNext( args );
			ShowPage( args.Page );
			args.Page.OnShowFromNext();
		}

		private void back_Click( object sender, System.EventArgs e ) {
			PageEventArgs args = new PageEventArgs( Pages[Pages.IndexOf( page ) - 1] );
			page.OnCloseFromBack( args );
			ShowPage( args.Page );
		}

		private void cancel_Click( object sender, System.EventArgs e ) {
			ParentForm.DialogResult = DialogResult.Cancel;
			ParentForm.Close();
		}
	}
}
