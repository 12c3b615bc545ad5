using System;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesTributePlugin
{
	/// <summary>
	/// Asks for the province and, optionally, the city whose theatres are listed; both are sent to
	/// the site and shown in the list.
	/// </summary>
	public class SearchParameters : System.Windows.Forms.Form
	{
		#region Declarations

		private System.Windows.Forms.Label lblProvince;
		private System.Windows.Forms.ComboBox cboProvince;
		private System.Windows.Forms.Label lblCity;
		private System.Windows.Forms.TextBox txtCity;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Initialization

		public SearchParameters()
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
			this.lblProvince = new System.Windows.Forms.Label();
			this.cboProvince = new System.Windows.Forms.ComboBox();
			this.lblCity = new System.Windows.Forms.Label();
			this.txtCity = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProvince
			// 
			this.lblProvince.Location = new System.Drawing.Point(16, 19);
			this.lblProvince.Name = "lblProvince";
			this.lblProvince.Size = new System.Drawing.Size(96, 16);
			this.lblProvince.TabIndex = 0;
			this.lblProvince.Text = "Province:";
			// 
			// cboProvince
			// 
			this.cboProvince.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboProvince.Items.AddRange(new object[] {
															 "Alberta",
															 "British Columbia",
															 "Manitoba",
															 "New Brunswick",
															 "Newfoundland",
															 "Northwest Territories",
															 "Nova Scotia",
															 "Nunavut",
															 "Ontario",
															 "Prince Edward Island",
															 "Quebec",
															 "Saskatchewan",
															 "Yukon"});
			this.cboProvince.Location = new System.Drawing.Point(112, 16);
			this.cboProvince.Name = "cboProvince";
			this.cboProvince.Size = new System.Drawing.Size(192, 20);
			this.cboProvince.TabIndex = 1;
			// 
			// lblCity
			// 
			this.lblCity.Location = new System.Drawing.Point(16, 51);
			this.lblCity.Name = "lblCity";
			this.lblCity.Size = new System.Drawing.Size(96, 16);
			this.lblCity.TabIndex = 2;
			this.lblCity.Text = "City (optional):";
			// 
			// txtCity
			// 
			this.txtCity.Location = new System.Drawing.Point(112, 48);
			this.txtCity.Name = "txtCity";
			this.txtCity.Size = new System.Drawing.Size(192, 20);
			this.txtCity.TabIndex = 3;
			this.txtCity.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(152, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 88);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// SearchParameters
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 126);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtCity);
			this.Controls.Add(this.lblCity);
			this.Controls.Add(this.cboProvince);
			this.Controls.Add(this.lblProvince);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchParameters";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find Theatres";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Province chosen, e.g. "Ontario"
		/// </summary>
		public string Province
		{
			// The list is DropDownList, so this is one of the listed provinces, or "" until one is
			// picked.
			get { return cboProvince.Text; }
		}

		/// <summary>
		/// City typed, or "" for the whole province
		/// </summary>
		public string City
		{
			// Trimmed so a city of only spaces counts as blank, meaning the whole province.
			get { return txtCity.Text.Trim(); }
		}

		#endregion
	}
}
