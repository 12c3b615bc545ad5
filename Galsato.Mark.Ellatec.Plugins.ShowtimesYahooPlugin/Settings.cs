using System;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesYahooPlugin
{
	/// <summary>
	/// How the showtimes notes are organised on the iPod: by theater, by movie or both, and for how many days.
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		#region Declarations

		private System.Windows.Forms.GroupBox grpOrganization;
		private System.Windows.Forms.RadioButton radBoth;
		private System.Windows.Forms.RadioButton radTheater;
		private System.Windows.Forms.RadioButton radMovie;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.NumericUpDown nudDays;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private SettingsDB settingsDB = new SettingsDB();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Initialization

		public Settings()
		{
			// This call is required by the Windows.Forms Designer.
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

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.grpOrganization = new System.Windows.Forms.GroupBox();
			this.radBoth = new System.Windows.Forms.RadioButton();
			this.radTheater = new System.Windows.Forms.RadioButton();
			this.radMovie = new System.Windows.Forms.RadioButton();
			this.lblDays = new System.Windows.Forms.Label();
			this.nudDays = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpOrganization.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudDays)).BeginInit();
			this.SuspendLayout();
			// 
			// grpOrganization
			// 
			this.grpOrganization.Controls.Add(this.radBoth);
			this.grpOrganization.Controls.Add(this.radTheater);
			this.grpOrganization.Controls.Add(this.radMovie);
			this.grpOrganization.Location = new System.Drawing.Point(16, 16);
			this.grpOrganization.Name = "grpOrganization";
			this.grpOrganization.Size = new System.Drawing.Size(288, 112);
			this.grpOrganization.TabIndex = 0;
			this.grpOrganization.TabStop = false;
			this.grpOrganization.Text = "Organize notes";
			// 
			// radBoth
			// 
			this.radBoth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radBoth.Location = new System.Drawing.Point(16, 24);
			this.radBoth.Name = "radBoth";
			this.radBoth.Size = new System.Drawing.Size(256, 24);
			this.radBoth.TabIndex = 0;
			this.radBoth.Text = "By theater and by movie";
			// 
			// radTheater
			// 
			this.radTheater.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radTheater.Location = new System.Drawing.Point(16, 52);
			this.radTheater.Name = "radTheater";
			this.radTheater.Size = new System.Drawing.Size(256, 24);
			this.radTheater.TabIndex = 1;
			this.radTheater.Text = "By theater";
			// 
			// radMovie
			// 
			this.radMovie.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radMovie.Location = new System.Drawing.Point(16, 80);
			this.radMovie.Name = "radMovie";
			this.radMovie.Size = new System.Drawing.Size(256, 24);
			this.radMovie.TabIndex = 2;
			this.radMovie.Text = "By movie";
			// 
			// lblDays
			// 
			this.lblDays.Location = new System.Drawing.Point(16, 146);
			this.lblDays.Name = "lblDays";
			this.lblDays.Size = new System.Drawing.Size(120, 16);
			this.lblDays.TabIndex = 1;
			this.lblDays.Text = "Days of showtimes:";
			// 
			// nudDays
			// 
			this.nudDays.Location = new System.Drawing.Point(136, 144);
			this.nudDays.Maximum = new System.Decimal(new int[] {14, 0, 0, 0});
			this.nudDays.Minimum = new System.Decimal(new int[] {1, 0, 0, 0});
			this.nudDays.Name = "nudDays";
			this.nudDays.Size = new System.Drawing.Size(48, 20);
			this.nudDays.TabIndex = 2;
			this.nudDays.Value = new System.Decimal(new int[] {7, 0, 0, 0});
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(152, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// Settings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 222);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.nudDays);
			this.Controls.Add(this.lblDays);
			this.Controls.Add(this.grpOrganization);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Showtimes (USA) Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			this.grpOrganization.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudDays)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region UI Events

		/// <summary>
		/// Shows the stored organisation, B (both) unless one was saved, and the days, 7 unless saved,
		/// as the sync reads them.
		/// </summary>
		private void Settings_Load(object sender, System.EventArgs e)
		{
			string strOrg = settingsDB.Get("Movies - Yahoo", "Orgnization", "B").ToUpper();
			radTheater.Checked = (strOrg == "T");
			radMovie.Checked = (strOrg == "M");
			// Any stored value other than T or M checks Both, so exactly one button ends up
			// checked.
			radBoth.Checked = !(radTheater.Checked || radMovie.Checked);
			// Days must be stored as a whole number from 1 to 14; NumericUpDown throws for a Value
			// outside its Minimum and Maximum.
			nudDays.Value = Convert.ToInt32(settingsDB.Get("Movies - Yahoo", "Days", "7"));
		}

		/// <summary>
		/// Saves B, T or M under the key the sync reads ("Orgnization"), and the number of days.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string strOrg = "B";
			if(radTheater.Checked) strOrg = "T";
			if(radMovie.Checked) strOrg = "M";
			settingsDB.Set("Movies - Yahoo", "Orgnization", strOrg);
			// With no decimal places the value is saved as plain digits, such as "7", which
			// Convert.ToInt32 reads back here and in the sync.
			settingsDB.Set("Movies - Yahoo", "Days", nudDays.Value.ToString());

			this.DialogResult = DialogResult.OK;
			Close();
		}

		#endregion
	}
}
