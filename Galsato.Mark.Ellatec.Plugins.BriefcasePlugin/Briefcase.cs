/*
 * Keeps a list of files and folders in a DataSet stored as XML and copies the checked entries onto
 * the mounted iPod drive. The constructor loads or creates the table, and each edit (add, remove,
 * edit, check toggle) writes the whole DataSet back through Save; most edits also redraw the
 * ListView through RefreshData. Sync walks the checked rows and copies a file only when its
 * destination is missing or older. It records every destination path in copiedFilesTable, which
 * the optional CleanDirectory pass in the same Sync call uses to decide what to keep. The
 * ListView's zero-width second column carries each row's id, which the handlers use to find the
 * matching DataRow.
 */
namespace Galsato.Mark.Ellatec.Plugins.BriefcasePlugin
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

	/// <summary>
	/// Summary description for Briefcase.
	/// </summary>
	public class Briefcase : GenericPlugin
	{
		/// <summary>
		/// Set once in the constructor to DataPath plus "\Briefcase.xml"; Save overwrites this file
		/// whole.
		/// </summary>
		private string dbFile;
		/// <summary>
		/// All code addresses the entries as Tables[0], so the DataSet is expected to hold that one
		/// table.
		/// </summary>
		private DataSet ds;
		/// <summary>
		/// Rebuilt at the start of each Sync; holds every destination path reached in that run,
		/// whether copied or already up to date.
		/// </summary>
		private DataTable copiedFilesTable;
		private ListView lvwItems;
		private ColumnHeader sync;
		private ColumnHeader id;
		private ColumnHeader path;
		private ColumnHeader file;
		private ColumnHeader includesubdirs;
		private ColumnHeader spacer;
		private Panel pnlButtons;
		private Button btnRemove;
		private Button btnSync;
		private Button btnEdit;
		private ColumnHeader desc;
		private Button btnCleariPod;
		private ColumnHeader dest;
		private Button btnAdd;
		private OpenFileDialog ofdAdd;
		private Button btnAddFolder;
		private FolderBrowserDialog fbdAdd;
		private Button btnSettings;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Briefcase()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The data is only loaded here; the ListView is filled later by Briefcase_Load.
			ds = new DataSet();
			dbFile = DataPath+"\\Briefcase.xml";
			if (File.Exists(dbFile) == true)
			{
				// Reads the inline schema that Save writes, so the column types come back with the
				// data.
				ds.ReadXml(dbFile, XmlReadMode.ReadSchema);
				UpgradeData();
			}
			else
			{
				// Named "v" plus the product version with each '.' replaced by '_'; UpgradeData
				// compares this name against the running version.
				DataTable tbl = new DataTable("v"+ProductVersion.Replace(".","_"));
				tbl.Columns.Add(new DataColumn("id",System.Type.GetType("System.Int32")));
				tbl.Columns.Add(new DataColumn("sync",System.Type.GetType("System.Boolean")));
				tbl.Columns.Add(new DataColumn("description",System.Type.GetType("System.String")));
				tbl.Columns.Add(new DataColumn("path",System.Type.GetType("System.String")));
				tbl.Columns.Add(new DataColumn("file",System.Type.GetType("System.Boolean")));
				tbl.Columns.Add(new DataColumn("includesubdirs",System.Type.GetType("System.Boolean")));
				tbl.Columns.Add(new DataColumn("destinationfolder",System.Type.GetType("System.String")));
				ds.Tables.Add(tbl);
			}
		}

		/// <summary>
		/// Brings a stored table up to the current layout. Each fix saves straight away, so it is
		/// not repeated on the next load.
		/// </summary>
		private void UpgradeData()
		{
			// Check schema version
			string version = "v"+ProductVersion.Replace(".","_");
			if (ds.Tables[0].TableName != version)
			{
				// Version changes
				ds.Tables[0].TableName = version;
				// Only the table name changes here; no rows are touched.
				Save();
			}

			// check for Destination Folder
			if (ds.Tables[0].Columns.Contains("destinationfolder") == false)
			{
				// Older stores lack this column. Existing rows get the same default that AddItems
				// gives new rows, which Sync maps to the Briefcase folder on the iPod drive.
				ds.Tables[0].Columns.Add(new DataColumn("destinationfolder", System.Type.GetType("System.String")));
				foreach (DataRow dr in ds.Tables[0].Rows)
					dr["destinationfolder"] = "iPod\\Briefcase";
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
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public override void Synchronize()
		{
			// Copies first, then hands control to the base class.
			Sync();
			base.Synchronize ();
		}

		public override void iPodChanged()
		{
			// Both actions need an iPod drive, so they follow the mount state.
			btnSync.Enabled = iPodMounted;
			btnCleariPod.Enabled = iPodMounted;
			base.iPodChanged();
		}

		public override void RemoveDataFromiPod()
		{
			// Deletes only the Briefcase folder; entries synced to other destination folders stay
			// on the iPod.
			RemoveAllData();
			base.RemoveDataFromiPod();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Briefcase));
			this.lvwItems = new System.Windows.Forms.ListView();
			this.sync = new System.Windows.Forms.ColumnHeader();
			this.id = new System.Windows.Forms.ColumnHeader();
			this.desc = new System.Windows.Forms.ColumnHeader();
			this.path = new System.Windows.Forms.ColumnHeader();
			this.file = new System.Windows.Forms.ColumnHeader();
			this.includesubdirs = new System.Windows.Forms.ColumnHeader();
			this.dest = new System.Windows.Forms.ColumnHeader();
			this.spacer = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnAddFolder = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnCleariPod = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.ofdAdd = new System.Windows.Forms.OpenFileDialog();
			this.fbdAdd = new System.Windows.Forms.FolderBrowserDialog();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvwItems
			// 
			this.lvwItems.AllowDrop = true;
			this.lvwItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvwItems.CheckBoxes = true;
			this.lvwItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.sync,
																					   this.id,
																					   this.desc,
																					   this.path,
																					   this.file,
																					   this.includesubdirs,
																					   this.dest,
																					   this.spacer});
			this.lvwItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(0, 0);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(632, 352);
			this.lvwItems.TabIndex = 0;
			this.lvwItems.View = System.Windows.Forms.View.Details;
			this.lvwItems.Resize += new System.EventHandler(this.lvwItems_Resize);
			this.lvwItems.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvwItems_DragDrop);
			this.lvwItems.DragOver += new System.Windows.Forms.DragEventHandler(this.lvwItems_DragOver);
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
			// desc
			// 
			this.desc.Text = "Description";
			this.desc.Width = 100;
			// 
			// path
			// 
			this.path.Text = "Path";
			this.path.Width = 200;
			// 
			// file
			// 
			this.file.Text = "File?";
			this.file.Width = 50;
			// 
			// includesubdirs
			// 
			this.includesubdirs.Text = "Subdirs?";
			// 
			// dest
			// 
			this.dest.Text = "Destination Folder";
			this.dest.Width = 200;
			// 
			// spacer
			// 
			this.spacer.Text = "";
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnSettings);
			this.pnlButtons.Controls.Add(this.btnAddFolder);
			this.pnlButtons.Controls.Add(this.btnAdd);
			this.pnlButtons.Controls.Add(this.btnCleariPod);
			this.pnlButtons.Controls.Add(this.btnEdit);
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnSync);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 352);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(632, 32);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnSettings
			// 
			this.btnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSettings.Location = new System.Drawing.Point(464, 8);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(73, 23);
			this.btnSettings.TabIndex = 6;
			this.btnSettings.Text = "Settings...";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnAddFolder
			// 
			this.btnAddFolder.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddFolder.Location = new System.Drawing.Point(88, 8);
			this.btnAddFolder.Name = "btnAddFolder";
			this.btnAddFolder.Size = new System.Drawing.Size(73, 23);
			this.btnAddFolder.TabIndex = 1;
			this.btnAddFolder.Text = "Add Folder...";
			this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAdd.Location = new System.Drawing.Point(8, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(73, 23);
			this.btnAdd.TabIndex = 0;
			this.btnAdd.Text = "Add Files...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnCleariPod
			// 
			this.btnCleariPod.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnCleariPod.Location = new System.Drawing.Point(352, 8);
			this.btnCleariPod.Name = "btnCleariPod";
			this.btnCleariPod.Size = new System.Drawing.Size(73, 23);
			this.btnCleariPod.TabIndex = 4;
			this.btnCleariPod.Text = "Clear iPod";
			this.btnCleariPod.Click += new System.EventHandler(this.btnCleariPod_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnEdit.Location = new System.Drawing.Point(248, 8);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(73, 23);
			this.btnEdit.TabIndex = 3;
			this.btnEdit.Text = "Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnRemove.Location = new System.Drawing.Point(168, 8);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(73, 23);
			this.btnRemove.TabIndex = 2;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnSync
			// 
			this.btnSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSync.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSync.Location = new System.Drawing.Point(552, 8);
			this.btnSync.Name = "btnSync";
			this.btnSync.TabIndex = 5;
			this.btnSync.Text = "Sync Now";
			this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
			// 
			// ofdAdd
			// 
			this.ofdAdd.AddExtension = false;
			this.ofdAdd.Multiselect = true;
			// 
			// Briefcase
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CanSync = true;
			this.Caption = "Backup Briefcase";
			this.Controls.Add(this.lvwItems);
			this.Controls.Add(this.pnlButtons);
			this.Information = "Simply drag and drop any folders and/or files into the list below that you want to b" +
				"ackup to your iPod. You can drag and drop items directory from Windows Explorer " +
				"or your desktop.";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "Briefcase";
			this.ShortCaption = "Backup";
			this.ShortDescription = "Setup folders and files to automatically be backed up to your iPod";
			this.Size = new System.Drawing.Size(632, 384);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.WorksWithShuffle = true;
			this.Load += new System.EventHandler(this.Briefcase_Load);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Sub-item 1 is the hidden Id column. The new check state is saved at once without
		/// redrawing, so it persists even if the plugin closes before a sync.
		/// </summary>
		private void lvwItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			int Id = int.Parse(lvwItems.Items[e.Index].SubItems[1].Text);
			DataRow[] drs = ds.Tables[0].Select("id = "+Id.ToString());
			if (drs.Length > 0)
			{
				drs[0]["sync"] = e.NewValue;
				Save();
			}
		}

		private void lvwItems_Resize(object sender, System.EventArgs e)
		{
			Utilities.ResizeLastListViewColumn(lvwItems);
		}

		private void Briefcase_Load(object sender, System.EventArgs e)
		{
			RefreshData();
		}

		/// <summary>
		/// Sub-items must be added in the ColumnHeader order (sync, id, desc, path, file,
		/// includesubdirs, dest), because the handlers read the id from index 1.
		/// </summary>
		private void RefreshData()
		{
			bool Even = false;
			lvwItems.Items.Clear();
			ListViewItem lvi;
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// The first column shows only the checkbox, so its text is empty.
				lvi = new ListViewItem("");
				lvi.SubItems.Add(dr["id"].ToString());
				lvi.SubItems.Add(dr["description"].ToString());
				lvi.SubItems.Add(dr["path"].ToString());
				lvi.SubItems.Add(Convert.ToBoolean(dr["file"]).ToString());
				lvi.SubItems.Add(Convert.ToBoolean(dr["includesubdirs"]).ToString());
				lvi.SubItems.Add(dr["destinationfolder"].ToString());
				lvi.Checked = Convert.ToBoolean(dr["sync"]);
				if (Even)
					lvi.BackColor = Color.FromArgb(237,243,254);
				else
					lvi.BackColor = Color.White;
				// Alternates the row colours: white, blue-tinted, white, and so on.
				Even = ! Even;
				lvi.UseItemStyleForSubItems = true;
				lvwItems.Items.Add(lvi);
			}
		}

		private void Save()
		{
			ds.WriteXml(dbFile, XmlWriteMode.WriteSchema);
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if (lvwItems.SelectedItems.Count > 0)
			{
				int Id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				DataRow[] drs = ds.Tables[0].Select("id = "+Id.ToString());
				if (drs.Length > 0)
				{
					// Asks for confirmation and names the entry by its description.
					if (MessageBox.Show("Are you sure you want to delete the entry for "+drs[0]["description"]+"?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						drs[0].Delete();
						Save();
						RefreshData();
					}
				}
			}
		}

		private void lvwItems_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only file-system drops are accepted; these may be files or folders.
			if (e.Data.GetDataPresent(DataFormats.FileDrop)==false)
				e.Effect = DragDropEffects.None;
			else
				e.Effect = DragDropEffects.All;
		}

		private void lvwItems_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			object Data = e.Data.GetData(DataFormats.FileDrop);

			if (Data != null)
			{
				// FileDrop data is an array of full paths.
				AddItems((String[])Data);
			}
		}

		private void RemoveAllData()
		{
			// iPodDrive is joined with no separator, so it must already end with one.
			string path = iPodDrive+"Briefcase\\";
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			if (lvwItems.SelectedItems.Count > 0)
			{
				int Id = int.Parse(lvwItems.SelectedItems[0].SubItems[1].Text);
				DataRow[] drs = ds.Tables[0].Select("id = "+Id.ToString());
				if (drs.Length > 0)
				{
					DataRow dr = drs[0];
					Edit edit = new Edit();
					edit.Description = dr["description"].ToString();
					edit.Path = dr["path"].ToString();
					edit.IncludeSubFolders = Convert.ToBoolean(dr["includesubdirs"]);
					edit.IsFile = Convert.ToBoolean(dr["file"]);
					edit.iPodDrive = iPodDrive;
					edit.DestinationFolder = dr["destinationfolder"].ToString();

					// IsFile is only shown. On OK the description, path, subfolder flag and
					// destination are written back, and the file flag keeps its old value.
					if (edit.ShowDialog() == DialogResult.OK)
					{
						dr["description"] = edit.Description;
						dr["path"] = edit.Path;
						dr["includesubdirs"] = edit.IncludeSubFolders;
						dr["destinationfolder"] = edit.DestinationFolder;
						Save();
						RefreshData();
					}
					edit.Dispose();
				}
			}
		}

		private void btnSync_Click(object sender, System.EventArgs e)
		{
			Sync();
		}

		private void Sync()
		{
			SettingsDB Settings = new SettingsDB();
			// i counts the checked rows already processed and drives the progress bar; itemCount,
			// counted first, is its maximum.
			int i = 0;
			int itemCount= 0;
			foreach (DataRow dr in ds.Tables[0].Rows)
				if (Convert.ToBoolean(dr["sync"]))
					itemCount++;

			copiedFilesTable = new DataTable("copiedfiles");
			copiedFilesTable.Columns.Add(new DataColumn("pathfilename",System.Type.GetType("System.String")));

			try
			{
				ProgressStart("Synchronizing...", "Briefcase items...", 0, itemCount, 0, true);
				foreach (DataRow dr in ds.Tables[0].Rows)
					if (GetProgressCancelled() == false && Convert.ToBoolean(dr["sync"]))
				{
					// Cancellation is checked per row, so the current row finishes before the loop
					// stops.
					i++;
					string desc = dr["description"].ToString();
					string path = dr["path"].ToString();
					bool file = Convert.ToBoolean(dr["file"]);
					bool includesubs = Convert.ToBoolean(dr["includesubdirs"]);
					string destfolder = dr["destinationfolder"].ToString();
					// Everything up to the first '\' is replaced by the drive. For example,
					// "iPod\Briefcase" with drive "E:\" gives "E:\Briefcase". Text with no '\'
					// gives -1, so the whole string is appended.
					int index = destfolder.IndexOf("\\");
					destfolder = iPodDrive+destfolder.Substring(index+1);

					ProgressUpdate("Briefcase item:\r\n"+desc, i);

					if (file)
					{
						index= path.LastIndexOfAny(new char[] {'\\', '/'});
						string filename = path.Substring(index+1);
						
						// In the default folder each entry gets a subfolder named after its
						// description. For example, desc "notes.txt" copies to
						// "E:\Briefcase\notes.txt\notes.txt".
						if (destfolder == iPodDrive+"Briefcase")
							destfolder = destfolder+"\\"+desc+"\\";
						else
							destfolder = destfolder+"\\";
				
						string pathfilename = destfolder+filename;

						// Copies only when the target is missing or has an older last-write time
						// than the source.
						if (File.Exists(pathfilename) == false || File.GetLastWriteTime(pathfilename) < File.GetLastWriteTime(path))
						{
							if (Directory.Exists(destfolder) == false)
								Directory.CreateDirectory(destfolder);
							File.Copy(path, pathfilename, true);
						}
						// Recorded even when no copy was needed, so the cleanup pass keeps the
						// file.
						DataRow dr1 = copiedFilesTable.NewRow();
						dr1["pathfilename"] = pathfilename.Replace('/', '\\');
						copiedFilesTable.Rows.Add(dr1);
					}
					else
						CopyDirectory(desc, path, path, includesubs, destfolder);
				}
				// Leftover removal is opt-in and off by default. It scans only the default
				// Briefcase folder, and not after a cancel, which left entries unlisted.
				if (GetProgressCancelled() == false && bool.Parse(Settings.Get("Briefcase", "RemoveMissingFiles", "false")))
					CleanDirectory(iPodDrive+"Briefcase");
			}
			catch (Exception x)
			{
				// Any failure ends the whole run here; later rows are not processed.
				LogFile.WriteLog("Briefcase.btnSync_Click", x.Message, true, true);
			}
			finally
			{
				// Always closes the progress display, after a cancel or an error too.
				ProgressStop();
			}
		}

		/// <summary>
		/// InitialDirectory stays fixed through the recursion, so each file keeps its path relative
		/// to the entry's root folder.
		/// </summary>
		private void CopyDirectory(string BriefcaseDescription, string DirPath, string InitialDirectory, bool Recursive, string DestinationFolder)
		{
			try
			{
				foreach (string FileName in Directory.GetFiles(DirPath))
					if (GetProgressCancelled() == false)
					{
						int index = FileName.LastIndexOfAny(new char[] {'\\', '/'});
						string Name = FileName.Substring(index+1);

						// A file in the root folder lands directly under dest. For example, with
						// root "C:\Docs" and DirPath "C:\Docs\A", dir becomes "\A\", and with desc
						// "Docs" and the default destination dest is "E:\Briefcase\Docs\A\".
						string dir = "\\";
						int startindex = InitialDirectory.Length;
						if (startindex < DirPath.Length)
							dir = DirPath.Substring(startindex)+"\\";

						string dest;
						if (DestinationFolder == iPodDrive+"Briefcase")
							dest = iPodDrive+"Briefcase\\"+BriefcaseDescription+dir;
						else
							dest = DestinationFolder+dir;
				
						string newFileName = dest+Name;

						if (File.Exists(newFileName) == false || File.GetLastWriteTime(newFileName) < File.GetLastWriteTime(FileName))
						{
							if (Directory.Exists(dest) == false)
								Directory.CreateDirectory(dest);
							File.Copy(FileName, newFileName, true);
						}
						DataRow dr = copiedFilesTable.NewRow();
						dr["pathfilename"] = newFileName.Replace('/', '\\');
						copiedFilesTable.Rows.Add(dr);
					}
				if (Recursive)
				{
					// Cancellation is not checked here, so subfolders are still walked after a
					// cancel, but their files are skipped.
					foreach (string SubDirectory in Directory.GetDirectories(DirPath))
						CopyDirectory(BriefcaseDescription, SubDirectory, InitialDirectory, Recursive, DestinationFolder);
				}
			}
			catch (Exception x)
			{
				// Caught per call: a failure stops the rest of this folder and its subfolders,
				// while the caller continues with the next sibling folder.
				LogFile.WriteLog("Briefcase.CopyDirectory", x.Message, true, false);
			}
		}

		/// <summary>
		/// Deletes every file under the folder that this run did not record, then removes
		/// subfolders left empty. Delete failures are ignored, and the folder passed in is never
		/// removed itself.
		/// </summary>
		private void CleanDirectory(string DirectoryName)
		{
			foreach (string FileName in Directory.GetFiles(DirectoryName))
			{
				// Paths are compared with \ separators (a listing may give /). Single quotes are
				// doubled because the path is embedded in a DataTable filter expression.
				DataRow[] drs = copiedFilesTable.Select("pathfilename = '"+FileName.Replace('/', '\\').Replace("'", "''")+"'");
				if (drs.GetLength(0) == 0)
				{
					try	{File.Delete(FileName);}
					catch {}
				}
			}

			foreach (string Dir in Directory.GetDirectories(DirectoryName))
			{
				CleanDirectory(Dir);
				// Checked after the recursive clean, so a folder emptied by it is removed too.
				if (Directory.GetFileSystemEntries(Dir).GetLength(0) == 0)
				{
					try	{Directory.Delete(Dir, false);}
					catch {}
				}
			}
		}

		private void btnCleariPod_Click(object sender, System.EventArgs e)
		{
			// The default button is No, so pressing Enter does not clear anything.
			if (MessageBox.Show("This will clear the iPod of all data that this plugin has put onto the connected iPod. Are you sure you want to do this?", "Verify Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				RemoveAllData();
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			ofdAdd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
			ofdAdd.Title = "Select files to add to your Briefcase.";
			if (ofdAdd.ShowDialog() == DialogResult.OK)
			{
				AddItems(ofdAdd.FileNames);
			}
		}

		private void btnAddFolder_Click(object sender, System.EventArgs e)
		{
			fbdAdd.Description = "Select folder to add to your Briefcase.";

			if (fbdAdd.ShowDialog() == DialogResult.OK)
			{
				AddItems(new string[]{fbdAdd.SelectedPath});
			}
		}
		
		private void AddItems(string[] Files)
		{
			// Confirmation is asked only for two or more items. Declining still redraws the list,
			// which resets the view after a drag.
			if (Files.GetLength(0) >= 2)
			{
				if (MessageBox.Show("You have selected "+Files.GetLength(0).ToString()+" items to add to the briefcase. Are you sure you want to add all those items?", "Multiple Items Selected", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				{
					RefreshData();
					return;
				}
			}

			int Id = 0;
			// Sorted by id descending; column 0 is id, so drs[0] holds the current maximum. Each
			// new entry gets max+1, max+2, and so on, and an empty table starts at 1.
			DataRow[] drs = ds.Tables[0].Select("","id DESC");
			if (drs.Length > 0)
				Id = Convert.ToInt32(drs[0][0]);

			foreach (string FileName in Files)
			{
				bool isNew = true;
				// Paths are matched by exact string, so the same path is never added twice; a
				// difference in case or separator counts as a new entry.
				foreach (DataRow dr in ds.Tables[0].Rows)
					if (dr["path"].ToString() == FileName)
				{
					isNew = false;
					break;
				}

				if (isNew)
				{
					Id ++;
					
					// Any path that is not an existing file, including a folder or a missing path,
					// is stored as a folder with subfolders included.
					bool file = File.Exists(FileName);
					string desc;
					int index = FileName.LastIndexOfAny(new char[] {'\\', '/'});
					// Everything after the last \ or / becomes the description. A path with no
					// separator, or one only at position 0, is used whole.
					if (index > 0)
						desc = FileName.Substring(index+1);
					else
						desc = FileName;

					DataRow dr1 = ds.Tables[0].NewRow();
					dr1["id"] = Id;
					dr1["description"] = desc;
					dr1["path"] = FileName;
					dr1["file"] = file;
					dr1["includesubdirs"] = (! file);
					dr1["destinationfolder"] = "iPod\\Briefcase";
					// New entries start unchecked, so nothing is copied until the user ticks them.
					dr1["sync"] = false;
					ds.Tables[0].Rows.Add(dr1);
					Save();
				}
			}

			RefreshData();
		}

		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			Settings frmSettings = new Settings();
			frmSettings.ShowDialog();
		}
	}
}
