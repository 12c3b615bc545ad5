/*
 * Runs a plugin panel that keeps a list of RSS feeds in a DataSet, stores it as XML with its
 * schema under DataPath, and shows it in a checkbox list view. Each checked feed's items are
 * copied onto the device at iPodDrive as notes. Every add, edit, remove or check change updates
 * ds.Tables[0], calls Save, and then rebuilds the list with RefreshData, so the table is the only
 * source of truth. Sync counts the checked feeds for the progress bar and prunes old notes by
 * retention days. It then reads each checked feed, writes items newer than its lastsync
 * (optionally with page text from GetLinkedPage), and stores the newest publish date back.
 * RemoveAllData deletes the plugin's notes folder and resets every lastsync, so the next sync
 * sends everything again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Resources;
using Rss;

namespace Galsato.Mark.Ellatec.Plugins.RSSNewsPlugin
{
	public class RSSNews : Galsato.Mark.Ellatec.Libraries.PluginLibrary.InternetPlugin
	{
		/// <summary>
		/// Full path of the XML file that holds the feed list; it is set once in the constructor
		/// and used by every Save.
		/// </summary>
		private string			dbFile;
		/// <summary>
		/// Holds a single table, always used as Tables[0], with the columns id, sync, description,
		/// url, pulllinkedpages and lastsync.
		/// </summary>
		private DataSet			ds;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader sync;
		private System.Windows.Forms.ColumnHeader Id;
		private System.Windows.Forms.ColumnHeader Description;
		private System.Windows.Forms.ColumnHeader url;
		private System.Windows.Forms.ColumnHeader pull;
		private System.Windows.Forms.Button btnSuggestions;
		private System.Windows.Forms.ColumnHeader spacer;
		private System.Windows.Forms.Button btnCleariPod;
		private System.Windows.Forms.Button btnSettings;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RSSNews()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			ds = new DataSet();
			// The file name is appended to DataPath with a backslash, so DataPath is expected to
			// have no trailing separator.
			dbFile = DataPath + @"\RSS News.xml";
			if (File.Exists(dbFile))
			{
				// ReadSchema restores the column types written by Save, so sync and lastsync come
				// back as Boolean and DateTime rather than strings.
				ds.ReadXml(dbFile, System.Data.XmlReadMode.ReadSchema);
				UpgradeData();
			}
			else
			{
				DataTable dt = new DataTable("v" + ProductVersion.Replace(".", "_"));
				dt.Columns.Add(new DataColumn("id", Type.GetType("System.Int32")));
				dt.Columns.Add(new DataColumn("sync", Type.GetType("System.Boolean")));
				dt.Columns.Add(new DataColumn("description", Type.GetType("System.String")));
				dt.Columns.Add(new DataColumn("url", Type.GetType("System.String")));
				dt.Columns.Add(new DataColumn("pulllinkedpages", Type.GetType("System.Boolean")));
				dt.Columns.Add(new DataColumn("lastsync", Type.GetType("System.DateTime")));
				ds.Tables.Add(dt);
			}
		}

		/// <summary>
		/// Renames the stored table to the current version's name and saves, so the file on disk
		/// matches the name a new install would create. Columns and rows are left as they are.
		/// </summary>
		private void UpgradeData()
		{
			string tableName = "v" + ProductVersion.Replace(".", "_");
			if (ds.Tables[0].TableName != tableName)
			{
				ds.Tables[0].TableName = tableName;
				Save();
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RSSNews));
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnCleariPod = new System.Windows.Forms.Button();
			this.btnSuggestions = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.lvwItems = new System.Windows.Forms.ListView();
			this.sync = new System.Windows.Forms.ColumnHeader();
			this.Id = new System.Windows.Forms.ColumnHeader();
			this.Description = new System.Windows.Forms.ColumnHeader();
			this.url = new System.Windows.Forms.ColumnHeader();
			this.pull = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnSettings);
			this.pnlButtons.Controls.Add(this.btnCleariPod);
			this.pnlButtons.Controls.Add(this.btnSuggestions);
			this.pnlButtons.Controls.Add(this.btnEdit);
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnAdd);
			this.pnlButtons.Controls.Add(this.btnSync);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 376);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(640, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnSettings
			// 
			this.btnSettings.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSettings.Location = new System.Drawing.Point(480, 8);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(72, 23);
			this.btnSettings.TabIndex = 5;
			this.btnSettings.Text = "Settings...";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnCleariPod
			// 
			this.btnCleariPod.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCleariPod.Location = new System.Drawing.Point(352, 8);
			this.btnCleariPod.Name = "btnCleariPod";
			this.btnCleariPod.Size = new System.Drawing.Size(72, 23);
			this.btnCleariPod.TabIndex = 4;
			this.btnCleariPod.Text = "Clear iPod";
			this.btnCleariPod.Click += new System.EventHandler(this.btnCleariPod_Click);
			// 
			// btnSuggestions
			// 
			this.btnSuggestions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSuggestions.Location = new System.Drawing.Point(248, 8);
			this.btnSuggestions.Name = "btnSuggestions";
			this.btnSuggestions.Size = new System.Drawing.Size(88, 23);
			this.btnSuggestions.TabIndex = 3;
			this.btnSuggestions.Text = "Suggestions...";
			this.btnSuggestions.Click += new System.EventHandler(this.btnSuggestions_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEdit.Location = new System.Drawing.Point(168, 8);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(72, 23);
			this.btnEdit.TabIndex = 2;
			this.btnEdit.Text = "Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemove.Location = new System.Drawing.Point(88, 8);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(72, 23);
			this.btnRemove.TabIndex = 1;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(8, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(72, 23);
			this.btnAdd.TabIndex = 0;
			this.btnAdd.Text = "Add...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnSync
			// 
			this.btnSync.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSync.Location = new System.Drawing.Point(560, 8);
			this.btnSync.Name = "btnSync";
			this.btnSync.Size = new System.Drawing.Size(72, 23);
			this.btnSync.TabIndex = 6;
			this.btnSync.Text = "Sync Now";
			this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
			// 
			// lvwItems
			// 
			this.lvwItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvwItems.CheckBoxes = true;
			this.lvwItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.sync,
																					   this.Id,
																					   this.Description,
																					   this.url,
																					   this.pull,
																					   this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(640, 376);
			this.lvwItems.TabIndex = 0;
			this.lvwItems.View = System.Windows.Forms.View.Details;
			this.lvwItems.Resize += new System.EventHandler(this.lvwItems_Resize);
			this.lvwItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvwItems_ItemCheck);
			// 
			// sync
			// 
			this.sync.Text = "Sync";
			// 
			// Id
			// 
			this.Id.Text = "Id";
			this.Id.Width = 0;
			// 
			// Description
			// 
			this.Description.Text = "Description";
			this.Description.Width = 200;
			// 
			// url
			// 
			this.url.Text = "URL";
			this.url.Width = 200;
			// 
			// pull
			// 
			this.pull.Text = "Full Stories?";
			this.pull.Width = 80;
			// 
			// spacer
			// 
			this.spacer.Text = "";
			// 
			// RSSNews
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.CanSync = true;
			this.Caption = "RSS News";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "RSS is a way many news services make news items available for download over the i" +
				"nternet. You can find RSS news feeds from many popular news websites. Add the ones" +
				" you like to this list to sync them to your iPod. Click the Suggestions button t" +
				"o select from a list of suggested feeds.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "RSSNews";
			this.ShortCaption = "News";
			this.ShortDescription = "Transfer RSS news feeds to your iPod";
			this.Size = new System.Drawing.Size(640, 408);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.Load += new System.EventHandler(this.RSSNews_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Rebuilds every list row from the table in table order. Subitem 1 carries the id, which
		/// the check, edit and remove handlers parse back to find the row; the Id column has width
		/// 0, so it is hidden.
		/// </summary>
		private void RefreshData()
		{
			bool shade = false;

			lvwItems.Items.Clear();
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				ListViewItem lvi = new ListViewItem("");
				lvi.SubItems.Add(dr["id"].ToString());
				lvi.SubItems.Add(dr["description"].ToString());
				lvi.SubItems.Add(dr["url"].ToString());
				lvi.SubItems.Add(dr["pulllinkedpages"].ToString());
				lvi.Checked = System.Convert.ToBoolean(dr["sync"]);
				// Rows alternate between a light blue and white, starting with white for the first
				// row.
				if (shade)
					lvi.BackColor = Color.FromArgb(237, 243, 254);
				else
					lvi.BackColor = Color.White;
				shade = !shade;
				lvi.UseItemStyleForSubItems = true;
				lvwItems.Items.Add(lvi);
			}
		}

		/// <summary>
		/// WriteSchema keeps the column types in the file so the ReadSchema load in the constructor
		/// can restore them.
		/// </summary>
		private void Save()
		{
			ds.WriteXml(dbFile, XmlWriteMode.WriteSchema);
		}

		private void RSSNews_Load(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Maps the clicked list item to its table row through the hidden id and saves at once, so
		/// a check change needs no separate save. If no row has that id, nothing is written.
		/// </summary>
		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			int						Id;
			DataRow[]				drs;

			Id = int.Parse(lvwItems.Items[e.Index].SubItems[1].Text);
			drs = ds.Tables[0].Select("id = " + Id);
			if (drs.Length > 0)
			{
				drs[0]["sync"] = e.NewValue;
				Save();
			}
		}

		/// <summary>
		/// Runs this plugin's Sync before handing control to the base class.
		/// </summary>
		public override void Synchronize()
		{
			Sync();

			base.Synchronize();
		}

		public override void iPodChanged()
		{
			// Sync and clear both write to iPodDrive, so they are usable only while iPodMounted is
			// true.
			btnSync.Enabled = iPodMounted;
			btnCleariPod.Enabled = iPodMounted;
			base.iPodChanged();
		}

		public override void RemoveDataFromiPod()
		{
			RemoveAllData();

			base.RemoveDataFromiPod ();
		}
		private void btnSync_Click(object sender, System.EventArgs e)
		{
			Sync();
		}

		/// <summary>
		/// Opens the Edit dialog on the selected row. On OK it copies the four fields back, saves
		/// and rebuilds the list. On cancel the row is untouched. The dialog is disposed in both
		/// cases.
		/// </summary>
		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			int					Id;
			DataRow[]			drs;

			if (lvwItems.SelectedItems.Count > 0)
			{
				Id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				drs = ds.Tables[0].Select("id = " + Id);
				if (drs.Length > 0)
				{
					Edit edit = new Edit();
					edit.Description = drs[0]["description"].ToString();
					edit.URL = drs[0]["url"].ToString();
					edit.PullLinkedPages = System.Convert.ToBoolean(drs[0]["pulllinkedpages"]);
					// lastsync is shown and written back, so changing it in the dialog changes
					// which items the next Sync treats as new.
					edit.LastSyncTime = System.Convert.ToDateTime(drs[0]["lastsync"]);

					if (edit.ShowDialog() == DialogResult.OK)
					{
						drs[0]["description"] = edit.Description;
						drs[0]["url"] = edit.URL;
						drs[0]["pulllinkedpages"] = edit.PullLinkedPages;
						drs[0]["lastsync"] = edit.LastSyncTime;

						Save();
						RefreshData();
					}

					edit.Dispose();
				}
			}
		}

		/// <summary>
		/// Deletes the selected feed's row only after the user answers Yes, then saves and rebuilds
		/// the list. With nothing selected it does nothing.
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			int					Id;
			DataRow[]			drs;

			if (lvwItems.SelectedItems.Count > 0)
			{
				Id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				drs = ds.Tables[0].Select("id = " + Id);
				if (drs.Length > 0)
				{
					if (MessageBox.Show("Are you sure you want to delete the entry for " + drs[0]["description"].ToString() + "?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						drs[0].Delete();
						Save();
						RefreshData();
					}
				}
			}
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			int			Id;
			DataRow[]	drs;

			Edit edit = new Edit();
			if (edit.ShowDialog() == DialogResult.OK)
			{
				// The new id is one above the highest existing id; for example, ids 1, 2 and 5
				// give 6, and an empty table gives 1. drs[0][0] is the id column, the first column
				// added.
				Id = 0;
				drs = ds.Tables[0].Select("", "id DESC");
				if (drs.Length > 0)
					Id = System.Convert.ToInt32(drs[0][0]);
				Id++;

				DataRow dr = ds.Tables[0].NewRow();
				dr["id"] = Id;
				dr["description"] = edit.Description;
				dr["url"] = edit.URL;
				dr["pulllinkedpages"] = edit.PullLinkedPages;
				// A new feed starts unchecked, and with lastsync at DateTime.MinValue, so its
				// first sync takes every item.
				dr["sync"] = false;
				dr["lastsync"] = DateTime.MinValue;

				ds.Tables[0].Rows.Add(dr);
				
				Save();
				RefreshData();
			}
			edit.Dispose();
		}

		private void Sync()
		{
			Libraries.PluginLibrary.SettingsDB			settings = new Galsato.Mark.Ellatec.Libraries.PluginLibrary.SettingsDB();
			System.Text.StringBuilder					sbBody;
			int											iProgress, iOf;
			DateTime									LastSync;
			DateTime									NewSync;
			RssFeed										feed;
			string										URL;

			iProgress = 0;
			iOf = 0;
			// Counts only checked feeds, so the progress maximum matches the number of
			// ProgressUpdate steps in the loop below.
			foreach (DataRow dr in ds.Tables[0].Rows)
				if (System.Convert.ToBoolean(dr["sync"]) == true)
					iOf++;

			try
			{
				ProgressStart("Synchronizing...", "RSS news feeds\r\nDeleting old news from iPod...", 0, iOf, iProgress, true);
				// Old notes are pruned before any download, so the retention period applies to
				// notes left from earlier syncs.
				RemoveOldNews();

				Libraries.PluginLibrary.InternetLibrary.SetupProxy();

				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					// After a cancel, the remaining rows are skipped, but the loop still finishes
					// and Save still records lastsync for feeds already done.
					if (!GetProgressCancelled())
					{
						if (System.Convert.ToBoolean(dr["sync"]) == true)
						{
							iProgress++;
							ProgressUpdate("RSS news feed:\r\n" + dr["description"].ToString(), iProgress);

							URL = dr["url"].ToString();
							System.Diagnostics.Debug.WriteLine("***");
							System.Diagnostics.Debug.WriteLine("***");
							System.Diagnostics.Debug.WriteLine("*** URL=" + URL);
							// A feed that cannot be read or parsed is logged and skipped, so the
							// other feeds and the Save below still run.
							try
							{
								feed = RssFeed.Read(dr["url"].ToString());
							}
							catch (Exception e)
							{
								Libraries.PluginLibrary.LogFile.WriteLog("RSSNews.Sync", dr["description"].ToString() + ":\n" + e.Message, true, true);
								continue;
							}
							LastSync = System.Convert.ToDateTime(dr["lastsync"]);
							NewSync = LastSync;

							if (feed.Channels.Count > 0)
							{
								RssChannel channel = feed.Channels[0];
								// When the first item has no PubDate, items cannot be filtered by
								// date. In that case the feed's note folder is cleared and fully
								// rewritten whenever the channel is newer than lastsync or has no
								// build date. Only the first channel is read.
								if (channel.Items.Count > 0)
									if (channel.Items[0].PubDate == DateTime.MinValue)
										if ((channel.LastBuildDate == DateTime.MinValue) || (channel.LastBuildDate > LastSync))
											Libraries.PluginLibrary.NotesLibrary.DeleteNoteDirectory(iPodDrive, @"RSS News\" + dr["description"].ToString());

								// A channel whose LastBuildDate is set and not later than lastsync
								// is skipped whole. For example, lastsync 10:00 and build 09:00
								// send nothing.
								if ((channel.LastBuildDate == DateTime.MinValue) || (channel.LastBuildDate > LastSync))
								{
									for (int y=0;y<channel.Items.Count;y++)
									{
										System.Diagnostics.Debug.WriteLine("*** URL=" + URL);
										System.Diagnostics.Debug.WriteLine(channel.Items[y].Title);
										// Items without a PubDate are always sent. Dated items are
										// sent only if they are newer than the feed's last sync.
										if ((channel.Items[y].PubDate == DateTime.MinValue) || (channel.Items[y].PubDate > LastSync))
										{
											// NewSync tracks the latest PubDate sent, so the next
											// sync starts after the newest item rather than at the
											// current clock time.
											if (channel.Items[y].PubDate > NewSync)
												NewSync = channel.Items[y].PubDate;

											ProgressUpdate("Synchronizing RSS news feed:\r\n\r\n" + dr["description"].ToString() + "\r\n\r\n" + channel.Items[y].Title + "...", iProgress);

											sbBody = new System.Text.StringBuilder();
											sbBody.Append(channel.Items[y].Title.Trim() + "\r\n");
											if (channel.Items[y].Author.Trim().Length > 0)
												sbBody.Append("By: " + channel.Items[y].Author.Trim() + "\r\n\r\n");
											sbBody.Append("---------------------------\r\n");
											sbBody.Append(channel.Items[y].Description.Trim() + "\r\n\r\n");

											if (System.Convert.ToBoolean(dr["pulllinkedpages"]))
											{
												sbBody.Append("Full Story\r\n");
												sbBody.Append("-----------------\r\n");
												ProgressUpdate("Synchronizing RSS news feed:\r\n\r\n" + dr["description"].ToString() + "\r\n\r\n" + channel.Items[y].Title + "\r\n\r\nPulling linked page...", iProgress);
												sbBody.Append(GetLinkedPage(channel.Items[y].Link.ToString(), channel.Items[y].Title) + "\r\n");
											}

											Libraries.PluginLibrary.NotesLibrary.TransferNoteToiPod(iPodDrive, channel.Items[y].Title, sbBody.ToString(), @"RSS News\" + dr["description"].ToString());
										}
									}
									// This only changes the row in memory; it reaches the file
									// through the Save after the loop.
									dr["lastsync"] = NewSync;
								}
							}
						}
					}
				}
				Save();
			}
			catch(Exception e)
			{
				Libraries.PluginLibrary.LogFile.WriteLog("RSSNews.Sync", e.Message, true, true);
			}
			finally
			{
				// Runs on success, error or cancel, so the progress display started above is
				// always closed.
				ProgressStop();
			}
		}

		/// <summary>
		/// Downloads a page and turns it into plain text: tags are stripped, line breaks are
		/// normalised, and the text is cut to start after the item's title. Any failure is logged
		/// and an empty string returned, so the item is still sent without the full story.
		/// </summary>
		private string GetLinkedPage(string URL, string Title)
		{
			string						retVal;
			Libraries.PluginLibrary.InternetLibrary			web;

			web = new Galsato.Mark.Ellatec.Libraries.PluginLibrary.InternetLibrary();
			// Lets the download check the same cancel flag as the sync progress display.
			web.GetProgressCancelled += new Galsato.Mark.Ellatec.Libraries.PluginLibrary.GetProgressCancelledDelegate(GetProgressCancelled);

			retVal = "";
			try
			{
				int Index;

				string sBody = web.WebDownloadToString(URL);
				// The search is case-sensitive, so a page using <BODY keeps its head content.
				Index = sBody.IndexOf("<body");
				if (Index > 0)
					sBody = sBody.Substring(Index);

				string sTextOnly = System.Text.RegularExpressions.Regex.Replace(sBody, @"<(.|\n)+?>", "");

				System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex("<[^>]*>");
				// Strips everything from a < to the next >.
				sTextOnly = rx.Replace(sBody, string.Empty);

				rx = new System.Text.RegularExpressions.Regex("(\\r\\n|\\n)");
				// Newlines become <br> markers so that the spacing cleanup below can treat them
				// and any remaining break text the same way.
				string sCRtoBR = rx.Replace(sTextOnly, "<br>");

				sCRtoBR = sCRtoBR.Replace("\t", " ");
				// Three passes each turn double spaces into single ones, so runs of up to about
				// eight spaces shrink to one.
				sCRtoBR = sCRtoBR.Replace("  ", " ");
				sCRtoBR = sCRtoBR.Replace("  ", " ");
				sCRtoBR = sCRtoBR.Replace("  ", " ");
				sCRtoBR = sCRtoBR.Replace("<BR>", "<br>");
				sCRtoBR = sCRtoBR.Replace("<BR />", "<br />");
				sCRtoBR = sCRtoBR.Replace("<BR/>", "<br/>");
				sCRtoBR = sCRtoBR.Replace("<br> ", "<br>");
				sCRtoBR = sCRtoBR.Replace(" <br>", "<br>");
				sCRtoBR = sCRtoBR.Replace("<br />", "<br>");
				sCRtoBR = sCRtoBR.Replace("<br/>", "<br>");
				sCRtoBR = sCRtoBR.Replace("<p>", "\r\n\r\n");
				sCRtoBR = sCRtoBR.Replace("<p />", "\r\n\r\n");
				sCRtoBR = sCRtoBR.Replace("<p/>", "\r\n\r\n");
				sCRtoBR = sCRtoBR.Replace("<P>", "\r\n\r\n");
				sCRtoBR = sCRtoBR.Replace("<P />", "\r\n\r\n");
				sCRtoBR = sCRtoBR.Replace("<P/>", "\r\n\r\n");
				sCRtoBR = sCRtoBR.Replace("</P>", "");
				sCRtoBR = sCRtoBR.Replace("</p>", "");
				sCRtoBR = sCRtoBR.Replace("&nbsp;", " ");

				// Repeats until no run of three breaks remains, so any longer run ends as exactly
				// two. DoEvents keeps the window responsive during long pages.
				do
				{
					Application.DoEvents();
					sCRtoBR = sCRtoBR.Replace("<br><br><br>", "<br><br>");
				} while (sCRtoBR.IndexOf("<br><br><br>") != -1);

				sCRtoBR = sCRtoBR.Replace("<br>", "\r\n");

				// Drops everything up to and including the first occurrence of the title. A match
				// at position 0 or no match leaves the text whole.
				Index = sCRtoBR.IndexOf(Title);
				if (Index > 0)
					sCRtoBR = sCRtoBR.Substring(Index + Title.Length);
				sCRtoBR = sCRtoBR.Trim();
				retVal = sCRtoBR;
			}
			catch (Exception e)
			{
				Libraries.PluginLibrary.LogFile.WriteLog("RSSNews.GetLinkedPage", e.Message, true, true);
			}
			return retVal;
		}

		private void lvwItems_Resize(object sender, System.EventArgs e)
		{
			Libraries.PluginLibrary.Utilities.ResizeLastListViewColumn(lvwItems);
		}

		/// <summary>
		/// Adds the feeds chosen in the suggestions dialog. A URL already in the table is skipped,
		/// and each new row gets the next id above the current highest.
		/// </summary>
		private void btnSuggestions_Click(object sender, System.EventArgs e)
		{
			DataRow[] drs;
			int			Id;
			DataTable		dt;

			try
			{
				SuggestedFeeds dlg = new SuggestedFeeds();
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					dt = dlg.GetNewFeedTable();
					Id = 0;
					drs = ds.Tables[0].Select("", "id DESC");
					if (drs.Length > 0)
						Id = System.Convert.ToInt32(drs[0][0]);

					foreach(DataRow dr in dt.Rows)
					{
						// Single quotes are doubled so that the URL stays one string literal in
						// the Select filter. Because each new row is added before the next lookup,
						// a URL repeated within dt is added only once.
						drs = ds.Tables[0].Select("url = '" + dr["url"].ToString().Replace("'", "''") + "'");
						if (drs.GetLength(0) == 0)
						{
							Id++;

							DataRow drNew = ds.Tables[0].NewRow();
							drNew["id"] = Id;
							// The dialog's title column becomes the feed description. Suggested
							// feeds start unchecked and without full stories.
							drNew["description"] = dr["title"].ToString();
							drNew["url"] = dr["url"].ToString();
							drNew["pulllinkedpages"] = false;
							drNew["sync"] = false;
							drNew["lastsync"] = DateTime.MinValue;

							ds.Tables[0].Rows.Add(drNew);
						}
					}
					Save();
					RefreshData();
				}
				dlg.Dispose();
			}
			catch(System.Exception ex)
			{
				Libraries.PluginLibrary.LogFile.WriteLog("RSSNewsPlugin.RSSNews.btnSuggesions_Click", ex.Message, true, true);
			}
		}

		/// <summary>
		/// After the notes folder is deleted, every lastsync is reset to DateTime.MinValue so the
		/// next Sync sends each feed's items again.
		/// </summary>
		private void RemoveAllData()
		{
			Libraries.PluginLibrary.NotesLibrary.DeleteNoteDirectory(iPodDrive, @"RSS News");

			foreach(DataRow dr in ds.Tables[0].Rows)
				dr["lastsync"] = DateTime.MinValue;
			Save();
		}
		private void RemoveOldNews()
		{
			int RetentionDays;
			string NewsDir;

			try
			{
				Libraries.PluginLibrary.SettingsDB		settings = new Galsato.Mark.Ellatec.Libraries.PluginLibrary.SettingsDB();

				// Reads the retention period from settings, defaulting to 5 days.
				RetentionDays = System.Convert.ToInt32(settings.Get("RSS News", "RetentionDays", "5"));

				// The notes path includes the application's folder only when the Notes Library
				// setting IncludeAppFolder is true. Failures are logged, and Sync continues.
				if (System.Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False")))
					NewsDir = iPodDrive + @"Notes\" + Application.ProductName + @"\RSS News";
				else
					NewsDir = iPodDrive + @"Notes\RSS News";
				RemoveOldNewsFromDir(NewsDir, RetentionDays);
			}
			catch (Exception e)
			{
				Libraries.PluginLibrary.LogFile.WriteLog("RSSNews.RemoveOldNews", e.Message, true, true);
			}
		}
		/// <summary>
		/// Walks the folder tree depth-first and deletes files whose creation time plus
		/// RetentionDays is before now. For example, a file created on day 1 with 5 days' retention
		/// goes on the first run after day 6.
		/// </summary>
		private void RemoveOldNewsFromDir(String Dir, int RetentionDays)
		{
			String[]					Entries;
			DateTime					FileCreated;
			if (Directory.Exists(Dir))
			{
				Entries = Directory.GetFileSystemEntries(Dir);
				foreach (String Entry in Entries)
				{
					try
					{
						if (Directory.Exists(Entry))
							RemoveOldNewsFromDir(Entry, RetentionDays);
						else if (File.Exists(Entry))
						{
							FileCreated = File.GetCreationTime(Entry);
							if (FileCreated.AddDays(RetentionDays) < System.DateTime.Now)
								File.Delete(Entry);
						}
						// A subfolder is removed once it is empty, which happens after its own
						// contents have been pruned. The top folder passed in is never removed.
						if (Directory.Exists(Entry) && Directory.GetFileSystemEntries(Entry).GetLength(0) == 0)
							Directory.Delete(Entry, false);
					}
					catch (Exception e)
					{
						// An error on one entry is only written to debug output, and the remaining
						// entries are still processed.
						System.Diagnostics.Debug.WriteLine(e.Message);
					}
				}
			}
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			// Button2 makes No the default answer, so pressing Enter does not clear the data.
			if (MessageBox.Show("This will clear the iPod of all data that this plugin has put onto the connected iPod. Are you sure you want to do this?", "Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				RemoveAllData();
		}

		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			Settings dlg = new Settings();
			dlg.ShowDialog();
			dlg.Dispose();
		}
	}
}
