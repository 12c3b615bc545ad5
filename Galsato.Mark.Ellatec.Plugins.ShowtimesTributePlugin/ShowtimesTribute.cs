/*
 * Keeps a list of movie theaters in an XML file with its schema, shows them in a checkbox list,
 * and writes their showtimes to the mounted device as notes. Theaters come from a search dialog
 * and a theater picker and get increasing ids, and each add, removal or checkbox change is saved
 * to the file straight away. Synchronizing downloads one results page per checked theater per day
 * and scrapes the movies into a temporary table. It then writes one note per result under a plugin
 * folder that is cleared first. The id, kept in a hidden list column, ties each list row to its
 * stored record.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesTributePlugin 
{
	public class ShowtimesTribute : InternetPlugin 
	{
		/// <summary>
		/// Full path of the XML store under the plugin data folder; every Save writes the whole
		/// data set here.
		/// </summary>
		private string dbFile;
		/// <summary>
		/// Holds exactly one table, always reached as Tables[0], whose name carries the product
		/// version.
		/// </summary>
		private DataSet ds;
		private Panel pnlButtons;
		private Button btnSettings;
		private Button btnRemove;
		private Button btnAdd;
		private Button btnSync;
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader sync;
		private System.Windows.Forms.ColumnHeader id;
		private System.Windows.Forms.ColumnHeader code;
		private System.Windows.Forms.ColumnHeader theater;
		private System.Windows.Forms.ColumnHeader province;
		private System.Windows.Forms.ColumnHeader city;
		private System.Windows.Forms.ColumnHeader spacer;
		private System.Windows.Forms.Button btnCleariPod;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Loads the store with its schema when the file exists and renames its table to the
		/// current version. Otherwise it builds an empty six-column table in memory, which reaches
		/// disk only on the first Save.
		/// </summary>
		public ShowtimesTribute() : base() 
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			//Create the dataset and table
			ds = new DataSet();
			dbFile = this.DataPath + "\\Showtimes Tribute.xml";
			if (File.Exists(dbFile)) 
			{
				ds.ReadXml(dbFile, XmlReadMode.ReadSchema);
				UpgradeData();
			}
			else 
			{
				DataTable dt = new DataTable("v" + this.ProductVersion.Replace(".", "_"));
				dt.Columns.Add(new DataColumn("id", Type.GetType("System.Int32")));
				dt.Columns.Add(new DataColumn("sync", Type.GetType("System.Boolean")));
				dt.Columns.Add(new DataColumn("code", Type.GetType("System.String")));
				dt.Columns.Add(new DataColumn("name", Type.GetType("System.String")));
				dt.Columns.Add(new DataColumn("province", Type.GetType("System.String")));
				dt.Columns.Add(new DataColumn("city", Type.GetType("System.String")));
				ds.Tables.Add(dt);
			}			
		}

		/// <summary>
		/// Rewrites the file only when the stored table name differs from the current version's
		/// name, so the file is rewritten once after a version change and not on later loads.
		/// </summary>
		private void UpgradeData() 
		{
			string newName = "v" + this.ProductVersion.Replace(".", "_");

			if (ds.Tables[0].TableName != newName) 
			{
				ds.Tables[0].TableName = newName;
				Save();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if(disposing == true && components != null) components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs the full download and note writing before handing over to the base class.
		/// </summary>
		public override void Synchronize() 
		{
			Sync();
			base.Synchronize();
		}

		/// <summary>
		/// Sync and Clear both act on the device, so both buttons are enabled only while it is
		/// mounted.
		/// </summary>
		public override void iPodChanged() 
		{
			btnSync.Enabled = this.iPodMounted;
			btnCleariPod.Enabled = this.iPodMounted;
			base.iPodChanged();
		}

		/// <summary>
		/// Deletes the plugin's whole note folder, the same folder Sync clears and refills.
		/// </summary>
		public override void RemoveDataFromiPod() 
		{
			RemoveAllData();
			base.RemoveDataFromiPod();
		}

		#region Component Designer generated code

		private void InitializeComponent() 
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowtimesTribute));
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnCleariPod = new System.Windows.Forms.Button();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.lvwItems = new System.Windows.Forms.ListView();
			this.sync = new System.Windows.Forms.ColumnHeader();
			this.id = new System.Windows.Forms.ColumnHeader();
			this.code = new System.Windows.Forms.ColumnHeader();
			this.theater = new System.Windows.Forms.ColumnHeader();
			this.province = new System.Windows.Forms.ColumnHeader();
			this.city = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.btnCleariPod,
																					 this.btnSettings,
																					 this.btnRemove,
																					 this.btnAdd,
																					 this.btnSync});
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 408);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(568, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnCleariPod
			// 
			this.btnCleariPod.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCleariPod.Location = new System.Drawing.Point(256, 8);
			this.btnCleariPod.Name = "btnCleariPod";
			this.btnCleariPod.Size = new System.Drawing.Size(72, 23);
			this.btnCleariPod.TabIndex = 4;
			this.btnCleariPod.Text = "Clear iPod";
			this.btnCleariPod.Click += new System.EventHandler(this.btnCleariPod_Click);
			// 
			// btnSettings
			// 
			this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSettings.Location = new System.Drawing.Point(168, 8);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(72, 23);
			this.btnSettings.TabIndex = 2;
			this.btnSettings.Text = "Settings...";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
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
			this.btnSync.Location = new System.Drawing.Point(488, 8);
			this.btnSync.Name = "btnSync";
			this.btnSync.Size = new System.Drawing.Size(72, 23);
			this.btnSync.TabIndex = 3;
			this.btnSync.Text = "Sync Now";
			this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
			// 
			// lvwItems
			// 
			this.lvwItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvwItems.CheckBoxes = true;
			this.lvwItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.sync,
																					   this.id,
																					   this.code,
																					   this.theater,
																					   this.province,
																					   this.city,
																					   this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(568, 408);
			this.lvwItems.TabIndex = 0;
			this.lvwItems.View = System.Windows.Forms.View.Details;
			this.lvwItems.Resize += new System.EventHandler(this.lvwItems_Resize);
			this.lvwItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvwItems_ItemCheck);
			// 
			// sync
			// 
			this.sync.Text = "Sync";
			// 
			// id
			// 
			this.id.Text = "Id";
			this.id.Width = 0;
			// 
			// code
			// 
			this.code.Text = "code";
			this.code.Width = 0;
			// 
			// theater
			// 
			this.theater.Text = "Theater";
			this.theater.Width = 150;
			// 
			// province
			// 
			this.province.Text = "Province";
			this.province.Width = 150;
			// 
			// city
			// 
			this.city.Text = "City";
			this.city.Width = 150;
			// 
			// spacer
			// 
			this.spacer.Text = "";
			// 
			// ShowtimesTribute
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.CanSync = true;
			this.Caption = "Showtimes (Canada)";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "You can get showtimes for theaters throughout Canada. You\'ll be able to view the" +
				" showtimes for selected theaters on your iPod either by theater or by movie.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.Name = "ShowtimesTribute";
			this.ShortCaption = "Movies";
			this.ShortDescription = "Showtimes (Canada) from Tribute";
			this.Size = new System.Drawing.Size(568, 440);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.Load += new System.EventHandler(this.ShowtimesTribute_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Fills the list once the control loads, after the constructor has prepared the data set.
		/// </summary>
		private void ShowtimesTribute_Load(object sender, EventArgs e) 
		{
			RefreshData();
		}

		/// <summary>
		/// Rebuilds every list row from the table. Subitem 1 holds the id, which the remove and
		/// check handlers parse back to find the record, and subitem 2 holds the code; both columns
		/// have zero width.
		/// </summary>
		private void RefreshData() 
		{
			bool alt = false;

			this.lvwItems.Items.Clear();
			foreach (DataRow dr in this.ds.Tables[0].Rows) 
			{
				ListViewItem li = new ListViewItem("");
				li.SubItems.Add(dr["id"].ToString());
				li.SubItems.Add(dr["code"].ToString());
				li.SubItems.Add(dr["name"].ToString());
				li.SubItems.Add(dr["province"].ToString());
				li.SubItems.Add(dr["city"].ToString());
				li.Checked = Convert.ToBoolean(dr["sync"]);

				//Set colours to match iTunes
				if (alt)	li.BackColor = Color.FromArgb(237, 243, 254);
				else		li.BackColor = Color.White;
				// Flipping after each row makes the first row white and tints every second row
				// after it.
				alt = !alt;
				li.UseItemStyleForSubItems = true;
				//End iTunes style
				
				this.lvwItems.Items.Add(li);
			}
		}

		private void Save() 
		{
			ds.WriteXml(dbFile, XmlWriteMode.WriteSchema);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Asks for a province and city, shows the theaters found there, and appends each picked
		/// theater as an unchecked row. The province and city come from the search dialog rather
		/// than the picked table.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e) 
		{
			SearchParameters sp = new SearchParameters();
			if (sp.ShowDialog() == DialogResult.OK) 
			{
				string province = sp.Province;
				string city = sp.City;

				MessageStart("Downloading...", "Getting theater information from internet...", false);
				// Lets the busy message paint before the theater list is built.
				Application.DoEvents();
				TheaterList tl = new TheaterList(province, city);
				MessageStop();

				if (tl.ShowDialog() == DialogResult.OK) 
				{
					DataTable dt = tl.GetTheaterTable();

					int newID = 0;

					// New ids continue from the highest existing one. With ids 3 and 7 stored, two
					// picked theaters get 8 and 9, and an empty table starts at 1. Column 0 is id
					// in the table the constructor builds.
					DataRow[] drs = ds.Tables[0].Select("", "id DESC");
					if (drs.Length > 0)
						newID = Convert.ToInt32(drs[0][0]);

					foreach (DataRow dr in dt.Rows) 
					{
						newID++;

						DataRow newDR = ds.Tables[0].NewRow();
						newDR["id"] = newID;
						newDR["code"] = dr["code"].ToString();
						newDR["name"] = dr["name"].ToString();
						newDR["province"] = province;
						newDR["city"] = city;
						newDR["sync"] = false;
						ds.Tables[0].Rows.Add(newDR);
						Save();
						RefreshData();
					}
				}
			}
		}

		/// <summary>
		/// Looks up the selected row's record by the id in its hidden subitem. It deletes only
		/// after the user confirms, then saves and redraws the list.
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e) 
		{
			if (this.lvwItems.SelectedItems.Count > 0) 
			{
				int id = int.Parse(this.lvwItems.SelectedItems[0].SubItems[1].Text);
				DataRow[] dr = ds.Tables[0].Select("id = " + id.ToString());
				
				if (dr.Length > 0) 
				{
					if (MessageBox.Show("Are you sure you want to delete the entry for " + dr[0]["name"].ToString() + "?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
					{
						dr[0].Delete();
						Save();
						RefreshData();
					}
				}
			}
		}

		/// <summary>
		/// This event fires before the checkbox changes, so the stored flag takes the incoming
		/// NewValue rather than the item's current state.
		/// </summary>
		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) 
		{
			int id = int.Parse(this.lvwItems.Items[e.Index].SubItems[1].Text);
			DataRow[] dr = ds.Tables[0].Select("id = " + id.ToString());

			if (dr.Length > 0) 
			{
				dr[0]["sync"] = e.NewValue;
				Save();
			}
		}

		private void btnSettings_Click(object sender, System.EventArgs e) 
		{
			new Settings().ShowDialog();
		}

		private void btnSync_Click(object sender, System.EventArgs e) 
		{
			Sync();
		}

		/// <summary>
		/// Performs the synchronization process.
		/// </summary>
		private void Sync() 
		{
			InternetLibrary il = new InternetLibrary();
			SettingsDB settings = new SettingsDB();
			// B writes both layouts, T only theater-first and M only movie-first. With any other
			// value the loop at 546 writes nothing.
			string orgSetting = settings.Get("Movies - Tribute", "Orgnization", "B").ToUpper();
			DataTable dt = new DataTable();
			dt.Columns.Add("theaterid", Type.GetType("System.Int32"));
			dt.Columns.Add("date", Type.GetType("System.DateTime"));
			dt.Columns.Add("moviename", Type.GetType("System.String"));
			dt.Columns.Add("rating", Type.GetType("System.String"));
			dt.Columns.Add("showtimes", Type.GetType("System.String"));

			int cnt = 0;
			int total = 0;
			int days;
			int dayOffset;
			string type;
			string city;
			string sUrl;
			string strHTML;
			DateTime day;
			DataRow dr;
			string sMovie;
			string sRated;
			string sTimes;
			int i;
			int j;
			int k;

			// The checked count sets the progress maximum before any download starts.
			foreach (DataRow row in this.ds.Tables[0].Rows) 
				if (Convert.ToBoolean(row["sync"]) == true) total++;

			try 
			{
				//Get the number of days the user wants
				days = Convert.ToInt32(settings.Get("Movies - Tribute", "Days", "7"));

				ProgressStart("Synchronizing...", "Showtimes - Tribute...", 0, total, cnt, true);
				// The old notes are removed before new ones are written. If the user cancels, the
				// writing phase is skipped and the folder stays empty.
				NotesLibrary.DeleteNoteDirectory(this.iPodDrive, "Showtimes - Tribute");

				//Go through each line synced and get the times
				foreach (DataRow row in this.ds.Tables[0].Rows) 
				{
					// Cancelling is checked once per theater, so the theater in progress finishes
					// all its days first.
					if (GetProgressCancelled() == false && Convert.ToBoolean(row["sync"]) == true) 
					{
						cnt++;
						ProgressUpdate("Synchronizing Showtimes - Tribute:\r\n\r\n" + row["name"].ToString(), cnt);

						type = "3";
						city = HttpUtility.UrlEncode(row["city"].ToString().Replace("'", "''"));
						// An empty city switches the query type from 3 to 1.
						if (city == null || city == "") type="1";

						//Run through each day we're going to get times for
						for (dayOffset = 0; dayOffset < days; dayOffset++) 
						{
							day = DateTime.Today.AddDays(dayOffset);

							// http://tribute.ca/showtimes/fullSearchAction.asp?caseTypes=3&province=Ontario&city=London&theatre=Galaxy&movies=NA&dates=12/27/2002
							sUrl = "http://tribute.ca/showtimes/fullSearchAction.asp?caseTypes=" + type + "&province=" + row["province"].ToString() + 
								"&city=" + city +
								"&theatre=" + HttpUtility.UrlEncode(row["name"].ToString().Replace("'", "''")) + "&movies=NA" +
								"&dates=" + day.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
							strHTML = il.WebDownloadToString(sUrl);
							// Download failures come back as text starting with ERROR:. That day
							// is logged and skipped, and the other days still run.
							if (strHTML.StartsWith("ERROR:") == false) 
							{
								if (strHTML.IndexOf("No results for the selected") == -1) 
								{
									k = 0;
									do 
									{
										try 
										{
											// Each pass searches from just past the last title
											// found, and the loop ends when no further title tag
											// remains.
											k = strHTML.IndexOf("<A class=\"MovieTitle\"", k+1);
											if (k > -1) 
											{
												//<A class="MovieTitle" href="detail.asp?movieshowtime_id=1205787">Black Knight - [PG] </A>

												//Get Name
												i = strHTML.IndexOf(">", k);
												j = strHTML.IndexOf("</A>", i);
												sMovie = strHTML.Substring(i + 1, j - i - 1).Replace("\r", "").Replace("\n", "").Trim();

												//Get Rated
												i = strHTML.IndexOf("[", j);
												j = strHTML.IndexOf("]", i);
												// The rating is the next bracketed text after the
												// title's closing anchor.
												sRated = strHTML.Substring(i + 1, j - i - 1).Replace("\r", "").Replace("\n", "").Trim();

												//Get Times
												i = j + 1;
												// Showtimes are whatever text lies after the
												// rating's ']' up to the next closing tag, with
												// &nbsp; turned into spaces.
												j = strHTML.IndexOf("</", i);
												sTimes = strHTML.Substring(i, j - i).Replace("&nbsp;", " ").Replace("\r", "").Replace("\n", "").Trim();

												//Save
												dr = dt.NewRow();
												dr["theaterid"] = row["id"];
												dr["date"] = day;
												dr["moviename"] = sMovie;
												dr["rating"] = sRated;
												dr["showtimes"] = sTimes;
												dt.Rows.Add(dr);
											}
										} 
										catch (Exception ex) 
										{
											// A title whose markers are missing makes Substring
											// throw. The error is logged, k already points past
											// that title, and the loop moves on to the next one.
											LogFile.WriteLog("ShowtimesTributePlugin.ShowtimesTribute.Sync", ex.Message, true, true);
										}
									}
									while (k > -1);
								}
							}
							else 
							{
								LogFile.WriteLog("ShowtimesTributePlugin.ShowtimesTribute.Sync", "Web Download Error:\r\n" + strHTML, true, true);
							}
						}
					}
				}

				//Time to process the data we downloaded
				if (GetProgressCancelled() == false) 
				{
					DataRow[] drs;
					string theater;
					string province;
					int ithelper;
					string fileNameSpace;
					string dirname;
					string notefile;

					//Write each line to the iPod, in the best fashion as specified
					foreach (DataRow dtdr in dt.Rows) 
					{
						//Get the theater information
						drs = ds.Tables[0].Select("id = " + dtdr["theaterid"].ToString());
						// Results whose theater id no longer matches a stored row are dropped.
						if (drs.GetLength(0) > 0) 
						{
							theater = drs[0]["name"].ToString();
							province = drs[0]["province"].ToString();
							city = "";
							if (drs[0]["city"] != null) city = drs[0]["city"].ToString();

							//Write the info in By Theatre or By Movie format
							for (ithelper = 0; ithelper < 2; ithelper++) 
							{
								// With B, pass 0 writes under a By Theatre folder and pass 1 under
								// By Movie. T and M write their single layout directly under the
								// date folder.
								if (orgSetting == "B" || (orgSetting == "T" && ithelper == 0) || (orgSetting == "M" && ithelper == 1)) 
								{
									if (ithelper == 0) 
									{
										if (orgSetting == "B") fileNameSpace = @"\By Theatre\";
										else fileNameSpace = @"\";

										// Slashes in the short date become dashes so the date can
										// serve as one folder name.
										dirname = ((DateTime)dtdr["date"]).ToShortDateString().Replace(@"\", "-").Replace("/", "-") + fileNameSpace + theater;
										notefile = dtdr["moviename"].ToString();
									}
									else 
									{
										if (orgSetting == "B") fileNameSpace = @"\By Movie\";
										else fileNameSpace = @"\";

										dirname = ((DateTime)dtdr["date"]).ToShortDateString().Replace(@"\", "-").Replace("/", "-") + fileNameSpace + dtdr["moviename"].ToString();
										notefile = theater;
									}

									dirname = Utilities.MakeValidFileSystemName(dirname, true);
									//Create the time information
									StringBuilder sb = new StringBuilder();
									sb.Append("Date:     " + ((DateTime)dtdr["date"]).ToShortDateString() + "\r\n\r\n");
									sb.Append("Theatre:  " + theater + "\r\n\r\n");
									sb.Append("Province: " + province + "\r\n\r\n");
									// The city line is added only when the stored city is
									// non-empty.
									if (city.Length > 0) 
										sb.Append("City:     " + city + "\r\n\r\n");
									sb.Append("Movie:    " + dtdr["moviename"].ToString() + "\r\n\r\n");
									sb.Append("Rating:   " + dtdr["rating"].ToString() + "\r\n\r\n");
									sb.Append("Showtime: " + dtdr["showtimes"].ToString() + "\r\n\r\n");

									//Save this to disk
									NotesLibrary.TransferNoteToiPod(iPodDrive, notefile, sb.ToString(), @"Showtimes - Tribute\" + dirname);
								}
							}
						}
					}
				}
			} 
			catch (Exception ex) 
			{
				LogFile.WriteLog("ShowtimesTribute.Sync", ex.Message, true, true);
			}
			finally 
			{
				// Runs on success, cancellation and failure alike, so the progress display is
				// always closed.
				ProgressStop();
			}
		}

		#endregion

		private void lvwItems_Resize(object sender, System.EventArgs e)
		{
			Utilities.ResizeLastListViewColumn(lvwItems);
		}

		private void RemoveAllData() 
		{
			NotesLibrary.DeleteNoteDirectory(this.iPodDrive, "Showtimes - Tribute");
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			// The second button, No, is the default, so pressing Enter does not clear the device.
			if (MessageBox.Show("This will clear the iPod of all data that this plugin has put onto the connected iPod. Are you sure you want to do this?", "Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) 
			{
				RemoveAllData();
			}
		}
	}

}
