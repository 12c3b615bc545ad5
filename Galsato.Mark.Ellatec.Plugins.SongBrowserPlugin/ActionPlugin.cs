/*
 * A fixed dialog form, 294 by 268 client pixels, centered on its parent, kept off the taskbar and
 * without minimize or maximize buttons.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.SongBrowserPlugin
{
	public class ActionPlugin : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public ActionPlugin()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(294, 268);
			this.FormBorderStyle =
				System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActionPlugin";
			this.ShowInTaskbar = false;
			this.StartPosition =
				System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Action Plugin";
		}
	}
}
