using System;
using System.Drawing;
using System.Windows.Forms;

using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.App
{
	/// <summary>
	/// Start-up reminder to turn off iTunes' automatic synchronization of the iPod. OK goes on,
	/// Cancel ends start-up; "don't show again" is saved as the DisplayiTunesSyncMsg setting.
	/// </summary>
	public class DisableiTunesSync : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.CheckBox chkDontShow;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public DisableiTunesSync()
		{
			InitializeComponent();
			// The text is set here, not in the designer, because it names the product twice.
			lblMessage.Text = "Before using " + Application.ProductName + ", turn off iTunes' automatic synchronization of your iPod " +
				"(in iTunes: iPod Preferences, \"Manually manage songs and playlists\") and enable disk use, " +
				"so that your iPod shows up as a disk that " + Application.ProductName + " can write to.";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.chkDontShow = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 16);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(368, 80);
			this.lblMessage.TabIndex = 0;
			// 
			// chkDontShow
			// 
			this.chkDontShow.Location = new System.Drawing.Point(16, 104);
			this.chkDontShow.Name = "chkDontShow";
			this.chkDontShow.Size = new System.Drawing.Size(368, 24);
			this.chkDontShow.TabIndex = 1;
			this.chkDontShow.Text = "Don't show this message again";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(216, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(304, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// DisableiTunesSync
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 174);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkDontShow);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DisableiTunesSync";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Disable iTunes Synchronization";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Cancel has no handler: its DialogResult closes the form and nothing is saved. OK always
		/// writes the setting, ticked or not.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			SettingsDB settingsDB = new SettingsDB();
			// The setting says whether to show the reminder, so it is the inverse of the box:
			// ticked stores "False".
			settingsDB.Set(Application.ProductName, "DisplayiTunesSyncMsg", (!chkDontShow.Checked).ToString());
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
