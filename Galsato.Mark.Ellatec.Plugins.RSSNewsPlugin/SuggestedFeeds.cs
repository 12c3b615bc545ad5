using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.RSSNewsPlugin
{
	/// <summary>
	/// Lists suggested news feeds to tick. The suggestions come from "Suggested Feeds.xml", shipped
	/// next to the plugin (feed rows with title and url).
	/// </summary>
	public class SuggestedFeeds : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvwFeeds;
		private System.Windows.Forms.ColumnHeader Title;
		private System.Windows.Forms.ColumnHeader URL;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SuggestedFeeds()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The ticked feeds, in a table with the columns title and url.
		/// </summary>
		public DataTable GetNewFeedTable()
		{
			DataTable dt = new DataTable("feed");
			dt.Columns.Add("title", typeof(string));
			dt.Columns.Add("url", typeof(string));
			// Only ticked items are taken, in list order. With none ticked the table has both
			// columns but no rows.
			foreach (ListViewItem item in lvwFeeds.CheckedItems)
				dt.Rows.Add(new object[] { item.Text, item.SubItems[1].Text });
			return dt;
		}

		private void SuggestedFeeds_Load(object sender, System.EventArgs e)
		{
			try
			{
				DataSet ds = new DataSet();
				// The file is looked up beside the plugin assembly, not in the working directory.
				// If it is missing or unreadable, the error is logged and the list stays empty.
				ds.ReadXml(Path.Combine(Path.GetDirectoryName(typeof(SuggestedFeeds).Assembly.Location), "Suggested Feeds.xml"));
				// Only the first table is read. A row without a title or url column throws, which
				// ends the loop and leaves the rows added before it.
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					ListViewItem item = new ListViewItem(dr["title"].ToString());
					item.SubItems.Add(dr["url"].ToString());
					lvwFeeds.Items.Add(item);
				}
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("RSSNewsPlugin.SuggestedFeeds.SuggestedFeeds_Load", ex.Message, true, true);
			}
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
			this.lvwFeeds = new System.Windows.Forms.ListView();
			this.Title = new System.Windows.Forms.ColumnHeader();
			this.URL = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvwFeeds
			// 
			this.lvwFeeds.CheckBoxes = true;
			this.lvwFeeds.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.Title, this.URL});
			this.lvwFeeds.FullRowSelect = true;
			this.lvwFeeds.Location = new System.Drawing.Point(8, 8);
			this.lvwFeeds.Name = "lvwFeeds";
			this.lvwFeeds.Size = new System.Drawing.Size(464, 248);
			this.lvwFeeds.TabIndex = 0;
			this.lvwFeeds.View = System.Windows.Forms.View.Details;
			// 
			// Title
			// 
			this.Title.Text = "Feed";
			this.Title.Width = 180;
			// 
			// URL
			// 
			this.URL.Text = "URL";
			this.URL.Width = 260;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(320, 264);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(400, 264);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// SuggestedFeeds
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(480, 296);
			this.Controls.Add(this.lvwFeeds);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SuggestedFeeds";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Suggested Feeds";
			this.Load += new System.EventHandler(this.SuggestedFeeds_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
