/*
 * Shows and saves the export settings: folder and file name patterns, splitting songs into
 * media-sized groups, and iTunes import options. On load each value is read from SettingsDB under
 * the "Export Music" section, with a default for each, and pushed into the controls. OK writes
 * every value back under the same keys. Picking a preset in either format combo writes its pattern
 * into the paired text box and locks it. Any pattern change redraws a preview by passing a fixed
 * song row to ExportMusic.EncodePathFileName, so SongTableSampleRow must be set before the form
 * loads.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ExportMusicSBPlugin
{
	public class Advanced : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabAdvanced;
		private System.Windows.Forms.TabPage tpgDestination;
		private System.Windows.Forms.TabPage tpgiTunes;
		private System.Windows.Forms.ComboBox cboFilenameFormat;
		private System.Windows.Forms.ComboBox cboDirectoryFormat;
		private System.Windows.Forms.TextBox txtSample;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFilenameFormat;
		private System.Windows.Forms.TextBox txtDirectoryFormat;
		private System.Windows.Forms.LinkLabel lnkHelpCustomFormat;
		private System.Windows.Forms.LinkLabel lnkHelpCustomDirFormat;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabPage tpgMedia;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkOrganizeBySize;
		private System.Windows.Forms.GroupBox grpMedium;
		private System.Windows.Forms.NumericUpDown nudOtherSize;
		private System.Windows.Forms.ComboBox cboDirectorySize;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtPlaylistName;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox chkNewSongsOnly;
		private System.Windows.Forms.GroupBox grpPlaylist;
		private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox grpMP4;
		private System.Windows.Forms.CheckBox chkConvertToMP3;
		private System.Windows.Forms.CheckBox chkConvertM4PtoMP4;
		private System.Windows.Forms.LinkLabel lnkMP3Settings;
		private System.Windows.Forms.CheckBox chkDeleteAfteriTunes;

		/// <summary>
		/// Supplied by the caller and overwritten with fixed demo values on each preview. It needs
		/// path, artist, album, genre, title, track, year and bitrate columns.
		/// </summary>
		private DataRow songTableSampleRow;
		/// <summary>
		/// True only while Advanced_Load fills the controls, so chkDeleteAfteriTunes_CheckedChanged
		/// can tell a restored value from a user click.
		/// </summary>
		private bool loading = false;

		/// <summary>
		/// Read in Advanced_Load and written in SaveSettings, always under the "Export Music"
		/// section.
		/// </summary>
		private SettingsDB settingsLib = new SettingsDB();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the media-size list after InitializeComponent, because the combo box must exist
		/// before it can be bound.
		/// </summary>
		public Advanced()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// set the size selections
			DataTable dt = new DataTable();
			// Each row pairs a display name with a byte capacity. The capacity is decimal so it
			// matches nudOtherSize.Value and the Convert.ToDecimal calls that read SelectedValue.
			dt.Columns.Add("medium", System.Type.GetType("System.String"));
			dt.Columns.Add("bytes", System.Type.GetType("System.Decimal"));
			dt.Rows.Add(new object[]{"CD-R (74 Minute)", 681984000});
			dt.Rows.Add(new object[]{"CD-R (80 Minute)", 737280000});
			dt.Rows.Add(new object[]{"DVD", 4700000000});
			// A capacity of 0 marks the "Other" row, where cboDirectorySize_SelectedIndexChanged
			// lets the user type the size.
			dt.Rows.Add(new object[]{"Other", 0});
			cboDirectorySize.DisplayMember = "medium";
			cboDirectorySize.ValueMember = "bytes";
			// DisplayMember and ValueMember are set before DataSource, so the binding picks up the
			// right columns as soon as it is attached.
			cboDirectorySize.DataSource = dt;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabAdvanced = new System.Windows.Forms.TabControl();
			this.tpgDestination = new System.Windows.Forms.TabPage();
			this.cboFilenameFormat = new System.Windows.Forms.ComboBox();
			this.cboDirectoryFormat = new System.Windows.Forms.ComboBox();
			this.txtSample = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtFilenameFormat = new System.Windows.Forms.TextBox();
			this.txtDirectoryFormat = new System.Windows.Forms.TextBox();
			this.lnkHelpCustomFormat = new System.Windows.Forms.LinkLabel();
			this.lnkHelpCustomDirFormat = new System.Windows.Forms.LinkLabel();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tpgMedia = new System.Windows.Forms.TabPage();
			this.chkOrganizeBySize = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.grpMedium = new System.Windows.Forms.GroupBox();
			this.nudOtherSize = new System.Windows.Forms.NumericUpDown();
			this.cboDirectorySize = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.tpgiTunes = new System.Windows.Forms.TabPage();
			this.chkDeleteAfteriTunes = new System.Windows.Forms.CheckBox();
			this.grpPlaylist = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.txtPlaylistName = new System.Windows.Forms.TextBox();
			this.chkNewSongsOnly = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.grpMP4 = new System.Windows.Forms.GroupBox();
			this.chkConvertToMP3 = new System.Windows.Forms.CheckBox();
			this.chkConvertM4PtoMP4 = new System.Windows.Forms.CheckBox();
			this.lnkMP3Settings = new System.Windows.Forms.LinkLabel();
			this.tabAdvanced.SuspendLayout();
			this.tpgDestination.SuspendLayout();
			this.tpgMedia.SuspendLayout();
			this.grpMedium.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudOtherSize)).BeginInit();
			this.tpgiTunes.SuspendLayout();
			this.grpPlaylist.SuspendLayout();
			this.panel1.SuspendLayout();
			this.grpMP4.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabAdvanced
			// 
			this.tabAdvanced.Controls.Add(this.tpgDestination);
			this.tabAdvanced.Controls.Add(this.tpgMedia);
			this.tabAdvanced.Controls.Add(this.tpgiTunes);
			this.tabAdvanced.Location = new System.Drawing.Point(8, 8);
			this.tabAdvanced.Name = "tabAdvanced";
			this.tabAdvanced.SelectedIndex = 0;
			this.tabAdvanced.Size = new System.Drawing.Size(456, 288);
			this.tabAdvanced.TabIndex = 0;
			// 
			// tpgDestination
			// 
			this.tpgDestination.BackColor = System.Drawing.SystemColors.Window;
			this.tpgDestination.Controls.Add(this.cboFilenameFormat);
			this.tpgDestination.Controls.Add(this.cboDirectoryFormat);
			this.tpgDestination.Controls.Add(this.txtSample);
			this.tpgDestination.Controls.Add(this.label1);
			this.tpgDestination.Controls.Add(this.txtFilenameFormat);
			this.tpgDestination.Controls.Add(this.txtDirectoryFormat);
			this.tpgDestination.Controls.Add(this.lnkHelpCustomFormat);
			this.tpgDestination.Controls.Add(this.lnkHelpCustomDirFormat);
			this.tpgDestination.Controls.Add(this.label5);
			this.tpgDestination.Controls.Add(this.label6);
			this.tpgDestination.Controls.Add(this.label2);
			this.tpgDestination.Location = new System.Drawing.Point(4, 22);
			this.tpgDestination.Name = "tpgDestination";
			this.tpgDestination.Size = new System.Drawing.Size(448, 262);
			this.tpgDestination.TabIndex = 0;
			this.tpgDestination.Text = "Destination Folder and File Names";
			// 
			// cboFilenameFormat
			// 
			this.cboFilenameFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFilenameFormat.Items.AddRange(new object[] {
																   "Leave filenames alone",
																   "Artist - Song",
																   "Album - Song",
																   "Artist - Album - Song",
																   "Custom"});
			this.cboFilenameFormat.Location = new System.Drawing.Point(16, 120);
			this.cboFilenameFormat.Name = "cboFilenameFormat";
			this.cboFilenameFormat.Size = new System.Drawing.Size(160, 21);
			this.cboFilenameFormat.TabIndex = 3;
			this.cboFilenameFormat.SelectedIndexChanged += new System.EventHandler(this.cboFilenameFormat_SelectedIndexChanged);
			// 
			// cboDirectoryFormat
			// 
			this.cboDirectoryFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDirectoryFormat.Items.AddRange(new object[] {
																   "Genre\\Artist\\Album",
																   "Artist\\Album",
																   "Single folder",
																   "Custom"});
			this.cboDirectoryFormat.Location = new System.Drawing.Point(16, 72);
			this.cboDirectoryFormat.Name = "cboDirectoryFormat";
			this.cboDirectoryFormat.Size = new System.Drawing.Size(160, 21);
			this.cboDirectoryFormat.TabIndex = 1;
			this.cboDirectoryFormat.SelectedIndexChanged += new System.EventHandler(this.cboDirectoryFormat_SelectedIndexChanged);
			// 
			// txtSample
			// 
			this.txtSample.BackColor = System.Drawing.Color.DarkGray;
			this.txtSample.Location = new System.Drawing.Point(16, 184);
			this.txtSample.Multiline = true;
			this.txtSample.Name = "txtSample";
			this.txtSample.ReadOnly = true;
			this.txtSample.Size = new System.Drawing.Size(416, 64);
			this.txtSample.TabIndex = 5;
			this.txtSample.Text = "";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(16, 160);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(304, 23);
			this.label1.TabIndex = 80;
			this.label1.Text = "Sample folder and file name as configured:";
			// 
			// txtFilenameFormat
			// 
			this.txtFilenameFormat.Location = new System.Drawing.Point(232, 120);
			this.txtFilenameFormat.Name = "txtFilenameFormat";
			this.txtFilenameFormat.Size = new System.Drawing.Size(112, 20);
			this.txtFilenameFormat.TabIndex = 4;
			this.txtFilenameFormat.Text = "";
			this.txtFilenameFormat.TextChanged += new System.EventHandler(this.txtFilenameFormat_TextChanged);
			// 
			// txtDirectoryFormat
			// 
			this.txtDirectoryFormat.Location = new System.Drawing.Point(232, 72);
			this.txtDirectoryFormat.Name = "txtDirectoryFormat";
			this.txtDirectoryFormat.Size = new System.Drawing.Size(112, 20);
			this.txtDirectoryFormat.TabIndex = 2;
			this.txtDirectoryFormat.Text = "";
			this.txtDirectoryFormat.TextChanged += new System.EventHandler(this.txtDirectoryFormat_TextChanged);
			// 
			// lnkHelpCustomFormat
			// 
			this.lnkHelpCustomFormat.BackColor = System.Drawing.Color.Transparent;
			this.lnkHelpCustomFormat.ForeColor = System.Drawing.Color.Black;
			this.lnkHelpCustomFormat.Location = new System.Drawing.Point(184, 120);
			this.lnkHelpCustomFormat.Name = "lnkHelpCustomFormat";
			this.lnkHelpCustomFormat.Size = new System.Drawing.Size(48, 23);
			this.lnkHelpCustomFormat.TabIndex = 77;
			this.lnkHelpCustomFormat.TabStop = true;
			this.lnkHelpCustomFormat.Text = "Format:";
			this.lnkHelpCustomFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lnkHelpCustomFormat.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHelpCustomFormat_LinkClicked);
			// 
			// lnkHelpCustomDirFormat
			// 
			this.lnkHelpCustomDirFormat.BackColor = System.Drawing.Color.Transparent;
			this.lnkHelpCustomDirFormat.ForeColor = System.Drawing.Color.Black;
			this.lnkHelpCustomDirFormat.Location = new System.Drawing.Point(184, 72);
			this.lnkHelpCustomDirFormat.Name = "lnkHelpCustomDirFormat";
			this.lnkHelpCustomDirFormat.Size = new System.Drawing.Size(48, 23);
			this.lnkHelpCustomDirFormat.TabIndex = 76;
			this.lnkHelpCustomDirFormat.TabStop = true;
			this.lnkHelpCustomDirFormat.Text = "Format:";
			this.lnkHelpCustomDirFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lnkHelpCustomDirFormat.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHelpCustomDirFormat_LinkClicked);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.ForeColor = System.Drawing.Color.Black;
			this.label5.Location = new System.Drawing.Point(16, 104);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(89, 16);
			this.label5.TabIndex = 75;
			this.label5.Text = "Filename format:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.ForeColor = System.Drawing.Color.Black;
			this.label6.Location = new System.Drawing.Point(16, 56);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(75, 16);
			this.label6.TabIndex = 74;
			this.label6.Text = "Folder format:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(416, 48);
			this.label2.TabIndex = 84;
			this.label2.Text = "Using these settings you can customize how the folders and file names will be cre" +
				"ated when transferring the songs from the iPod to your PC.";
			// 
			// tpgMedia
			// 
			this.tpgMedia.BackColor = System.Drawing.SystemColors.Window;
			this.tpgMedia.Controls.Add(this.chkOrganizeBySize);
			this.tpgMedia.Controls.Add(this.label3);
			this.tpgMedia.Controls.Add(this.grpMedium);
			this.tpgMedia.Location = new System.Drawing.Point(4, 22);
			this.tpgMedia.Name = "tpgMedia";
			this.tpgMedia.Size = new System.Drawing.Size(448, 262);
			this.tpgMedia.TabIndex = 2;
			this.tpgMedia.Text = "Media Organization";
			// 
			// chkOrganizeBySize
			// 
			this.chkOrganizeBySize.Checked = true;
			this.chkOrganizeBySize.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkOrganizeBySize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOrganizeBySize.Location = new System.Drawing.Point(40, 88);
			this.chkOrganizeBySize.Name = "chkOrganizeBySize";
			this.chkOrganizeBySize.Size = new System.Drawing.Size(256, 24);
			this.chkOrganizeBySize.TabIndex = 5;
			this.chkOrganizeBySize.Text = "Organize songs to fit onto specific media";
			this.chkOrganizeBySize.CheckedChanged += new System.EventHandler(this.chkOrganizeBySize_CheckedChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(416, 64);
			this.label3.TabIndex = 90;
			this.label3.Text = "You may select to have the songs automatically organized into folders based on me" +
				"dia size limitations. For example: If you are going to be burning CD\'s from the " +
				"transferred songs, you can select the CD option and the songs will be organized " +
				"into folders that each contain the maximum songs that will fit on each CD.";
			// 
			// grpMedium
			// 
			this.grpMedium.Controls.Add(this.nudOtherSize);
			this.grpMedium.Controls.Add(this.cboDirectorySize);
			this.grpMedium.Controls.Add(this.label8);
			this.grpMedium.Controls.Add(this.label9);
			this.grpMedium.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpMedium.Location = new System.Drawing.Point(32, 112);
			this.grpMedium.Name = "grpMedium";
			this.grpMedium.Size = new System.Drawing.Size(304, 96);
			this.grpMedium.TabIndex = 0;
			this.grpMedium.TabStop = false;
			// 
			// nudOtherSize
			// 
			this.nudOtherSize.Location = new System.Drawing.Point(72, 56);
			this.nudOtherSize.Maximum = new System.Decimal(new int[] {
																		 -727379969,
																		 232,
																		 0,
																		 0});
			this.nudOtherSize.Minimum = new System.Decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 0});
			this.nudOtherSize.Name = "nudOtherSize";
			this.nudOtherSize.Size = new System.Drawing.Size(128, 20);
			this.nudOtherSize.TabIndex = 3;
			this.nudOtherSize.Value = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			// 
			// cboDirectorySize
			// 
			this.cboDirectorySize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDirectorySize.Location = new System.Drawing.Point(72, 24);
			this.cboDirectorySize.Name = "cboDirectorySize";
			this.cboDirectorySize.Size = new System.Drawing.Size(176, 21);
			this.cboDirectorySize.TabIndex = 1;
			this.cboDirectorySize.SelectedIndexChanged += new System.EventHandler(this.cboDirectorySize_SelectedIndexChanged);
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.ForeColor = System.Drawing.Color.Black;
			this.label8.Location = new System.Drawing.Point(16, 56);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(48, 20);
			this.label8.TabIndex = 2;
			this.label8.Text = "Bytes:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.ForeColor = System.Drawing.Color.Black;
			this.label9.Location = new System.Drawing.Point(16, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(48, 20);
			this.label9.TabIndex = 0;
			this.label9.Text = "Media::";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tpgiTunes
			// 
			this.tpgiTunes.BackColor = System.Drawing.SystemColors.Window;
			this.tpgiTunes.Controls.Add(this.chkDeleteAfteriTunes);
			this.tpgiTunes.Controls.Add(this.grpPlaylist);
			this.tpgiTunes.Controls.Add(this.chkNewSongsOnly);
			this.tpgiTunes.Controls.Add(this.label4);
			this.tpgiTunes.Location = new System.Drawing.Point(4, 22);
			this.tpgiTunes.Name = "tpgiTunes";
			this.tpgiTunes.Size = new System.Drawing.Size(448, 262);
			this.tpgiTunes.TabIndex = 1;
			this.tpgiTunes.Text = "iTunes";
			// 
			// chkDeleteAfteriTunes
			// 
			this.chkDeleteAfteriTunes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDeleteAfteriTunes.Location = new System.Drawing.Point(16, 88);
			this.chkDeleteAfteriTunes.Name = "chkDeleteAfteriTunes";
			this.chkDeleteAfteriTunes.Size = new System.Drawing.Size(312, 24);
			this.chkDeleteAfteriTunes.TabIndex = 2;
			this.chkDeleteAfteriTunes.Text = "Delete transferred songs after importing into iTunes";
			this.chkDeleteAfteriTunes.CheckedChanged += new System.EventHandler(this.chkDeleteAfteriTunes_CheckedChanged);
			// 
			// grpPlaylist
			// 
			this.grpPlaylist.Controls.Add(this.label7);
			this.grpPlaylist.Controls.Add(this.label10);
			this.grpPlaylist.Controls.Add(this.txtPlaylistName);
			this.grpPlaylist.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpPlaylist.Location = new System.Drawing.Point(16, 128);
			this.grpPlaylist.Name = "grpPlaylist";
			this.grpPlaylist.Size = new System.Drawing.Size(408, 120);
			this.grpPlaylist.TabIndex = 3;
			this.grpPlaylist.TabStop = false;
			this.grpPlaylist.Text = "Playlist";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(24, 72);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(77, 16);
			this.label7.TabIndex = 1;
			this.label7.Text = "Playlist Name:";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(24, 24);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(376, 48);
			this.label10.TabIndex = 0;
			this.label10.Text = "When you import songs from your iPod to iTunes, a playlist will be created with a" +
				"ll the songs you transferred in it. This settings lets you specify the name of " +
				"this playlist.";
			// 
			// txtPlaylistName
			// 
			this.txtPlaylistName.Location = new System.Drawing.Point(24, 88);
			this.txtPlaylistName.MaxLength = 50;
			this.txtPlaylistName.Name = "txtPlaylistName";
			this.txtPlaylistName.Size = new System.Drawing.Size(224, 20);
			this.txtPlaylistName.TabIndex = 2;
			this.txtPlaylistName.Text = "";
			// 
			// chkNewSongsOnly
			// 
			this.chkNewSongsOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNewSongsOnly.Location = new System.Drawing.Point(16, 56);
			this.chkNewSongsOnly.Name = "chkNewSongsOnly";
			this.chkNewSongsOnly.Size = new System.Drawing.Size(232, 24);
			this.chkNewSongsOnly.TabIndex = 1;
			this.chkNewSongsOnly.Text = "Only transfer songs not already in iTunes";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(416, 40);
			this.label4.TabIndex = 0;
			this.label4.Text = "These settings allow you to specify how you want songs transferred from your iPod" +
				" into iTunes.";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(384, 304);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(296, 304);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.grpMP4);
			this.panel1.Location = new System.Drawing.Point(8, 312);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 136);
			this.panel1.TabIndex = 3;
			this.panel1.Visible = false;
			// 
			// grpMP4
			// 
			this.grpMP4.Controls.Add(this.chkConvertToMP3);
			this.grpMP4.Controls.Add(this.chkConvertM4PtoMP4);
			this.grpMP4.Controls.Add(this.lnkMP3Settings);
			this.grpMP4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpMP4.Location = new System.Drawing.Point(8, 16);
			this.grpMP4.Name = "grpMP4";
			this.grpMP4.Size = new System.Drawing.Size(304, 96);
			this.grpMP4.TabIndex = 71;
			this.grpMP4.TabStop = false;
			this.grpMP4.Text = "MP4 Settings";
			// 
			// chkConvertToMP3
			// 
			this.chkConvertToMP3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkConvertToMP3.Location = new System.Drawing.Point(32, 56);
			this.chkConvertToMP3.Name = "chkConvertToMP3";
			this.chkConvertToMP3.Size = new System.Drawing.Size(144, 24);
			this.chkConvertToMP3.TabIndex = 88;
			this.chkConvertToMP3.Text = "Convert M4A to MP3";
			this.chkConvertToMP3.CheckedChanged += new System.EventHandler(this.chkConvertToMP3_CheckedChanged);
			// 
			// chkConvertM4PtoMP4
			// 
			this.chkConvertM4PtoMP4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkConvertM4PtoMP4.Location = new System.Drawing.Point(32, 24);
			this.chkConvertM4PtoMP4.Name = "chkConvertM4PtoMP4";
			this.chkConvertM4PtoMP4.Size = new System.Drawing.Size(152, 24);
			this.chkConvertM4PtoMP4.TabIndex = 87;
			this.chkConvertM4PtoMP4.Text = "Convert M4P to M4A";
			this.chkConvertM4PtoMP4.CheckedChanged += new System.EventHandler(this.chkConvertM4PtoMP4_CheckedChanged);
			// 
			// lnkMP3Settings
			// 
			this.lnkMP3Settings.BackColor = System.Drawing.Color.Transparent;
			this.lnkMP3Settings.ForeColor = System.Drawing.Color.Black;
			this.lnkMP3Settings.Location = new System.Drawing.Point(216, 16);
			this.lnkMP3Settings.Name = "lnkMP3Settings";
			this.lnkMP3Settings.Size = new System.Drawing.Size(80, 16);
			this.lnkMP3Settings.TabIndex = 86;
			this.lnkMP3Settings.TabStop = true;
			this.lnkMP3Settings.Text = "MP3 Settings";
			this.lnkMP3Settings.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lnkMP3Settings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMP3Settings_LinkClicked);
			// 
			// Advanced
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(474, 336);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabAdvanced);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Advanced";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Advanced Settings";
			this.Load += new System.EventHandler(this.Advanced_Load);
			this.tabAdvanced.ResumeLayout(false);
			this.tpgDestination.ResumeLayout(false);
			this.tpgMedia.ResumeLayout(false);
			this.grpMedium.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudOtherSize)).EndInit();
			this.tpgiTunes.ResumeLayout(false);
			this.grpPlaylist.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.grpMP4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the controls in a set order, because several assignments fire change handlers that
		/// rewrite other controls.
		/// </summary>
		private void Advanced_Load(object sender, System.EventArgs e)
		{
			// Suppresses the delete warning while the saved checkbox state is restored.
			loading = true;

			// load up setting
            string customFilenameOption = settingsLib.Get("Export Music", "TransferFilenameOption", "0");
			// Each Get call returns its third argument when the key is missing. The defaults here
			// match preset index 0 of each combo box.
			string customFilename = settingsLib.Get("Export Music", "TransferCustomFilename", "");
			string customDirectoryOption = settingsLib.Get("Export Music", "TransferDirectoryOption", "0");
			string customDirectory = settingsLib.Get("Export Music", "TransferCustomDirectory", "%g\\%a\\%b");
			// Convert.ToBoolean accepts the "True"/"False" strings that bool.ToString writes in
			// SaveSettings.
			bool organizeBySize = Convert.ToBoolean(settingsLib.Get("Export Music", "TransferOrgBySize", "false"));
			// TransferOrgMedium holds the bound value of the chosen media row, while
			// TransferOrgSize holds the byte count actually in the up-down box; they differ only
			// for "Other".
			decimal mediaGroup = Convert.ToDecimal(settingsLib.Get("Export Music", "TransferOrgMedium", "681984000"));
			decimal mediaBytes = Convert.ToDecimal(settingsLib.Get("Export Music", "TransferOrgSize", "681984000"));
			bool newSongsOnly = Convert.ToBoolean(settingsLib.Get("Export Music", "NewSongsOnly", "false"));
			string playlistName = settingsLib.Get("Export Music", "PlaylistName", Application.ProductName);
			bool deleteAfteriTunes = Convert.ToBoolean(settingsLib.Get("Export Music", "DeleteAfteriTunesTransfer", "false"));

			// fill in the form
			this.cboFilenameFormat.SelectedIndex = Int32.Parse(customFilenameOption);
			// Setting the combo index above has already written that preset's pattern. This line
			// then restores the saved text, which for a custom choice is the user's pattern, and
			// its TextChanged refreshes the preview.
			this.txtFilenameFormat.Text = customFilename;
			this.cboDirectoryFormat.SelectedIndex = Int32.Parse(customDirectoryOption);
			this.txtDirectoryFormat.Text = customDirectory;
			this.chkNewSongsOnly.Checked = newSongsOnly;
			this.txtPlaylistName.Text = playlistName;
			this.chkDeleteAfteriTunes.Checked = deleteAfteriTunes;
			// The designer starts this box checked, so restoring false raises CheckedChanged and
			// disables the media group.
			chkOrganizeBySize.Checked = organizeBySize;
			// Selecting the media row fires cboDirectorySize_SelectedIndexChanged, which may
			// overwrite nudOtherSize. The saved byte count must therefore be assigned after it.
			this.cboDirectorySize.SelectedValue = mediaGroup;
			// Example: with "Other" saved, the row sets nothing because its value is 0 and only
			// enables the box; this line then restores the user's own size.
			this.nudOtherSize.Value = mediaBytes;

			// Cleared only after every control is set, so later checkbox clicks by the user do
			// show the warning.
			loading = false;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// An empty playlist name is replaced with the product name before saving, matching the
			// load default.
			if (this.txtPlaylistName.Text.Length == 0)
				this.txtPlaylistName.Text = Application.ProductName;

			SaveSettings();
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Indexes follow the item order in InitializeComponent. Presets write their pattern and
		/// lock the box, while Custom keeps whatever text is already there. The preview then
		/// updates through TextChanged.
		/// </summary>
		private void cboDirectoryFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (this.cboDirectoryFormat.SelectedIndex)
			{
				case 0:	// Genre\Artist\Album
					this.txtDirectoryFormat.Text = "%g\\%a\\%b";
					this.txtDirectoryFormat.ReadOnly = true;
					break;

				case 1:	// Artist\Album
					this.txtDirectoryFormat.Text = "%a\\%b";
					this.txtDirectoryFormat.ReadOnly = true;
					break;

				// An empty folder pattern puts every file directly under the destination root.
				case 2:	// Single Folder
					this.txtDirectoryFormat.Text = "";
					this.txtDirectoryFormat.ReadOnly = true;
					break;

				// Custom leaves the text alone, so the previous preset's pattern becomes the
				// starting point for editing.
				case 3:	// Custom
					this.txtDirectoryFormat.ReadOnly = false;
					break;
			}
		}

		/// <summary>
		/// Indexes follow the item order in InitializeComponent; index 0 clears the pattern so file
		/// names are left unchanged.
		/// </summary>
		private void cboFilenameFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (this.cboFilenameFormat.SelectedIndex)
			{
				case 0: // Don't change filename
					this.txtFilenameFormat.Text = "";
					this.txtFilenameFormat.ReadOnly = true;
					break;
				
				case 1: // Artist - Song
					this.txtFilenameFormat.Text = "%a - %s";
					this.txtFilenameFormat.ReadOnly = true;
					break;

				case 2: // Album - Song
					this.txtFilenameFormat.Text = "%b - %s";
					this.txtFilenameFormat.ReadOnly = true;
					break;
				
				case 3: // Artist - Album - Song
					this.txtFilenameFormat.Text = "%a - %b - %s";
					this.txtFilenameFormat.ReadOnly = true;
					break;

				case 4: // Custom
					this.txtFilenameFormat.ReadOnly = false;
					break;
			}

			// Refreshes even when the text did not change, for example when switching to Custom,
			// which raises no TextChanged.
			this.DisplaySample();
		}

		private void txtDirectoryFormat_TextChanged(object sender, System.EventArgs e)
		{
			this.DisplaySample();
		}

		private void txtFilenameFormat_TextChanged(object sender, System.EventArgs e)
		{
			this.DisplaySample();
		}

		private void chkOrganizeBySize_CheckedChanged(object sender, System.EventArgs e)
		{
			// The media picker and byte count only matter when organizing by size, so they are
			// disabled otherwise.
			grpMedium.Enabled = chkOrganizeBySize.Checked;
		}

		private void cboDirectorySize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 while the list has no selection, and SelectedValue is not read
			// then.
			if (cboDirectorySize.SelectedIndex > -1)
			{
				decimal val = Convert.ToDecimal(cboDirectorySize.SelectedValue);
				// Example: choosing DVD puts 4700000000 in the up-down box and disables it, while
				// choosing "Other" (0) keeps the current number and enables the box.
				if (val != 0)
					nudOtherSize.Value = val;

				nudOtherSize.Enabled = (val == 0);
			}
		}

		/// <summary>
		/// Lets the caller hand in a row from its song table so the preview can be formatted by the
		/// same code as a real export.
		/// </summary>
		public DataRow SongTableSampleRow
		{
			set
			{
				songTableSampleRow = value;
			}
			get
			{
				return songTableSampleRow;
			}
		}

		/// <summary>
		/// Fills the caller's row with one fixed song and shows the path that would result under
		/// the current patterns. The row is modified in place on every call.
		/// </summary>
		private void DisplaySample()
		{
			// A placeholder root, so the preview shows only the relative layout under the
			// destination.
			string folderRoot = "Destination Folder";
			string filenameFormat = this.txtFilenameFormat.Text.Trim();
			string directoryFormat = this.txtDirectoryFormat.Text.Trim();

			songTableSampleRow["path"] = "iPod_Control:Music:F04:Nickelback - Someday.mp3";
			songTableSampleRow["artist"] = "Nickelback";
			songTableSampleRow["album"] = "The Long Road";
			songTableSampleRow["genre"] = "Rock";
			songTableSampleRow["title"] = "Someday";
			songTableSampleRow["track"] = 9;
			songTableSampleRow["year"] = "2003";
			songTableSampleRow["bitrate"] = "128";

			// The same encoder the export uses turns the row and the two trimmed patterns into the
			// sample path.
			this.txtSample.Text = ExportMusic.EncodePathFileName(songTableSampleRow, folderRoot, filenameFormat, directoryFormat, true);
		}

		/// <summary>
		/// Saves every control's current state, including the format text boxes as they are, so a
		/// preset's pattern is stored as the custom text too.
		/// </summary>
		private void SaveSettings()
		{
			string customFilenameOption = "";
			string customFilename = "";
			string customDirectoryOption="";
			string customDirectory = "";

			bool organizeOrgBySize = chkOrganizeBySize.Checked;
			// This is the bound value of the selected media row, which is 0 for "Other".
			decimal groupSize = Convert.ToDecimal(cboDirectorySize.SelectedValue);
			decimal maxBytes = nudOtherSize.Value;

			bool newSongsOnly = chkNewSongsOnly.Checked;
			string playlistName = txtPlaylistName.Text;
			bool deleteAfteriTunes = chkDeleteAfteriTunes.Checked;

			// A missing selection is stored as "0", so the next load can parse it as the first
			// preset.
			if (this.cboFilenameFormat.SelectedIndex != -1)
				customFilenameOption = this.cboFilenameFormat.SelectedIndex.ToString();
			else
				customFilenameOption = "0";

			customFilename = this.txtFilenameFormat.Text;

			if (this.cboDirectoryFormat.SelectedIndex != -1)
				customDirectoryOption = this.cboDirectoryFormat.SelectedIndex.ToString();
			else
				customDirectoryOption = "0";

			customDirectory = this.txtDirectoryFormat.Text;
			
			// Keys and section match the reads in Advanced_Load. Booleans and decimals are stored
			// as their ToString text.
			settingsLib.Set("Export Music", "TransferFilenameOption", customFilenameOption);
			settingsLib.Set("Export Music", "TransferCustomFilename", customFilename);
			settingsLib.Set("Export Music", "TransferDirectoryOption", customDirectoryOption);
			settingsLib.Set("Export Music", "TransferCustomDirectory", customDirectory);
			settingsLib.Set("Export Music", "TransferOrgBySize", organizeOrgBySize.ToString());
			settingsLib.Set("Export Music", "TransferOrgMedium", groupSize.ToString());
			settingsLib.Set("Export Music", "TransferOrgSize", maxBytes.ToString());
			settingsLib.Set("Export Music", "NewSongsOnly", newSongsOnly.ToString());
			settingsLib.Set("Export Music", "PlaylistName", playlistName);
			settingsLib.Set("Export Music", "DeleteAfteriTunesTransfer", deleteAfteriTunes.ToString());
		}

		/// <summary>
		/// Shows a fixed help message listing the % codes for folder patterns, plus examples.
		/// </summary>
		private void lnkHelpCustomDirFormat_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// help on custom folder formats
			System.Text.StringBuilder message = new System.Text.StringBuilder();
			message.Append("The custom setting can be used to format the directory name however you want. ");
			message.Append("There are special character combinations (the percent sign (%) followed by ");
			message.Append("a letter) that will be translated into the ");
			message.Append("corresponding information from the song. Any other characters entered will be ");
			message.Append("treated as literals in the name of the directory.\r\n\r\n");
			message.Append("Here are the available codes and their meanings:\r\n\r\n");
			message.Append("\t%a = artist\r\n");
			message.Append("\t%b = album\r\n");
			message.Append("\t%g = genre\r\n");
			message.Append("\t%s = song title\r\n");
			message.Append("\t%t = track number - 1, 2, ... 10, 11, etc.\r\n");
			message.Append("\t%T = track number - 2 digits - 01, 02, ... 10, 11, etc.\r\n");
			message.Append("\t%y = year\r\n");
			message.Append("\t%r = bitrate of encoding\r\n");
			message.Append("\r\n");
			message.Append("Here are a few examples:\r\n");
			message.Append("\r\n");
			message.Append("Format\t\t\tResult\r\n");
			message.Append("%g\\%a\\%b\t\tAlternative\\Green Day\\Nimrod\r\n");
			message.Append("%a\\%b\t\t\tGreen Day\\Nimrod\r\n");

			MessageBox.Show(message.ToString(), "Custom Format Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Shows the same code list as the folder help, with examples for file names.
		/// </summary>
		private void lnkHelpCustomFormat_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
	
			// help on custom Filename formats
			System.Text.StringBuilder message = new System.Text.StringBuilder();
			message.Append("The custom setting can be used to format the song file name however you want. ");
			message.Append("There are special character combinations (the percent sign (%) followed by ");
			message.Append("a letter) that will be translated into the ");
			message.Append("corresponding information from the song. Any other characters entered will be ");
			message.Append("treated as literals in the name of the file.\r\n\r\n");
			message.Append("Here are the available codes and their meanings:\r\n\r\n");
			message.Append("\t%a = artist\r\n");
			message.Append("\t%b = album\r\n");
			message.Append("\t%g = genre\r\n");
			message.Append("\t%s = song title\r\n");
			message.Append("\t%t = track number - 1, 2, ... 10, 11, etc.\r\n");
			message.Append("\t%T = track number - 2 digits - 01, 02, ... 10, 11, etc.\r\n");
			message.Append("\t%y = year\r\n");
			message.Append("\t%r = bitrate of encoding\r\n");
			message.Append("\r\n");
			message.Append("Here are a few examples:\r\n");
			message.Append("\r\n");
			message.Append("Format\t\t\tResult\r\n");
			message.Append("%a - %s\t\t\tGreen Day - Prosthetic Head\r\n");
			message.Append("Artist: %a Song: %s\tArtist: Green Day Song: Prosthetic Head\r\n");
			message.Append("%b - #%t %s\t\tNimrod - #18 Prosthetic Head\r\n");

			MessageBox.Show(message.ToString(), "Custom Format Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void lnkMP3Settings_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		private void chkConvertM4PtoMP4_CheckedChanged(object sender, System.EventArgs e)
		{
			
		}

		private void chkConvertToMP3_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Asks for confirmation when the user turns deletion on; answering No unchecks the box
		/// again.
		/// </summary>
		private void chkDeleteAfteriTunes_CheckedChanged(object sender, System.EventArgs e)
		{
			// Skipped while loading, so restoring a saved true value does not prompt.
			if (chkDeleteAfteriTunes.Checked && loading == false)
			{
				// The default button is No, so pressing Enter leaves deletion off. Unchecking
				// raises this handler again, but Checked is then false, so no second prompt
				// appears.
				if (MessageBox.Show("Turning this option on will cause the songs transferred from your iPod to be deleted from the destination folder after they are imported into iTunes. This should only be used if you have iTunes set to \'Copy files to iTunes Music folder when adding to library\'. Are you sure you want to set this?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
					chkDeleteAfteriTunes.Checked = false;
			}
		}
    }
}
