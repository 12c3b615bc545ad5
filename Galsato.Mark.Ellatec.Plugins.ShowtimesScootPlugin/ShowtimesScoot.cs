using System;
using System.Data;			// DataSet, DataTable
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesScootPlugin
{
	public class ShowtimesScoot : InternetPlugin
	{
		#region Declarations

		// working database items
		private string dbFile;
		private DataSet ds;

		// UI controls
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader sync;
		private System.Windows.Forms.ColumnHeader id;
		private System.Windows.Forms.ColumnHeader code;
		private System.Windows.Forms.ColumnHeader theater;
		private System.Windows.Forms.ColumnHeader location;
		private System.Windows.Forms.ColumnHeader spacer;
		private System.Windows.Forms.Button btnCleariPod;
		private System.Windows.Forms.Button btnSettings;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Initialization

		public ShowtimesScoot()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize working data and backup file
			ds = new DataSet();										// place to store our data
			// DataPath comes from the base plugin class; the list is kept as XML with its schema
			// so ReadXml can rebuild the column types.
			dbFile = DataPath + "\\Showtimes Scoot.xml";			// store our file inthe plugin data area

			// read the backup data or create the structure
			if(File.Exists(this.dbFile))
			{
				// read the backup data
				ds.ReadXml(dbFile, XmlReadMode.ReadSchema);

				// upgrade if necessary
				UpgradeData();
			}
			else
			{
				// create a new datatable with a new name for the current version of the plugin
				DataTable tbl = new DataTable("v" + this.ProductVersion.Replace(".", "_"));

				// create columns
				tbl.Columns.Add(new DataColumn("id", System.Type.GetType("System.Int32")));
				tbl.Columns.Add(new DataColumn("sync", System.Type.GetType("System.Boolean")));
				tbl.Columns.Add(new DataColumn("code", System.Type.GetType("System.String")));
				tbl.Columns.Add(new DataColumn("name", System.Type.GetType("System.String")));
				tbl.Columns.Add(new DataColumn("locationname", System.Type.GetType("System.String")));
				tbl.Columns.Add(new DataColumn("locationcode", System.Type.GetType("System.String")));

				// add the table to our dataset
				ds.Tables.Add(tbl);
			}
		}

		// See if the data is an old version, if so, upgrade the table name so unmodified
		// data from old verions will get removed automatically. This routine isn't needed if
		// this is the first version of the data schema.
		private void UpgradeData()
		{
			// the table name should always be this current version
			string strTableName = "v" + this.ProductVersion.Replace(".", "_");

			// older versions used a differnet table name, so change it
			// and it will have the normal processing to upgrade old data
			if(this.ds.Tables[0].TableName != strTableName)
			{
				// rename the table to the current version
				this.ds.Tables[0].TableName = strTableName;

				// save the updated table name
				this.Save();
			}
		}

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

		// process the sync command - a simple wrapper calling the buttons code
		public override void Synchronize()
		{
			// sync the data
			this.Sync();
			
			// always call the parent class to let other plugins sync as well
			base.Synchronize();
		}

		// called when the iPod is changed so we can update plugin appropriately
		public override void iPodChanged()
		{
			// enable them
			this.btnSync.Enabled = this.iPodMounted;
			// Sync and clear both write to the player, so they are only usable while it is
			// mounted.
			this.btnCleariPod.Enabled = this.iPodMounted;

			// always call the parent class to let other plugins sync as well
			base.iPodChanged();
		}

		// Called by the program when the user wants to remove the plugin's data from the iPod
		public override void RemoveDataFromiPod()
		{
			// remove the data
			this.RemoveAllData();
			
			// always call the parent class to let other plugins remove as well
			base.RemoveDataFromiPod();
		}

		#endregion

		#region Auto Generated Code

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowtimesScoot));
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnCleariPod = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.lvwItems = new System.Windows.Forms.ListView();
			this.sync = new System.Windows.Forms.ColumnHeader();
			this.id = new System.Windows.Forms.ColumnHeader();
			this.code = new System.Windows.Forms.ColumnHeader();
			this.theater = new System.Windows.Forms.ColumnHeader();
			this.location = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnSettings);
			this.pnlButtons.Controls.Add(this.btnCleariPod);
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnAdd);
			this.pnlButtons.Controls.Add(this.btnSync);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 344);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(600, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnSettings
			// 
			this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSettings.Location = new System.Drawing.Point(168, 8);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(72, 23);
			this.btnSettings.TabIndex = 4;
			this.btnSettings.Text = "Settings...";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnCleariPod
			// 
			this.btnCleariPod.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCleariPod.Location = new System.Drawing.Point(256, 8);
			this.btnCleariPod.Name = "btnCleariPod";
			this.btnCleariPod.Size = new System.Drawing.Size(72, 23);
			this.btnCleariPod.TabIndex = 3;
			this.btnCleariPod.Text = "Clear iPod";
			this.btnCleariPod.Click += new System.EventHandler(this.btnCleariPod_Click);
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
			this.btnSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSync.Location = new System.Drawing.Point(520, 8);
			this.btnSync.Name = "btnSync";
			this.btnSync.Size = new System.Drawing.Size(72, 23);
			this.btnSync.TabIndex = 2;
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
																					   this.location,
																					   this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(600, 344);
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
			this.theater.Width = 180;
			// 
			// location
			// 
			this.location.Text = "Location";
			this.location.Width = 180;
			// 
			// spacer
			// 
			this.spacer.Text = "";
			// 
			// ShowtimesScoot
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.CanSync = true;
			this.Caption = "Showtimes (UK)";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "You can get showtimes for theaters throughout the United Kingdom. You\'ll be able to" +
				" view the showtimes for selected theaters on your iPod either by theater or by m" +
				"ovie.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.Name = "ShowtimesScoot";
			this.ShortCaption = "Movies";
			this.ShortDescription = "Showtimes (UK) from Scoot";
			this.Size = new System.Drawing.Size(600, 376);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.Load += new System.EventHandler(this.ShowtimesScoot_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Form Event Handlers
		private void ShowtimesScoot_Load(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		#endregion

		#region Local Data Functions

		private void RefreshData()
		{
			// now add each row as we read it
			bool bShaded = false;
			// The list is rebuilt from the DataSet each time, so the table stays the single source
			// of the entries.
			this.lvwItems.Items.Clear();
			foreach(DataRow dr in this.ds.Tables[0].Rows)
			{
				// create a new entry
				ListViewItem itmX = new ListViewItem("");

				// add subitems (one column already exists:  sync)
				itmX.SubItems.Add(dr["id"].ToString());
				itmX.SubItems.Add(dr["code"].ToString());
				itmX.SubItems.Add(dr["name"].ToString());
				itmX.SubItems.Add(dr["locationname"].ToString());
										
				// format the checkbox
				itmX.Checked = System.Convert.ToBoolean(dr["sync"]);

				// use the same color if it's shady or not
				if(bShaded)
				{
					// Alternate rows are tinted to make the list easier to read; the shading
					// follows row order, not ids.
					itmX.BackColor = System.Drawing.Color.FromArgb(237, 243, 254);
				}
				else
				{
					itmX.BackColor = System.Drawing.Color.White;
				}

				// flip the shading flag for the next pass
				bShaded = !bShaded;

				// use the same color for subitems
				itmX.UseItemStyleForSubItems = true;

				// add the row to the list
				this.lvwItems.Items.Add(itmX);
			}
		}

		// Write the dataset to the defined location
		private void Save()
		{
			// write it to disk, overwritting whatever else is there
			ds.WriteXml(this.dbFile, XmlWriteMode.WriteSchema);
		}

		#endregion

		#region UI Events

		// An entry was selected to be added to the backup list
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Get the location from the user
			SearchParameters frmSearch = new SearchParameters();
			if(frmSearch.ShowDialog() == DialogResult.OK)
			{
				string strLocation = frmSearch.LocationName;
				string strLocationCode = frmSearch.LocationCode;

				// See if we can connect and get the showtimes
				MessageStart("Downloading...", "Getting theater information from internet...", false);
				// Lets the status message paint before the TheaterList constructor, which
				// downloads, blocks the UI thread.
				Application.DoEvents();
				TheaterList frmTheaters = new TheaterList(strLocationCode);
				MessageStop();

				if(frmTheaters.ShowDialog() == DialogResult.OK)
				{
					DataTable dtTheaters = frmTheaters.GetTheaterTable();
					
					// get the highest value of the id
					int iHighestId = 0;
					// Sorting all rows by id descending gives the current largest id; new ids
					// continue from it so they stay unique even after deletions. On an empty table
					// numbering starts at 1.
					DataRow[] drHighestId = this.ds.Tables[0].Select("", "id DESC");
					if(drHighestId.Length > 0) iHighestId = System.Convert.ToInt32(drHighestId[0][0]);

					foreach(DataRow dr in dtTheaters.Rows)
					{
						// increment to be unique
						iHighestId++;

						// create a new entry
						DataRow drNew = this.ds.Tables[0].NewRow();
						
						// add the values to the row in the datatable
						drNew["id"] = iHighestId;
						// The theater list is expected to supply "code" and "name" columns.
						drNew["code"] = dr["code"].ToString();
						drNew["name"] = dr["name"].ToString();
						drNew["locationname"] = strLocation;
						drNew["locationcode"] = strLocationCode;
						// New theaters start unchecked so nothing is synced until the user ticks
						// them.
						drNew["sync"] = false;

						// add the row to the list
						ds.Tables[0].Rows.Add(drNew);

						// save the listing
						Save();

						// refresh data from DS to list view
						RefreshData();
					}
				}
				frmTheaters.Dispose();
			}
			frmSearch.Dispose();
		}

		// Removes the selected row after confirmation
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// see if we have a selected item
			if(this.lvwItems.SelectedItems.Count > 0)
			{
				// convert id to number
				int iId = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);

				// find the matching row
				DataRow[] drx = ds.Tables[0].Select("id = " + iId.ToString());

				if(drx.Length > 0)
				{
					if(System.Windows.Forms.MessageBox.Show("Are you sure you " +
						"want to delete the entry for " + drx[0]["name"].ToString() + "?", "Confirm Delete",
						System.Windows.Forms.MessageBoxButtons.YesNo,
						System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.Yes)
					{
						// Delete only marks the row; it drops out of the saved file and of the
						// refreshed list once Save runs.
						drx[0].Delete();

						// save the listing
						Save();

						// refresh data from DS to list view
						RefreshData();
					}
				}
			}
		}

		// Process sync checkbox clicks
		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// convert id to number
			int iId = int.Parse(lvwItems.Items[e.Index].SubItems[1].Text);

			// find the matching row
			DataRow[] drx = ds.Tables[0].Select("id = " + iId.ToString());

			if(drx.Length > 0)
			{
				// update the table
				drx[0]["sync"] = e.NewValue;

				// save the listing
				Save();
			}
		}

		// Synchronize the selected items
		private void btnSync_Click(object sender, System.EventArgs e)
		{
			Sync();
		}

		private void Sync()
		{
			// create an internet library object
			Galsato.Mark.Ellatec.Libraries.PluginLibrary.InternetLibrary il = new Galsato.Mark.Ellatec.Libraries.PluginLibrary.InternetLibrary();

			// add our cancel function
			il.GetProgressCancelled += new Galsato.Mark.Ellatec.Libraries.PluginLibrary.GetProgressCancelledDelegate(this.GetProgressCancelled);

			// get plugin settings
			SettingsDB pluginSettings = new SettingsDB();
			// The setting is upper-cased so a lower-case stored value still matches the "B", "T"
			// and "M" tests below.
			string strOrg = pluginSettings.Get("Movies - Scoot", "Orgnization", "B").ToUpper();

			// create our data binding
			DataTable dt = new DataTable();

			// create the columns
			dt.Columns.Add("theaterid", System.Type.GetType("System.Int32"));
			dt.Columns.Add("moviename", System.Type.GetType("System.String"));
			dt.Columns.Add("rating", System.Type.GetType("System.String"));
			dt.Columns.Add("showtimes", System.Type.GetType("System.String"));

			int i = 0;
			int iMax = 0;
			// Counts only checked theaters so the progress maximum matches the number of
			// ProgressUpdate steps in the loop below.
			foreach(DataRow dr in ds.Tables[0].Rows)
			{
				// an item needs adding for progress
				if(System.Convert.ToBoolean(dr["sync"])) iMax++;
			}

			try
			{
				this.ProgressStart("Synchronizing...", "Showtimes - Scoot...", 0, iMax, i, true);

				// delete current datafiles
				NotesLibrary.DeleteNoteDirectory(this.iPodDrive, "Showtimes - Scoot");

				// retrieve showtime entries
				foreach(DataRow dr in ds.Tables[0].Rows)
				{
					// Once cancelled, the remaining theaters are skipped without being downloaded,
					// but the loop still runs to its end.
					if(!GetProgressCancelled())
					{
						if(System.Convert.ToBoolean(dr["sync"]))
						{
							// increment progress
							i++;
							ProgressUpdate("Synchronizing Showtimes - Scoot:\r\n\r\n" +
								dr["name"].ToString(), i);

							// build the URL to connect to
							string strURL = "http://www.scoot.co.uk/cinemafinder/details/cintimes.asp?a=" +
								dr["locationcode"].ToString() + "&ae=&cc=" + dr["code"].ToString() + "&c=&ce=&";

							string strHTML = "";
							strHTML = il.WebDownloadToString(strURL);
							// The download call reports failure as text starting with "ERROR:"
							// instead of throwing, so that theater simply gives no films.
							if(!strHTML.StartsWith("ERROR:"))
							{
								// remove navigational header
								int li;
								string strMovie;
								string strRating;
								string strMovieTimes;
								int iFind = strHTML.IndexOf("Cinema details");
								bool bDone = false;
								do
								{
									// Each film block starts at this colour/bold tag; the search
									// begins one past the previous hit so the same block is never
									// matched twice, and the first search starts from the "Cinema
									// details" marker so page navigation above it is skipped.
									iFind = strHTML.IndexOf("color=\"#660099\"><b>", iFind + 1);
									if(iFind > -1)
									{
										// get the moviename
										try
										{
											// use substring to isolate the two formats available
											string strFind = strHTML.Substring(iFind + 19, 3);

											// get the movie name in the one of two differnet ways it's available
											if(strFind == "<a ")
											{
												// Linked titles wrap the name in an anchor; jumping
												// to the anchor's closing '>' lets the same "</"
												// search below pick up the name.
												iFind = strHTML.IndexOf(">", iFind + 20);
											}
											else
											{
												// Positions iFind on the '>' that closes "<b>" (19
												// characters after the tag start, minus one), so the
												// name read below always starts at iFind + 1 in both
												// layouts.
												iFind = iFind + 18;
											}
											li = strHTML.IndexOf("</", iFind + 1);
											// Length is li - iFind - 1 so neither the '>' nor the
											// "</" is kept; for '>' at 100 and "</" at 110 the
											// name is characters 101 to 109.
											strMovie = strHTML.Substring(iFind + 1, li - iFind - 1);

											// get the rating
											iFind = strHTML.IndexOf("<i>", li);
											li = strHTML.IndexOf("</i>", iFind);
											// Skips the 3-character "<i>" tag; for "<i>" at 200
											// and "</i>" at 205 the rating is characters 203 to
											// 204.
											strRating = strHTML.Substring(iFind + 3, li - iFind - 3);

											// move past the unused two cells
											iFind = strHTML.IndexOf("<td ", li);

											// position at the showtimes
											iFind = strHTML.IndexOf("<font", iFind);
											iFind = strHTML.IndexOf(">", iFind);	// end of font start
											li = strHTML.IndexOf("</font>", iFind);
											// Takes the text between the end of the opening font
											// tag and "</font>", which is the comma-separated
											// showtime list.
											strMovieTimes = strHTML.Substring(iFind + 1, li - iFind - 1);

											// Only one trailing comma is removed; the list is
											// otherwise kept as the page gives it.
											if(strMovieTimes.EndsWith(","))
											{
												// remove ending comma
												strMovieTimes = strMovieTimes.Substring(0, strMovieTimes.Length - 1);
											}

											// create a new entry
											DataRow drNew = dt.NewRow();
						
											// add the values to the row in the datatable
											drNew["theaterid"] = dr["id"];
											drNew["moviename"] = strMovie;
											drNew["rating"] = strRating;
											drNew["showtimes"] = strMovieTimes;

											// add the row to the list
											dt.Rows.Add(drNew);
										}
										catch
										{
											// skip errors; a film whose cells are missing leaves iFind at -1,
											// which would start the page over, so it ends the page
											bDone = (iFind == -1);
										}
									}
									else
									{
										// stop loop
										bDone = true;
									}
								}
								while(!bDone);
							}
						}
					}
				}

				// After a cancel no notes are written, yet the note directory was already deleted
				// above, so a cancelled sync leaves nothing on the player.
				if(!GetProgressCancelled())
				{
					// now create a note file for each movie and theater
					foreach(DataRow dr in dt.Rows)
					{
						// find theater information
						DataRow[] drTheater = ds.Tables[0].Select("id = " + dr["theaterid"].ToString());
						if(drTheater.GetLength(0) > 0)
						{
							string strTheatername = drTheater[0]["name"].ToString();
							string strLocation = drTheater[0]["locationname"].ToString();

							// loop twice if we need to use both views
							string strPath;
							string strName;
							for(int ix = 0; ix < 2; ix++)
							{
								// "B" writes both layouts, "T" only the by-cinema pass (ix 0) and
								// "M" only the by-film pass (ix 1); any other value writes
								// nothing.
								if((strOrg == "B") || (strOrg == "T" && ix == 0) || (strOrg == "M" && ix == 1))
								{
									// create path for selected entries
									if(ix == 0)
									{
										// With both layouts the two trees need separate parent
										// folders; with one layout the folder sits directly under
										// the plugin directory.
										if (strOrg == "B")
											strPath = "\\By Cinema\\";
										else
											strPath = "\\";

										strPath += strTheatername;
										strName = dr["moviename"].ToString();
									}
									else
									{
										// create path for selected entries
										if (strOrg == "B")
											strPath = "\\By Movie\\";
										else
											strPath = "\\";

										strPath += dr["moviename"].ToString();
										strName = strTheatername;
									}
									// Theater and film names come from web text and may hold
									// characters not allowed in folder names.
									strPath = Utilities.MakeValidFileSystemName(strPath, true);

									// create the body
									System.Text.StringBuilder sbNote = new System.Text.StringBuilder();
									sbNote.Append("Theatre:  " + strTheatername + "\r\n\r\n");
									sbNote.Append("Location: " + strLocation + "\r\n\r\n");
									sbNote.Append("Movie:    " + dr["moviename"].ToString() + "\r\n\r\n");
									sbNote.Append("Rating:   " + dr["rating"].ToString() + "\r\n\r\n");
									sbNote.Append("Showtime: " + dr["showtimes"].ToString() + "\r\n\r\n");
							
									// no need to check for existing items because we
									// already deleted the directory structure

									// write out the new detail file
									NotesLibrary.TransferNoteToiPod(this.iPodDrive,
										strName,
										sbNote.ToString(),
										"Showtimes - Scoot\\" + strPath);
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// Any failure ends the whole sync and is only logged; notes written before the
				// failure stay on the player.
				LogFile.WriteLog("ShowtimesScoot.Sync", e.Message, true, true);
			}
			finally
			{
				// Runs on success, cancel and failure alike so the progress display is always
				// closed.
				ProgressStop();
			}
		}


		#endregion

		#region Miscellaneous Routines
		private void lvwItems_Resize(object sender, System.EventArgs e)
		{
			Galsato.Mark.Ellatec.Libraries.PluginLibrary.Utilities.ResizeLastListViewColumn(this.lvwItems);	
		}
		#endregion

		#region iPod Data
		private void RemoveAllData()
		{
			// delete the directory and all its contents
			NotesLibrary.DeleteNoteDirectory(this.iPodDrive, "Showtimes - Scoot");
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show("This will clear the iPod of all data that this plugin has " +
				"put onto the connected iPod. Are you sure you want to do this?",
				"Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				RemoveAllData();
		}
		#endregion

		#region Settings Tab
		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			new Settings().ShowDialog();
		}

		#endregion
	}
}
