using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.WeatherChannelPlugin
{
	/// <summary>
	/// Adds or edits a weather location: its location code, forecast days, temperature scale and
	/// description (the title of the location's note).
	/// </summary>
	public class Edit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCode;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.NumericUpDown nudDays;
		private System.Windows.Forms.Label lblScale;
		private System.Windows.Forms.ComboBox cboScale;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Edit()
		{
			InitializeComponent();
			// Start on Imperial so TemperatureScale never returns empty text before a value is
			// set.
			cboScale.SelectedIndex = 0;
		}

		#region Properties
		/// <summary>
		/// The location code used in the forecast URL, e.g. a zip code.
		/// </summary>
		public string Code
		{
			// Trimmed so surrounding spaces are not kept in the code.
			get { return txtCode.Text.Trim(); }
			set { txtCode.Text = value; }
		}

		/// <summary>
		/// Number of forecast days.
		/// </summary>
		public int Days
		{
			get { return (int)nudDays.Value; }
			// NumericUpDown throws when Value falls outside Minimum..Maximum, so clamp first; with
			// the designer's range of 0 to 10, 14 becomes 10.
			set { nudDays.Value = Math.Max(nudDays.Minimum, Math.Min(nudDays.Maximum, value)); }
		}

		/// <summary>
		/// "Metric" or "Imperial".
		/// </summary>
		public string TemperatureScale
		{
			get { return cboScale.Text; }
			// The index follows the item order Imperial, Metric. The match ignores case, any other
			// text selects Imperial, and null throws.
			set { cboScale.SelectedIndex = (value.ToUpper() == "METRIC") ? 1 : 0; }
		}

		/// <summary>
		/// The location's description, the title of its note.
		/// </summary>
		public string Description
		{
			get { return txtDescription.Text.Trim(); }
			set { txtDescription.Text = value; }
		}
		#endregion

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
			this.lblCode = new System.Windows.Forms.Label();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.lblDays = new System.Windows.Forms.Label();
			this.nudDays = new System.Windows.Forms.NumericUpDown();
			this.lblScale = new System.Windows.Forms.Label();
			this.cboScale = new System.Windows.Forms.ComboBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudDays)).BeginInit();
			this.SuspendLayout();
			// 
			// lblCode
			// 
			this.lblCode.Location = new System.Drawing.Point(16, 19);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new System.Drawing.Size(96, 16);
			this.lblCode.Text = "Location code:";
			// 
			// txtCode
			// 
			this.txtCode.Location = new System.Drawing.Point(120, 16);
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new System.Drawing.Size(120, 20);
			this.txtCode.TabIndex = 0;
			// 
			// lblDays
			// 
			this.lblDays.Location = new System.Drawing.Point(16, 51);
			this.lblDays.Name = "lblDays";
			this.lblDays.Size = new System.Drawing.Size(96, 16);
			this.lblDays.Text = "Forecast days:";
			// 
			// nudDays
			// 
			this.nudDays.Location = new System.Drawing.Point(120, 48);
			this.nudDays.Maximum = new decimal(new int[] {10, 0, 0, 0});
			this.nudDays.Name = "nudDays";
			this.nudDays.Size = new System.Drawing.Size(56, 20);
			this.nudDays.TabIndex = 1;
			this.nudDays.Value = new decimal(new int[] {5, 0, 0, 0});
			// 
			// lblScale
			// 
			this.lblScale.Location = new System.Drawing.Point(16, 83);
			this.lblScale.Name = "lblScale";
			this.lblScale.Size = new System.Drawing.Size(96, 16);
			this.lblScale.Text = "Scale:";
			// 
			// cboScale
			// 
			this.cboScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboScale.Items.AddRange(new object[] {"Imperial", "Metric"});
			this.cboScale.Location = new System.Drawing.Point(120, 80);
			this.cboScale.Name = "cboScale";
			this.cboScale.Size = new System.Drawing.Size(120, 21);
			this.cboScale.TabIndex = 2;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 115);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(96, 16);
			this.lblDescription.Text = "Description:";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(120, 112);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(216, 20);
			this.txtDescription.TabIndex = 3;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(184, 152);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(264, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// Edit
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 190);
			this.Controls.Add(this.lblCode);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.lblDays);
			this.Controls.Add(this.nudDays);
			this.Controls.Add(this.lblScale);
			this.Controls.Add(this.cboScale);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Edit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Weather Location";
			((System.ComponentModel.ISupportInitialize)(this.nudDays)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
