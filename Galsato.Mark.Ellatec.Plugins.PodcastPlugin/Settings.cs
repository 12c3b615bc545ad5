using System;
using System.Drawing;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.PodcastPlugin
{
	/// <summary>
	/// Podcast settings: the iTunes playlist, how long episodes are kept, bookmarkable files, whether
	/// iTunes is used, and the folder episodes are downloaded to (section "Podcast").
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPlaylistName;
		private System.Windows.Forms.TextBox txtPlaylistName;
		private System.Windows.Forms.Label lblRetentionDays;
		private System.Windows.Forms.NumericUpDown numRetentionDays;
		private System.Windows.Forms.CheckBox chkMakeBookmarkable;
		private System.Windows.Forms.CheckBox chkUseiTunes;
		private System.Windows.Forms.Label lblPodcastDirectory;
		private System.Windows.Forms.TextBox txtPodcastDirectory;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;

		private SettingsDB settingsDB = new SettingsDB();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Settings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPlaylistName = new System.Windows.Forms.Label();
			this.txtPlaylistName = new System.Windows.Forms.TextBox();
			this.lblRetentionDays = new System.Windows.Forms.Label();
			this.numRetentionDays = new System.Windows.Forms.NumericUpDown();
			this.chkMakeBookmarkable = new System.Windows.Forms.CheckBox();
			this.chkUseiTunes = new System.Windows.Forms.CheckBox();
			this.lblPodcastDirectory = new System.Windows.Forms.Label();
			this.txtPodcastDirectory = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numRetentionDays)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPlaylistName
			// 
			this.lblPlaylistName.Location = new System.Drawing.Point(16, 16);
			this.lblPlaylistName.Name = "lblPlaylistName";
			this.lblPlaylistName.Size = new System.Drawing.Size(120, 20);
			this.lblPlaylistName.TabIndex = 0;
			this.lblPlaylistName.Text = "iTunes playlist:";
			// 
			// txtPlaylistName
			// 
			this.txtPlaylistName.Location = new System.Drawing.Point(136, 16);
			this.txtPlaylistName.Name = "txtPlaylistName";
			this.txtPlaylistName.Size = new System.Drawing.Size(248, 20);
			this.txtPlaylistName.TabIndex = 1;
			// 
			// lblRetentionDays
			// 
			this.lblRetentionDays.Location = new System.Drawing.Point(16, 48);
			this.lblRetentionDays.Name = "lblRetentionDays";
			this.lblRetentionDays.Size = new System.Drawing.Size(120, 20);
			this.lblRetentionDays.TabIndex = 2;
			this.lblRetentionDays.Text = "Keep episodes (days):";
			// 
			// numRetentionDays
			// 
			this.numRetentionDays.Location = new System.Drawing.Point(136, 48);
			this.numRetentionDays.Maximum = new decimal(new int[] {365, 0, 0, 0});
			this.numRetentionDays.Name = "numRetentionDays";
			this.numRetentionDays.Size = new System.Drawing.Size(64, 20);
			this.numRetentionDays.TabIndex = 3;
			// 
			// chkMakeBookmarkable
			// 
			this.chkMakeBookmarkable.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkMakeBookmarkable.Location = new System.Drawing.Point(16, 80);
			this.chkMakeBookmarkable.Name = "chkMakeBookmarkable";
			this.chkMakeBookmarkable.Size = new System.Drawing.Size(368, 24);
			this.chkMakeBookmarkable.TabIndex = 4;
			this.chkMakeBookmarkable.Text = "Make episodes bookmarkable (convert to AAC audio book)";
			// 
			// chkUseiTunes
			// 
			this.chkUseiTunes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseiTunes.Location = new System.Drawing.Point(16, 112);
			this.chkUseiTunes.Name = "chkUseiTunes";
			this.chkUseiTunes.Size = new System.Drawing.Size(368, 24);
			this.chkUseiTunes.TabIndex = 5;
			this.chkUseiTunes.Text = "Add episodes to iTunes and write notes to the iPod";
			// 
			// lblPodcastDirectory
			// 
			this.lblPodcastDirectory.Location = new System.Drawing.Point(16, 144);
			this.lblPodcastDirectory.Name = "lblPodcastDirectory";
			this.lblPodcastDirectory.Size = new System.Drawing.Size(120, 20);
			this.lblPodcastDirectory.TabIndex = 6;
			this.lblPodcastDirectory.Text = "Download folder:";
			// 
			// txtPodcastDirectory
			// 
			this.txtPodcastDirectory.Location = new System.Drawing.Point(136, 144);
			this.txtPodcastDirectory.Name = "txtPodcastDirectory";
			this.txtPodcastDirectory.Size = new System.Drawing.Size(248, 20);
			this.txtPodcastDirectory.TabIndex = 7;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(312, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// Settings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(402, 224);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtPodcastDirectory);
			this.Controls.Add(this.lblPodcastDirectory);
			this.Controls.Add(this.chkUseiTunes);
			this.Controls.Add(this.chkMakeBookmarkable);
			this.Controls.Add(this.numRetentionDays);
			this.Controls.Add(this.lblRetentionDays);
			this.Controls.Add(this.txtPlaylistName);
			this.Controls.Add(this.lblPlaylistName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Podcast Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			((System.ComponentModel.ISupportInitialize)(this.numRetentionDays)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The defaults are those Podcast.Sync uses when a key has never been saved.
		/// </summary>
		private void Settings_Load(object sender, System.EventArgs e)
		{
			// One try covers every field, so the first failing read stops the rest from loading.
			// The error is logged and the dialog still opens.
			try
			{
				txtPlaylistName.Text = settingsDB.Get("Podcast", "PlaylistName", "Podcasts");
				// Value must lie between 0 and 365, the control's default Minimum and the designer
				// Maximum. A stored value outside that range, or one that is not a whole number,
				// throws here, and the controls below keep their designer defaults.
				numRetentionDays.Value = Convert.ToInt32(settingsDB.Get("Podcast", "RetentionDays", "3"));
				chkMakeBookmarkable.Checked = Convert.ToBoolean(settingsDB.Get("Podcast", "MakeBookmarkable", "False"));
				chkUseiTunes.Checked = Convert.ToBoolean(settingsDB.Get("Podcast", "UseiTunes", "True"));
				txtPodcastDirectory.Text = settingsDB.Get("Podcast", "PodcastDirectory", Application.UserAppDataPath + @"\Podcasts\");
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("PodcastPlugin.Settings.Settings_Load", ex.Message, true, true);
			}
		}

		/// <summary>
		/// Checked.ToString() stores "True"/"False", which Convert.ToBoolean reads back.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			settingsDB.Set("Podcast", "PlaylistName", txtPlaylistName.Text);
			// The cast stores a whole number such as "3", which Convert.ToInt32 in Settings_Load
			// can parse back.
			settingsDB.Set("Podcast", "RetentionDays", ((int)numRetentionDays.Value).ToString());
			settingsDB.Set("Podcast", "MakeBookmarkable", chkMakeBookmarkable.Checked.ToString());
			settingsDB.Set("Podcast", "UseiTunes", chkUseiTunes.Checked.ToString());
			settingsDB.Set("Podcast", "PodcastDirectory", txtPodcastDirectory.Text);

			// btnOK has no DialogResult of its own in the designer, so this line is what makes the
			// caller's ShowDialog return OK.
			this.DialogResult = DialogResult.OK;

			Close();
		}
	}
}
