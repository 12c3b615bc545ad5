using System;
using System.Drawing;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.RSSNewsPlugin
{
	/// <summary>
	/// RSS News settings: how many days news stays on the iPod ("RSS News"/"RetentionDays", read by
	/// RemoveOldNews).
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblRetentionDays;
		private System.Windows.Forms.NumericUpDown nudRetentionDays;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private SettingsDB settingsDB = new SettingsDB();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Settings()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblRetentionDays = new System.Windows.Forms.Label();
			this.nudRetentionDays = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudRetentionDays)).BeginInit();
			this.SuspendLayout();
			// 
			// lblRetentionDays
			// 
			this.lblRetentionDays.Location = new System.Drawing.Point(16, 19);
			this.lblRetentionDays.Name = "lblRetentionDays";
			this.lblRetentionDays.Size = new System.Drawing.Size(200, 16);
			this.lblRetentionDays.Text = "Keep news on the iPod for (days):";
			// 
			// nudRetentionDays
			// 
			this.nudRetentionDays.Location = new System.Drawing.Point(224, 16);
			this.nudRetentionDays.Maximum = new decimal(new int[] {365, 0, 0, 0});
			this.nudRetentionDays.Name = "nudRetentionDays";
			this.nudRetentionDays.Size = new System.Drawing.Size(56, 20);
			this.nudRetentionDays.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(128, 56);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(208, 56);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// Settings
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(296, 96);
			this.Controls.Add(this.lblRetentionDays);
			this.Controls.Add(this.nudRetentionDays);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RSS News Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			((System.ComponentModel.ISupportInitialize)(this.nudRetentionDays)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The default of 5 days matches RemoveOldNews.
		/// </summary>
		private void Settings_Load(object sender, System.EventArgs e)
		{
			try
			{
				// A stored value that is not a number, or lies outside the control's 0 to 365
				// range, throws here. The error is logged and the control keeps its designer
				// value.
				nudRetentionDays.Value = Convert.ToInt32(settingsDB.Get("RSS News", "RetentionDays", "5"));
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("RSSNewsPlugin.Settings.Settings_Load", ex.Message, true, true);
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The control shows no decimals, so the cast only drops a fraction that cannot be
			// entered. The value is stored as whole-number text, which Convert.ToInt32 reads back.
			settingsDB.Set("RSS News", "RetentionDays", ((int)nudRetentionDays.Value).ToString());

			// btnOK has no DialogResult of its own, so it is set here before closing so that
			// ShowDialog returns OK.
			this.DialogResult = DialogResult.OK;

			Close();
		}
	}
}
