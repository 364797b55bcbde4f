using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard {
	/// <summary>
	/// The band at the top of a wizard page: a bold title, a description below it and an image on
	/// the right.
	/// </summary>
	public class Header : UserControl {
		private Label title = new Label();
		private Label description = new Label();
		private PictureBox picture = new PictureBox();

		public Header() {
			title.Font = new Font( Font, FontStyle.Bold );
			title.SetBounds( 8, 8, 480, 18 );
			description.SetBounds( 24, 28, 464, 30 );
			picture.Dock = DockStyle.Right;
			picture.Width = 64;
			Controls.AddRange( new Control[] { title, description, picture } );
		}

		public string Title {
			get { return title.Text; }
			set { title.Text = value; }
		}

		public string Description {
			get { return description.Text; }
			set { description.Text = value; }
		}

		public Image Image {
			get { return picture.Image; }
			set { picture.Image = value; }
		}
	}
}
