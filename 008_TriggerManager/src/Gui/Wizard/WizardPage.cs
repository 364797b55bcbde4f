using System.Windows.Forms;

namespace Gui.Wizard {
	/// <summary>
	/// Handler signature for page events. e carries the event data.
	/// </summary>
	public delegate void PageEventHandler( object sender, PageEventArgs e );

}
