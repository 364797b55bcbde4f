using System.Windows.Forms;

namespace Gui.Wizard {
	/// <summary>
	/// Handler signature for page events. e carries the event data.
	/// </summary>
	public delegate void PageEventHandler( object sender, PageEventArgs e );

	/// <summary>
	/// Page starts as the page the wizard would go to; a handler may set another.
	/// </summary>
	public class PageEventArgs : System.EventArgs {
		public PageEventArgs( WizardPage page ) {
			Page = page;
		}

		public WizardPage Page;
	}

	/// <summary>
	/// One page of a Wizard. On a finish page the wizard's Next button reads Finish.
	/// </summary>
	public class WizardPage : Panel {
		private bool isFinishPage;

		public bool IsFinishPage {
			get { return isFinishPage; }
			set {
				isFinishPage = value;
				Wizard wizard = Parent as Wizard;
				if( wizard != null && wizard.Page == this )
					wizard.ShowPage( this );
			}
		}

		public event PageEventHandler CloseFromNext;
		public event PageEventHandler CloseFromBack;
		public event System.EventHandler ShowFromNext;

		internal void OnCloseFromNext( PageEventArgs e ) {
			if( CloseFromNext != null ) CloseFromNext( this, e );
		}

		internal void OnCloseFromBack( PageEventArgs e ) {
			if( CloseFromBack != null ) CloseFromBack( this, e );
		}

		internal void OnShowFromNext() {
			if( ShowFromNext != null ) ShowFromNext( this, System.EventArgs.Empty );
		}
	}
}
