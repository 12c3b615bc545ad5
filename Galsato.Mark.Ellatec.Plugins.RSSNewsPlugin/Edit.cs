using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Plugins.RSSNewsPlugin
{
	/// <summary>
	/// Adds or edits a news feed: its name, feed URL, whether the linked pages (full stories) are
	/// pulled, and its last sync time, which can be reset so the next sync takes every item again.
	/// </summary>
	public class Edit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label lblURL;
		private System.Windows.Forms.TextBox txtURL;
		private System.Windows.Forms.CheckBox chkPullLinkedPages;
		private System.Windows.Forms.Label lblLastSync;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private DateTime lastSyncTime = DateTime.MinValue;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Edit()
		{
			InitializeComponent();
			ShowLastSync();
		}

		#region Properties
		/// <summary>
		/// The feed's name, also its folder on the iPod.
		/// </summary>
		public string Description
		{
			get { return txtDescription.Text.Trim(); }
			set { txtDescription.Text = value; }
		}

		/// <summary>
		/// The feed's URL.
		/// </summary>
		public string URL
		{
			get { return txtURL.Text.Trim(); }
			set { txtURL.Text = value; }
		}

		/// <summary>
		/// Whether each item's linked page is added to its note.
		/// </summary>
		public bool PullLinkedPages
		{
			get { return chkPullLinkedPages.Checked; }
			set { chkPullLinkedPages.Checked = value; }
		}

		/// <summary>
		/// The newest item date taken by the last sync; DateTime.MinValue when never synced.
		/// </summary>
		public DateTime LastSyncTime
		{
			get { return lastSyncTime; }
			set { lastSyncTime = value; ShowLastSync(); }
		}
		#endregion

		private void ShowLastSync()
		{
			lblLastSync.Text = "Last sync: " + ((lastSyncTime == DateTime.MinValue) ? "never" : lastSyncTime.ToString());
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			LastSyncTime = DateTime.MinValue;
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
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblURL = new System.Windows.Forms.Label();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.chkPullLinkedPages = new System.Windows.Forms.CheckBox();
			this.lblLastSync = new System.Windows.Forms.Label();
			this.btnReset = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 19);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(72, 16);
			this.lblDescription.Text = "Name:";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(96, 16);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(304, 20);
			this.txtDescription.TabIndex = 0;
			// 
			// lblURL
			// 
			this.lblURL.Location = new System.Drawing.Point(16, 51);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(72, 16);
			this.lblURL.Text = "Feed URL:";
			// 
			// txtURL
			// 
			this.txtURL.Location = new System.Drawing.Point(96, 48);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(304, 20);
			this.txtURL.TabIndex = 1;
			// 
			// chkPullLinkedPages
			// 
			this.chkPullLinkedPages.Location = new System.Drawing.Point(96, 80);
			this.chkPullLinkedPages.Name = "chkPullLinkedPages";
			this.chkPullLinkedPages.Size = new System.Drawing.Size(304, 24);
			this.chkPullLinkedPages.TabIndex = 2;
			this.chkPullLinkedPages.Text = "Full stories? (pull the linked pages)";
			// 
			// lblLastSync
			// 
			this.lblLastSync.Location = new System.Drawing.Point(16, 119);
			this.lblLastSync.Name = "lblLastSync";
			this.lblLastSync.Size = new System.Drawing.Size(296, 16);
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(328, 116);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(72, 23);
			this.btnReset.TabIndex = 3;
			this.btnReset.Text = "Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(248, 160);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(328, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// Edit
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 200);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.lblURL);
			this.Controls.Add(this.txtURL);
			this.Controls.Add(this.chkPullLinkedPages);
			this.Controls.Add(this.lblLastSync);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Edit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RSS News Feed";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
