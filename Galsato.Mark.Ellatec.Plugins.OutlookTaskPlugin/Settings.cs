/*
 * A modal options dialog for the "Outlook Task" settings section: on Load it reads four stored
 * strings from a SettingsDB instance into checkboxes, and only the OK button writes the checkbox
 * states back, so Cancel or closing the window leaves the store unchanged. Each value round-trips
 * as the text of bool.ToString, "True" or "False".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.OutlookTaskPlugin
{
	/// <summary>
	/// Summary description for Settings.
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkIncludeCompletedTasks;
		private System.Windows.Forms.CheckBox chkSingleFiles;
		private System.Windows.Forms.CheckBox chkFailMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.CheckBox chkAppendDate;

		/// <summary>
		/// Shared by Settings_Load and btnOK_Click, so both read and write the same store.
		/// </summary>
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Settings));
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chkIncludeCompletedTasks = new System.Windows.Forms.CheckBox();
			this.chkSingleFiles = new System.Windows.Forms.CheckBox();
			this.chkFailMessage = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.chkAppendDate = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Location = new System.Drawing.Point(16, 64);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(368, 4);
			this.panel1.TabIndex = 1;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(16, 16);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.TabIndex = 78;
			this.pictureBox2.TabStop = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(64, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Synchronize the task information in To Do on your iPod with Microsoft Outlook on this computer.";
			// 
			// chkIncludeCompletedTasks
			// 
			this.chkIncludeCompletedTasks.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkIncludeCompletedTasks.Location = new System.Drawing.Point(32, 80);
			this.chkIncludeCompletedTasks.Name = "chkIncludeCompletedTasks";
			this.chkIncludeCompletedTasks.Size = new System.Drawing.Size(168, 24);
			this.chkIncludeCompletedTasks.TabIndex = 2;
			this.chkIncludeCompletedTasks.Text = "Include completed tasks";
			// 
			// chkSingleFiles
			// 
			this.chkSingleFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSingleFiles.Location = new System.Drawing.Point(32, 112);
			this.chkSingleFiles.Name = "chkSingleFiles";
			this.chkSingleFiles.Size = new System.Drawing.Size(240, 24);
			this.chkSingleFiles.TabIndex = 3;
			this.chkSingleFiles.Text = "Save each task as an individual file";
			// 
			// chkFailMessage
			// 
			this.chkFailMessage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFailMessage.Location = new System.Drawing.Point(32, 144);
			this.chkFailMessage.Name = "chkFailMessage";
			this.chkFailMessage.Size = new System.Drawing.Size(240, 24);
			this.chkFailMessage.TabIndex = 4;
			this.chkFailMessage.Text = "Display message if unable to export task";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 224);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(312, 224);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// chkAppendDate
			// 
			this.chkAppendDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAppendDate.Location = new System.Drawing.Point(32, 176);
			this.chkAppendDate.Name = "chkAppendDate";
			this.chkAppendDate.Size = new System.Drawing.Size(360, 32);
			this.chkAppendDate.TabIndex = 5;
			this.chkAppendDate.Text = "Append date to beginning of title - this will cause the tasks to be sorted by date on the iPod";
			// 
			// Settings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(402, 264);
			this.Controls.Add(this.chkAppendDate);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.chkFailMessage);
			this.Controls.Add(this.chkSingleFiles);
			this.Controls.Add(this.chkIncludeCompletedTasks);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Outlook Task Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Checked.ToString() yields "True" or "False"; for example, a ticked box saves "True",
			// which bool.Parse in Settings_Load reads back as checked.
			settingsDB.Set("Outlook Task", "IncludeCompletedTasks", chkIncludeCompletedTasks.Checked.ToString());
			settingsDB.Set("Outlook Task", "SingleTaskFiles", chkSingleFiles.Checked.ToString());
			settingsDB.Set("Outlook Task", "TasksFailMessage", chkFailMessage.Checked.ToString());
			settingsDB.Set("Outlook Task", "AppendDate", chkAppendDate.Checked.ToString());
			
			// The caller of ShowDialog sees OK only after all four values have been written.
			this.DialogResult = DialogResult.OK;

			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;

			Close();
		}

		private void Settings_Load(object sender, System.EventArgs e)
		{
			// If a stored value is not a valid boolean, parsing throws and the later checkboxes
			// keep their unchecked designer state; the error is logged rather than shown.
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				chkIncludeCompletedTasks.Checked = bool.Parse(settingsDB.Get("Outlook Task", "IncludeCompletedTasks", "false"));
				chkSingleFiles.Checked = bool.Parse(settingsDB.Get("Outlook Task", "SingleTaskFiles", "false"));
				chkFailMessage.Checked = bool.Parse(settingsDB.Get("Outlook Task", "TasksFailMessage", "true"));
				chkAppendDate.Checked = Convert.ToBoolean(settingsDB.Get("Outlook Task", "AppendDate", "false"));
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("OutlookTaskPlugin.Settings.Settings_Load", ex.Message, true, true);
			}
			finally
			{
				// Runs on success or failure, so the wait cursor does not stay on.
				Cursor.Current = Cursors.Default;
			}
		}
	}
}
