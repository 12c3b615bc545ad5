/*
 * Keeps a sync flag for each of the twelve sun signs in an XML data file, shows the signs as a
 * checkable list, and on sync downloads the daily text of each checked sign and writes it as a
 * note in the "Horoscopes" note directory on the mounted iPod drive. The constructor either loads
 * the file and renames its table to the current product version, or builds the default table in
 * memory without saving it. The list is filled from that table on Load, and checking an item
 * writes the flag back by id and saves the file at once. Sync first deletes the whole note
 * directory, so afterwards only the signs checked at that moment remain.
 */
namespace Galsato.Mark.Ellatec.Plugins.HoroscopePlugin
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Resources;
	using System.Windows.Forms;
	using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

	/// <summary>
	/// Horoscope Plugin.
	/// </summary>
	public class Horoscope : 
		InternetPlugin
	{
		// Database.
		private string dbFile;
		/// <summary>
		/// Only ds.Tables[0] is ever used, because the table's name follows the product version and
		/// cannot be looked up by a fixed name.
		/// </summary>
		private DataSet ds;

		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader sync;
		private System.Windows.Forms.ColumnHeader id;
		private System.Windows.Forms.ColumnHeader sign;
		private System.Windows.Forms.ColumnHeader date;
		private System.Windows.Forms.ColumnHeader spacer;
		private System.Windows.Forms.Button btnCleariPod;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Horoscope()
			: base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Database.
			ds = new DataSet();
			dbFile = base.DataPath + @"\Horoscope.xml";

			if (File.Exists(dbFile))
			{
				// ReadSchema restores the column types, so "id" stays Int32 for the Select by id
				// and "sync" stays Boolean.
				ds.ReadXml(dbFile, XmlReadMode.ReadSchema);
				UpgradeData();
			}
			else
			{
				// The table name is built from the version: for example, "1.2.3" gives "v1_2_3".
				DataTable table = new DataTable("v" + base.ProductVersion.Replace(".", "_"));

				table.Columns.Add(new DataColumn("id", System.Type.GetType("System.Int32")));
				table.Columns.Add(new DataColumn("sync", System.Type.GetType("System.Boolean")));
				table.Columns.Add(new DataColumn("sign", System.Type.GetType("System.String")));
				table.Columns.Add(new DataColumn("birthdates", System.Type.GetType("System.String")));

				ds.Tables.Add(table);

				// The ids 1 to 12 must stay unique, because the list's zero-width id column
				// carries them and lvwItems_ItemCheck finds rows by id.
				ds.Tables[0].Rows.Add(new object[] {1,	false, "Aries",			"March 21 - April 19"});
				ds.Tables[0].Rows.Add(new object[] {2,	false, "Taurus",		"April 20 - May 20"});
				ds.Tables[0].Rows.Add(new object[] {3,	false, "Gemini",		"May 21 - June 20"});
				ds.Tables[0].Rows.Add(new object[] {4,	false, "Cancer",		"June 21 - July 22"});
				ds.Tables[0].Rows.Add(new object[] {5,	false, "Leo",			"July 23 - August 22"});
				ds.Tables[0].Rows.Add(new object[] {6,	false, "Virgo",			"August 23 - September 22"});
				ds.Tables[0].Rows.Add(new object[] {7,	false, "Libra",			"September 23 - October 22"});
				ds.Tables[0].Rows.Add(new object[] {8,	false, "Scorpio",		"October 23 - November 21"});
				ds.Tables[0].Rows.Add(new object[] {9,	false, "Sagittarius",	"November 22 - December 21"});
				ds.Tables[0].Rows.Add(new object[] {10,	false, "Capricorn",		"December 22 - January 19"});
				ds.Tables[0].Rows.Add(new object[] {11,	false, "Aquarius",		"January 20 - February 18"});
				ds.Tables[0].Rows.Add(new object[] {12,	false, "Pisces",		"February 19 - March 20"});
			}
		}

		/// <summary>
		/// Upgrade table names and data.
		/// </summary>
		private void UpgradeData()
		{
			string tableName;

			tableName = "v" + base.ProductVersion.Replace(".", "_");

			// Rename the table if it does not match the current product version.
			if (ds.Tables[0].TableName != tableName)
			{
				// Only the name changes and the rows are kept; Save rewrites the file so the next
				// load already matches.
				ds.Tables[0].TableName = tableName;
				Save();
			}
		}

		/// <summary>
		///Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new System.Resources.ResourceManager(typeof(Horoscope));
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnCleariPod = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.lvwItems = new System.Windows.Forms.ListView();
			this.sync = new System.Windows.Forms.ColumnHeader();
			this.id = new System.Windows.Forms.ColumnHeader();
			this.sign = new System.Windows.Forms.ColumnHeader();
			this.date = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.btnCleariPod,
																					 this.btnSync});
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 264);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(552, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnCleariPod
			// 
			this.btnCleariPod.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnCleariPod.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCleariPod.Location = new System.Drawing.Point(8, 8);
			this.btnCleariPod.Name = "btnCleariPod";
			this.btnCleariPod.TabIndex = 0;
			this.btnCleariPod.Text = "Clear iPod";
			this.btnCleariPod.Click += new System.EventHandler(this.btnCleariPod_Click);
			// 
			// btnSync
			// 
			this.btnSync.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSync.Location = new System.Drawing.Point(472, 8);
			this.btnSync.Name = "btnSync";
			this.btnSync.TabIndex = 1;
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
																					   this.sign,
																					   this.date,
																					   this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(552, 264);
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
			// sign
			// 
			this.sign.Text = "Sign";
			this.sign.Width = 100;
			// 
			// date
			// 
			this.date.Text = "Birthdate Range";
			this.date.Width = 150;
			// 
			// spacer
			// 
			this.spacer.Text = "";
			// 
			// Horoscope
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.CanSync = true;
			this.Caption = "Horoscope";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "Check each sun sign for which you want to download daily horoscopes.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "Horoscope";
			this.ShortCaption = "Signs";
			this.ShortDescription = "Get daily horoscopes";
			this.Size = new System.Drawing.Size(552, 296);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.Load += new System.EventHandler(this.Horoscope_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Called when the plugin frame synchronizes.
		/// </summary>
		public override void Synchronize()
		{
			Sync();
			base.Synchronize();
		}

		/// <summary>
		/// Called when the iPod state changes.
		/// </summary>
		public override void iPodChanged() 
		{
			// Both buttons write to the drive, so they are enabled only while it is mounted.
			btnSync.Enabled = base.iPodMounted;
			btnCleariPod.Enabled = base.iPodMounted;
			base.iPodChanged();
		}

		/// <summary>
		/// Removes previously transferred data from the iPod.
		/// </summary>
		public override void RemoveDataFromiPod()
		{
			RemoveAllData();
			base.RemoveDataFromiPod();
		}

		private void Horoscope_Load(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Refreshes the list of signs.
		/// </summary>
		private void RefreshData()
		{
			ListViewItem item;
			// Flips on each row to give alternating background colours.
			bool dark = false;

			lvwItems.Items.Clear();

			foreach (DataRow row in ds.Tables[0].Rows)
			{
				// The first column shows only the checkbox. The subitems must follow the column
				// order sync, id, sign, date, because lvwItems_ItemCheck reads SubItems[1] as the
				// id.
				item = new ListViewItem("");
				item.SubItems.Add(row["id"].ToString());
				item.SubItems.Add(row["sign"].ToString());
				item.SubItems.Add(row["birthdates"].ToString());
				item.Checked = Convert.ToBoolean(row["sync"]);

				if (dark) 
					item.BackColor = Color.FromArgb(237, 243, 254);
				else
					item.BackColor = Color.White;
				dark = !dark;

				item.UseItemStyleForSubItems = true;

				lvwItems.Items.Add(item);
			}
		}

		/// <summary>
		/// Clears all data from the iPod.
		/// </summary>
		private void RemoveAllData()
		{
			NotesLibrary.DeleteNoteDirectory(iPodDrive, "Horoscopes");
		}

		/// <summary>
		/// Saves the current XML data file.
		/// </summary>
		private void Save()
		{
			ds.WriteXml(dbFile, XmlWriteMode.WriteSchema);
		}

		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			int id;
			// ItemCheck is raised before the item's Checked property changes, so the new state is
			// taken from e.NewValue rather than from the item.
			id = int.Parse(lvwItems.Items[e.Index].SubItems[1].Text);

			DataRow[] rows;
			rows = ds.Tables[0].Select("id = " + id.ToString());
			if (rows.Length > 0)
			{
				rows[0]["sync"] = e.NewValue;
				Save();
			}

		}

		private void Sync()
		{
			InternetLibrary web = new InternetLibrary();
			web.GetProgressCancelled += new GetProgressCancelledDelegate(GetProgressCancelled);

			int value = 0;
			// max counts the checked rows to set the progress range: with 3 checked, the range is
			// 0 to 3 and value steps through 1, 2 and 3.
			int max = 0;
			foreach (DataRow row in ds.Tables[0].Rows)
				if (Convert.ToBoolean(row["sync"])) max++;

			try
			{
				ProgressStart("Syhronizing Horoscopes", "", 0, max, value, true);
				NotesLibrary.DeleteNoteDirectory(iPodDrive, "Horoscopes");

				string sign;
				string webfile;
				int start;
				int finish;
				string result;

				foreach (DataRow row in ds.Tables[0].Rows)
				{
					// After a cancel, the remaining rows are skipped, but notes already
					// transferred stay on the drive.
					if ((GetProgressCancelled() == false) && Convert.ToBoolean(row["sync"]))
					{
						value++;
						sign = row["sign"].ToString();
						ProgressUpdate("Synchronizing Horoscopes:\r\n\r\n" + sign, value);

						webfile = web.WebDownloadToString("http://astrology.yahoo.com/astrology/general/dailyextended/" + sign);
						// Download failures come back as text starting with "ERROR:" instead of an
						// exception; they are logged rather than shown.
						if (!webfile.StartsWith("ERROR:"))
						{
							try
							{
								// Each search starts just past the previous marker, in this order:
								// the heading, the next table, its first cell, then a line break.
								// The text is taken from 5 characters past the start of "<br>" up
								// to "</td>". For example, with start at 100 and finish at 180,
								// characters 105 to 179 are taken. A missing marker returns -1, so
								// the next search restarts at index 0. An exception here shows a
								// message box and the loop goes on to the next sign.
								start = webfile.IndexOf("Daily Teen Forecast");
								start = webfile.IndexOf("<table", start + 1);
								start = webfile.IndexOf("<td>", start + 1);
								start = webfile.IndexOf("<br>", start + 1);
								finish = webfile.IndexOf("</td>", start + 1);

								result = Utilities.RemoveSpecialChars(webfile.Substring(start + 5, finish - (start + 5)));
								NotesLibrary.TransferNoteToiPod(iPodDrive, sign, result, "Horoscopes");
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message, "Error parsing horoscope");
							}
						}
						else
						{
							LogFile.WriteLog("Horoscope.Sync", "Web download error during horoscope transfer:\r\n" + webfile, true, true);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Catches failures outside the parsing, such as deleting the directory, and ends
				// the loop; finally always closes the progress display.
				LogFile.WriteLog("Horoscope.Sync", ex.Message, true, true);
			}
			finally
			{
				ProgressStop();
			}
		}

		private void btnSync_Click(object sender, System.EventArgs e)
		{
			Sync();
		}

		private void lvwItems_Resize(object sender, System.EventArgs e)
		{
			Utilities.ResizeLastListViewColumn(lvwItems);
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			// Button2 is the default, so pressing Enter answers No.
			if (MessageBox.Show("This will clear the iPod of all data that this plugin has put onto the connected iPod. Are you sure you want to do this?", "Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				RemoveAllData();
		}
	}
}
