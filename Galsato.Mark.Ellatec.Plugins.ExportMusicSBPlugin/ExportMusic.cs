/*
 * Implements a plugin panel that copies the selected songs from the player's drive to a folder on
 * the PC, and can optionally import each copied file into the iTunes library. On load, the panel
 * shows the total size of the selected rows and the free space on the chosen drive, using restored
 * settings. The Transfer button saves the panel's two settings and then calls TransferSongs.
 * TransferSongs reads every option back from SettingsDB, so what it does depends on that save
 * step. For each song, EncodePathFileName builds the target path from placeholder formats; the
 * loop then copies the file with retries, optionally imports it into iTunes, and collects per-song
 * errors into a log that the user can open at the end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Timers;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using iTunesLib;
using System.Resources;

namespace Galsato.Mark.Ellatec.Plugins.ExportMusicSBPlugin
{
	public class ExportMusic : iPodSongsPlugin
	{
		/// <summary>
		/// Total byte size of the selected songs, captured once at load; GetAvailableSpace compares
		/// against it to colour the free-space label.
		/// </summary>
		private ulong requiredSpace = 0;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.GroupBox grpSpaceInfo;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblRequiredSpace;
		private System.Windows.Forms.Label lblAvailableSpace;
		private System.Windows.Forms.Button btnTransfer;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.FolderBrowserDialog dlgBrowse;
		private System.Windows.Forms.CheckBox chkTransferToiTunes;
		private System.Windows.Forms.Button btnAdvanced;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.TextBox txtDestination;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExportMusic()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released here; the designer container is null when no
			// components were registered.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public override void iPodChanged()
		{
			base.iPodChanged ();
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExportMusic));
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.grpSpaceInfo = new System.Windows.Forms.GroupBox();
			this.lblRequiredSpace = new System.Windows.Forms.Label();
			this.lblAvailableSpace = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnTransfer = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.dlgBrowse = new System.Windows.Forms.FolderBrowserDialog();
			this.chkTransferToiTunes = new System.Windows.Forms.CheckBox();
			this.btnAdvanced = new System.Windows.Forms.Button();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.txtDestination = new System.Windows.Forms.TextBox();
			this.grpSpaceInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(72, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 48);
			this.label2.TabIndex = 7;
			this.label2.Text = "Select the settings to use when transferring songs from the iPod to your PC.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 40);
			this.pictureBox1.TabIndex = 66;
			this.pictureBox1.TabStop = false;
			// 
			// grpSpaceInfo
			// 
			this.grpSpaceInfo.Controls.Add(this.lblRequiredSpace);
			this.grpSpaceInfo.Controls.Add(this.lblAvailableSpace);
			this.grpSpaceInfo.Controls.Add(this.label4);
			this.grpSpaceInfo.Controls.Add(this.label3);
			this.grpSpaceInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpSpaceInfo.Location = new System.Drawing.Point(16, 168);
			this.grpSpaceInfo.Name = "grpSpaceInfo";
			this.grpSpaceInfo.Size = new System.Drawing.Size(320, 80);
			this.grpSpaceInfo.TabIndex = 3;
			this.grpSpaceInfo.TabStop = false;
			this.grpSpaceInfo.Text = "Space Information";
			// 
			// lblRequiredSpace
			// 
			this.lblRequiredSpace.BackColor = System.Drawing.Color.Transparent;
			this.lblRequiredSpace.ForeColor = System.Drawing.Color.Black;
			this.lblRequiredSpace.Location = new System.Drawing.Point(128, 24);
			this.lblRequiredSpace.Name = "lblRequiredSpace";
			this.lblRequiredSpace.Size = new System.Drawing.Size(160, 16);
			this.lblRequiredSpace.TabIndex = 2;
			// 
			// lblAvailableSpace
			// 
			this.lblAvailableSpace.BackColor = System.Drawing.Color.Transparent;
			this.lblAvailableSpace.ForeColor = System.Drawing.Color.Black;
			this.lblAvailableSpace.Location = new System.Drawing.Point(128, 48);
			this.lblAvailableSpace.Name = "lblAvailableSpace";
			this.lblAvailableSpace.Size = new System.Drawing.Size(160, 16);
			this.lblAvailableSpace.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.ForeColor = System.Drawing.Color.Black;
			this.label4.Location = new System.Drawing.Point(16, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(89, 16);
			this.label4.TabIndex = 1;
			this.label4.Text = "Available Space:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(16, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(87, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Selected Songs:";
			// 
			// btnTransfer
			// 
			this.btnTransfer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnTransfer.Location = new System.Drawing.Point(168, 272);
			this.btnTransfer.Name = "btnTransfer";
			this.btnTransfer.Size = new System.Drawing.Size(80, 23);
			this.btnTransfer.TabIndex = 5;
			this.btnTransfer.Text = "Transfer";
			this.btnTransfer.Click += new System.EventHandler(this.btnTransfer_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(256, 272);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Close";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// chkTransferToiTunes
			// 
			this.chkTransferToiTunes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTransferToiTunes.Location = new System.Drawing.Point(16, 128);
			this.chkTransferToiTunes.Name = "chkTransferToiTunes";
			this.chkTransferToiTunes.Size = new System.Drawing.Size(240, 24);
			this.chkTransferToiTunes.TabIndex = 2;
			this.chkTransferToiTunes.Text = "Transfer songs into iTunes";
			// 
			// btnAdvanced
			// 
			this.btnAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdvanced.Location = new System.Drawing.Point(16, 272);
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.Size = new System.Drawing.Size(88, 23);
			this.btnAdvanced.TabIndex = 4;
			this.btnAdvanced.Text = "Advanced...";
			this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
			// 
			// btnBrowse
			// 
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowse.Location = new System.Drawing.Point(264, 88);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(72, 20);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.Color.Transparent;
			this.label7.ForeColor = System.Drawing.Color.Black;
			this.label7.Location = new System.Drawing.Point(16, 72);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(128, 16);
			this.label7.TabIndex = 63;
			this.label7.Text = "Destination folder:";
			// 
			// txtDestination
			// 
			this.txtDestination.Location = new System.Drawing.Point(16, 88);
			this.txtDestination.Name = "txtDestination";
			this.txtDestination.Size = new System.Drawing.Size(248, 20);
			this.txtDestination.TabIndex = 0;
			this.txtDestination.Text = "";
			this.txtDestination.Leave += new System.EventHandler(this.txtDestination_Leave);
			// 
			// ExportMusic
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.Caption = "Copy Music from iPod";
			this.Controls.Add(this.btnAdvanced);
			this.Controls.Add(this.chkTransferToiTunes);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnTransfer);
			this.Controls.Add(this.grpSpaceInfo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtDestination);
			this.Controls.Add(this.label7);
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "ExportMusic";
			this.ShortCaption = "Export Music";
			this.ShortDescription = "Transfer songs from iPod to PC";
			this.Size = new System.Drawing.Size(352, 312);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.WorksWithShuffle = true;
			this.Load += new System.EventHandler(this.ExportMusic_Load);
			this.grpSpaceInfo.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sums the "size" column over every row in SongTable and writes the total to the label in
		/// megabytes with the song count, e.g. 5,242,880 bytes across 2 rows shows "5.00 MB (2
		/// songs)". A row whose size text cannot be parsed as an unsigned number makes Convert
		/// throw.
		/// </summary>
		private ulong GetRequiredSpace()
		{
			ulong size = 0;

			foreach (DataRow row in base.SongTable.Rows)
			{
				size += Convert.ToUInt64(row["size"].ToString());
			}

			// Dividing as double keeps fractional megabytes for the two-decimal display; the
			// returned value stays in whole bytes.
			double megabytes = ((double) size / 1024 / 1024);
			int songs = base.SongTable.Rows.Count;
			lblRequiredSpace.Text = megabytes.ToString("#,##0.00") + " MB (" + songs.ToString() + " songs)";

			return size;
		}

		/// <summary>
		/// Reads free space for the drive letter at the start of the destination text, updates the
		/// label, and returns the byte count. Only paths whose second character is ':' are queried;
		/// any other text, such as a UNC path, leaves size at 0, so the label shows 0.00 MB in red.
		/// </summary>
		private ulong GetAvailableSpace ()
		{
			bool isUnknown = false;
			ulong size = 0;

			string destinationPath = txtDestination.Text.Trim();

			if (destinationPath.Length>1 && destinationPath.Substring(1,1) == ":")
			{
				// Only the two-character drive root such as "C:" is passed to the Win32 call, not
				// the full folder path.
				string drive = destinationPath.Substring(0,2);

				try
				{
					ulong freeBytesAvailableToCaller;
					ulong totalNumberOfBytes ;
					ulong totalNumberOfFreeBytes ;

					int success = GetDiskFreeSpaceEx (drive, 
						out freeBytesAvailableToCaller, 
						out totalNumberOfBytes,
						out totalNumberOfFreeBytes);

					size = freeBytesAvailableToCaller;
				}
				catch
				{
					// When the native call throws, MaxValue makes any "available > required"
					// comparison pass, so the caller proceeds without the insufficient-space
					// warning.
					size = ulong.MaxValue;
					isUnknown = true;
				}
			}	

			if (!isUnknown)
			{
				double megabytes = ((double) size / 1024 / 1024);
				lblAvailableSpace.Text = megabytes.ToString("#,##0.00") + " MB";

				// Compares against the requiredSpace field set at load, not against a freshly
				// recomputed total.
				if (size > requiredSpace)
				{
					lblAvailableSpace.ForeColor = Color.Green;	
				}
				else
				{
					lblAvailableSpace.ForeColor = Color.Red;
				}
			}
			else
			{
				lblAvailableSpace.Text = "<unknown>";
				lblAvailableSpace.ForeColor = Color.Black;
			}

			return size;
		}

		/// <summary>
		/// Win32 free-space query; it returns nonzero on success, and the three out values are in
		/// bytes. CharSet.Auto binds the Unicode variant on NT-based Windows.
		/// </summary>
		[DllImport("kernel32.dll",
			 EntryPoint="GetDiskFreeSpaceEx",
			CharSet=CharSet.Auto,
			CallingConvention=CallingConvention.StdCall)]
		public static extern int GetDiskFreeSpaceEx(string dirName,
			out ulong freeBytesAvailableToCaller, 
			out ulong totalNumberOfBytes,
			out ulong totalNumberOfFreeBytes);

		/// <summary>
		/// Persists the destination and the iTunes checkbox under the "Export Music" section. The
		/// boolean is stored as "True"/"False", which Convert.ToBoolean reads back at load and in
		/// TransferSongs.
		/// </summary>
		private void SaveSettings()
		{
			SettingsDB objSettings = new SettingsDB();

			objSettings.Set("Export Music", "TransferDestination", txtDestination.Text.Trim());
			objSettings.Set("Export Music", "TransferToiTunes", chkTransferToiTunes.Checked.ToString());
		}
		
		/// <summary>
		/// Refreshes the free-space label whenever focus leaves the destination box, so typed edits
		/// take effect without browsing.
		/// </summary>
		private void txtDestination_Leave(object sender, System.EventArgs e)
		{
			GetAvailableSpace ();
		}


		/// <summary>
		/// Starts the folder dialog at the current destination; any result other than Cancel is
		/// taken as a choice, and free space is re-read for the new drive.
		/// </summary>
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			dlgBrowse.Description = "Select the directory where you want to copy the iPod's music files.";
			dlgBrowse.SelectedPath = txtDestination.Text.Trim();

			if (dlgBrowse.ShowDialog() != DialogResult.Cancel) 
			{
				txtDestination.Text = dlgBrowse.SelectedPath;
				GetAvailableSpace ();
			}
		}


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Requires a non-empty destination, recomputes both sizes, and asks for confirmation only
		/// when space looks short. The No button is the default, so pressing Enter cancels.
		/// </summary>
		private void btnTransfer_Click(object sender, System.EventArgs e)
		{
			if (txtDestination.Text.Trim().Length>0)
			{
				this.Cursor = Cursors.WaitCursor;

				ulong size = GetRequiredSpace ();
				ulong availableSpace = GetAvailableSpace ();

				if (availableSpace > size || 
					MessageBox.Show("There is not enough space on the destination drive for all of the selected songs.\r\n\r\n" +
					"It is recommended that you select a drive with more space or change your song selection to fit onto the current drive.\r\n\r\n" +
					"You may, however, continue with the transfer as is but you will get an error once you run out of disk space.\r\n\r\n" +
					"Do you wish to continue the transfer?", 
					"Insufficient Space", 
					MessageBoxButtons.YesNo, 
					MessageBoxIcon.Warning, 
					MessageBoxDefaultButton.Button2)== DialogResult.Yes)
				{
					this.Cursor = Cursors.Default;
					// Must run before TransferSongs, which reads the destination and the iTunes
					// flag from SettingsDB rather than from the controls.
					SaveSettings ();
					TransferSongs();
					Close();
				}
				
				this.Cursor = Cursors.Default;
			}
			else
			{
				MessageBox.Show("Please select a destination folder to place the music files.", "No destination", MessageBoxButtons.OK, MessageBoxIcon.Information);				 
			}
		}

		/// <summary>
		/// Computes requiredSpace before restoring the destination, so the following
		/// GetAvailableSpace call has a total to colour against. Defaults are an unchecked iTunes
		/// box and "C:\".
		/// </summary>
		private void ExportMusic_Load(object sender, System.EventArgs e)
		{
			SettingsDB objSettings = new SettingsDB();

			requiredSpace = GetRequiredSpace();
			
			chkTransferToiTunes.Checked = Convert.ToBoolean(objSettings.Get("Export Music", "TransferToiTunes", "false"));
			txtDestination.Text = objSettings.Get("Export Music", "TransferDestination", "C:\\");

			GetAvailableSpace ();
		}
		
		/// <summary>
		/// Copies each SongTable row's file to the configured destination, and optionally adds it
		/// to an iTunes playlist and sets its rating and play count. Per-song failures are appended
		/// to errors and do not stop the loop; only a failure outside the loop is logged. The panel
		/// stays disabled until the finally block runs.
		/// </summary>
		public void TransferSongs ()
		{
			SettingsDB objSettings = new SettingsDB();

			string customFilename = objSettings.Get("Export Music", "TransferCustomFilename", "");
			string customDirectory = objSettings.Get("Export Music", "TransferCustomDirectory", @"%g\%a\%b");
			string destinationrootPath = objSettings.Get("Export Music", "TransferDestination", @"C:\");
			string destinationPath = destinationrootPath;
			
			// If organising by size
			bool organiseBySize = Convert.ToBoolean(objSettings.Get("Export Music", "TransferOrgBySize", "false"));
			// Per-folder size limit when organising by size, in the same byte units as the "size"
			// column.
			decimal organiseBySizeAmount = Convert.ToDecimal(objSettings.Get("Export Music", "TransferOrgSize", "681984000"));
			int diskNo = 1;
			decimal orgTotalSize = 0;

			// Track progress
			int index = 0;
			
			// Convert to MP3 or Mp4 stuff
			bool convertM4PToMp4 = Convert.ToBoolean(objSettings.Get("Export Music", "TransferConvertToMP4","false"));
			bool convertM4AToMP3 = Convert.ToBoolean(objSettings.Get("Export Music", "TransferConvertToMP3","false"));

			// IPod -> iTunes stuff
			bool transferToiTunes = Convert.ToBoolean(objSettings.Get("Export Music", "TransferToiTunes","false"));
			string playlistName = objSettings.Get("Export Music", "PlaylistName", Application.ProductName);
			bool newSongsOnly = Convert.ToBoolean(objSettings.Get("Export Music", "NewSongsOnly", "false"));
			bool createPlaylist = Convert.ToBoolean(objSettings.Get("Export Music", "NewSongsOnly", "false"));
			bool deleteAfteriTunesTransfer = Convert.ToBoolean(objSettings.Get("Export Music", "DeleteAfteriTunesTransfer","false"));

			string m4p2mp4Path = "m4p2mp4.exe";
			StringBuilder errors = new StringBuilder();

			try
			{
				// Disables the panel for the whole run; the finally block re-enables it even after
				// an exception.
				base.Enabled = false;

				if (base.SongTable.Rows.Count > 0)
				{
					// The loop runs on the UI thread, so DoEvents calls throughout keep the
					// progress window responsive and let its cancel flag be set.
					Application.DoEvents();
					// Convert to MP3 Details
					int LAME_Bitrate = int.Parse(objSettings.Get("Export Music", "MP3LameBitrate","128"));
					int LAME_Frequency = int.Parse(objSettings.Get("Export Music", "MP3LameFrequency","44100"));
					int LAME_Channels = int.Parse(objSettings.Get("Export Music", "MP3LameChannels","0"));
					int LAME_VBR = int.Parse(objSettings.Get("Export Music", "MP3LameVBR","0"));

					string sourcePath = "";
					string destinationFile = "";

					ProgressStart ("Transferring...", "Please wait...", 0, base.SongTable.Rows.Count, index, true);

					//1. Transfer Each file (sequence = by album)
					foreach (DataRow Song in base.SongTable.Rows)
					{
						try
						{
							Application.DoEvents();

							// Cancellation is checked once per song before any work on it; a set
							// flag breaks out of the loop, and the error summary still follows.
							if (!GetProgressCancelled())
							{
								// Placeholder text is written back into the shared row so that
								// directory formats such as %g\%a\%b never produce empty folder
								// names.
								if (Song["genre"].ToString().Length==0) Song["genre"]="No genre info";
								if (Song["album"].ToString().Length==0) Song["album"]="No album info";
								if (Song["artist"].ToString().Length==0) Song["artist"]="No artist info";

								//1.2 Determine path and File Name = Artist\Album\Number-Song.mp3	
								sourcePath = Song["path"].ToString();
								// Converts the colon-separated song path into a relative Windows
								// path under iPodDrive, e.g. "a:b:c.mp3" becomes "\a\b\c.mp3",
								// then "a\b\c.mp3" with iPodDrive prepended.
								sourcePath = sourcePath.Replace(@":", @"\");
								if (sourcePath.StartsWith(@"\")) {
									sourcePath = sourcePath.Substring(1);
								}
								sourcePath = iPodDrive + sourcePath;


								// If organise by size
								if (organiseBySize)
								{
									// get size of song
									decimal songSize = Convert.ToDecimal(Song["size"]);

									// check size... if this song wouldn't fit then increment disk
									if(orgTotalSize+songSize >= organiseBySizeAmount)
									{
										// Starts a new numbered folder when adding this song would
										// reach the limit, e.g. with a limit of 1000 and songs of
										// 600 then 500 bytes, the second song goes to "Disk 2"
										// with a running total of 500.
										diskNo++;
										orgTotalSize = 0;
									}
									orgTotalSize += songSize;
									destinationPath = destinationrootPath + @"\Disk " + diskNo;
								}

								// Returns "ERROR:"-prefixed text on failure or an empty string
								// when no file name can be built; empty results are skipped
								// silently without advancing the progress counter.
								destinationFile = EncodePathFileName (Song, destinationPath, customFilename, customDirectory, false);

								if (!destinationFile.StartsWith ("ERROR:")) 
								{
									if (destinationFile.Length>0)
									{
										index ++;
										ProgressUpdate (Song["title"].ToString() + "\r\n\r\nfrom iPod", index);

										// The converter is looked up by relative name, so it must
										// be in the current working directory for this skip to
										// apply.
										if (convertM4PToMp4 && sourcePath.ToUpper().EndsWith(".M4P") && System.IO.File.Exists(m4p2mp4Path))
										{
											//1.3 Protected files are not copied when conversion to mp4 is selected
										}
										else
										{
											try
											{
												// only if it has not been transferred previously 
												// searching the names
												bool doTransfer = true;

												// With new-songs-only on, the library is searched by
												// title, and the copy is skipped when any hit
												// matches title, album and artist exactly with
												// case-sensitive comparison.
												if (transferToiTunes)
												{
													if (newSongsOnly)
													{
														try
														{
															iTunesApp iTunes = new iTunesApp();
															IITTrackCollection tracks = iTunes.LibraryPlaylist.Search(Song["title"].ToString(), ITPlaylistSearchField.ITPlaylistSearchFieldSongNames);	
															
															
															foreach (IITTrack track in tracks)
															{
																if (track.Name == Song["title"].ToString() &&
																	track.Album == Song["album"].ToString() &&
																	track.Artist == Song["artist"].ToString())
																{
																	doTransfer = false;
																	break;
																}
															}
														}
														catch (Exception ex)
														{
															// An exception message containing this text is
															// treated as iTunes being absent. The flag is
															// cleared for the rest of the run, and declining to
															// continue cancels the progress and skips this song.
															if (ex.Message.IndexOf("not valid or not registered") > -1)
															{
																transferToiTunes = false;
																if (MessageBox.Show("You have the option turned on to transfer the songs to iTunes. However, it appears that iTunes is not installed on this computer. Do you want to continue to transfer songs from your iPod without importing into iTunes?",
																	"iTunes Not Found", 
																	MessageBoxButtons.YesNo, 
																	MessageBoxIcon.Question,
																	MessageBoxDefaultButton.Button2) == DialogResult.No)
																{
																	SetProgressCancelled (true);
																	doTransfer = false;															
																}
															}
															else throw (ex);
														}
													}
												}

												if (doTransfer)
												{
													//3. Just copy files (standard)
													// Check if file exists already...
													int copyInt = 0;
													bool retry;
													do
													{
														try
														{
															int sameFileCount = 0;
															string alteredDestinationFile=destinationFile;
															int extensionIndex = destinationFile.LastIndexOf(".");
															string extension = destinationFile.Substring(extensionIndex);
															// Finds a free name by appending _0001, _0002 and so
															// on before the extension, e.g. "Song.mp3" becomes
															// "Song_0001.mp3" if the first name is taken.
															while(File.Exists(alteredDestinationFile)
																&& sameFileCount < 9999)
															{
																sameFileCount++;
																// For names over 255 characters, five more
																// characters are cut before the extension so the
																// five-character suffix keeps the length unchanged.
																if (destinationFile.Length > 255)
																{
																	alteredDestinationFile = destinationFile.Substring(0, extensionIndex);
																	alteredDestinationFile = alteredDestinationFile.Substring(0,alteredDestinationFile.Length-5);
																	alteredDestinationFile = alteredDestinationFile + @"_" + 
																		sameFileCount.ToString("0000") + extension;
																}
																else
																{
																	alteredDestinationFile = destinationFile.Substring(0, extensionIndex) + @"_" + 
																		sameFileCount.ToString("0000") + extension;
																}
															}
															destinationFile = alteredDestinationFile;

															// Do copy
															File.Copy(sourcePath, destinationFile);
															retry = false;

														}
														catch (PathTooLongException ptle)
														{
															// Path-length errors skip the retry loop and go
															// straight to the per-song error list.
															throw ptle;
														}
														catch (Exception ee)
														{
															retry = copyInt < 10;
															copyInt++;
															if(!retry) throw ee;
															ProgressUpdate(Song["title"].ToString() + "\r\nfrom iPod\r\nError copying song - retrying.." + copyInt.ToString(), index);
															Thread.Sleep(10000);
														}
	
													} while(retry);

													//5. Transfer the files to the iTunes Library
													if (transferToiTunes)
													{
														try
														{
															int playedCount = Convert.ToInt32(Song["playcount"]);
															int rating = Convert.ToInt32(Song["rating"]);

															ProgressUpdate (Song["title"].ToString() + "\r\n\r\ninto iTunes Library", index);
															iTunesApp itApp = new iTunesApp();
															IITPlaylistCollection itPlC = itApp.LibrarySource.Playlists;
															// Reuses the playlist with the configured name,
															// creating it on first use.
															IITUserPlaylist iPl = (IITUserPlaylist) itPlC.get_ItemByName(playlistName);  
															//Create the new custom playlist
															if (iPl == null)
															{
																iPl = (IITUserPlaylist) itApp.CreatePlaylist(playlistName);
															}

															IITOperationStatus  pStatus = iPl.AddFile(destinationFile);

															if (pStatus != null)
															{
																// Waits for iTunes to finish importing by pumping
																// messages until the operation reports it is no
																// longer in progress.
																do
																{
																	Application.DoEvents();
																} while (pStatus.InProgress);

																foreach (IITTrack track in pStatus.Tracks)
																{
																	try
																	{
																		// Rating and play count are copied from the source
																		// row onto each imported track; failures on
																		// individual tracks are ignored.
																		track.Rating = rating;
																		track.PlayedCount = playedCount;
																	}
																	catch {}
																}
																if (deleteAfteriTunesTransfer)
																{
																	try
																	{
																		// Deletes the copied file only after a non-null
																		// import status; a failed delete is logged and does
																		// not count as a transfer error.
																		File.Delete(destinationFile);
																	}
																	catch (Exception ex)
																	{
																		LogFile.WriteLog("Exportmusic.TransferSongs", "Error when trying to delete song from destination drive." + "\r\n" +
																			"Full path: " + destinationFile + "\r\n" +
																			ex.Message,
																			true, false);
																	}
																}
															}
															else
															{
																errors.Append("\r\nArtist:" + Song["artist"].ToString() +
																	"\r\nAlbum:" + Song["album"].ToString() +
																	"\r\nTitle:" + Song["title"].ToString() +
																	"\r\nError adding song to iTunes - Status = Null" + "\r\n");
															}
														}
														catch (Exception ex)
														{
															if (ex.Message.IndexOf("not valid or not registered") > -1)
															{
																transferToiTunes = false;
																if (MessageBox.Show("You have the option turned on to transfer the songs to iTunes. However, it appears that iTunes is not installed on this computer. Do you want to continue to transfer songs from your iPod without importing into iTunes?",
																	"iTunes Not Found", 
																	MessageBoxButtons.YesNo, 
																	MessageBoxIcon.Question,
																	MessageBoxDefaultButton.Button2) ==  DialogResult.No)
																{
																	SetProgressCancelled (true);													
																}
															}
															else throw (ex);
														}
													}
												}
											}
											catch (Exception ex)
											{
												errors.Append("\r\nArtist:" + Song["artist"].ToString() +
													"\r\nAlbum:" + Song["album"].ToString() +
													"\r\nTitle:" + Song["title"].ToString() +
													"\r\nSource:" + sourcePath +
													"\r\nDestination:" + destinationFile +
													"\r\nError:" + ex.Message + "\r\n");
											}
										}
									}
								}
								else
								{
									// Substring(6) strips the "ERROR:" prefix added by
									// EncodePathFileName.
									errors.Append("\r\nArtist:" + Song["artist"].ToString() +
										"\r\nAlbum:" + Song["album"].ToString() +
										"\r\nTitle:" + Song["title"].ToString() +
										"\r\nError:" + destinationFile.Substring(6) + "\r\n");
								}
							}
							else
							{
								break;
							}
						}
						catch (Exception objError)
						{
							errors.Append("\r\nArtist:" + Song["artist"].ToString() +
								"\r\nAlbum:" + Song["album"].ToString() +
								"\r\nTitle:" + Song["title"].ToString() +
								"\r\nError:" + objError.Message + "\r\n");
						}
						Application.DoEvents();
					}
					ProgressStop ();

					if (errors.Length > 0 &&
						MessageBox.Show("Errors occurred during the music transfer process. Do you want to view the errors?",
						"Errors during transfer",
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						// The log is overwritten on every run and opened with the default handler
						// for .txt files.
						string errorLogFile = Application.UserAppDataPath + @"\Music Transfer Error Log.txt";
						StreamWriter errorLog = new StreamWriter(errorLogFile, false);
						errorLog.WriteLine(errors.ToString());
						errorLog.Close();
						Process.Start(errorLogFile);
					}
				}
				else
				{
					MessageBox.Show("No music has been selected to transfer from iPod.", "No songs selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception main_ex)
			{
				LogFile.WriteLog ("ExportMusicSBPlugiin.Export.TransferSongs", main_ex.Message, true, true);
			}
			finally
			{
				ProgressStop ();
				base.Enabled = true;
			}
		}

		/// <summary>
		/// Builds the full destination file path for one song. FilenameFormat and DirectoryFormat
		/// use %a, %b, %g, %s, %t, %y, %r and %T placeholders; e.g. "%T - %s" with track 3 and
		/// title "Song" gives "03 - Song.mp3". Folders are created unless SampleOnly is true. It
		/// returns "ERROR:" plus the message on failure, or an empty string when no file name can
		/// be found.
		/// </summary>
		public static string EncodePathFileName (DataRow Song, string DestinationPath, string FilenameFormat, string DirectoryFormat, bool SampleOnly)
		{
			string destinationFile = "";

			try
			{			
				string path = DestinationPath;
				string shortFile = FilenameFormat;
				string shortPath = DirectoryFormat;
				
				//Add filename format code
				if (shortFile.Length>0)
				{
					// Placeholders
					shortFile = shortFile.Replace("%a",Song["artist"].ToString());
					shortFile = shortFile.Replace("%b",Song["album"].ToString());
					shortFile = shortFile.Replace("%g",Song["genre"].ToString());
					shortFile = shortFile.Replace("%s",Song["title"].ToString());
					shortFile = shortFile.Replace("%t",Song["track"].ToString());
					shortFile = shortFile.Replace("%y",Song["year"].ToString());
					shortFile = shortFile.Replace("%r",Song["bitrate"].ToString());

					try
					{
						// %T is the zero-padded two-digit track number; a track value that fails
						// conversion yields "??".
						int trackNumber = Convert.ToInt32(Song["track"]);						
						shortFile = shortFile.Replace("%T",trackNumber.ToString("00"));						
					}
					catch
					{
						shortFile = shortFile.Replace("%T","??");
					}

					// File Extension
					int extensionIndex = Song["path"].ToString().LastIndexOf(".");
					if (extensionIndex>0)
					{
						string extension = Song["path"].ToString().Substring(extensionIndex);
						shortFile = shortFile + extension;
					}
				}
				else
				// Default path
				{
					// Get original filename
					int filenameIndex = Song["path"].ToString().LastIndexOf(":");
					if (filenameIndex>0)
					{
						shortFile = Song["path"].ToString().Substring(filenameIndex+1);
					}
					else
					{
						shortFile = "";
						MessageBox.Show("Unable to determine file name of song. Song path is:\r\n\r\n" + Song["path"].ToString(),
							"Invalid Song Name",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
				}

				if (shortFile.Length>0)
				{
					//get rid of stuff that you dont have access rights for (like the question mark character in Windows XP)
					shortFile = Utilities.MakeValidFileSystemName(shortFile, false);

					// Replaceholders
					shortPath = shortPath.Replace("%a",Utilities.MakeValidFileSystemName(Song["artist"].ToString(), false));
					shortPath = shortPath.Replace("%b",Utilities.MakeValidFileSystemName(Song["album"].ToString(), false));
					shortPath = shortPath.Replace("%g",Utilities.MakeValidFileSystemName(Song["genre"].ToString(), false));
					shortPath = shortPath.Replace("%s",Utilities.MakeValidFileSystemName(Song["title"].ToString(), false));
					shortPath = shortPath.Replace("%t",Utilities.MakeValidFileSystemName(Song["track"].ToString(), false));
					shortPath = shortPath.Replace("%y",Utilities.MakeValidFileSystemName(Song["year"].ToString(), false));
					shortPath = shortPath.Replace("%r",Utilities.MakeValidFileSystemName(Song["bitrate"].ToString(), false));

					try
					{
						int trackNumber = Convert.ToInt32(Song["track"]);						
						shortPath = shortPath.Replace("%T",trackNumber.ToString("00"));						
					}
					catch
					{
						shortPath = shortPath.Replace("%T","??");
					}

					shortPath = Utilities.MakeValidFileSystemName(shortPath, true);
					
					//Ensure ther is a path seperator on the path
					if (!path.EndsWith(@"\") && path.Length>0)
					{
						path += @"\";
					}
					if (!shortPath.EndsWith(@"\") && shortPath.Length>0)
					{
						shortPath += @"\";
					}

					// Restrict overall path length
					try
					{
						// Ensure Path is not to long (shorten if necessary) - max 247 characters (not 248?!)
						if (path.Length + shortPath.Length > 247)
						{
							// A combined directory over 247 characters is replaced by a fixed
							// folder name.
							shortPath = @"Directory Too Long\";
						}

						if (path.Length + shortPath.Length + shortFile.Length > 259 &&
							path.Length + shortPath.Length <= 247)
						{
							// Get extension
							int extensionIndex = shortFile.LastIndexOf(".");
							string extension = shortFile.Substring(extensionIndex + 1);
							// Shorten filename
							int shortenFileTo = 259 - path.Length - shortPath.Length - extension.Length - 6;
							
							// A file name with no dot yields an extension equal to the whole name;
							// any exception in this block is swallowed, and the unshortened name
							// is kept.
							string shortenedFilename = shortFile.Substring(0, shortenFileTo);

							// does this shortened file exist already and is number below 10000
							int fileAppendCount = 0;
							
							while (System.IO.File.Exists (path + shortPath + shortenedFilename + "." + extension) && fileAppendCount < 10000)
							{
								fileAppendCount ++;
								shortenedFilename = shortFile.Substring(0, shortenFileTo) + "_" + fileAppendCount.ToString("0000");
							}

							// Concatenate
							shortFile = shortenedFilename + "." + extension;
						}
					}
					catch
					{}

					if (!SampleOnly)
					{
						// Creates the whole folder chain only for real transfers, so sample
						// previews leave the disk untouched.
						if (!Directory.Exists (path + shortPath))
						{
							Directory.CreateDirectory (path + shortPath);
						}
					}

					destinationFile = path + shortPath + shortFile;
				}
			}
			catch (Exception ex)
			{
				destinationFile = "ERROR:" + ex.Message;
			}

			return destinationFile;
		}

		/// <summary>
		/// Gives the Advanced form a detached blank row with SongTable's columns for previews;
		/// NewRow does not add it to the table. The modal form is disposed explicitly because
		/// closing a dialog shown with ShowDialog does not dispose it.
		/// </summary>
		private void btnAdvanced_Click(object sender, System.EventArgs e)
		{
			Advanced frmAdvanced = new Advanced ();
			frmAdvanced.SongTableSampleRow = base.SongTable.NewRow ();
			frmAdvanced.ShowDialog ();
			frmAdvanced.Dispose ();
		}
	}
}
