using System;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesYahooPlugin
{
	/// <summary>
	/// Asks for the ZIP code whose theaters are listed and a description of it for the list.
	/// </summary>
	public class SearchParameters : System.Windows.Forms.Form
	{
		#region Declarations

		private System.Windows.Forms.Label lblZipCode;
		private System.Windows.Forms.TextBox txtZipCode;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;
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
			this.lblZipCode = new System.Windows.Forms.Label();
			this.txtZipCode = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblZipCode
			// 
			this.lblZipCode.Location = new System.Drawing.Point(16, 19);
			this.lblZipCode.Name = "lblZipCode";
			this.lblZipCode.Size = new System.Drawing.Size(96, 16);
			this.lblZipCode.TabIndex = 0;
			this.lblZipCode.Text = "ZIP code:";
			// 
			// txtZipCode
			// 
			this.txtZipCode.Location = new System.Drawing.Point(112, 16);
			this.txtZipCode.Name = "txtZipCode";
			this.txtZipCode.Size = new System.Drawing.Size(96, 20);
			this.txtZipCode.TabIndex = 1;
			this.txtZipCode.Text = "";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 51);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(96, 16);
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Text = "Description:";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(112, 48);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(192, 20);
			this.txtDescription.TabIndex = 3;
			this.txtDescription.Text = "";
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
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.txtZipCode);
			this.Controls.Add(this.lblZipCode);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchParameters";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find Theaters";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties

		/// <summary>
		/// ZIP code the theaters are searched around
		/// </summary>
		public string ZipCode
		{
			// Trimmed text, which is empty when the box is blank. OK does not check the value.
			get { return txtZipCode.Text.Trim(); }
		}

		/// <summary>
		/// The user's own name for the ZIP code, shown in the list
		/// </summary>
		public string Description
		{
			// Trimmed like ZipCode and may be empty; it is only a label for the list.
			get { return txtDescription.Text.Trim(); }
		}

		#endregion
	}
}
