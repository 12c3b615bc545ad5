using System;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesScootPlugin
{
	/// <summary>
	/// Asks for the UK location whose cinemas are listed: the name shown in the list and in the
	/// notes, and Scoot's area code, which the cinema list and the showtimes pages are asked for.
	/// </summary>
	public class SearchParameters : System.Windows.Forms.Form
	{
		#region Declarations

		private System.Windows.Forms.Label lblLocationName;
		private System.Windows.Forms.TextBox txtLocationName;
		private System.Windows.Forms.Label lblLocationCode;
		private System.Windows.Forms.TextBox txtLocationCode;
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
			this.lblLocationName = new System.Windows.Forms.Label();
			this.txtLocationName = new System.Windows.Forms.TextBox();
			this.lblLocationCode = new System.Windows.Forms.Label();
			this.txtLocationCode = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblLocationName
			// 
			this.lblLocationName.Location = new System.Drawing.Point(16, 19);
			this.lblLocationName.Name = "lblLocationName";
			this.lblLocationName.Size = new System.Drawing.Size(96, 16);
			this.lblLocationName.TabIndex = 0;
			this.lblLocationName.Text = "Location:";
			// 
			// txtLocationName
			// 
			this.txtLocationName.Location = new System.Drawing.Point(112, 16);
			this.txtLocationName.Name = "txtLocationName";
			this.txtLocationName.Size = new System.Drawing.Size(192, 20);
			this.txtLocationName.TabIndex = 1;
			this.txtLocationName.Text = "";
			// 
			// lblLocationCode
			// 
			this.lblLocationCode.Location = new System.Drawing.Point(16, 51);
			this.lblLocationCode.Name = "lblLocationCode";
			this.lblLocationCode.Size = new System.Drawing.Size(96, 16);
			this.lblLocationCode.TabIndex = 2;
			this.lblLocationCode.Text = "Scoot area code:";
			// 
			// txtLocationCode
			// 
			this.txtLocationCode.Location = new System.Drawing.Point(112, 48);
			this.txtLocationCode.Name = "txtLocationCode";
			this.txtLocationCode.Size = new System.Drawing.Size(96, 20);
			this.txtLocationCode.TabIndex = 3;
			this.txtLocationCode.Text = "";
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
			this.Controls.Add(this.txtLocationCode);
			this.Controls.Add(this.lblLocationCode);
			this.Controls.Add(this.txtLocationName);
			this.Controls.Add(this.lblLocationName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchParameters";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find Cinemas";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Name of the location, as shown in the Location column and in the notes
		/// </summary>
		public string LocationName
		{
			get { return txtLocationName.Text.Trim(); }
		}

		/// <summary>
		/// Scoot's code for the location
		/// </summary>
		public string LocationCode
		{
			get { return txtLocationCode.Text.Trim(); }
		}

		#endregion
	}
}
