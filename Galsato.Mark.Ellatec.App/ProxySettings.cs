using System;
using System.Drawing;
using System.Windows.Forms;

using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.App
{
	/// <summary>
	/// Proxy server used for downloads: writes the "Proxy" settings that InternetLibrary.SetupProxy reads.
	/// </summary>
	public class ProxySettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkProxyUsed;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public ProxySettings()
		{
			// Controls are created only in InitializeComponent, so stored settings can be loaded
			// into them only after this call.
			InitializeComponent();

			SettingsDB settingsDB = new SettingsDB();
			// Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException
			// on other text; btnOK_Click stores Checked.ToString(), which is always one of those
			// two.
			chkProxyUsed.Checked = Convert.ToBoolean(settingsDB.Get("Proxy", "ProxyUsed", "false"));
			txtAddress.Text = settingsDB.Get("Proxy", "ProxyAddress", "");
			txtPort.Text = settingsDB.Get("Proxy", "ProxyPort", "0");
			txtUserName.Text = settingsDB.Get("Proxy", "ProxyUserName", "");
			txtPassword.Text = settingsDB.Get("Proxy", "ProxyPassword", "");
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.chkProxyUsed = new System.Windows.Forms.CheckBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblUserName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkProxyUsed
			// 
			this.chkProxyUsed.Location = new System.Drawing.Point(16, 12);
			this.chkProxyUsed.Name = "chkProxyUsed";
			this.chkProxyUsed.Size = new System.Drawing.Size(280, 24);
			this.chkProxyUsed.TabIndex = 0;
			this.chkProxyUsed.Text = "Use a proxy server";
			// 
			// lblAddress
			// 
			this.lblAddress.Location = new System.Drawing.Point(16, 48);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(80, 20);
			this.lblAddress.Text = "Address:";
			// 
			// txtAddress
			// 
			this.txtAddress.Location = new System.Drawing.Point(104, 46);
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.Size = new System.Drawing.Size(192, 20);
			this.txtAddress.TabIndex = 1;
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(16, 76);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(80, 20);
			this.lblPort.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(104, 74);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(64, 20);
			this.txtPort.TabIndex = 2;
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(16, 104);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(80, 20);
			this.lblUserName.Text = "User name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(104, 102);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(192, 20);
			this.txtUserName.TabIndex = 3;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(16, 132);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(80, 20);
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(104, 130);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(192, 20);
			this.txtPassword.TabIndex = 4;
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(128, 168);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(216, 168);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			// 
			// ProxySettings
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(312, 206);
			this.Controls.Add(this.chkProxyUsed);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxySettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Proxy Settings";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Enter also runs this, since btnOK is the AcceptButton; Cancel or Escape closes without
		/// writing anything.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			SettingsDB settingsDB = new SettingsDB();
			settingsDB.Set("Proxy", "ProxyUsed", chkProxyUsed.Checked.ToString());
			settingsDB.Set("Proxy", "ProxyAddress", txtAddress.Text.Trim());
			settingsDB.Set("Proxy", "ProxyPort", txtPort.Text.Trim());
			// User name and password are stored untrimmed, unlike address and port, so leading or
			// trailing spaces stay part of them.
			settingsDB.Set("Proxy", "ProxyUserName", txtUserName.Text);
			settingsDB.Set("Proxy", "ProxyPassword", txtPassword.Text);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
