using System;
using System.Drawing;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.BriefcasePlugin
{
	/// <summary>
	/// Briefcase settings: whether a sync removes files from the iPod's Briefcase folder that are no
	/// longer in the briefcase ("Briefcase"/"RemoveMissingFiles").
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkRemoveMissingFiles;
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
			this.label1 = new System.Windows.Forms.Label();
			this.chkRemoveMissingFiles = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(368, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Settings for backing up your Briefcase files and folders to your iPod.";
			// 
			// chkRemoveMissingFiles
			// 
			this.chkRemoveMissingFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRemoveMissingFiles.Location = new System.Drawing.Point(32, 56);
			this.chkRemoveMissingFiles.Name = "chkRemoveMissingFiles";
			this.chkRemoveMissingFiles.Size = new System.Drawing.Size(352, 32);
			this.chkRemoveMissingFiles.TabIndex = 1;
			this.chkRemoveMissingFiles.Text = "Remove files from the iPod\'s Briefcase folder that are no longer in the Briefcase";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 104);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(312, 104);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// Settings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(402, 144);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.chkRemoveMissingFiles);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Briefcase Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Stored as "True"/"False", which Briefcase's sync reads with bool.Parse.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			settingsDB.Set("Briefcase", "RemoveMissingFiles", chkRemoveMissingFiles.Checked.ToString());
			// btnOK has no DialogResult of its own, so it is set here for the caller of ShowDialog
			// to see OK.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void Settings_Load(object sender, System.EventArgs e)
		{
			try
			{
				// bool.Parse ignores case, so "True" and "false" both read. Any other stored text
				// throws and is logged, and the box stays unchecked.
				chkRemoveMissingFiles.Checked = bool.Parse(settingsDB.Get("Briefcase", "RemoveMissingFiles", "false"));
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("BriefcasePlugin.Settings.Settings_Load", ex.Message, true, true);
			}
		}
	}
}
