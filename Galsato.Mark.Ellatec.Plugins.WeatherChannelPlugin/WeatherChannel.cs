using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Text;
using System.Resources;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.WeatherChannelPlugin
{
	public class WeatherChannel : InternetPlugin
	{
		#region User Code
		private string dbFile;
		private DataSet ds;
		private XmlNodeList items;
		private XmlDocument doc = new XmlDocument();
		#endregion
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader sync;
		private System.Windows.Forms.ColumnHeader Id;
		private System.Windows.Forms.ColumnHeader Code;
		private System.Windows.Forms.ColumnHeader Description;
		private System.Windows.Forms.ColumnHeader spacer;
		private System.Windows.Forms.Button btnCleariPod;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes the plugin, loads the db file or creates a new table with its columns
		/// </summary>
		public WeatherChannel()
		{
			InitializeComponent();

            ds = new DataSet();
            dbFile = this.DataPath + "\\Weather Channel.xml";
            if (File.Exists(dbFile))
            {
                // The file is read with its embedded schema, so column types come from the file
                // rather than from the column list below; the table is always addressed as
                // Tables[0].
                ds.ReadXml(dbFile, XmlReadMode.ReadSchema);
				UpgradeData();
            }
            else
            {
                // The table name encodes the product version with dots replaced, e.g. "1.2.0"
                // becomes "v1_2_0"; UpgradeData compares against the same form, so both places
                // must build it identically.
                DataTable tbl = new DataTable("v" + this.ProductVersion.Replace(".", "_"));
                tbl.Columns.Add(new DataColumn("id", Type.GetType("System.Int32")));
                tbl.Columns.Add(new DataColumn("sync", Type.GetType("System.Boolean")));
                tbl.Columns.Add(new DataColumn("code", Type.GetType("System.String")));
                tbl.Columns.Add(new DataColumn("days", Type.GetType("System.Int32")));
                tbl.Columns.Add(new DataColumn("scale", Type.GetType("System.String")));
                tbl.Columns.Add(new DataColumn("description", Type.GetType("System.String")));
                ds.Tables.Add(tbl);
            }
		}

		/// <summary>
		/// Upgrades data when updating plugins
		/// </summary>
		private void UpgradeData()
		{
			string tableName = "v" + this.ProductVersion.Replace(".", "_");
			// Renaming the table and saving happens only when the stored name differs from the
			// current version's name, so a file already at this version is not rewritten on every
			// start.
			if (ds.Tables[0].TableName != tableName)
			{
				ds.Tables[0].TableName = tableName;
				Save();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WeatherChannel));
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnCleariPod = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.lvwItems = new System.Windows.Forms.ListView();
			this.sync = new System.Windows.Forms.ColumnHeader();
			this.Id = new System.Windows.Forms.ColumnHeader();
			this.Code = new System.Windows.Forms.ColumnHeader();
			this.Description = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnCleariPod);
			this.pnlButtons.Controls.Add(this.btnEdit);
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnAdd);
			this.pnlButtons.Controls.Add(this.btnSync);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 272);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(432, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnCleariPod
			// 
			this.btnCleariPod.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnCleariPod.Location = new System.Drawing.Point(256, 8);
			this.btnCleariPod.Name = "btnCleariPod";
			this.btnCleariPod.Size = new System.Drawing.Size(72, 23);
			this.btnCleariPod.TabIndex = 4;
			this.btnCleariPod.Text = "Clear iPod";
			this.btnCleariPod.Click += new System.EventHandler(this.btnCleariPod_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnEdit.Location = new System.Drawing.Point(168, 9);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(72, 23);
			this.btnEdit.TabIndex = 2;
			this.btnEdit.Text = "Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnRemove.Location = new System.Drawing.Point(88, 8);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(72, 23);
			this.btnRemove.TabIndex = 1;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAdd.Location = new System.Drawing.Point(8, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(72, 23);
			this.btnAdd.TabIndex = 0;
			this.btnAdd.Text = "Add...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnSync
			// 
			this.btnSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSync.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSync.Location = new System.Drawing.Point(352, 8);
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
																					   this.Id,
																					   this.Code,
																					   this.Description,
																					   this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(432, 272);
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
			// Code
			// 
			this.Code.Text = "Code";
			this.Code.Width = 100;
			// 
			// Description
			// 
			this.Description.Text = "Description";
			this.Description.Width = 200;
			// 
			// spacer
			// 
			this.spacer.Text = "";
			// 
			// WeatherChannel
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.CanSync = true;
			this.Caption = "Weather";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "Download weather forecasts from the internet to your iPod.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "WeatherChannel";
			this.ShortCaption = "Weather";
			this.ShortDescription = "Get weather forecasts";
			this.Size = new System.Drawing.Size(432, 304);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.Load += new System.EventHandler(this.WeatherChannel_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Internet Information
		/// <summary>
		/// Synchronizes the information from the internet to the computer
		/// </summary>
		public override void Synchronize()
		{
			Sync();
			base.Synchronize ();
		}
		#endregion

		#region iPod Data Handling
		/// <summary>
		/// Handles changes to the connected iPod
		/// </summary>
		public override void iPodChanged()
		{
			// Sync and clear need a mounted player because both write to or delete from its note
			// folder.
			btnSync.Enabled = this.iPodMounted;
			btnCleariPod.Enabled = this.iPodMounted;
			base.iPodChanged ();
		}

		/// <summary>
		/// Removes all data the plugin has put on the iPod
		/// </summary>
		public override void RemoveDataFromiPod()
		{
			RemoveAllData();
			base.RemoveDataFromiPod();
		}
		#endregion

		#region Plugin Data
		/// <summary>
		/// Refresh the plugin with all the latest data (ui)
		/// </summary>
		private void WeatherChannel_Load(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Refresh the plugin with all the latest data (non-ui)
		/// </summary>
		private void RefreshData()
		{
			// Prep Data
			bool tinted = false;
			lvwItems.Items.Clear();

			// Fill Channels
			ListViewItem item;
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// The first column holds only the checkbox; the hidden zero-width second column
				// carries the row id that the edit, remove and check handlers parse back to find
				// the DataRow.
				item = new ListViewItem("");
				item.SubItems.Add(dr["id"].ToString());
				item.SubItems.Add(dr["code"].ToString());
				item.SubItems.Add(dr["description"].ToString());
				item.Checked = Convert.ToBoolean(dr["sync"]);
				// The tint applies to the whole row because UseItemStyleForSubItems is set below.
				if (tinted)
					item.BackColor = Color.FromArgb(237, 243, 254);
				else
					item.BackColor = Color.White;
				// Toggling after each row alternates the background so every second row is tinted.
				tinted = !tinted;
				item.UseItemStyleForSubItems = true;
				lvwItems.Items.Add (item);
			}
		}

		/// <summary>
		/// Saves all the data in the plugin
		/// </summary>
		private void Save()
		{
			ds.WriteXml(dbFile, System.Data.XmlWriteMode.WriteSchema);
		}
		#endregion

		#region UI Events
		/// <summary>
		/// Edits a code
		/// </summary>
		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			// Get Selected
			if (lvwItems.SelectedItems.Count > 0)
			{
				int id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				DataRow[] select = ds.Tables[0].Select ("id = " + id.ToString());
				if (select.Length > 0)
				{
					DataRow dr = select[0];

					Edit edit = new Edit();
					edit.Code = dr["code"].ToString();
					edit.Days = Convert.ToInt32(dr["days"]);
					edit.TemperatureScale = dr["scale"].ToString();
					edit.Description = dr["description"].ToString();
					if (edit.ShowDialog() == DialogResult.OK)
					{
						dr["code"] = edit.Code;
						dr["days"] = edit.Days;
						dr["scale"] = edit.TemperatureScale;
						dr["description"] = edit.Description;
						Save();
						RefreshData();
					}
					edit.Dispose();
				}
			}
		}

		/// <summary>
		/// Adds a code
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			Edit edit = new Edit();
			if (edit.ShowDialog() == DialogResult.OK)
			{
				// Get New ID
				int newId = 0;
				// The new id is one more than the highest existing id, e.g. ids 1, 2, 5 give 6; on
				// an empty table it is 1. Ids of deleted rows below the maximum are not reused.
				DataRow[] row = ds.Tables[0].Select("", "id DESC");
				if (row.Length > 0)
					newId = Convert.ToInt32(row[0][0]);
				newId++;

				DataRow dr = ds.Tables[0].NewRow();
				dr["id"] = newId;
				dr["code"] = edit.Code;
				dr["days"] = edit.Days;
				dr["scale"] = edit.TemperatureScale;
				dr["description"] = edit.Description;
				// New locations start unchecked, so they are not downloaded until the user ticks
				// them in the list.
				dr["sync"] = false;
				ds.Tables[0].Rows.Add (dr);
				Save();
				RefreshData();
			}
		}

		/// <summary>
		/// Removes a code
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if (lvwItems.SelectedItems.Count > 0)
			{
				int id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				DataRow[] select = ds.Tables[0].Select ("id = " + id.ToString());
				if (select.Length > 0)
				{
					if (MessageBox.Show ("Are you sure you want to delete the entry for " + select[0]["description"].ToString() + "?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						// Delete marks the row; because Save writes the whole data set, the
						// removal is persisted at once and RefreshData rebuilds the list from the
						// remaining rows.
						select[0].Delete();
						Save();
						RefreshData();
					}
				}
			}
		}

		/// <summary>
		/// Synchronizes the weather
		/// </summary>
		private void btnSync_Click(object sender, System.EventArgs e)
		{
			Sync();
		}

		/// <summary>
		/// Synchronizes with the internet
		/// </summary>
		private void Sync()
		{
			InternetLibrary lib = new InternetLibrary();
			lib.GetProgressCancelled += new GetProgressCancelledDelegate(this.GetProgressCancelled);

			// Process Channels
			int totalCount = 0;
			// totalCount is the number of checked rows and is the progress maximum; count advances
			// only for rows actually downloaded, so cancelling leaves the bar short of the
			// maximum.
			int count = 0;
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				if (Convert.ToBoolean(dr["sync"]))
					totalCount++;
			}

			try
			{
				ProgressStart ("Synchronizing...", "Weather Channel locations...", 0, totalCount, count, true);

				// Delete Old Notes
				NotesLibrary.DeleteNoteDirectory(iPodDrive, "Weather Channel");

				// Download Now
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					// Cancellation is checked per row, so the location already being downloaded
					// finishes before the loop stops.
					if (!GetProgressCancelled() && Convert.ToBoolean(dr["sync"]))
					{
						count++;
						ProgressUpdate ("Synchronizing Weather Channel location:\r\n\r\n" + dr["description"].ToString(), count);

						// Grab Settings
						string code = dr["code"].ToString();
						int days = Convert.ToInt32(dr["days"]);
						string tempScale;
						string distScale;
						string speedScale;
						string pressureScale;
						// Any value other than "METRIC" (case-insensitive), including an empty
						// scale, falls back to Fahrenheit, miles and inches.
						if (dr["scale"].ToString().ToUpper() == "METRIC")
						{
							tempScale = "C";
							distScale = "k";
							speedScale = "k";
							pressureScale = "m";
						}
						else
						{
							tempScale = "F";
							distScale = "m";
							speedScale = "m";
							pressureScale = "i";
						}
						
						try
						{
							// Download Weather
							string tempURL = "http://xml.weather.com/weather/local/" + code + "?cc=*&dayf=" + days.ToString();
							// All four unit strings are always set above, so each of these query
							// parameters is always appended.
							if (tempScale.Length > 0)
								tempURL += "&ut=" + tempScale;
							if (distScale.Length > 0)
								tempURL += "&ud=" + distScale;
							if (speedScale.Length > 0)
								tempURL += "&us=" + speedScale;
							if (pressureScale.Length > 0)
								tempURL += "&up=" + pressureScale;
							string rss = lib.WebDownloadToString(tempURL);
							// A download failure is reported as a string beginning with "ERROR:";
							// Substring(6) below strips exactly that six-character prefix for the
							// message.
							if (!rss.StartsWith("ERROR:"))
							{
								if (rss.IndexOf("Invalid location") == -1)
								{
									if (rss.StartsWith("<?xml")) // Sanity Check!
									{
										// Parse XML
										string us_temp = "F";
										string us_dist = "mi";
										string us_speed = "mph";
										string us_pressure = "in";
										string us_UV = "in";
										// The document is kept in the shared field because
										// GetForecast reads it afterwards; it must be loaded
										// before the forecast loop runs.
										doc.LoadXml(rss);
										StringBuilder sb = new StringBuilder();

										// Head
										items = doc.GetElementsByTagName("head");
										foreach (XmlNode node in items)
										{
											// DoEvents keeps the window responsive during the long
											// synchronous download, but also lets other UI events
											// run in the middle of Sync.
											Application.DoEvents();
											// Unit labels from the feed's head element replace the
											// defaults set above; a missing child element throws
											// and the catch below reports the error for this
											// location only.
											us_temp = node.SelectSingleNode("ut").InnerText;
											us_dist = node.SelectSingleNode("ud").InnerText;
											us_speed = node.SelectSingleNode("us").InnerText;
											us_pressure = node.SelectSingleNode("up").InnerText;
											us_UV = node.SelectSingleNode("ur").InnerText;
										}
										
										// Loc
										items = doc.GetElementsByTagName("loc");
										foreach (XmlNode node in items)
										{
											Application.DoEvents();
											string dnam = node.SelectSingleNode("dnam").InnerText;
											string tm = node.SelectSingleNode("tm").InnerText;
											string sunr = node.SelectSingleNode("sunr").InnerText;
											string suns = node.SelectSingleNode("suns").InnerText;
											string zone = node.SelectSingleNode("zone").InnerText;
											sb.Append (dnam + "\r\n");
											sb.Append (tm + "\r\n");
											sb.Append ("\r\n");
											sb.Append ("Sunrise: " + sunr + "\r\n");
											sb.Append ("Sunset: " + suns + "\r\n");
										}

										// Current Conditions
										items = doc.GetElementsByTagName("cc");
										foreach (XmlNode node in items)
										{
											Application.DoEvents();
											string lsup = node.SelectSingleNode("lsup").InnerText;
											string obst = node.SelectSingleNode("obst").InnerText;
											string tmp = node.SelectSingleNode("tmp").InnerText;
											string flik = node.SelectSingleNode("flik").InnerText;
											string t = node.SelectSingleNode("t").InnerText;
											string bar_r = node.SelectSingleNode("bar/r").InnerText;
											string bar_d = node.SelectSingleNode("bar/d").InnerText;
											string wind_s = node.SelectSingleNode("wind/s").InnerText;
											string wind_gust = node.SelectSingleNode("wind/gust").InnerText;
											string wind_d = node.SelectSingleNode("wind/d").InnerText;
											string wind_t = node.SelectSingleNode("wind/t").InnerText;
											// "N/A" values are written without a unit so the note
											// does not show things like "N/A°F".
											if (tmp != "N/A")
												tmp = tmp + "&deg;" + us_temp;
											if (flik != "N/A")
												flik = flik + "&deg;" + us_temp;
											if (bar_r != "N/A")
												bar_r = bar_r + " " + us_pressure;
											if (wind_s != "N/A")
												wind_s = wind_s + " " + us_speed;
											if (wind_gust != "N/A")
												wind_gust = wind_gust + " " + us_speed;
											sb.Append ("Current\r\n");
											sb.Append (lsup + "\r\n");
											sb.Append (obst + "\r\n");
											sb.Append ("--------------\r\n");
											sb.Append (t + "\r\n");
											sb.Append ("Temp: " + tmp + "\r\n");
											sb.Append ("Feels Like: " + flik + "\r\n");
											sb.Append ("Barometer: " + bar_r + " (" + bar_d + ")\r\n");
											sb.Append ("Wind: " + wind_s + " " + wind_t + "\r\n");
											sb.Append ("Wind Gusts: " + wind_gust + "\r\n");
										}

										// Forecast
										for (int i = 0; i < days; i++)
											sb.Append (GetForecast(i) + "\r\n");

										// Save
										NotesLibrary.TransferNoteToiPod(iPodDrive, dr["description"].ToString(), sb.ToString(), "Weather Channel");
									}
									else // Invalid Web Page
										MessageBox.Show ("Weather forecast not available for " + dr["description"].ToString(), "Forecast Unavailable", MessageBoxButtons.OK, MessageBoxIcon.Information);
								}
								else // Invalid Location
									MessageBox.Show ("Invalid location provided", "Invalid RSS Feed", MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
							else // Download Error
								MessageBox.Show (rss.Substring(6), "Web Download Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						catch (Exception ex)
						{
							MessageBox.Show (ex.Message, "Transfer Weather Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
			catch (Exception e)
			{
				LogFile.WriteLog ("WeatherChannel.Sync", e.Message, true, true);
			}
			finally
			{
				// Stop Progress
				ProgressStop();
			}
		}

		/// <summary>
		/// Gets a forecast for a specific day
		/// </summary>
		private string GetForecast(int DayIncrement)
		{
			try
			{
				string us_temp = "F";
				string us_dist = "mi";
				string us_speed = "mph";
				string us_pressure = "in";
				string us_UV = "in";
				StringBuilder sb = new StringBuilder();

				// Head
				items = doc.GetElementsByTagName("head");
				foreach (XmlNode node in items)
				{
					Application.DoEvents();
					us_temp = node.SelectSingleNode("ut").InnerText;
					us_dist = node.SelectSingleNode("ud").InnerText;
					us_speed = node.SelectSingleNode("us").InnerText;
					us_pressure = node.SelectSingleNode("up").InnerText;
					us_UV = node.SelectSingleNode("ur").InnerText;
				}
									
				// Forecast (Day View)
				items = doc.GetElementsByTagName("day");
				foreach (XmlNode node in items)
				{
					// Day elements are matched by their "d" attribute, not by position; a
					// non-numeric value throws and the whole day falls into the catch below.
					string d = node.Attributes.GetNamedItem("d").InnerText;
					if (int.Parse(d) == DayIncrement)
					{
						string t = node.Attributes.GetNamedItem("t").InnerText;
						string dt = node.Attributes.GetNamedItem("dt").InnerText;
						string hi = node.SelectSingleNode("hi").InnerText;
						string low = node.SelectSingleNode("low").InnerText;
						string sunr = node.SelectSingleNode("sunr").InnerText;
						string suns = node.SelectSingleNode("suns").InnerText;
						if (hi != "N/A")
							hi = hi + "&deg;" + us_temp;
						if (low != "N/A")
							low = low + "&deg;" + us_temp;
						sb.Append (t + "\r\n");
						sb.Append (dt + "\r\n");
						sb.Append ("--------------\r\n");
						sb.Append ("High: " + hi + "\r\n");
						sb.Append ("Low: " + low + "\r\n");
						sb.Append ("Sunrise: " + sunr + "\r\n");
						sb.Append ("Sunset: " + suns + "\r\n");

						// Parts
						foreach (XmlNode part in node.SelectNodes("part"))
						{
							string p = part.Attributes.GetNamedItem("p").InnerText;
							// Only parts marked "d" or "n" are written; any other part value is
							// skipped.
							if (p == "d")
							{
								// Day
								string dt_t = part.SelectSingleNode("t").InnerText;
								string dt_wind_s = part.SelectSingleNode("wind/s").InnerText;
								string dt_wind_gust = part.SelectSingleNode("wind/gust").InnerText;
								string dt_wind_d = part.SelectSingleNode("wind/d").InnerText;
								string dt_wind_t = part.SelectSingleNode("wind/t").InnerText;
								string dt_ppcp = part.SelectSingleNode("ppcp").InnerText;
								string dt_hmid = part.SelectSingleNode("hmid").InnerText;
								if (dt_wind_s != "N/A")
									dt_wind_s = dt_wind_s + " " + us_speed;
								if (dt_wind_gust != "N/A")
									dt_wind_gust = dt_wind_gust + " " + us_speed;
								if (dt_ppcp != "N/A")
									dt_ppcp = dt_ppcp + "%";
								if (dt_hmid != "N/A")
									dt_hmid = dt_hmid + "%";
								sb.Append ("\r\nDAY:\r\n");
								sb.Append (dt_t + "\r\n");
								sb.Append ("Wind: " + dt_wind_s + " " + dt_wind_t + "\r\n");
								sb.Append ("Wind Gusts: " + dt_wind_gust + "\r\n");
								sb.Append ("Percip: " + dt_ppcp + "\r\n");
								sb.Append ("Humidity: " + dt_hmid + "\r\n");
							}
							if (p == "n")
							{
								// Night
								string nt_t = part.SelectSingleNode("t").InnerText;
								string nt_wind_s = part.SelectSingleNode("wind/s").InnerText;
								string nt_wind_gust = part.SelectSingleNode("wind/gust").InnerText;
								string nt_wind_d = part.SelectSingleNode("wind/d").InnerText;
								string nt_wind_t = part.SelectSingleNode("wind/t").InnerText;
								string nt_ppcp = part.SelectSingleNode("ppcp").InnerText;
								string nt_hmid = part.SelectSingleNode("hmid").InnerText;
								if (nt_wind_s != "N/A")
									nt_wind_s = nt_wind_s + " " + us_speed;
								if (nt_wind_gust != "N/A")
									nt_wind_gust = nt_wind_gust + " " + us_speed;
								if (nt_ppcp != "N/A")
									nt_ppcp = nt_ppcp + "%";
								if (nt_hmid != "N/A")
									nt_hmid = nt_hmid + "%";
								sb.Append ("\r\nNIGHT:\r\n");
								sb.Append (nt_t + "\r\n");
								sb.Append ("Wind: " + nt_wind_s + " " + nt_wind_t + "\r\n");
								sb.Append ("Wind Gusts: " + nt_wind_gust + "\r\n");
								sb.Append ("Percip: " + nt_ppcp + "\r\n");
								sb.Append ("Humidity: " + nt_hmid + "\r\n");
							}
						}
					}
				}
									
				return sb.ToString();
			}
			catch (Exception e)
			{
				LogFile.WriteLog ("WeatherChannel.GetForecast", e.Message, true, true);
				return "";
			}
		}

		/// <summary>
		/// Saves the check state when the item is checked
		/// </summary>
		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// This handler also fires while RefreshData sets Checked on each new item, so each
			// load can trigger one Save per row.
			int id = int.Parse(lvwItems.Items[e.Index].SubItems[1].Text);
			DataRow[] select = ds.Tables[0].Select ("id = " + id.ToString());
			if (select.Length > 0)
			{
				// e.NewValue is the state the item is about to take, not the current Checked
				// value, which is why it is stored here rather than item.Checked. Every change is
				// written to disk immediately.
				select[0]["sync"] = e.NewValue;
				Save();
			}
		}
		
		/// <summary>
		/// Updates list columns when the list is resized
		/// </summary>
		private void lvwItems_Resize(object sender, System.EventArgs e)
		{
			Utilities.ResizeLastListViewColumn (lvwItems);
		}
		#endregion

		private void RemoveAllData()
		{
			NotesLibrary.DeleteNoteDirectory(iPodDrive, "Weather Channel");
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			// The dialog defaults to No, so pressing Enter does not delete the notes.
			if (MessageBox.Show ("This will clear the iPod of all data that this plugin has put onto the connected iPod. Are you sure you want to do this?", "Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				RemoveAllData();
		}
	}
}
