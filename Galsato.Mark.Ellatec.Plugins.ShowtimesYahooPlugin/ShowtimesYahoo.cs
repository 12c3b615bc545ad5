/*
 * Keeps a list of movie theaters in a DataSet saved as XML, shows it in a checkbox list, and on
 * sync turns each checked theater's showtimes pages into notes on the device. The constructor
 * loads the saved table or builds an empty one, and its name carries the product version. The add,
 * remove and check handlers change that table and save it at once. Sync first parses downloaded
 * pages into a scratch table, then, unless cancelled, writes each parsed movie as a note filed by
 * theater, by movie or both. Every method reads the theater table as Tables[0].
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.Drawing;
using System.IO;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesYahooPlugin
{
	public class ShowtimesYahoo : Galsato.Mark.Ellatec.Libraries.PluginLibrary.InternetPlugin
	{
		#region Local variables

		/// <summary>
		/// Full path of the XML file under DataPath, read by the constructor and written by Save.
		/// </summary>
		private string dbFile;
		/// <summary>
		/// Tables[0] of this set is the theater table used throughout.
		/// </summary>
		private DataSet ds;

		#endregion

		#region Constructors

		public ShowtimesYahoo()
		{
			this.InitializeComponent();

			// Create a new dataset
			ds = new DataSet();

      // Check if the database file has been saved yet
      this.dbFile = this.DataPath + "\\" + "Showtimes Yahoo.xml";
      // A saved file is read with its schema so column types come back; otherwise an empty table
      // is built with the columns the rest of the code reads.
      if (File.Exists(this.dbFile))
      {
        // Read in the dataset from disk
        ds.ReadXml(this.dbFile, XmlReadMode.ReadSchema);
        // Renames the loaded table to the current version tag when they differ.
        UpgradeData();
      }
      else
      {
        // Create the database file
        System.Data.DataTable dtShowtimes = new System.Data.DataTable("v" + this.ProductVersion.Replace(".", "_"));
        // id is the key that Remove and ItemCheck look rows up by, sync holds the checkbox state,
        // and code identifies the theater in the download request and in the note pass.
        dtShowtimes.Columns.Add(new DataColumn("id", System.Type.GetType("System.Int32")));
        dtShowtimes.Columns.Add(new DataColumn("sync", System.Type.GetType("System.Boolean")));
        dtShowtimes.Columns.Add(new DataColumn("code", System.Type.GetType("System.String")));
        dtShowtimes.Columns.Add(new DataColumn("name", System.Type.GetType("System.String")));
        dtShowtimes.Columns.Add(new DataColumn("location", System.Type.GetType("System.String")));
        dtShowtimes.Columns.Add(new DataColumn("zipcode", System.Type.GetType("System.String")));
        dtShowtimes.Columns.Add(new DataColumn("zipcodedescription", System.Type.GetType("System.String")));
        ds.Tables.Add(dtShowtimes);
      }
		}

    // This function upgrades data from an older xml file to the current (newest) one
    private void UpgradeData()
    {
      string newTableName = "v" + this.ProductVersion.Replace(".", "_");
      // Only the name changes; columns and rows stay as read.
      if (ds.Tables[0].TableName != newTableName)
      {
        ds.Tables[0].TableName = newTableName;
        // Saving here means the next load already has the current name and skips this step.
        Save();
      }
    }

		#endregion

		#region Deconstructor

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Control variables

		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader sync;
		private System.Windows.Forms.ColumnHeader id;
		private System.Windows.Forms.ColumnHeader zip;
		private System.Windows.Forms.ColumnHeader theater;
		private System.Windows.Forms.ColumnHeader location;
		private System.Windows.Forms.ColumnHeader code;
		private System.Windows.Forms.ColumnHeader zipdescription;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.ColumnHeader spacer;
		private System.Windows.Forms.Button btnCleariPod;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Control initialization

		/// <summary>
		/// The zero-width Id column holds SubItems[1], which Remove and ItemCheck parse to find the
		/// data row, so the column order must match the sub-item order in RefreshData.
		/// </summary>
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowtimesYahoo));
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
			this.location = new System.Windows.Forms.ColumnHeader();
			this.zipdescription = new System.Windows.Forms.ColumnHeader();
			this.zip = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			//
			// pnlButtons
			//
			this.pnlButtons.Controls.Add(this.btnCleariPod);
			this.pnlButtons.Controls.Add(this.btnSettings);
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnAdd);
			this.pnlButtons.Controls.Add(this.btnSync);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 384);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(592, 32);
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
			this.btnSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSync.Location = new System.Drawing.Point(512, 8);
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
																																							 this.location,
																																							 this.zipdescription,
																																							 this.zip,
																																							 this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(592, 384);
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
			// location
			//
			this.location.Text = "Location";
			this.location.Width = 150;
			//
			// zipdescription
			//
			this.zipdescription.Text = "Zip Description";
			this.zipdescription.Width = 150;
			//
			// zip
			//
			this.zip.Text = "Zip Code";
			this.zip.Width = 80;
			//
			// spacer
			//
			this.spacer.Text = "";
			//
			// ShowtimesYahoo
			//
			this.ApplicationVersionRequired = "0.8.1.0";
			this.CanSync = true;
			this.Caption = "Showtimes (USA)";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "You can get showtimes for theaters throughout the United States. You\'ll be able to " +
				"view the showtimes for selected theaters on your iPod either by theater or by mo" +
				"vie.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "ShowtimesYahoo";
			this.ShortCaption = "Movies";
			this.ShortDescription = "Showtimes (USA) from Yahoo";
			this.Size = new System.Drawing.Size(592, 416);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.Load += new System.EventHandler(this.ShowtimesYahoo_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Public Functions

		public override void Synchronize()
		{
			Sync();
			base.Synchronize();
		}

		public override void iPodChanged()
		{
			// Sync and Clear work on the device drive, so they are enabled only while it is
			// mounted.
			btnSync.Enabled = this.iPodMounted;
			btnCleariPod.Enabled = this.iPodMounted;
			base.iPodChanged();
		}

		public override void RemoveDataFromiPod()
		{
			this.RemoveAllData();
			base.RemoveDataFromiPod();
		}

		#endregion

		#region Private Functions

		private void ShowtimesYahoo_Load(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Rebuilds every list item from the table, so callers run it after any change to the rows.
		/// </summary>
		private void RefreshData()
		{
			// Fill the list with the saved theaters
			bool bAlternate = false;
			ListViewItem li;
			// The list is cleared first because every row is added again below.
			this.lvwItems.Items.Clear();
			foreach (DataRow dr in this.ds.Tables[0].Rows)
			{
				li = new ListViewItem("");
				li.SubItems.Add(dr["id"].ToString());
				li.SubItems.Add(dr["code"].ToString());
				li.SubItems.Add(dr["name"].ToString());
				li.SubItems.Add(dr["location"].ToString());
				li.SubItems.Add(dr["zipcodedescription"].ToString());
				li.SubItems.Add(dr["zipcode"].ToString());
				li.Checked = Convert.ToBoolean(dr["sync"]);

				// Color every other line
				if (bAlternate)
					li.BackColor = Color.FromArgb(237, 243, 254);
				else
					li.BackColor = Color.White;
				// The first row is white, the second tinted, the third white again, and so on.
				bAlternate = !bAlternate;

				// Enable colored background for subitems
				li.UseItemStyleForSubItems = true;

				this.lvwItems.Items.Add(li);
			}
		}

		private void Save()
		{
			// The schema is written along with the data so the constructor's ReadSchema load
			// restores the column types.
			ds.WriteXml(this.dbFile, XmlWriteMode.WriteSchema);
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			string description;
			string zipCode;

			SearchParameters sp = new SearchParameters();
			if (sp.ShowDialog() == DialogResult.OK)
			{
				description = sp.Description;
				zipCode = sp.ZipCode;

				// Show waiting dialog
				MessageStart("Downloading...", "Getting theater information from internet...", false);
				// Lets the waiting message paint before the TheaterList is built with the zip
				// code.
				Application.DoEvents();

				TheaterList tl = new TheaterList(zipCode);

				// Hide waiting dialog
				MessageStop();

				if (tl.ShowDialog() == DialogResult.OK)
				{
					System.Data.DataTable dtTheaters = tl.GetTheaterTable();

					// New ids continue from the highest one stored. With ids 3 and 7, the
					// descending Select returns 7 first, so new theaters get 8, 9 and so on. An
					// empty table starts at 1.
					int maxidVal = 0;
					DataRow[] rows = ds.Tables[0].Select("", "id DESC");
					if (rows.Length > 0)
						maxidVal = Convert.ToInt32(rows[0][0]);

					foreach (DataRow row in dtTheaters.Rows)
					{
						maxidVal += 1;

						DataRow newRow = ds.Tables[0].NewRow();

						newRow["id"] = maxidVal;
						newRow["code"] = row["code"].ToString();
						newRow["name"] = row["name"].ToString();
						newRow["location"] = row["location"].ToString();
						newRow["zipcode"] = zipCode;
						newRow["zipcodedescription"] = description;
						// New theaters start unchecked and are not synced until the user ticks
						// them.
						newRow["sync"] = false;

						this.ds.Tables[0].Rows.Add(newRow);
						// Saving and refreshing happen inside the loop, once for each added
						// theater.
						Save();
						RefreshData();
					}
				}
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if (lvwItems.SelectedItems.Count > 0)
			{
				// Reads the id from the hidden Id column and finds the matching row.
				int id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				DataRow[] rows = ds.Tables[0].Select("id = " + id.ToString());
				if (rows.Length > 0)
				{
					if (MessageBox.Show("Are you sure you want to delete the entry for " + rows[0]["name"].ToString() + "?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						rows[0].Delete();
						Save();
						RefreshData();
					}
				}
			}
		}

		/// <summary>
		/// Runs in two passes: downloading and parsing into dtShowtimes, then writing notes. The
		/// second pass runs only if the user did not cancel.
		/// </summary>
		private void Sync()
		{
			// Set up objects for move through
			InternetLibrary il = new InternetLibrary();
      SettingsDB sdb = new SettingsDB();
			// Orgnization defaults to "B". "T" files notes by theater, "M" by movie, and "B" does
			// both under separate subfolders.
			string Orgnization = sdb.Get("Movies - Yahoo", "Orgnization", "B").ToUpper();

			// Scratch table for this run only; it is never saved.
			DataTable dtShowtimes = new DataTable();
			dtShowtimes.Columns.Add("theaterid", Type.GetType("System.Int32"));
			dtShowtimes.Columns.Add("date", Type.GetType("System.DateTime"));
			dtShowtimes.Columns.Add("moviename", Type.GetType("System.String"));
			dtShowtimes.Columns.Add("rating", Type.GetType("System.String"));
			dtShowtimes.Columns.Add("runtime", Type.GetType("System.String"));
			dtShowtimes.Columns.Add("showtimes", Type.GetType("System.String"));

			// Keep track of progress
			int curValue = 0;
			// maxValue counts only checked theaters, so progress ends when the last checked
			// theater is done.
			int maxValue = 0;
			foreach (DataRow dr in this.ds.Tables[0].Rows)
				if (Convert.ToBoolean(dr["sync"])) maxValue += 1;

			try
			{
				// Show a starting dialog
				int days = Convert.ToInt32(sdb.Get("Movies - Yahoo", "Days", "7"));
				// Days defaults to 7, and day 0 is today, so 7 covers today and the next six days.
				// The note folder is emptied before any download, so this run's notes replace
				// earlier ones rather than adding to them.
				ProgressStart("Synchronizing...", "Showtimes - Yahoo...", 0, maxValue, curValue, true);

				// Delete this plugin's notes from the iPod
				NotesLibrary.DeleteNoteDirectory(this.iPodDrive, "Showtimes - Yahoo");

				// Look at each theater in the list
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					// After a cancel, the remaining theaters are skipped, but the loop still runs
					// to its end.
					if (!GetProgressCancelled())
					{
						if (Convert.ToBoolean(dr["sync"]))
						{
							curValue += 1;
							ProgressUpdate("Synchronizing Showtimes - Yahoo:\r\n\r\n" + dr["name"].ToString(), curValue);

							// Loop through the selected dates
							for (int i = 0; i < days; i++)
							{
								// Download the movie data
								DateTime dt = DateTime.Today.AddDays(i);
								// One page is requested for each theater and day, with the date
								// formatted as yyyyMMdd.
								string strMovies = il.WebDownloadToString("http://movies.yahoo.com/showtimes/theater?id=" + dr["code"].ToString() + "&date=" + dt.ToString("yyyyMMdd"));
								// A result starting with "ERROR:" is logged, not parsed.
								if (strMovies.StartsWith("ERROR:") == false)
								{
									// An unknown theater raises a message box for each requested
									// day, while a page with no showtimes is skipped silently.
									if (strMovies.IndexOf("Unknown theater ID") == -1)
									{
										if (strMovies.IndexOf("we have no showtime information") == -1)
										{
											// Extract all the movie names out of the page and add them to the movie list
											int Start = strMovies.IndexOf("Showtimes Rows", 0);
											if (Start > -1)
											{
												// If the end marker is missing, End is -1, Start <
												// End never holds, and no movies are read.
												int End = strMovies.IndexOf("/Print Showtimes Rows", Start);
												bool NotRated;
												do
												{
													try
													{
														// The search starts one past the previous marker, so
														// each pass finds the next movie.
														Start = strMovies.IndexOf("class=ygfa", Start + 1);
														if (Start > -1 && Start < End)
														{
															// NextMovie bounds the rating and runtime searches
															// to this movie's block. With no later marker it
															// gets a large value, so those comparisons still
															// pass.
															int NextMovie = strMovies.IndexOf("class=ygfa", Start + 1);
															if (NextMovie == -1)
																NextMovie = 99999999;

															// Get the information
															int EndPos;
															// The name is the bold text after the marker's tag;
															// Substring skips the three characters of <b> and
															// stops at </b>.
															int X = strMovies.IndexOf(">", Start);
															X = strMovies.IndexOf("<b>", X);
															EndPos = strMovies.IndexOf("</b>", X);
															string moviename = strMovies.Substring(X + 3, EndPos - X - 3).Replace("\r", "").Replace("\n", "").Trim();
															int EndSub = strMovies.IndexOf("</t");

															// "Not Rated" is checked first because a plain
															// search for "Rated" would also match inside it.
															X = strMovies.IndexOf("Not Rated", EndPos);
															NotRated = (X != -1 && X < NextMovie);
															if (!NotRated)
																X = strMovies.IndexOf("Rated", EndPos);
															// A movie with no rating inside its block adds no
															// row.
															if (X != -1 && X < NextMovie)
															{
																// The rating ends at the next comma, or at the next
																// "<br>" if no comma comes before it (a film with no
																// run time). Substring skips the five characters of "Rated".
																EndPos = strMovies.IndexOf(",", X);
																if (EndPos == -1 || EndPos > NextMovie || EndPos > strMovies.IndexOf("<br>", X))
																	EndPos = strMovies.IndexOf("<br>", X);
																string rating;
																if (NotRated)
																	rating = "Not Rated";
																else
																	rating = strMovies.Substring(X + 5, EndPos - X - 5).Replace("\r", "").Replace("\n", "").Trim();
																EndSub = strMovies.IndexOf("<br>", EndPos);

																// The runtime is the text after the next semicolon
																// up to <br>, and only when that semicolon lies
																// inside this movie and before the rating line's
																// <br>; otherwise it is left empty.
																X = strMovies.IndexOf(";", EndPos);
																string runtime;
																if (X > NextMovie || X > EndSub)
																{
																	X = EndPos;
																	EndPos = strMovies.IndexOf("<br>", X);
																	runtime = "";
																}
																else
																{
																	EndPos = strMovies.IndexOf("<br>", X);
																	runtime = strMovies.Substring(X + 1, EndPos - X - 1).Replace("\r", "").Replace("\n", "").Trim();
																}

																// The showtimes are the text after the next </span>,
																// which is seven characters long, up to the next tag
																// starting with "<t".
																X = strMovies.IndexOf("</span>", EndPos);
																EndPos = strMovies.IndexOf("<t", X + 7);
																string movieTimes = strMovies.Substring(X + 7, EndPos - X - 7).Replace("\r", "").Replace("\n", "").Trim();
																// Strips every tag. For "a<b>1</b>", the first pass
																// gives "a1</b>" and the second gives "a1".
																do
																{
																	X = movieTimes.IndexOf("<");
																	if (X > -1)
																	{
																		EndPos = movieTimes.IndexOf(">", X);
																		if (X > 0)
																			movieTimes = movieTimes.Substring(0, X) + movieTimes.Substring(EndPos + 1);
																		else
																			movieTimes = movieTimes.Substring(EndPos + 1);
																	}
																} while (X > -1);

																// Save the movie to the showtimes table
																DataRow newRow = dtShowtimes.NewRow();
																// The theater's code is stored here, because the
																// note pass finds the theater again by code.
																newRow["theaterid"] = dr["code"];
																newRow["date"] = dt;
																newRow["moviename"] = moviename;
																newRow["rating"] = rating;
																newRow["runtime"] = runtime;
																newRow["showtimes"] = movieTimes;
																dtShowtimes.Rows.Add(newRow);
															}
														}
													}
													catch (Exception ex)
													{
														// Log any errors that happen and go on
                            LogFile.WriteLog("ShowtimeYahooPlugin.ShowtimesYahoo.Sync", ex.Message, true, true);
													}
												} while (Start > -1 && Start < End);
											}
										}
									}
									else
									{
										MessageBox.Show("Movie information not available for theater code " + dr["code"].ToString(), "Movie List Unavailable", MessageBoxButtons.OK, MessageBoxIcon.Information);
									}
								}
								else
								{
                  LogFile.WriteLog("ShowtimesYahooPlugin.ShowtimesYahoo.Sync", "Web Download Error:\r\n" + strMovies, true, true);
								}
							}
						}
					}
				}

				// Notes are written only if the run was not cancelled.
				if (!GetProgressCancelled())
				{
					// Walk through the dataset and create a note for each entry
					foreach (DataRow movie in dtShowtimes.Rows)
					{
						// Finds the theater again to get its name, location and zip fields. A
						// movie whose code matches no theater writes no note.
						DataRow[] theaters = ds.Tables[0].Select("code = " + movie["theaterid"].ToString());
						if (theaters.GetLength(0) > 0)
						{
							string theatername = theaters[0]["name"].ToString();
							string theaterlocation = theaters[0]["location"].ToString();
							string zipcode = theaters[0]["zipcode"].ToString();
							string zipcodedescription = theaters[0]["zipcodedescription"].ToString();
							// i = 0 is the by-theater note and i = 1 the by-movie note, and the
							// setting picks which of them run. "T" writes date\theater with the
							// movie as the file name, while "B" writes both date\By
							// Theatre\theater and date\By Movie\movie.
							for (int i = 0; i < 2; i++)
							{
								if ((Orgnization == "B") || ((Orgnization == "T") && (i == 0)) || ((Orgnization == "M") && (i == 1)))
								{
									string dirname;
									string notefile;
									if (i == 0)
									{
										string OrgType;
										if (Orgnization == "B")
											OrgType = "\\By Theatre\\";
										else
											OrgType = "\\";

										// Slashes and backslashes in the short date become dashes,
										// so the date forms one folder name rather than nested
										// folders.
										dirname = ((DateTime)movie["date"]).ToShortDateString().Replace("\\", "-").Replace("/", "-") + OrgType + theatername;
										notefile = movie["moviename"].ToString();
									}
									else
									{
										string OrgType;
										if (Orgnization == "B")
											OrgType = "\\By Movie\\";
										else
											OrgType = "\\";

										dirname = ((DateTime)movie["date"]).ToShortDateString().Replace("\\", "-").Replace("/", "-") + OrgType + movie["moviename"].ToString();
										notefile = theatername;
									}
									// Only the folder path is made file-system valid, not
									// notefile.
									dirname = Utilities.MakeValidFileSystemName(dirname, true);

									StringBuilder notes = new StringBuilder();
									notes.Append("Date:     " + ((DateTime)movie["date"]).ToShortDateString() + "\r\n\r\n");
									notes.Append("Theater:  " + theatername + "\r\n\r\n");
									notes.Append("Location: " + theaterlocation + "\r\n\r\n");
									notes.Append("Movie:    " + movie["moviename"].ToString() + "\r\n\r\n");
									notes.Append("Rating:   " + movie["rating"].ToString() + "\r\n\r\n");
									notes.Append("Run Time: " + movie["runtime"].ToString() + "\r\n\r\n");
									notes.Append("Showtime: " + movie["showtimes"].ToString() + "\r\n\r\n");

									// Every note goes under the plugin's root folder, the same
									// folder that Sync and RemoveAllData delete.
									NotesLibrary.TransferNoteToiPod(this.iPodDrive, notefile, notes.ToString(), "Showtimes - Yahoo\\" + dirname);
								}
							}
						}
					}
				}
			}
      catch (Exception ex)
      {
        // Any failure outside the per-movie catch ends the run here, and finally still closes the
        // progress dialog.
        LogFile.WriteLog("ShowtimesYahoo.Sync", ex.Message, true, true);
      }
			finally
			{
				// Hide the dialogs
				ProgressStop();
			}
		}

		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Saves the new check state to the row found through the hidden id, so every click
			// writes the file.
			int id = int.Parse(lvwItems.Items[e.Index].SubItems[1].Text);
			DataRow[] rows = ds.Tables[0].Select("id = " + id.ToString());
			if (rows.Length > 0)
			{
				rows[0]["sync"] = e.NewValue;
				Save();
			}
		}

		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			// Sync reads Days and Orgnization fresh on each run, so changes made here apply to the
			// next sync.
			new Settings().ShowDialog();
		}

		private void btnSync_Click(object sender, System.EventArgs e)
		{
			Sync();
		}

		private void lvwItems_Resize(object sender, EventArgs e)
		{
			// The last column is the blank spacer, so it stretches to fill the remaining width.
			Utilities.ResizeLastListViewColumn(lvwItems);
		}

		private void RemoveAllData()
		{
			// Deletes the same root folder that Sync clears and writes notes under.
			NotesLibrary.DeleteNoteDirectory(this.iPodDrive, "Showtimes - Yahoo");
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			// No, the second button, is the default, because Yes deletes everything the plugin has
			// written to the device.
			if (MessageBox.Show("This will clear the iPod of all data that this plugin has put onto the connected iPod. Are you sure you want to do this?", "Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				this.RemoveAllData();
		}

		#endregion
	}
}
