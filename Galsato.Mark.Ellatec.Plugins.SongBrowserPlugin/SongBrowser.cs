/*
 * Shows the songs read from an iPod's database as a playlist picker, three cascading filter lists
 * (genre, artist, album) and a grid of checkable songs, and hands the checked songs to action
 * plugins loaded when the control loads. GetiPodSongs reads the song, playlist and playlist-song
 * tables. FillPlaylistSongData then builds songTable and albumTable for the chosen playlist.
 * FillGenreList, FillArtistList, FillAlbumList and FillSongList run as a chain, each rebuilding
 * the next list from a RowFilter string made by BuildFilter. The loading flag silences the list
 * and combo handlers while lists are rebound in code, and the last*Filter fields skip a rebuild
 * when the filter text has not changed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using System.Text;
using System.Diagnostics;

namespace Galsato.Mark.Ellatec.Plugins.SongBrowserPlugin
{
	/// <summary>
	/// Uses iPodMounted, iPodDrive and the Message/Progress methods from GenericPlugin, and
	/// forwards the loaded plugins' progress events to those methods.
	/// </summary>
	public class SongBrowser : GenericPlugin
	{
		/// <summary>
		/// The dialog for the action that is running; ActionMenu_Click creates it and
		/// ActionPlugin_Close closes it.
		/// </summary>
		ActionPlugin actionPlugin;
		/// <summary>
		/// Loaded iPodSongsPlugin instances, kept in the same order as their items in ctxActions,
		/// because ActionMenu_Click finds a plugin by its menu item's Index.
		/// </summary>
		ArrayList actionPlugins = new ArrayList();
		/// <summary>
		/// Every song from the database, filled by GetiPodSongs; it stays null until an iPod has
		/// been read, which chkM4P_CheckedChanged checks.
		/// </summary>
		private DataTable fullSongTable;
		/// <summary>
		/// Songs of the current playlist that pass the M4P check, plus the added selected and
		/// emptyspace columns; FillSongList views it in the grid.
		/// </summary>
		private DataTable songTable;
		private DataTable playlistTable;
		/// <summary>
		/// Link rows that map a playlistindex to a songindex in fullSongTable.
		/// </summary>
		private DataTable playlistSongTable;
		/// <summary>
		/// Genre/artist/album rows for the current playlist, used as the source of all three filter
		/// lists. It may hold repeated combinations, which SelectDistinct collapses.
		/// </summary>
		private DataTable albumTable;
		bool m4pOnly = false;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cboPlaylist;
		private System.Windows.Forms.CheckBox chkM4P;
		private System.Windows.Forms.ListBox lstGenre;
		private System.Windows.Forms.ListBox lstArtist;
		private System.Windows.Forms.ListBox lstAlbum;
		private System.Windows.Forms.Label lblGenre;
		private System.Windows.Forms.Label lblArtist;
		private System.Windows.Forms.Label lblAlbum;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Splitter splSplitter;
		private System.Windows.Forms.Button btnActions;
		private System.Windows.Forms.ContextMenu ctxActions;
		private MyDataGrid grdSongs;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridBoolColumn colSelectedA;
		private System.Windows.Forms.DataGridTextBoxColumn colIndex;
		private System.Windows.Forms.DataGridTextBoxColumn colSongName;
		private System.Windows.Forms.DataGridTextBoxColumn colArtist;
		private System.Windows.Forms.DataGridTextBoxColumn colAlbum;
		private System.Windows.Forms.DataGridTextBoxColumn colGenre;
		/// <summary>
		/// The three list tables are replaced on each refill, and row 0 is always the "All (n ...)"
		/// entry.
		/// </summary>
		private DataTable genreListTable = new DataTable();
		private DataTable artistListTable = new DataTable();
		private DataTable albumListTable = new DataTable();
		/// <summary>
		/// A null value forces the next refill, because BuildFilter always returns a string and
		/// never null.
		/// </summary>
		string lastArtistFilter = null;
		string lastAlbumFilter = null;
		string lastSongFilter = null;
		/// <summary>
		/// While true, the combo and list SelectedIndexChanged handlers do nothing.
		/// </summary>
		bool loading = false;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.DataGridTextBoxColumn colSpace;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Button btnUnselectAll;
		private System.Windows.Forms.DataGridTextBoxColumn colRating;
		private System.Windows.Forms.DataGridTextBoxColumn colPlaycount;
		private System.Windows.Forms.Button btnSelectHighlighted;
		private System.Windows.Forms.Button btnUnselectHighlighted;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SongBrowser()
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

		/// <summary>
		/// Reloads only while the control sits on a form; before that, SongBrowser_Load does the
		/// first read. The action and select-all buttons are enabled only while an iPod is mounted.
		/// </summary>
		public override void iPodChanged()
		{
			// Always get the contents of the iPod when we first load the form.
			if (FindForm() != null)
			{
				GetiPodSongs();
				btnActions.Enabled = iPodMounted;
				btnSelectAll.Enabled = iPodMounted;
				btnUnselectAll.Enabled = iPodMounted;
			}
			base.iPodChanged();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SongBrowser));
			this.label1 = new System.Windows.Forms.Label();
			this.cboPlaylist = new System.Windows.Forms.ComboBox();
			this.chkM4P = new System.Windows.Forms.CheckBox();
			this.lstGenre = new System.Windows.Forms.ListBox();
			this.lstArtist = new System.Windows.Forms.ListBox();
			this.lstAlbum = new System.Windows.Forms.ListBox();
			this.lblGenre = new System.Windows.Forms.Label();
			this.lblArtist = new System.Windows.Forms.Label();
			this.lblAlbum = new System.Windows.Forms.Label();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.btnActions = new System.Windows.Forms.Button();
			this.splSplitter = new System.Windows.Forms.Splitter();
			this.ctxActions = new System.Windows.Forms.ContextMenu();
			this.grdSongs = new Galsato.Mark.Ellatec.Plugins.SongBrowserPlugin.MyDataGrid();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.colIndex = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colSelectedA = new System.Windows.Forms.DataGridBoolColumn();
			this.colSongName = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colArtist = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colAlbum = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colGenre = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colSpace = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colRating = new System.Windows.Forms.DataGridTextBoxColumn();
			this.colPlaycount = new System.Windows.Forms.DataGridTextBoxColumn();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnUnselectHighlighted = new System.Windows.Forms.Button();
			this.btnSelectHighlighted = new System.Windows.Forms.Button();
			this.btnUnselectAll = new System.Windows.Forms.Button();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.pnlTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdSongs)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(43, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Playlist:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cboPlaylist
			// 
			this.cboPlaylist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboPlaylist.Location = new System.Drawing.Point(56, 8);
			this.cboPlaylist.Name = "cboPlaylist";
			this.cboPlaylist.Size = new System.Drawing.Size(184, 21);
			this.cboPlaylist.TabIndex = 1;
			this.cboPlaylist.SelectedIndexChanged += new System.EventHandler(this.cboPlaylist_SelectedIndexChanged);
			// 
			// chkM4P
			// 
			this.chkM4P.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkM4P.Location = new System.Drawing.Point(264, 8);
			this.chkM4P.Name = "chkM4P";
			this.chkM4P.TabIndex = 2;
			this.chkM4P.Text = "M4P songs only";
			this.chkM4P.CheckedChanged += new System.EventHandler(this.chkM4P_CheckedChanged);
			// 
			// lstGenre
			// 
			this.lstGenre.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstGenre.IntegralHeight = false;
			this.lstGenre.Location = new System.Drawing.Point(0, 56);
			this.lstGenre.Name = "lstGenre";
			this.lstGenre.ScrollAlwaysVisible = true;
			this.lstGenre.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstGenre.Size = new System.Drawing.Size(144, 104);
			this.lstGenre.TabIndex = 6;
			this.lstGenre.SelectedIndexChanged += new System.EventHandler(this.lstGenre_SelectedIndexChanged);
			// 
			// lstArtist
			// 
			this.lstArtist.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstArtist.IntegralHeight = false;
			this.lstArtist.Location = new System.Drawing.Point(144, 56);
			this.lstArtist.Name = "lstArtist";
			this.lstArtist.ScrollAlwaysVisible = true;
			this.lstArtist.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstArtist.Size = new System.Drawing.Size(144, 104);
			this.lstArtist.TabIndex = 7;
			this.lstArtist.SelectedIndexChanged += new System.EventHandler(this.lstArtist_SelectedIndexChanged);
			// 
			// lstAlbum
			// 
			this.lstAlbum.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstAlbum.IntegralHeight = false;
			this.lstAlbum.Location = new System.Drawing.Point(288, 56);
			this.lstAlbum.Name = "lstAlbum";
			this.lstAlbum.ScrollAlwaysVisible = true;
			this.lstAlbum.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstAlbum.Size = new System.Drawing.Size(144, 104);
			this.lstAlbum.TabIndex = 8;
			this.lstAlbum.SelectedIndexChanged += new System.EventHandler(this.lstAlbum_SelectedIndexChanged);
			// 
			// lblGenre
			// 
			this.lblGenre.BackColor = System.Drawing.Color.Gainsboro;
			this.lblGenre.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblGenre.ForeColor = System.Drawing.Color.Black;
			this.lblGenre.Location = new System.Drawing.Point(0, 40);
			this.lblGenre.Name = "lblGenre";
			this.lblGenre.Size = new System.Drawing.Size(144, 16);
			this.lblGenre.TabIndex = 3;
			this.lblGenre.Text = "Genre";
			this.lblGenre.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblArtist
			// 
			this.lblArtist.BackColor = System.Drawing.Color.Gainsboro;
			this.lblArtist.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblArtist.ForeColor = System.Drawing.Color.Black;
			this.lblArtist.Location = new System.Drawing.Point(144, 40);
			this.lblArtist.Name = "lblArtist";
			this.lblArtist.Size = new System.Drawing.Size(144, 16);
			this.lblArtist.TabIndex = 4;
			this.lblArtist.Text = "Artist";
			this.lblArtist.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblAlbum
			// 
			this.lblAlbum.BackColor = System.Drawing.Color.Gainsboro;
			this.lblAlbum.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblAlbum.ForeColor = System.Drawing.Color.Black;
			this.lblAlbum.Location = new System.Drawing.Point(288, 40);
			this.lblAlbum.Name = "lblAlbum";
			this.lblAlbum.Size = new System.Drawing.Size(144, 16);
			this.lblAlbum.TabIndex = 5;
			this.lblAlbum.Text = "Album";
			this.lblAlbum.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pnlTop
			// 
			this.pnlTop.Controls.AddRange(new System.Windows.Forms.Control[] {this.cboPlaylist,
																				 this.chkM4P,
																				 this.lstAlbum,
																				 this.lstGenre,
																				 this.label1,
																				 this.lstArtist,
																				 this.lblArtist,
																				 this.lblGenre,
																				 this.lblAlbum});
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(592, 160);
			this.pnlTop.TabIndex = 0;
			this.pnlTop.Resize += new System.EventHandler(this.pnlTop_Resize);
			// 
			// btnActions
			// 
			this.btnActions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnActions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnActions.Location = new System.Drawing.Point(504, 8);
			this.btnActions.Name = "btnActions";
			this.btnActions.Size = new System.Drawing.Size(80, 23);
			this.btnActions.TabIndex = 4;
			this.btnActions.Text = "Actions...";
			this.btnActions.Click += new System.EventHandler(this.btnActions_Click);
			// 
			// splSplitter
			// 
			this.splSplitter.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splSplitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splSplitter.Location = new System.Drawing.Point(0, 160);
			this.splSplitter.Name = "splSplitter";
			this.splSplitter.Size = new System.Drawing.Size(592, 3);
			this.splSplitter.TabIndex = 0;
			this.splSplitter.TabStop = false;
			// 
			// grdSongs
			// 
			this.grdSongs.AllowMutliSelect = true;
			this.grdSongs.BackgroundColor = System.Drawing.Color.White;
			this.grdSongs.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.grdSongs.CaptionVisible = false;
			this.grdSongs.DataMember = "";
			this.grdSongs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdSongs.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grdSongs.Location = new System.Drawing.Point(0, 163);
			this.grdSongs.Name = "grdSongs";
			this.grdSongs.RowHeadersVisible = false;
			this.grdSongs.Size = new System.Drawing.Size(592, 213);
			this.grdSongs.TabIndex = 1;
			this.grdSongs.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								 this.dataGridTableStyle1});
			this.grdSongs.Resize += new System.EventHandler(this.grdSongs_Resize);
			this.grdSongs.DoubleClick += new System.EventHandler(this.grdSongs_DoubleClick);
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.AlternatingBackColor = System.Drawing.Color.White;
			this.dataGridTableStyle1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(237)), ((System.Byte)(243)), ((System.Byte)(254)));
			this.dataGridTableStyle1.DataGrid = this.grdSongs;
			this.dataGridTableStyle1.ForeColor = System.Drawing.Color.Black;
			this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																												  this.colIndex,
																												  this.colSelectedA,
																												  this.colSongName,
																												  this.colArtist,
																												  this.colAlbum,
																												  this.colGenre,
																												  this.colSpace,
																												  this.colRating,
																												  this.colPlaycount});
			this.dataGridTableStyle1.GridLineColor = System.Drawing.Color.WhiteSmoke;
			this.dataGridTableStyle1.HeaderBackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGridTableStyle1.HeaderForeColor = System.Drawing.Color.Black;
			this.dataGridTableStyle1.MappingName = "song";
			this.dataGridTableStyle1.RowHeadersVisible = false;
			this.dataGridTableStyle1.SelectionForeColor = System.Drawing.Color.White;
			// 
			// colIndex
			// 
			this.colIndex.Format = "";
			this.colIndex.FormatInfo = null;
			this.colIndex.HeaderText = "Index";
			this.colIndex.MappingName = "index";
			this.colIndex.NullText = "";
			this.colIndex.Width = 0;
			// 
			// colSelectedA
			// 
			this.colSelectedA.AllowNull = false;
			this.colSelectedA.FalseValue = false;
			this.colSelectedA.HeaderText = "Select";
			this.colSelectedA.MappingName = "selected";
			this.colSelectedA.NullText = "";
			this.colSelectedA.NullValue = ((object)(resources.GetObject("colSelectedA.NullValue")));
			this.colSelectedA.TrueValue = true;
			this.colSelectedA.Width = 50;
			// 
			// colSongName
			// 
			this.colSongName.Format = "";
			this.colSongName.FormatInfo = null;
			this.colSongName.HeaderText = "Song Name";
			this.colSongName.MappingName = "title";
			this.colSongName.NullText = "";
			this.colSongName.ReadOnly = true;
			this.colSongName.Width = 200;
			// 
			// colArtist
			// 
			this.colArtist.Format = "";
			this.colArtist.FormatInfo = null;
			this.colArtist.HeaderText = "Artist";
			this.colArtist.MappingName = "artist";
			this.colArtist.NullText = "";
			this.colArtist.ReadOnly = true;
			this.colArtist.Width = 75;
			// 
			// colAlbum
			// 
			this.colAlbum.Format = "";
			this.colAlbum.FormatInfo = null;
			this.colAlbum.HeaderText = "Album";
			this.colAlbum.MappingName = "album";
			this.colAlbum.NullText = "";
			this.colAlbum.ReadOnly = true;
			this.colAlbum.Width = 75;
			// 
			// colGenre
			// 
			this.colGenre.Format = "";
			this.colGenre.FormatInfo = null;
			this.colGenre.HeaderText = "Genre";
			this.colGenre.MappingName = "genre";
			this.colGenre.NullText = "";
			this.colGenre.ReadOnly = true;
			this.colGenre.Width = 75;
			// 
			// colSpace
			// 
			this.colSpace.Format = "";
			this.colSpace.FormatInfo = null;
			this.colSpace.MappingName = "emptyspace";
			this.colSpace.NullText = "";
			this.colSpace.ReadOnly = true;
			this.colSpace.Width = 75;
			// 
			// colRating
			// 
			this.colRating.Format = "";
			this.colRating.FormatInfo = null;
			this.colRating.HeaderText = "Rating";
			this.colRating.MappingName = "ratingstars";
			this.colRating.NullText = "";
			this.colRating.ReadOnly = true;
			this.colRating.Width = 75;
			// 
			// colPlaycount
			// 
			this.colPlaycount.Format = "";
			this.colPlaycount.FormatInfo = null;
			this.colPlaycount.HeaderText = "Play Count";
			this.colPlaycount.MappingName = "playcount";
			this.colPlaycount.NullText = "";
			this.colPlaycount.ReadOnly = true;
			this.colPlaycount.Width = 75;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.btnUnselectHighlighted,
																				 this.btnSelectHighlighted,
																				 this.btnUnselectAll,
																				 this.btnSelectAll,
																				 this.btnActions});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 376);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(592, 32);
			this.panel1.TabIndex = 2;
			// 
			// btnUnselectHighlighted
			// 
			this.btnUnselectHighlighted.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUnselectHighlighted.Location = new System.Drawing.Point(304, 8);
			this.btnUnselectHighlighted.Name = "btnUnselectHighlighted";
			this.btnUnselectHighlighted.Size = new System.Drawing.Size(128, 23);
			this.btnUnselectHighlighted.TabIndex = 3;
			this.btnUnselectHighlighted.Text = "Unselect Highlighted";
			this.btnUnselectHighlighted.Click += new System.EventHandler(this.btnUnselectHighlighted_Click);
			// 
			// btnSelectHighlighted
			// 
			this.btnSelectHighlighted.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSelectHighlighted.Location = new System.Drawing.Point(184, 8);
			this.btnSelectHighlighted.Name = "btnSelectHighlighted";
			this.btnSelectHighlighted.Size = new System.Drawing.Size(112, 23);
			this.btnSelectHighlighted.TabIndex = 2;
			this.btnSelectHighlighted.Text = "Select Highlighted";
			this.btnSelectHighlighted.Click += new System.EventHandler(this.btnSelectHighlighted_Click);
			// 
			// btnUnselectAll
			// 
			this.btnUnselectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUnselectAll.Location = new System.Drawing.Point(96, 8);
			this.btnUnselectAll.Name = "btnUnselectAll";
			this.btnUnselectAll.Size = new System.Drawing.Size(80, 23);
			this.btnUnselectAll.TabIndex = 1;
			this.btnUnselectAll.Text = "Unselect All";
			this.btnUnselectAll.Click += new System.EventHandler(this.btnUnselectAll_Click);
			// 
			// btnSelectAll
			// 
			this.btnSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSelectAll.Location = new System.Drawing.Point(8, 8);
			this.btnSelectAll.Name = "btnSelectAll";
			this.btnSelectAll.Size = new System.Drawing.Size(80, 23);
			this.btnSelectAll.TabIndex = 0;
			this.btnSelectAll.Text = "Select All";
			this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// SongBrowser
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.Caption = "Song Browser";
			this.Controls.Add(this.grdSongs);
			this.Controls.Add(this.splSplitter);
			this.Controls.Add(this.pnlTop);
			this.Controls.Add(this.panel1);
			this.Information = "These are the songs on your iPod. Select the songs to work with and click the Action" +
				" button below to select from a menu of available actions. These actions allow yo" +
				"u to copy songs from your iPod to your PC and/or iTunes as well as other actions" +
				".";
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "SongBrowser";
			this.RequiresiPod = true;
			this.ShortCaption = "Songs";
			this.ShortDescription = "Songs on your iPod";
			this.Size = new System.Drawing.Size(592, 408);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.WorksWithShuffle = true;
			this.Load += new System.EventHandler(this.SongBrowser_Load);
			this.pnlTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdSongs)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Splits the panel into three equal columns for the lists and their headers. For example,
		/// a client width of 592 gives w = 197, with lists at x = 0, 197 and 394. The height runs
		/// from the top of the lists (56) to the bottom of the panel, so 160 - 56 = 104.
		/// </summary>
		private void pnlTop_Resize(object sender, System.EventArgs e)
		{
			int w = pnlTop.ClientRectangle.Width / 3;
			int h = pnlTop.Height - lstGenre.Top;
			Size NewSize = new Size(w, h);

			lstArtist.Left = w;
			lstAlbum.Left = w * 2;

			lstGenre.Size = NewSize;
			lstArtist.Size = NewSize;
			lstAlbum.Size = NewSize;

			lblArtist.Left = lstArtist.Left;
			lblAlbum.Left = lstAlbum.Left;

			lblGenre.Width = w;
			lblArtist.Width = w;
			lblAlbum.Width = w;
		}

		/// <summary>
		/// Rebuilds the playlist's song data, then runs the whole list chain. This is skipped
		/// during GetiPodSongs, because rebinding the combo raises this event there and
		/// GetiPodSongs fills the data itself.
		/// </summary>
		private void cboPlaylist_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!loading)
			{
				FillPlaylistSongData();
				FillGenreList();
			}
		}

		private void chkM4P_CheckedChanged(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			m4pOnly = chkM4P.Checked;
			// Before the songs are read there is nothing to refill; GetiPodSongs applies m4pOnly.
			if (fullSongTable != null)
			{
				FillPlaylistSongData();
				FillGenreList();
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// The flag keeps the rebinding of lstArtist and lstAlbum inside the chain from re-entering
		/// their own handlers; FillArtistList goes on down to the albums and the song grid.
		/// </summary>
		private void lstGenre_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!loading)
			{
				loading = true;
				FillArtistList();
				loading = false;
			}
		}

		private void lstArtist_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!loading)
			{
				loading = true;
				FillAlbumList();
				loading = false;
			}
		}

		/// <summary>
		/// Only the grid depends on the album choice, and FillSongList rebinds no list, so no guard
		/// is set here.
		/// </summary>
		private void lstAlbum_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!loading)
			{
				FillSongList();
			}
		}

		private void grdSongs_DoubleClick(object sender, System.EventArgs e)
		{
			PlayCurrentSong();
		}

		private void grdSongs_Resize(object sender, System.EventArgs e)
		{
			ResizeLastGridColumn();
		}

		private void grdSongs_Scroll(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Reads the M4P setting, reads the iPod, then loads every plugin row of type iPodSongs
		/// that is marked to load.
		/// </summary>
		private void SongBrowser_Load(object sender, System.EventArgs e)
		{
			// Process the plugins data table
			SettingsDB db = new SettingsDB();
			// Reading this setting sets the check box and fires chkM4P_CheckedChanged, which
			// refills the lists only once the song tables are loaded.
			chkM4P.Checked = bool.Parse(db.Get("Song Browser", "TransferM4POnly", "false"));

			// This runs after the check box is set, so the first build already applies m4pOnly.
			GetiPodSongs();

			Plugin p = new Plugin();
			foreach (DataRow r in p.GetPluginTable().Rows)
			{
				// A row that fails to load is written to debug output and skipped, so the other
				// plugins still load.
				try
				{
					Plugin.PluginType pType = (Plugin.PluginType)r["plugintype"];
					if(pType == Plugin.PluginType.iPodSongs && Convert.ToBoolean(r["load"]))
					{
						AddPlugIn(r["assemblypath"].ToString(), r["classname"].ToString());						
					}
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.Message);
				}
			}
		}

		/// <summary>
		/// The loading flag stays set while the combo and lists are rebound, so their change
		/// handlers do not run against tables that are only half built.
		/// </summary>
		private void GetiPodSongs() 
		{
			loading = true;

			if (iPodMounted)
			{
				MessageStart("Reading iTunes database on iPod...", "Getting song list...", false);

				iTunesDB MyiTunesDB = new iTunesDB(iPodDrive);
				fullSongTable = MyiTunesDB.GetSongDataTable();

				// Get the playlists
				MessageUpdate("Getting playlists...");
				playlistTable = MyiTunesDB.GetPlaylistTable();
				playlistSongTable = MyiTunesDB.GetPlaylistSongTable();

				foreach (DataRow dr in playlistTable.Rows)
				{
					System.Diagnostics.Debug.WriteLine("playlist type=" + dr["type"].ToString());
					// Playlists of type 1 get " (All)" added to their name; this changes only the
					// in-memory table shown in the combo.
					if (Convert.ToInt32(dr["type"]) == 1)			// Normal list - Add indicator
					{
						dr["name"] = dr["name"].ToString() + " (All)";
					}
				}

				// An empty schema only; FillPlaylistSongData clones albumTable, so it must exist
				// before that call.
				albumTable = new DataTable("album");
				albumTable.Columns.Add("album", System.Type.GetType("System.String"));
				albumTable.Columns.Add("artist", System.Type.GetType("System.String"));
				albumTable.Columns.Add("genre", System.Type.GetType("System.String"));

				// Binding the combo can raise SelectedIndexChanged, which the loading flag
				// ignores; after binding, the selected playlist drives FillPlaylistSongData.
				cboPlaylist.DataSource = playlistTable;
				cboPlaylist.DisplayMember = "name";
				cboPlaylist.ValueMember = "index";

				FillPlaylistSongData();

				// Process the genre list
				MessageUpdate("Loading lists...");
				// FillGenreList also runs the artist, album and song refills, so the other lists
				// have data before they are bound below.
				FillGenreList();
				lstGenre.DataSource = genreListTable;
				lstGenre.DisplayMember = "Genre";
				lstGenre.ValueMember = "Genre";

				// Process the artist list
				lstArtist.DataSource = artistListTable;
				lstArtist.DisplayMember = "Artist";
				lstArtist.ValueMember = "Artist";

				// Process the album list
				lstAlbum.DataSource = albumListTable;
				lstAlbum.DisplayMember = "Album";
				lstAlbum.ValueMember = "Album";

				loading = false;

				MessageStop();
			}
			else
			{
				// With no iPod, every binding is cleared so that no list or the grid shows data
				// from an earlier iPod.
				loading = true;
				// Remove any data binding
				cboPlaylist.DataSource = null;
				lstAlbum.DataSource = null;
				lstArtist.DataSource = null;
				lstGenre.DataSource = null;
				grdSongs.DataSource = null;

				loading = false;
			}
		}

		#region Helper Methods
		/// <summary>
		/// Loads the assembly at Location and creates each type whose full name equals ControlName.
		/// Each instance gets a menu item with its Caption and is added to actionPlugins in that
		/// order. Its progress and message events are routed through this control's own methods.
		/// Exceptions reach the loop in SongBrowser_Load.
		/// </summary>
		private void AddPlugIn(string Location, string ControlName)
		{
			 
			// Load the plugin assembly
			Assembly myDLL = Assembly.LoadFrom(Location);
			// Get type of user control in dll
			foreach(Type t in myDLL.GetTypes())
			{
				Debug.WriteLine(t.FullName);
				if(t.FullName == ControlName) 
				{
					// Create user control
					iPodSongsPlugin songsPlugin = (iPodSongsPlugin)myDLL.CreateInstance(ControlName);
					// Add a sub menu to the action button
					ctxActions.MenuItems.Add(songsPlugin.Caption, new EventHandler(this.ActionMenu_Click));
					actionPlugins.Add(songsPlugin);

					songsPlugin.ProgressStart+=new ProgressStartDelegate(SongPlugIn_ProgressStart);
					songsPlugin.ProgressUpdate+=new ProgressUpdateDelegate(SongPlugIn_ProgressUpdate);
					songsPlugin.ProgressStop+=new ProgressStopDelegate(SongPlugIn_ProgressStop);
					songsPlugin.MessageStart+=new MessageStartDelegate(SongPlugIn_MessageStart);
					songsPlugin.MessageUpdate+=new MessageUpdateDelegate(SongPlugIn_MessageUpdate);
					songsPlugin.MessageStop+=new MessageStopDelegate(SongPlugIn_MessageStop);
				}
			}
		}
		/// <summary>
		/// Builds a DataView RowFilter from the selected items of the chosen lists. Each list adds
		/// an "AND ..." clause, and the first "AND " is cut off at the end. For example, selecting
		/// [No Genre] and Rock with artist O'Neil gives "(genre IS NULL OR genre IN ('Rock') ) AND
		/// artist IN ('O''Neil') ". Nothing selected, or an All row, gives "", which shows every
		/// row.
		/// </summary>
		private string BuildFilter(bool IncludeGenre, bool IncludeArtist, bool IncludeAlbum)
		{
			string ReturnValue = "";
			string Field;

			bool emptyGenre = false, emptyArtist = false, emptyAlbum = false;
			try
			{
				StringBuilder sGenre = new StringBuilder();
				StringBuilder sArtist = new StringBuilder();
				StringBuilder sAlbum = new StringBuilder();

				if (IncludeGenre)
				{
					foreach (DataRowView drv in lstGenre.SelectedItems)
					{
						Field = drv["genre"].ToString();
						// Picking the "All (" row resets the list to that row alone and throws
						// away the values gathered for this list. The loading flag stops the
						// reselection from firing the list's handler.
						if(Field.StartsWith("All ("))
						{
							loading = true;
							lstGenre.ClearSelected();
							lstGenre.SetSelected(0,true);
							lstGenre.Refresh();
							loading = false;
							sGenre = new StringBuilder();
							break;
						}
						else 
						{
							// The placeholder row maps to an IS NULL test instead of an IN value.
							if(Field == "[No Genre]")
							{
								emptyGenre = true;
							}
							else
							{
								// Single quotes are doubled to escape the RowFilter string
								// literal; the leading comma is dropped later by Substring(1).
								sGenre.Append(",'" + Field.Replace("'", "''") + "'");
							}
						}
					}
				}
				if (IncludeArtist)
				{
					foreach (DataRowView drv in lstArtist.SelectedItems)
					{
						Field = drv["artist"].ToString();
						if(Field.StartsWith("All ("))
						{
							loading = true;
							lstArtist.ClearSelected();
							lstArtist.SetSelected(0,true);
							lstArtist.Refresh();
							loading = false;
							sArtist = new StringBuilder();
							break;
						}
						else 
						{
							if(Field == "[No Artist]")
							{
								emptyArtist = true;
							}
							else 
							{
								sArtist.Append(",'" + Field.Replace("'", "''") + "'");
							}
						}
					}
				}
				if (IncludeAlbum)
				{
					foreach (DataRowView drv in lstAlbum.SelectedItems)
					{
						Field = drv["album"].ToString();
						if(Field.StartsWith("All ("))
						{
							loading = true;
							lstAlbum.ClearSelected();
							lstAlbum.SetSelected(0,true);
							lstAlbum.Refresh();
							loading = false;
							sAlbum = new StringBuilder();
							break;
						}
						else 
						{
							if(Field == "[No Album]")
							{
								emptyAlbum = true;
							}
							else 
							{
								sAlbum.Append(",'" + Field.Replace("'", "''") + "'");
							}
						}
					}
				}

				// NULL clauses need to be first due to the way the string is assembled
				if(emptyGenre)
				{
					ReturnValue += "AND (genre IS NULL ";
				}
				if(sGenre.Length > 0) 
				{
					if(emptyGenre) 
					{
						ReturnValue += "OR ";
					}
					else 
					{
						ReturnValue += "AND ";
					}
					ReturnValue += "genre IN (" + sGenre.ToString().Substring(1) + ") ";
				}
				if(emptyGenre)
				{
					ReturnValue += ") ";
				}
				if(emptyArtist)
				{
					ReturnValue += "AND (artist IS NULL ";
				}
				if(sArtist.Length > 0) 
				{
					if(emptyArtist) 
					{
						ReturnValue += "OR ";
					}
					else 
					{
						ReturnValue += "AND ";
					}
					ReturnValue += "artist IN (" + sArtist.ToString().Substring(1) + ") ";
				}
				if(emptyArtist)
				{
					ReturnValue += ") ";
				}
				if(emptyAlbum)
				{
					ReturnValue += "AND (album IS NULL ";
				}
				if(sAlbum.Length > 0) 
				{
					if(emptyAlbum) 
					{
						ReturnValue += "OR ";
					}
					else
					{
						ReturnValue += "AND ";
					}
					ReturnValue += "album IN (" + sAlbum.ToString().Substring(1) + ") ";
				}
				if(emptyAlbum)
				{
					ReturnValue += ") ";
				}

				// Removes the leading "AND " (four characters) from the first clause.
				if(ReturnValue.Length > 0)
				{
					ReturnValue = ReturnValue.Substring(4);
				}
			}
			catch (Exception ex)
			{
				// On an error the message is shown, and the text in ReturnValue at that point is
				// returned.
				MessageBox.Show(ex.Message, "Error Building Filter", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return ReturnValue;
		}

		/// <summary>
		/// Row 0 shows the count of distinct genres, taken before it is inserted; for example, five
		/// genres give "All (5 Genres)". Clearing lastArtistFilter makes FillArtistList rebuild
		/// even when the genre filter text is the same, because albumTable itself has changed.
		/// </summary>
		private void FillGenreList()
		{
			genreListTable = this.SelectDistinct("genre", albumTable, "Genre", "[No Genre]");
			DataRow NewRow = genreListTable.NewRow();
			NewRow["genre"] = @"All (" + genreListTable.Rows.Count.ToString() + @" Genres)";
			genreListTable.Rows.InsertAt(NewRow, 0);
			// Update the UI
			lstGenre.DataSource = genreListTable;
			// Cause artist table to re-fill
			lastArtistFilter = null;
			FillArtistList();
		}
		/// <summary>
		/// Only the genre selection limits the artists, and nothing is rebuilt when that filter
		/// matches the last one. A rebuild clears lastAlbumFilter so that the albums follow.
		/// </summary>
		private void FillArtistList()
		{
			// Select unique Artist Name / Genre pairs for list
			string Filter = BuildFilter(true, false, false);
			if(Filter != lastArtistFilter) 
			{
				lastArtistFilter = Filter;

				DataView dv = new DataView(albumTable, Filter, "", DataViewRowState.CurrentRows);
				artistListTable = this.SelectDistinct("artist", dv, "Artist", "[No Artist]");
				DataRow NewRow = artistListTable.NewRow();
				NewRow["artist"] = @"All (" + artistListTable.Rows.Count.ToString() + @" Artists)";
				artistListTable.Rows.InsertAt(NewRow, 0);
				// Update the UI
				lstArtist.DataSource = artistListTable;
				// Cause album table to re-fill
				lastAlbumFilter = null;
				FillAlbumList();
			}
		}
		/// <summary>
		/// Albums are limited by the genre and artist selections; a rebuild clears lastSongFilter
		/// so that the grid follows.
		/// </summary>
		private void FillAlbumList()
		{
			string Filter = BuildFilter(true, true, false);
			if(Filter != lastAlbumFilter) 
			{
				lastAlbumFilter = Filter;
				DataView dv = new DataView(albumTable, Filter, "", DataViewRowState.CurrentRows);
				albumListTable = this.SelectDistinct("album", dv, "Album", "[No Album]");
				DataRow NewRow = albumListTable.NewRow();
				NewRow["album"] = @"All (" + albumListTable.Rows.Count.ToString() + @" Albums)";
				albumListTable.Rows.InsertAt(NewRow, 0);
				// Update the UI
				lstAlbum.DataSource = albumListTable;
				// Cause song list to re-fill
				lastSongFilter = null;
				FillSongList();
			}
		}
		/// <summary>
		/// Uses all three selections over songTable, sorted by title. AllowNew is false so the grid
		/// shows no row for adding a new song.
		/// </summary>
		private void FillSongList()
		{
			string Filter = BuildFilter(true, true, true);
			if(Filter != lastSongFilter) 
			{
				lastSongFilter = Filter;
				DataView dv = new DataView(songTable, Filter, "title", DataViewRowState.CurrentRows);
				dv.AllowNew = false;
				grdSongs.DataSource = dv;
			}
		}

		/// <summary>
		/// Needs fullSongTable, albumTable and playlistSongTable from GetiPodSongs. Clone copies
		/// only the schema, so both tables start empty. Each link row of the chosen playlist is
		/// matched to its song by index, and link rows with no matching song are skipped.
		/// </summary>
		private void FillPlaylistSongData() 
		{
			// Get the songs in the playlist by filtering the playlistsongs table
			// on the selected playlist index and matching up that table to the
			// full songtable which has all the important song info.
			DataRow[] dr;
			DataRow Song;
			string CurrentGenre = "", CurrentArtist = "", CurrentAlbum = "";

			songTable = fullSongTable.Clone();
			albumTable = albumTable.Clone();

			if (cboPlaylist.SelectedIndex > -1) 
			{
				int PlaylistIndex = System.Convert.ToInt32(cboPlaylist.SelectedValue);
				dr = this.playlistSongTable.Select("playlistindex = " + PlaylistIndex.ToString());
				foreach (DataRow drp in dr)
				{
					DataRow[] drs = this.fullSongTable.Select("index = " + drp["songindex"].ToString(), "genre, artist, album");
					if(drs.Length > 0) 
					{
						Song = drs[0];
						// With m4pOnly set, only paths ending in M4P in any letter case are kept.
						if(!m4pOnly || Song["path"].ToString().ToUpper().EndsWith("M4P"))
						{
							songTable.Rows.Add(Song.ItemArray);
							// An album row is added only when the genre, artist or album differs
							// from the last kept song. For example, (Rock,A,X), (Rock,A,X),
							// (Pop,B,Y), (Rock,A,X) give three rows.
							if(CurrentGenre != Song["genre"].ToString() 
								|| CurrentArtist != Song["artist"].ToString()
								|| CurrentAlbum != Song["album"].ToString()) 
							{
								CurrentGenre = Song["genre"].ToString();
								CurrentArtist = Song["artist"].ToString();
								CurrentAlbum = Song["album"].ToString();
								DataRow NewRow = albumTable.NewRow();
								// A DBNull source value is not stored as its empty ToString text,
								// so the IS NULL clauses in BuildFilter can match it.
								if (Song["genre"] == System.DBNull.Value)
									NewRow["genre"] = null; 
								else NewRow["genre"] = CurrentGenre;
								if (Song["artist"] == System.DBNull.Value)
									NewRow["artist"] = null; 
								else NewRow["artist"] = CurrentArtist;
								if (Song["album"] == System.DBNull.Value)
									NewRow["album"] = null; 
								else NewRow["album"] = CurrentAlbum;
								albumTable.Rows.Add(NewRow);
							}
						}
					}
				}
			}
			// Add a Selected column to the data table and init to false
			songTable.Columns.Add("selected", Type.GetType("System.Boolean"));
			songTable.Columns.Add("emptyspace", Type.GetType("System.String"));
			foreach (DataRow songRow in songTable.Rows) 
			{
				songRow["selected"] = false;
			}
		}

		/// <summary>
		/// Two DBNull values count as equal, one DBNull against a value does not, and other values
		/// compare with Equals.
		/// </summary>
		private bool ColumnEqual(Object A, Object B) 
		{
			if (A == DBNull.Value && B == DBNull.Value) //  both are DBNull.Value
				return true;
			if (A == DBNull.Value || B == DBNull.Value ) //  only one is DBNull.Value
				return false;
			return (A.Equals(B));  // value type standard comparison
		}

		private DataTable SelectDistinct(string ReturnedTableName, DataTable SourceTable, string FieldName, string NullDisplayValue) 
		{
			return SelectDistinct(ReturnedTableName, new DataView(SourceTable), FieldName, NullDisplayValue);
		}

		/// <summary>
		/// Sorts the view on FieldName (this changes the Sort of the view passed in) and adds a row
		/// each time the value changes. DBNull or empty text becomes NullDisplayValue. For example,
		/// null, Pop, Pop, Rock gives [No Genre], Pop, Rock.
		/// </summary>
		private DataTable SelectDistinct(string ReturnedTableName, DataView SourceView, string FieldName, string NullDisplayValue) 
		{
			DataTable dt = new DataTable(ReturnedTableName);
			dt.Columns.Add(FieldName, SourceView.Table.Columns[FieldName].DataType);

			Object LastValue = null;

			SourceView.Sort = FieldName;

			//loop through every row in the table
			foreach (DataRowView drv in SourceView)
			{
				//look at the next row, compare with the last row
				if (LastValue == null || !ColumnEqual(LastValue, drv[FieldName]))
				{
					LastValue = drv[FieldName];
					if (LastValue == DBNull.Value || LastValue.ToString().Length == 0)
					{
						dt.Rows.Add(new Object[] {NullDisplayValue});
					}
					else dt.Rows.Add(new Object[] {LastValue});
				}
			}

			// return our finished table
			return dt;
		}
		/// <summary>
		/// Gives the last column whatever width the others leave, after taking off the scroll bar
		/// and a 4-pixel margin. For example, the first eight design widths add up to 625; a client
		/// width of 800 with a 17-pixel scroll bar leaves 779, so the last column becomes 154. If
		/// no space is left, the last column keeps its width.
		/// </summary>
		private void ResizeLastGridColumn() 
		{
			int ColumnCount = grdSongs.TableStyles[0].GridColumnStyles.Count;
			int ClientWidth = grdSongs.ClientSize.Width 
				- SystemInformation.VerticalScrollBarWidth - 4;
			int CurrentWidth = 0;
			if (grdSongs.TableStyles[0].RowHeadersVisible)
				CurrentWidth += grdSongs.TableStyles[0].RowHeaderWidth;
			for (int i=0;i<(ColumnCount - 1);i++) CurrentWidth += grdSongs.TableStyles[0].GridColumnStyles[i].Width;
			if (CurrentWidth < ClientWidth) // add any left over space to the last column
				grdSongs.TableStyles[0].GridColumnStyles[ColumnCount-1].Width = ClientWidth - CurrentWidth;
		}
		/// <summary>
		/// Column 0 is the zero-width index column, which is used to find the song's path. That
		/// path is turned into a file path and opened with Process.Start.
		/// </summary>
		private void PlayCurrentSong()
		{
			if(grdSongs.CurrentRowIndex > -1) 
			{
				try 
				{
					// Get the song index out of the grid
					string Index = grdSongs[grdSongs.CurrentRowIndex, 0].ToString();

					// Find the song in the song table
					DataRow[] dr = songTable.Select("index = " + Index);

					if (dr.Length > 0)
					{
						// Build a path to the song
						string tmpPath = dr[0]["path"].ToString();
						// Drops the first character and turns ':' separators into '\'; for
						// example, ":a:b:c.mp3" becomes "a\b\c.mp3". The result is joined to
						// iPodDrive directly, with no separator added.
						tmpPath = tmpPath.Substring(1).Replace(":", @"\");
						tmpPath = iPodDrive + tmpPath;

						System.Diagnostics.Process.Start(tmpPath);
					}
				}
				catch (Exception ex) 
				{
					MessageBox.Show(ex.Message, "Problem Attempting to Play Song", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
		#endregion

		#region ActionButton Code
		private void btnActions_Click(object sender, System.EventArgs e)
		{
			// Opens the plugin menu at the button's top-left corner.
			if (iPodMounted == true) ctxActions.Show(btnActions, new Point(0, 0));
		}
		#endregion

		private void lvwSongs_Resize(object sender, System.EventArgs e)
		{
			ResizeLastGridColumn();
		}

		/// <summary>
		/// Copies the checked rows into a table with songTable's schema and runs the plugin whose
		/// position in actionPlugins matches the clicked item's Index. The plugin is hosted in a
		/// new ActionPlugin dialog sized to fit it. ShowDialog blocks until the dialog closes.
		/// </summary>
		private void ActionMenu_Click(object sender, EventArgs e) 
		{
			// Filter the songData to return only the selected rows
			DataTable SelectedSongsTable = songTable.Clone();

			// Only rows in the current filtered grid view count, so checked songs hidden by the
			// list filters are left out.
			foreach(DataRowView drv in (DataView)grdSongs.DataSource)
			{
				if(Convert.ToBoolean(drv["selected"])) SelectedSongsTable.Rows.Add(drv.Row.ItemArray);
			}

			// Make sure at least 1 song has been selected
			if (SelectedSongsTable.Rows.Count > 0) 
			{
				MenuItem smi = (MenuItem)sender;
				iPodSongsPlugin songsPlugin = (iPodSongsPlugin)actionPlugins[smi.Index];
				actionPlugin = new ActionPlugin();
				// Set the parent to the action window
				songsPlugin.Parent = actionPlugin;
				songsPlugin.iPodDrive = iPodDrive;
				songsPlugin.Close+=new CloseDelegate(ActionPlugin_Close);
				songsPlugin.SongTable = SelectedSongsTable;
				songsPlugin.GetProgressCancelled+=new GetProgressCancelledDelegate(this.GetProgressCancelled);
				songsPlugin.SetProgressCancelled+=new SetProgressCancelledDelegate(this.SetProgressCancelled);
				actionPlugin.ClientSize = songsPlugin.Size;
				actionPlugin.Text = songsPlugin.Caption;
				actionPlugin.ShowDialog();
			}
			else 
			{
				MessageBox.Show("No songs have been selected.", "No Songs Selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// These handlers pass each loaded plugin's progress and message calls straight to this
		/// control's own methods.
		/// </summary>
		private void SongPlugIn_ProgressStart(string Title, string Message, int MinimumValue, int MaximumValue, int CurrentValue, bool DisplayCancelButton) 
		{
			ProgressStart(Title, Message, MinimumValue, MaximumValue, CurrentValue, DisplayCancelButton);
		}
		private void SongPlugIn_ProgressUpdate(string Message, int CurrentValue) 
		{
			ProgressUpdate(Message, CurrentValue);
		}
		private void SongPlugIn_ProgressStop() 
		{
			ProgressStop();
		}
		private void SongPlugIn_MessageStart(string Title, string Message, bool DisplayCancelButton) 
		{
			MessageStart(Title, Message, DisplayCancelButton);
		}
		private void SongPlugIn_MessageUpdate(string Message) 
		{
			MessageUpdate(Message);
		}
		private void SongPlugIn_MessageStop() 
		{
			MessageStop();
		}
		/// <summary>
		/// Raised by the running plugin to close the dialog opened in ActionMenu_Click.
		/// </summary>
		private void ActionPlugin_Close() 
		{
			actionPlugin.Close();
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			AutoCheckAll(true);
		}

		private void btnUnselectAll_Click(object sender, System.EventArgs e)
		{
			AutoCheckAll(false);
		}

		/// <summary>
		/// Sets selected on every row of the current view only, so rows hidden by the filters keep
		/// their state. The grid's DataSource is set to itself, then the grid is refreshed. Errors
		/// are written to the log file.
		/// </summary>
		private void AutoCheckAll(bool Check)
		{
			if (iPodMounted) 
			{
				try 
				{
					Cursor.Current = Cursors.WaitCursor;
					int Count = ((DataView)grdSongs.DataSource).Count;
					for (int i=0; i < Count; i++) 
					{
						((DataView)grdSongs.DataSource)[i]["selected"] = Check;
					}
					grdSongs.DataSource = grdSongs.DataSource;
					grdSongs.Refresh();
				}
				catch (Exception ex)
				{
					LogFile.WriteLog("SongBrowser.btnSelectAll_Click", ex.Message, true, true);
				}
				finally 
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		/// <summary>
		/// Changes only the rows that the grid reports as highlighted, matching the grid row number
		/// to the view position; any exception is ignored.
		/// </summary>
		private void AutoCheckHighlighted(bool Check)
		{
			if (iPodMounted) 
			{
				try 
				{
					Cursor.Current = Cursors.WaitCursor;
					int Count = ((DataView)grdSongs.DataSource).Count;
					for (int i=0; i < Count; i++) 
					{
						if (grdSongs.IsSelected(i))
							((DataView)grdSongs.DataSource)[i]["selected"] = Check;
					}
					grdSongs.DataSource = grdSongs.DataSource;
					grdSongs.Refresh();
				}
				catch {}
				finally 
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}

		private void btnSelectHighlighted_Click(object sender, System.EventArgs e)
		{
			AutoCheckHighlighted(true);
		}

		private void btnUnselectHighlighted_Click(object sender, System.EventArgs e)
		{
			AutoCheckHighlighted(false);
		}

	}
}
