using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.BriefcasePlugin
{
	/// <summary>
	/// Edits one Briefcase entry: its description, path, whether subfolders are included, and the
	/// destination folder on the iPod, kept in the form "iPod\Folder\Sub" where the first part
	/// stands for the iPod's drive.
	/// </summary>
	public class Edit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label lblPath;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.Button btnBrowsePath;
		private System.Windows.Forms.CheckBox chkIncludeSubFolders;
		private System.Windows.Forms.Label lblDestinationFolder;
		private System.Windows.Forms.TextBox txtDestinationFolder;
		private System.Windows.Forms.Button btnBrowseDestination;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.OpenFileDialog ofdPath;
		private System.Windows.Forms.FolderBrowserDialog fbdFolder;

		private bool isFile;
		private string ipodDrive;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Edit()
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

		#region Properties

		public string Description
		{
			get { return txtDescription.Text; }
			set { txtDescription.Text = value; }
		}

		public string Path
		{
			get { return txtPath.Text; }
			set { txtPath.Text = value; }
		}

		public bool IncludeSubFolders
		{
			get { return chkIncludeSubFolders.Checked; }
			set { chkIncludeSubFolders.Checked = value; }
		}

		/// <summary>
		/// A file entry browses for a file and has no subfolders to include.
		/// </summary>
		public bool IsFile
		{
			get { return isFile; }
			// Disabling the box leaves its Checked value as it was, so IncludeSubFolders can still
			// read true for a file entry.
			set { isFile = value; chkIncludeSubFolders.Enabled = ! value; }
		}

		/// <summary>
		/// The iPod's root with its trailing separator; null or empty when no iPod is mounted.
		/// </summary>
		public string iPodDrive
		{
			get { return ipodDrive; }
			// btnBrowseDestination_Click uses ipodDrive without a null check. Its button is
			// therefore enabled only while a drive is set.
			set { ipodDrive = value; btnBrowseDestination.Enabled = (value != null && value.Length > 0); }
		}

		public string DestinationFolder
		{
			get { return txtDestinationFolder.Text; }
			set { txtDestinationFolder.Text = value; }
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblPath = new System.Windows.Forms.Label();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.btnBrowsePath = new System.Windows.Forms.Button();
			this.chkIncludeSubFolders = new System.Windows.Forms.CheckBox();
			this.lblDestinationFolder = new System.Windows.Forms.Label();
			this.txtDestinationFolder = new System.Windows.Forms.TextBox();
			this.btnBrowseDestination = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.ofdPath = new System.Windows.Forms.OpenFileDialog();
			this.fbdFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 16);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(120, 16);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "Description:";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(16, 32);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(368, 20);
			this.txtDescription.TabIndex = 1;
			// 
			// lblPath
			// 
			this.lblPath.Location = new System.Drawing.Point(16, 64);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(120, 16);
			this.lblPath.TabIndex = 2;
			this.lblPath.Text = "Path:";
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(16, 80);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(288, 20);
			this.txtPath.TabIndex = 3;
			// 
			// btnBrowsePath
			// 
			this.btnBrowsePath.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowsePath.Location = new System.Drawing.Point(312, 79);
			this.btnBrowsePath.Name = "btnBrowsePath";
			this.btnBrowsePath.Size = new System.Drawing.Size(72, 23);
			this.btnBrowsePath.TabIndex = 4;
			this.btnBrowsePath.Text = "Browse...";
			this.btnBrowsePath.Click += new System.EventHandler(this.btnBrowsePath_Click);
			// 
			// chkIncludeSubFolders
			// 
			this.chkIncludeSubFolders.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkIncludeSubFolders.Location = new System.Drawing.Point(16, 108);
			this.chkIncludeSubFolders.Name = "chkIncludeSubFolders";
			this.chkIncludeSubFolders.Size = new System.Drawing.Size(200, 24);
			this.chkIncludeSubFolders.TabIndex = 5;
			this.chkIncludeSubFolders.Text = "Include subfolders";
			// 
			// lblDestinationFolder
			// 
			this.lblDestinationFolder.Location = new System.Drawing.Point(16, 144);
			this.lblDestinationFolder.Name = "lblDestinationFolder";
			this.lblDestinationFolder.Size = new System.Drawing.Size(200, 16);
			this.lblDestinationFolder.TabIndex = 6;
			this.lblDestinationFolder.Text = "Destination folder on the iPod:";
			// 
			// txtDestinationFolder
			// 
			this.txtDestinationFolder.Location = new System.Drawing.Point(16, 160);
			this.txtDestinationFolder.Name = "txtDestinationFolder";
			this.txtDestinationFolder.ReadOnly = true;
			this.txtDestinationFolder.Size = new System.Drawing.Size(288, 20);
			this.txtDestinationFolder.TabIndex = 7;
			// 
			// btnBrowseDestination
			// 
			this.btnBrowseDestination.Enabled = false;
			this.btnBrowseDestination.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowseDestination.Location = new System.Drawing.Point(312, 159);
			this.btnBrowseDestination.Name = "btnBrowseDestination";
			this.btnBrowseDestination.Size = new System.Drawing.Size(72, 23);
			this.btnBrowseDestination.TabIndex = 8;
			this.btnBrowseDestination.Text = "Browse...";
			this.btnBrowseDestination.Click += new System.EventHandler(this.btnBrowseDestination_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(312, 200);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 9;
			this.btnOK.Text = "OK";
			// 
			// Edit
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(402, 240);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnBrowseDestination);
			this.Controls.Add(this.txtDestinationFolder);
			this.Controls.Add(this.lblDestinationFolder);
			this.Controls.Add(this.chkIncludeSubFolders);
			this.Controls.Add(this.btnBrowsePath);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.lblPath);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.lblDescription);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Edit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Briefcase Item";
			this.ResumeLayout(false);
		}
		#endregion

		private void btnBrowsePath_Click(object sender, System.EventArgs e)
		{
			if (isFile)
			{
				// Each dialog opens at the current path. On Cancel the text stays as it was.
				ofdPath.FileName = txtPath.Text;
				if (ofdPath.ShowDialog() == DialogResult.OK)
					txtPath.Text = ofdPath.FileName;
			}
			else
			{
				fbdFolder.Description = "Select the folder to back up.";
				fbdFolder.SelectedPath = txtPath.Text;
				if (fbdFolder.ShowDialog() == DialogResult.OK)
					txtPath.Text = fbdFolder.SelectedPath;
			}
		}

		/// <summary>
		/// The chosen folder must lie on the iPod; it is kept relative to the iPod's root, with "\"
		/// separators and no trailing one, behind the "iPod" part.
		/// </summary>
		private void btnBrowseDestination_Click(object sender, System.EventArgs e)
		{
			string dest = txtDestinationFolder.Text;
			fbdFolder.Description = "Select the folder on your iPod to copy this item to.";
			// Replaces the leading "iPod" part with the drive. With ipodDrive "E:\" and
			// "iPod\Music\Backup", the dialog opens at "E:\Music\Backup". An empty destination has
			// no "\", so IndexOf gives -1, the whole empty string is kept, and the dialog opens at
			// the drive root.
			fbdFolder.SelectedPath = ipodDrive+dest.Substring(dest.IndexOf("\\")+1);
			if (fbdFolder.ShowDialog() == DialogResult.OK)
			{
				string folder = fbdFolder.SelectedPath;
				// The length test rejects the drive root itself. With ipodDrive "E:\", choosing
				// "E:\Docs\Work\" stores "iPod\Docs\Work".
				if (folder.StartsWith(ipodDrive) && folder.Length > ipodDrive.Length)
					txtDestinationFolder.Text = "iPod\\"+folder.Substring(ipodDrive.Length).Replace('/', '\\').Trim('\\');
				else
					MessageBox.Show("Please select a folder on your iPod.", "Destination Folder", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
