/*
 * Builds a plugin panel that exports a listing of the songs in SongTable as a static HTML table, a
 * collapsible HTML tree, CSV or plain text. The constructor restores the checked elements, the
 * destination and the format from SettingsDB. The Export button turns the checked elements into
 * include flags and a sort expression, sorts the rows into drArray and opens the StreamWriter sw
 * on the destination. It then hands off to one writer method, closes the stream and saves the
 * settings. The HTML writers first reload title, colors and fonts from SettingsDB and emit them as
 * CSS classes. ExportText and ExportCSV read sw and drArray from fields, so they only work after
 * the Export button has set them, while the two HTML writers take the writer and rows as
 * arguments.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ExportListingSBPlugin
{
	/// <summary>
	/// SongTable, Caption, Close and the other members used here but not declared in this class
	/// come from the iPodSongsPlugin base class.
	/// </summary>
	public class ExportListing : iPodSongsPlugin
	{
		/// <summary>
		/// Trimmed destination text, captured when Export is pressed and used only to open the
		/// output file.
		/// </summary>
		private string destination;
		/// <summary>
		/// These fonts and colors are the starting values. GetHTMLFontStyles replaces them with
		/// stored values before each HTML export, and each stored color defaults to the field's
		/// current value, so a missing key keeps the color already held.
		/// </summary>
		private Color backgroundColor = Color.White;
		private Font titleFont = new Font("Verdana", 12, FontStyle.Regular);
		private Font subtitleFont = new Font("Verdana", 6, FontStyle.Regular);
		private Font genreFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font artistFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font albumFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font songFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font yearFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font bitrateFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font trackFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font sizeFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font ratingFont = new Font("Verdana", 8, FontStyle.Regular);
		private Font playcountFont = new Font("Verdana", 8, FontStyle.Regular);
		private Color titleColor = Color.Black;
		private Color subtitleColor = Color.Black;
		private Color genreColor = Color.Navy;
		private Color artistColor = Color.Maroon;
		private Color albumColor = Color.Green;
		private Color songColor = Color.Black;
		private Color yearColor = Color.Maroon;
		private Color bitrateColor = Color.Maroon;
		private Color trackColor = Color.Maroon;
		private Color sizeColor = Color.Maroon;
		private Color ratingColor = Color.Maroon;
		private Color playcountColor = Color.Maroon;
		/// <summary>
		/// Set from the checked elements on each export and read by all four writers to choose
		/// columns and grouping headings; btnOK_Click clears them all before setting them again.
		/// </summary>
		public bool includeGenre;
		public bool includeArtist;
		public bool includeAlbum;
		public bool includeTrack;
		public bool includeTitle;
		public bool includeYear;
		public bool includeBitrate;
		public bool includeSize;
		public bool includeRating;
		public bool includePlaycount;
		/// <summary>
		/// Comma-separated element names in checklist order, used as the DataTable.Select sort
		/// expression, e.g. "Genre, Artist, Title".
		/// </summary>
		private string sort;
		/// <summary>
		/// Every row of SongTable in sort order for the current export; ExportText and ExportCSV
		/// iterate this field directly.
		/// </summary>
		private DataRow[] drArray;
		/// <summary>
		/// Opened on the destination in btnOK_Click and closed there after the chosen writer
		/// returns; ExportText and ExportCSV write to it through the field.
		/// </summary>
		private StreamWriter sw;
		/// <summary>
		/// Page title loaded by GetHTMLFontStyles; only the two HTML writers put it into the
		/// output.
		/// </summary>
		private string title;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RadioButton radFormatHTMLStatic;
		private System.Windows.Forms.RadioButton radFormatHTMLTree;
		private System.Windows.Forms.RadioButton radFormatCSV;
		private System.Windows.Forms.RadioButton radFormatText;
		private System.Windows.Forms.GroupBox grpFormat;
		private System.Windows.Forms.GroupBox grpElements;
		private System.Windows.Forms.CheckedListBox clbElements;
		private System.Windows.Forms.GroupBox grpDestination;
		private System.Windows.Forms.TextBox txtDestination;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnStyleEditor;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.FolderBrowserDialog dlgBrowse;

		private System.ComponentModel.Container components = null;

		public ExportListing()
		{
			InitializeComponent();

			// Each value is read as a string under the "Export Listing" section with a fallback,
			// then parsed with Convert.ToBoolean; every element falls back to checked.
			SettingsDB sldb = new SettingsDB();

			// Items are added in a fixed order, Genre at 0 through Playcount at 9. SaveSettings
			// reads check states by these indexes and the map built in btnOK_Click uses the same
			// numbers, so this order must stay in step with both.
			int index;
			index = clbElements.Items.Add("Genre");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeGenre", "true")));
			index = clbElements.Items.Add("Artist");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeArtist", "true")));
			index = clbElements.Items.Add("Album");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeAlbum", "true")));
			index = clbElements.Items.Add("Track");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeTrack", "true")));
			index = clbElements.Items.Add("Title");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeTitle", "true")));
			index = clbElements.Items.Add("Year");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeYear", "true")));
			index = clbElements.Items.Add("Bitrate");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeBitrate", "true")));
			index = clbElements.Items.Add("Size");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeSize", "true")));
			index = clbElements.Items.Add("Rating");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludeRating", "true")));
			index = clbElements.Items.Add("Playcount");
			clbElements.SetItemChecked(index, Convert.ToBoolean(sldb.Get("Export Listing", "ListingIncludePlaycount", "true")));

			// The destination is loaded before the format buttons are set, because checking a
			// format button fires its CheckedChanged handler, which rewrites the extension of this
			// text.
			txtDestination.Text = sldb.Get("Export Listing", "ListingDestinationPath", "");

			// Setting Checked to true on a radio button clears the others in its group, but
			// setting it to false checks nothing else. When several stored values are true, the
			// last one assigned stays checked; with the fallbacks only the static HTML button ends
			// checked.
			radFormatHTMLTree.Checked = Convert.ToBoolean(sldb.Get("Export Listing", "ListingFormatDynamic", "false"));
			radFormatCSV.Checked = Convert.ToBoolean(sldb.Get("Export Listing", "ListingFormatCSV", "false"));
			radFormatHTMLStatic.Checked = Convert.ToBoolean(sldb.Get("Export Listing", "ListingFormatStatic", "true"));
			radFormatText.Checked = Convert.ToBoolean(sldb.Get("Export Listing", "ListingFormatText", "false"));
		}

		/// <summary>
		/// Disposes the designer container when disposing, then lets the base class dispose itself
		/// and its child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ){ if(components != null){ components.Dispose(); } }
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates and lays out the dialog: a format group with four radio buttons, an element
		/// checklist, a destination box with a browse button, and the style editor, export and
		/// close buttons. It also sets the plugin's captions, images and flags inherited from the
		/// base class, and the static HTML button starts checked here, before the constructor
		/// applies stored settings.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExportListing));
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.grpFormat = new System.Windows.Forms.GroupBox();
			this.radFormatText = new System.Windows.Forms.RadioButton();
			this.radFormatCSV = new System.Windows.Forms.RadioButton();
			this.radFormatHTMLTree = new System.Windows.Forms.RadioButton();
			this.radFormatHTMLStatic = new System.Windows.Forms.RadioButton();
			this.grpElements = new System.Windows.Forms.GroupBox();
			this.clbElements = new System.Windows.Forms.CheckedListBox();
			this.grpDestination = new System.Windows.Forms.GroupBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtDestination = new System.Windows.Forms.TextBox();
			this.btnStyleEditor = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.dlgBrowse = new System.Windows.Forms.FolderBrowserDialog();
			this.grpFormat.SuspendLayout();
			this.grpElements.SuspendLayout();
			this.grpDestination.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(64, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(392, 48);
			this.label2.TabIndex = 0;
			this.label2.Text = "Select the settings to use when exporting a listing of the selected songs.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 40);
			this.pictureBox1.TabIndex = 68;
			this.pictureBox1.TabStop = false;
			// 
			// grpFormat
			// 
			this.grpFormat.Controls.Add(this.radFormatText);
			this.grpFormat.Controls.Add(this.radFormatCSV);
			this.grpFormat.Controls.Add(this.radFormatHTMLTree);
			this.grpFormat.Controls.Add(this.radFormatHTMLStatic);
			this.grpFormat.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpFormat.Location = new System.Drawing.Point(16, 64);
			this.grpFormat.Name = "grpFormat";
			this.grpFormat.Size = new System.Drawing.Size(216, 216);
			this.grpFormat.TabIndex = 1;
			this.grpFormat.TabStop = false;
			this.grpFormat.Text = "Export Format";
			// 
			// radFormatText
			// 
			this.radFormatText.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radFormatText.Location = new System.Drawing.Point(16, 120);
			this.radFormatText.Name = "radFormatText";
			this.radFormatText.TabIndex = 3;
			this.radFormatText.Text = "Plain text";
			this.radFormatText.CheckedChanged += new System.EventHandler(this.radFormatText_CheckedChanged);
			// 
			// radFormatCSV
			// 
			this.radFormatCSV.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radFormatCSV.Location = new System.Drawing.Point(16, 88);
			this.radFormatCSV.Name = "radFormatCSV";
			this.radFormatCSV.Size = new System.Drawing.Size(192, 24);
			this.radFormatCSV.TabIndex = 2;
			this.radFormatCSV.Text = "CSV (Comma Separated Values)";
			this.radFormatCSV.CheckedChanged += new System.EventHandler(this.radFormatCSV_CheckedChanged);
			// 
			// radFormatHTMLTree
			// 
			this.radFormatHTMLTree.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radFormatHTMLTree.Location = new System.Drawing.Point(16, 56);
			this.radFormatHTMLTree.Name = "radFormatHTMLTree";
			this.radFormatHTMLTree.Size = new System.Drawing.Size(148, 24);
			this.radFormatHTMLTree.TabIndex = 1;
			this.radFormatHTMLTree.Text = "HTML in a dynamic tree";
			this.radFormatHTMLTree.CheckedChanged += new System.EventHandler(this.radFormatHTMLTree_CheckedChanged);
			// 
			// radFormatHTMLStatic
			// 
			this.radFormatHTMLStatic.Checked = true;
			this.radFormatHTMLStatic.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radFormatHTMLStatic.Location = new System.Drawing.Point(16, 24);
			this.radFormatHTMLStatic.Name = "radFormatHTMLStatic";
			this.radFormatHTMLStatic.Size = new System.Drawing.Size(160, 24);
			this.radFormatHTMLStatic.TabIndex = 0;
			this.radFormatHTMLStatic.TabStop = true;
			this.radFormatHTMLStatic.Text = "HTML in a static table ";
			this.radFormatHTMLStatic.CheckedChanged += new System.EventHandler(this.radFormatHTMLStatic_CheckedChanged);
			// 
			// grpElements
			// 
			this.grpElements.Controls.Add(this.clbElements);
			this.grpElements.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpElements.Location = new System.Drawing.Point(256, 64);
			this.grpElements.Name = "grpElements";
			this.grpElements.Size = new System.Drawing.Size(200, 216);
			this.grpElements.TabIndex = 2;
			this.grpElements.TabStop = false;
			this.grpElements.Text = "Elements to Include";
			// 
			// clbElements
			// 
			this.clbElements.CheckOnClick = true;
			this.clbElements.Location = new System.Drawing.Point(16, 24);
			this.clbElements.Name = "clbElements";
			this.clbElements.Size = new System.Drawing.Size(168, 169);
			this.clbElements.TabIndex = 0;
			this.clbElements.ThreeDCheckBoxes = true;
			// 
			// grpDestination
			// 
			this.grpDestination.Controls.Add(this.btnBrowse);
			this.grpDestination.Controls.Add(this.txtDestination);
			this.grpDestination.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpDestination.Location = new System.Drawing.Point(16, 296);
			this.grpDestination.Name = "grpDestination";
			this.grpDestination.Size = new System.Drawing.Size(440, 64);
			this.grpDestination.TabIndex = 3;
			this.grpDestination.TabStop = false;
			this.grpDestination.Text = "Destination Path";
			// 
			// btnBrowse
			// 
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowse.Location = new System.Drawing.Point(352, 24);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(72, 20);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// txtDestination
			// 
			this.txtDestination.Location = new System.Drawing.Point(16, 24);
			this.txtDestination.Name = "txtDestination";
			this.txtDestination.Size = new System.Drawing.Size(336, 20);
			this.txtDestination.TabIndex = 0;
			this.txtDestination.Text = "";
			// 
			// btnStyleEditor
			// 
			this.btnStyleEditor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStyleEditor.Location = new System.Drawing.Point(16, 384);
			this.btnStyleEditor.Name = "btnStyleEditor";
			this.btnStyleEditor.Size = new System.Drawing.Size(96, 23);
			this.btnStyleEditor.TabIndex = 4;
			this.btnStyleEditor.Text = "Style Editor...";
			this.btnStyleEditor.Click += new System.EventHandler(this.btnStyleEditor_Click);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(288, 384);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "Export";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(376, 384);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Close";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ExportListing
			// 
			this.ApplicationVersionRequired = "0.8.1.0";
			this.Caption = "Export Music Listing";
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnStyleEditor);
			this.Controls.Add(this.grpDestination);
			this.Controls.Add(this.grpElements);
			this.Controls.Add(this.grpFormat);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.LargeImage = ((System.Drawing.Image)(resources.GetObject("$this.LargeImage")));
			this.LoadByDefault = true;
			this.Name = "ExportListing";
			this.ShortCaption = "Listing";
			this.ShortDescription = "Export HTML Music Listing";
			this.Size = new System.Drawing.Size(472, 424);
			this.SmallImage = ((System.Drawing.Image)(resources.GetObject("$this.SmallImage")));
			this.WorksWithShuffle = true;
			this.grpFormat.ResumeLayout(false);
			this.grpElements.ResumeLayout(false);
			this.grpDestination.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Each format handler acts only when its button becomes checked, because the button being
		/// unchecked raises CheckedChanged too. It swaps the destination's extension to match the
		/// format.
		/// </summary>
		private void radFormatText_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radFormatText.Checked == true)
				this.txtDestination.Text = this.ChangeExtension(this.txtDestination.Text, "txt");
		}

		private void radFormatCSV_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radFormatCSV.Checked == true)
				this.txtDestination.Text = this.ChangeExtension(this.txtDestination.Text, "csv");
		}

		/// <summary>
		/// Both HTML formats use the .html extension, so switching between them leaves the
		/// destination unchanged.
		/// </summary>
		private void radFormatHTMLTree_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radFormatHTMLTree.Checked == true)
				this.txtDestination.Text = this.ChangeExtension(this.txtDestination.Text, "html");
		}

		private void radFormatHTMLStatic_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radFormatHTMLStatic.Checked == true)
				this.txtDestination.Text = this.ChangeExtension(this.txtDestination.Text, "html");
		}

		/// <summary>
		/// Replaces the extension only when the last dot is not the first character and the tail
		/// from that dot, dot included, is at most five characters. Text without a dot is returned
		/// as given.
		/// </summary>
		private string ChangeExtension(string FileName, string NewExtension)
		{
			string RetValue = FileName;
			int PosDot = RetValue.LastIndexOf(".");
			if (PosDot > 0)
			{
				string CurrentExtension = RetValue.Substring(PosDot);
				// For example, "Music Listing.html" has the five-character tail ".html", so asking
				// for csv gives "Music Listing.csv"; a longer tail such as ".backup" is left
				// alone.
				if (CurrentExtension.Length <= 5)
					RetValue = RetValue.Substring(0, PosDot) + "." + NewExtension;
			}
			return RetValue;
		}

		/// <summary>
		/// Closes the panel through the inherited Close method; settings are written only by the
		/// Export button, so nothing is saved here.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Opens the folder dialog at the current destination and, unless it is cancelled, replaces
		/// the destination with the chosen folder plus a default file name for the checked format,
		/// such as "Music Listing.csv" for CSV.
		/// </summary>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			this.dlgBrowse.Description		= "Select the directory where you want the exported file.";
			this.dlgBrowse.SelectedPath		= this.txtDestination.Text.Trim();
			// Any result other than Cancel is treated as a folder choice.
			if(this.dlgBrowse.ShowDialog()!=DialogResult.Cancel)
			{
				this.txtDestination.Text	= this.dlgBrowse.SelectedPath;
				if (this.radFormatText.Checked == true)
					this.txtDestination.Text	+= @"\Music Listing.txt";
				if (this.radFormatCSV.Checked == true)
					this.txtDestination.Text	+= @"\Music Listing.csv";
				if (this.radFormatHTMLStatic.Checked == true)
					this.txtDestination.Text	+= @"\Music Listing.html";
				if (this.radFormatHTMLTree.Checked == true)
					this.txtDestination.Text	+= @"\Music Listing Tree.html";
			}
		}

		/// <summary>
		/// Passes the style editor up to 40 songs, sorted by genre, artist, album, track and title,
		/// as samples. A library of 12 songs passes all 12, and one of 500 passes the first 40 in
		/// that order.
		/// </summary>
		private void btnStyleEditor_Click(object sender, EventArgs e)
		{
			DataRow[] dr = this.SongTable.Select("", "genre, artist, album, track, title");
			int rows = dr.Length;
			if (rows > 40) rows = 40;
			DataRow[] sampleSongs = new DataRow[rows];
			for (int i=0; i<rows; i++)
				sampleSongs[i] = dr[i];
			// The editor is shown modally with this panel as owner, so the panel waits until it
			// closes.
			new StyleEditor(sampleSongs).ShowDialog(this);
		}

		/// <summary>
		/// Checks the destination and the element choice, builds the include flags and the sort
		/// order, writes the file in the chosen format, then saves the settings and reports
		/// completion. An exception thrown along the way is shown in a message box and does not
		/// propagate.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			// The name-to-number map is built only while SharedCache.Entries is null; afterwards
			// the stored map is reused. Its numbers equal the checklist indexes from the
			// constructor.
			if (SharedCache.Entries == null)
			{
				Hashtable h = new Hashtable(20, .5F);
				h.Add("Genre", 0);
				h.Add("Artist", 1);
				h.Add("Album", 2);
				h.Add("Track", 3);
				h.Add("Title", 4);
				h.Add("Year", 5);
				h.Add("Bitrate", 6);
				h.Add("Size", 7);
				h.Add("Rating", 8);
				h.Add("Playcount", 9);
				
				SharedCache.Entries = h;
			}

			// Both checks run before anything is written; an empty or whitespace destination, or
			// no checked element, only shows an error.
			if (this.txtDestination.Text.Trim().Length > 0)
			{
				if (this.clbElements.CheckedItems.Count > 0)
				{
					try
					{
						this.destination = this.txtDestination.Text.Trim();

						// All flags are cleared first so that a previous export's choices do not
						// carry over.
						this.includeGenre = false;
						this.includeArtist = false;
						this.includeAlbum = false;
						this.includeTrack = false;
						this.includeTitle = false;
						this.includeYear = false;
						this.includeBitrate = false;
						this.includeSize = false;
						this.includeRating = false;
						this.includePlaycount = false;

						this.sort = "";

						// CheckedItems follows list order, so the sort keys keep checklist order
						// whatever order the boxes were clicked in. Each item adds a leading comma
						// and space, which Substring(2) removes: checking Artist and Title gives
						// ", Artist, Title", then "Artist, Title".
						foreach (string item in this.clbElements.CheckedItems)
						{
							this.sort += ", " + item;

							// Unboxes the number stored for the item's name and sets the matching
							// flag.
							switch ((int)SharedCache.Entries[item])
							{
								case 0:
									this.includeGenre = true;
									break;
								case 1:
									this.includeArtist = true;
									break;
								case 2:
									this.includeAlbum = true;
									break;
								case 3:
									this.includeTrack = true;
									break;
								case 4:
									this.includeTitle = true;
									break;
								case 5:
									this.includeYear = true;
									break;
								case 6:
									this.includeBitrate = true;
									break;
								case 7:
									this.includeSize = true;
									break;
								case 8:
									this.includeRating = true;
									break;
								case 9:
									this.includePlaycount = true;
									break;
							}
						}
						this.sort = this.sort.Substring(2);

						// An empty filter makes Select return every row, ordered by the sort keys.
						// The returned rows belong to SongTable itself, so the placeholders
						// written below change the shared table, and the later counts and headings
						// see "[No Genre]", "[No Artist]" and "[No Album]" instead of blanks.
						this.drArray = this.SongTable.Select("", this.sort);
						foreach(DataRow dr in this.drArray) 
						{
							if (dr["genre"].ToString().Trim().Length == 0)
								dr["genre"] = "[No Genre]";
							if (dr["artist"].ToString().Trim().Length == 0)
								dr["artist"] = "[No Artist]";
							if (dr["album"].ToString().Trim().Length == 0)
								dr["album"] = "[No Album]";
						}

						// Opens the destination with append set to false, so an existing file is
						// overwritten, using Encoding.Default.
						this.sw	= new StreamWriter(this.destination, false, Encoding.Default);

						// The format is picked by radio button in this order, and plain text is
						// written whenever none of the other three buttons is checked.
						if (this.radFormatCSV.Checked == true)
						{
							ExportCSV();
						}
						else if (this.radFormatHTMLStatic.Checked == true)
						{
							ExportStaticHTML(this.sw, this.drArray);
						}
						else if (this.radFormatHTMLTree.Checked == true)
						{
							ExportDynamicHTML(this.sw, this.drArray);
						}
						else
						{
							ExportText();
						}
						// Each writer catches and reports its own exceptions, so after a writer
						// shows an error the stream is still closed, the settings are saved and
						// the completion message appears.
						this.sw.Close();

						this.SaveSettings();
						MessageBox.Show("Export complete", "Completed", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					catch (Exception ex)
					{
						// Failures outside the writers, such as being unable to open the
						// destination, end up here, and the settings are then not saved.
						MessageBox.Show(ex.Message, "Error During Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					MessageBox.Show("At least one song element must be checked.", "No Elements Checked", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				MessageBox.Show("Please select a folder where this file should be stored.", "Destination Not Set", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Writes the listing as one HTML table: a style sheet from the stored fonts and colors,
		/// the title and date, summary counts, then heading rows at each group change and one row
		/// per song. Rows are written in the order of data, so grouping headings only come out
		/// right when data is sorted by those groups.
		/// </summary>
		public void ExportStaticHTML(StreamWriter sw, DataRow[] data)
		{
			try
			{
				// Loads title, colors and fonts before anything is written; if that throws, the
				// catch below reports it and nothing reaches the file.
				GetHTMLFontStyles();

				int albums = 0;
				int artists = 0;
				int genres = 0;
				double currentSize = 0;
				// When SongTable is null the genre, artist and album counts and the total size
				// stay zero.
				if (this.SongTable != null) {
					// Clone copies only the schema, and ItemArray copies each passed row's values,
					// so the counts cover exactly the rows in data.
					DataTable dt = this.SongTable.Clone();
					foreach(DataRow dr in data)
						dt.Rows.Add(dr.ItemArray);
					
					string tempValue = null;

					// Calculate Album Count
					DataRow[] countData = dt.Select("", "album");
					// Distinct values are counted by sorting and counting each change from the
					// previous value; tempValue starts null, so the first row always counts.
					// Sorted albums A, A, B give 2, and equal album names under different artists
					// count once.
					foreach (DataRow dr in countData)
					{
						if (dr["album"].ToString() != tempValue)
						{
							tempValue = dr["album"].ToString();
							albums++;
						}
						currentSize += Convert.ToDouble(dr["size"]);
					}
					// The sizes summed in the album pass are divided by 1024 and shown as KB, so a
					// total of 3,145,728 gives 3,072.
					currentSize /= 1024;	
				
					// Calculate Artist Count
					countData = dt.Select("", "artist");
					tempValue = null;
					foreach (DataRow dr in countData)
					{
						if (dr["artist"].ToString() != tempValue)
						{
							tempValue =dr["artist"].ToString();
							artists++;
						}
					}

					// Calculate Genre Count
					countData = dt.Select("", "genre");
					tempValue = null;
					foreach (DataRow dr in countData)
					{
						if (dr["genre"].ToString() != tempValue)
						{
							tempValue = dr["genre"].ToString();
							genres++;
						}
					}
				
				}
				// Write the header with CSS styles
				sw.WriteLine("<html>");
				sw.WriteLine("<head>");
				sw.WriteLine("    <title>" + this.title + "</title>");
				sw.WriteLine("    <style type=\"text/css\">");
				sw.WriteLine("        TD.subtitle { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.subtitleFont, this.subtitleColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.genre {");
				sw.WriteLine("            " + this.convertFontToCSS(this.genreFont, this.genreColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.artist { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.artistFont, this.artistColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.album {");
				sw.WriteLine("            " + this.convertFontToCSS(this.albumFont, this.albumColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.song {");
				sw.WriteLine("            " + this.convertFontToCSS(this.songFont, this.songColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.title {");
				sw.WriteLine("            " + this.convertFontToCSS(this.titleFont, this.titleColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.year { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.yearFont, this.yearColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.bitrate { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.bitrateFont, this.bitrateColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.tracknum { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.trackFont, this.trackColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.size { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.sizeFont, this.sizeColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.rating { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.ratingFont, this.ratingColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.playcount { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.playcountFont, this.playcountColor));
				sw.WriteLine("            }");
				sw.WriteLine("    </style>");
				sw.WriteLine("</head>");
				// ColorTranslator.ToHtml writes a color made by Color.FromArgb in #RRGGBB form, so
				// white becomes #FFFFFF.
				sw.WriteLine("<body bgcolor=\"" + ColorTranslator.ToHtml(this.backgroundColor) + "\">");
				sw.WriteLine("<table border=0 cellspacing=0 cellpadding=0>");
				sw.WriteLine("    <tr>");
				// colspan=8 spans the spacer cell plus the seven possible detail cells of a song
				// row.
				sw.WriteLine("        <td colspan=8 align=center class=title>" + this.title + "</td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr>");
				sw.WriteLine("        <td class=subtitle colspan=8 align=center>Listing Created: " + DateTime.Today.ToLongDateString() + "</td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr><td>&nbsp;</td></tr>");
				sw.WriteLine("    <tr>");
				sw.WriteLine("        <td colspan=8>");
				sw.WriteLine("            <table border=0 cellspacing=0 cellpadding=0>");
				// Genre, artist and album counts appear only for included elements, while the song
				// count and total size always appear.
				if (this.includeGenre == true) {
					sw.WriteLine("                <tr>");
					sw.WriteLine("                    <td class=subtitle align=left>Genre Count: &nbsp;</td>");
					sw.WriteLine("                    <td class=subtitle align=left>" + genres.ToString() + "</td>");
					sw.WriteLine("                </tr>");
				}
				if (this.includeArtist == true) {
					sw.WriteLine("                <tr>");
					sw.WriteLine("                    <td class=subtitle align=left>Artist Count: &nbsp;</td>");
					sw.WriteLine("                    <td class=subtitle align=left>" + artists.ToString() + "</td>");
					sw.WriteLine("                </tr>");
				}
				if (this.includeAlbum == true) {
					sw.WriteLine("                <tr>");
					sw.WriteLine("                    <td class=subtitle align=left>Album Count: &nbsp;</td>");
					sw.WriteLine("                    <td class=subtitle align=left>" + albums.ToString() + "</td>");
					sw.WriteLine("                </tr>");
				}
				sw.WriteLine("                <tr>");
				sw.WriteLine("                    <td class=subtitle align=left>Song Count: &nbsp;</td>");
				sw.WriteLine("                    <td class=subtitle align=left>" + data.Length.ToString() + "</td>");
				sw.WriteLine("                </tr>");
				sw.WriteLine("                <tr>");
				sw.WriteLine("                    <td class=subtitle align=left>Total Size: &nbsp;</td>");
				// The "#,##0" format groups thousands and rounds to whole KB, so 3072.4 shows as
				// 3,072.
				sw.WriteLine("                    <td class=subtitle align=left>" + currentSize.ToString("#,##0") + " KB</td>");
				sw.WriteLine("                </tr>");
				sw.WriteLine("            </table");
				sw.WriteLine("        </td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr><td colspan=8><hr></tr></td>");

				// Write the actual data
				string tempGenre = null;
				string tempArtist = null;
				string tempAlbum = null;
				foreach (DataRow dr in data)
				{
					string genre = dr["genre"].ToString();
					string artist = dr["artist"].ToString();
					string album = dr["album"].ToString();

					// A 4,200,000-byte song gives 4,101.5625 and is later shown as 4,102 KB.
					double size = Convert.ToDouble(dr["size"].ToString());
					size /= 1024;

					// Stars come from integer division by 20: a rating of 100 gives 5, 60 gives 3
					// and 59 gives 2.
					int rating = Convert.ToInt32(dr["rating"]) / 20;

					// A new genre clears the remembered artist and album, so both headings repeat
					// under it even when their names match the previous group.
					if (this.includeGenre == true && genre != tempGenre)
					{
						tempGenre = genre;
						tempArtist = null;
						tempAlbum = null;

						sw.WriteLine("    <tr>");
						sw.WriteLine("        <td class=genre colspan=8>" + FormatForHTML(genre) + "<br><hr></td>");
						sw.WriteLine("    </tr>");
					}
					// With Album also included, the artist line repeats whenever the album
					// changes, and the album line repeats whenever the artist changes. Every album
					// heading therefore sits directly under its artist. For example, artist X with
					// albums A and B gives X, A, X, B. A new artist line clears the remembered
					// album, so the album line follows it even when the name repeats.
					if (this.includeArtist == true && (artist != tempArtist || (this.includeAlbum == true && album != tempAlbum)))
					{
						tempArtist = artist;
						tempAlbum = null;
						sw.WriteLine("    <tr>");
						sw.WriteLine("        <td class=artist colspan=8>" + FormatForHTML(artist) + "</td>");
						sw.WriteLine("    </tr>");
					}
					if (this.includeAlbum == true && (album != tempAlbum || (this.includeArtist == true && artist != tempArtist)))
					{
						tempAlbum = album;
						sw.WriteLine("    <tr>");
						sw.WriteLine("        <td class=album colspan=8>" + FormatForHTML(album) + "</td>");
						sw.WriteLine("    </tr>");
					}
					// A song row is written only when at least one detail element is checked; with
					// only grouping elements checked the output holds headings alone.
					if(this.includeTrack == true || this.includeTitle == true || this.includeYear == true || this.includeBitrate == true || this.includeSize == true || this.includeRating == true || this.includePlaycount == true) {
						sw.WriteLine("    <tr>");
						sw.WriteLine("        <td width=20>&nbsp;</td>");
						// Track is padded to two digits, so 7 shows as 07.
						if (this.includeTrack == true)
							sw.WriteLine("        <td class=tracknum>&nbsp;" + (Convert.ToInt16(dr["track"])).ToString("00") + "</td>");
						if (this.includeTitle == true)
							sw.WriteLine("        <td class=song>&nbsp;&nbsp;" + FormatForHTML(dr["title"].ToString()) + "</td>");
						// Format "#" prints nothing for 0, so a year of 0 leaves only the spaces
						// in the cell.
						if (this.includeYear == true)
							sw.WriteLine("        <td class=year>&nbsp;&nbsp;" + (Convert.ToInt32(dr["year"])).ToString("#") + "</td>");
						if (this.includeBitrate == true)
							sw.WriteLine("        <td class=bitrate>&nbsp;&nbsp;" + dr["bitrate"].ToString() + " kbps</td>");
						if (this.includeSize == true)
							sw.WriteLine("        <td class=size>&nbsp;&nbsp;" + size.ToString("#,###,##0") + " KB</td>");
						if (this.includeRating == true)
							sw.WriteLine("        <td class=rating>&nbsp;&nbsp;" + new String('*', rating) + "</td>");
						if (this.includePlaycount == true)
							sw.WriteLine("        <td class=playcount>&nbsp;&nbsp;played: " + dr["playcount"].ToString() + "</td>");
						sw.WriteLine("    </tr>");
					}
				}

				// Write the footer and close up the file stream
				sw.WriteLine("</table>");
				sw.WriteLine("</body>");
				sw.WriteLine("</html>");
			}
			catch (Exception ex)
			{
				// An exception stops the listing where it happens and is reported here, and
				// whatever was already written stays in the file.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Writes the listing as nested tables that an embedded script expands and collapses. Each
		/// included grouping level gets tables tagged with lvl: 1 for genre, 2 for artist, 3 for
		/// album and 4 for the song rows, all inside an outer lvl=0 table whose click handler is
		/// fnGetTags. The style sheet, summary counts and total size are built the same way as in
		/// ExportStaticHTML.
		/// </summary>
		public void ExportDynamicHTML(StreamWriter sw, DataRow[] data)
		{
			try
			{
				GetHTMLFontStyles();
			
				int albums = 0;
				int artists = 0;
				int genres = 0;
				double currentSize = 0;
				// The counts come from a new table that holds only the passed rows.
				DataTable dt = this.SongTable.Clone();
				foreach(DataRow dr in data)
					dt.Rows.Add(dr.ItemArray);
					
				string tempValue = null;

				// Calculate Album Count
				DataRow[] countData = dt.Select("", "album");
				// Same change-counting pass as in the static export; it also sums the sizes into
				// the KB total.
				foreach (DataRow dr in countData)
				{
					if (dr["album"].ToString() != tempValue)
					{
						tempValue = dr["album"].ToString();
						albums++;
					}
					currentSize += Convert.ToDouble(dr["size"]);
				}
				currentSize /= 1024;	
				
				// Calculate Artist Count
				countData = dt.Select("", "artist");
				tempValue = null;
				foreach (DataRow dr in countData)
				{
					if (dr["artist"].ToString() != tempValue)
					{
						tempValue =dr["artist"].ToString();
						artists++;
					}
				}

				// Calculate Genre Count
				countData = dt.Select("", "genre");
				tempValue = null;
				foreach (DataRow dr in countData)
				{
					if (dr["genre"].ToString() != tempValue)
					{
						tempValue = dr["genre"].ToString();
						genres++;
					}
				}
				
				// Write the header with CSS styles
				sw.WriteLine("<html>");
				sw.WriteLine("<head>");
				sw.WriteLine("    <title>" + this.title + "</title>");
				sw.WriteLine("    <style type=\"text/css\">");
				sw.WriteLine("        TD.subtitle { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.subtitleFont, this.subtitleColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.genre {");
				sw.WriteLine("            " + this.convertFontToCSS(this.genreFont, this.genreColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.artist { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.artistFont, this.artistColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.album {");
				sw.WriteLine("            " + this.convertFontToCSS(this.albumFont, this.albumColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.song {");
				sw.WriteLine("            " + this.convertFontToCSS(this.songFont, this.songColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.title {");
				sw.WriteLine("            " + this.convertFontToCSS(this.titleFont, this.titleColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.year { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.yearFont, this.yearColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.bitrate { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.bitrateFont, this.bitrateColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.tracknum { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.trackFont, this.trackColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.size { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.sizeFont, this.sizeColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.rating { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.ratingFont, this.ratingColor));
				sw.WriteLine("            }");
				sw.WriteLine("        TD.playcount { ");
				sw.WriteLine("            " + this.convertFontToCSS(this.playcountFont, this.playcountColor));
				sw.WriteLine("            }");
				sw.WriteLine("    </style>");
				
				// Write Javascript for Dynamic HTML
				sw.WriteLine("<SCRIPT>");
				// fnGetTags reads the lvl of the clicked element and looks for tables inside it at
				// the next level, trying deeper levels up to 4 until one is found, then flips
				// every table found between hidden and shown. Clicking a genre cell toggles its
				// artist tables, or its album tables when no artist level exists; a lvl 4 song
				// cell or an element without lvl matches nothing.
				sw.WriteLine("function fnGetTags(evt){");
				sw.WriteLine("    var oWorkItem=evt.target || evt.srcElement;");
				sw.WriteLine("    var aReturn=oWorkItem.getElementsByTagName(\"table\");");
				sw.WriteLine("	  var thisLvl = oWorkItem.getAttribute(\"lvl\");");
				sw.WriteLine("	  var nextLvl = parseInt(thisLvl) + 1;");
				sw.WriteLine("    var foundLevel = false;");
				sw.WriteLine("    for (var nl = nextLvl; nl < 5; nl++) ");
				sw.WriteLine("    {");
				sw.WriteLine("	      for (var i =0;i<aReturn.length;i++) ");
				sw.WriteLine("	      {");
				sw.WriteLine("            if (aReturn[i].getAttribute(\"lvl\") == nl)");
				sw.WriteLine("            {");
				sw.WriteLine("                aReturn[i].style.display == 'none' ? aReturn[i].style.display = 'block': aReturn[i].style.display = 'none';");
				sw.WriteLine("                foundLevel = true;");
				sw.WriteLine("            }");
				sw.WriteLine("        }");
				sw.WriteLine("        if (foundLevel) break;");
				sw.WriteLine("    }");
				sw.WriteLine("}");
				// expandAll shows every table on the page; contractAll hides tables whose lvl is
				// above 1, leaving genre tables and tables without lvl visible.
				sw.WriteLine("function expandAll()");
				sw.WriteLine("{");
				sw.WriteLine("    var aReturn=document.getElementsByTagName(\"table\");");
				sw.WriteLine("    for (var i =0;i<aReturn.length;i++) ");
				sw.WriteLine("    {");
				sw.WriteLine("        aReturn[i].style.display = 'block';");
				sw.WriteLine("    }");
				sw.WriteLine("}");
				sw.WriteLine("function contractAll() ");
				sw.WriteLine("{");
				sw.WriteLine("    var aReturn=document.getElementsByTagName(\"table\");");
				sw.WriteLine("    for (var i =0;i<aReturn.length;i++) ");
				sw.WriteLine("    {");
				sw.WriteLine("        if (aReturn[i].getAttribute(\"lvl\") > 1)");
				sw.WriteLine("            aReturn[i].style.display = 'none';");
				sw.WriteLine("    }");
				sw.WriteLine("}");
				sw.WriteLine("</SCRIPT>");
				sw.WriteLine("</head>");
				
				// Now the page...
				sw.WriteLine("<body bgcolor=\"" + ColorTranslator.ToHtml(this.backgroundColor) + "\">");
				sw.WriteLine("<table border=0 cellspacing=0 cellpadding=0>");
				sw.WriteLine("    <tr>");
				sw.WriteLine("        <td align=center class=title>" + this.title + "</td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr>");
				sw.WriteLine("        <td class=subtitle align=center>Listing Created: " + DateTime.Today.ToLongDateString() + "</td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr><td>&nbsp;</td></tr>");
				sw.WriteLine("    <tr>");
				sw.WriteLine("        <td colspan=8>");
				sw.WriteLine("            <table border=0 cellspacing=0 cellpadding=0>");
				if (this.includeGenre == true) {
					sw.WriteLine("                <tr>");
					sw.WriteLine("                    <td class=subtitle align=left>Genre Count: &nbsp;</td>");
					sw.WriteLine("                    <td class=subtitle align=left>" + genres.ToString() + "</td>");
					sw.WriteLine("                </tr>");
				}
				if (this.includeArtist == true) {
					sw.WriteLine("                <tr>");
					sw.WriteLine("                    <td class=subtitle align=left>Artist Count: &nbsp;</td>");
					sw.WriteLine("                    <td class=subtitle align=left>" + artists.ToString() + "</td>");
					sw.WriteLine("                </tr>");
				}
				if (this.includeAlbum == true) {
					sw.WriteLine("                <tr>");
					sw.WriteLine("                    <td class=subtitle align=left>Album Count: &nbsp;</td>");
					sw.WriteLine("                    <td class=subtitle align=left>" + albums.ToString() + "</td>");
					sw.WriteLine("                </tr>");
				}
				sw.WriteLine("                <tr>");
				sw.WriteLine("                    <td class=subtitle align=left>Song Count: &nbsp;</td>");
				sw.WriteLine("                    <td class=subtitle align=left>" + data.Length.ToString() + "</td>");
				sw.WriteLine("                </tr>");
				sw.WriteLine("                <tr>");
				sw.WriteLine("                    <td class=subtitle align=left>Total Size: &nbsp;</td>");
				sw.WriteLine("                    <td class=subtitle align=left>" + currentSize.ToString("#,##0") + " KB</td>");
				sw.WriteLine("                </tr>");
				sw.WriteLine("            </table");
				sw.WriteLine("        </td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr><td><hr></tr></td>");
				
				// Time for our contract/expand all links
				sw.WriteLine("    <tr>");
				sw.WriteLine("        <td colspan=8 class=subtitle>");
				sw.WriteLine("            <div style=\"font-size: xx-small;\">");
				// The links call the script functions through javascript: URLs.
				sw.WriteLine("                <a id=expand href=\"javascript:expandAll()\">Expand All</a><br>");
				sw.WriteLine("                <a id=contract href=\"javascript:contractAll()\">Contract All</a>");
				sw.WriteLine("            </div>");
				sw.WriteLine("        </td>");
				sw.WriteLine("    </tr>");
				sw.WriteLine("    <tr><td><hr></tr></td>");
				sw.WriteLine("</table>");
				
				// Finally, time for the tree itself
				sw.WriteLine("<table lvl=0 border=0 cellspacing=0 cellpadding=0 onclick=\"fnGetTags(event)\">");
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>");
				string tempGenre = null;
				string tempArtist = null;
				string tempAlbum = null;
				// Only the topmost included grouping level starts visible. displayStyle styles lvl
				// 1 tables, displayStyleGenre lvl 2, displayStyleArtist lvl 3 and
				// displayStyleAlbum lvl 4; with Artist and Album checked but not Genre, artist
				// tables show while albums and songs start hidden.
				string displayStyle = "display: none; cursor: default;";
				string displayStyleGenre = "display: none; cursor: default;";
				string displayStyleArtist = "display: none; cursor: default;";
				string displayStyleAlbum = "display: none; cursor: default;";
				if (this.includeGenre == true) {
					displayStyle = "display: block; cursor: default;";
				} else if (this.includeArtist == true) {
					displayStyleGenre = "display: block; cursor: default;";
				} else if (this.includeAlbum == true) {
					displayStyleArtist = "display: block; cursor: default;";
				} else {
					displayStyleAlbum = "display: block; cursor: default;";
				}

				foreach (DataRow dr in data)
				{
					string genre = dr["genre"].ToString();
					string artist = dr["artist"].ToString();
					string album = dr["album"].ToString();
					// Stars and KB are derived as in the static export: a rating of 80 gives 4
					// stars.
					int rating = Convert.ToInt32(dr["rating"]) / 20;
					double size = Convert.ToDouble(dr["size"].ToString());
					size /= 1024;

					// On a genre change the open album and artist tables are closed first,
					// innermost first, then the previous genre table, so the nesting stays
					// balanced. A non-null tempAlbum, tempArtist or tempGenre marks which of those
					// tables are open.
					if (this.includeGenre == true && genre != tempGenre)
					{
						// These four closing tags end the lvl 4 song table, the album cell and
						// row, and the lvl 3 album table.
						if (this.includeAlbum == true && tempAlbum != null)
						{
							sw.WriteLine("                                    </table>");
							sw.WriteLine("                                </td>");
							sw.WriteLine("                            </tr>");
							sw.WriteLine("                        </table>");
						}
						if (this.includeArtist == true && tempArtist != null)
						{
							sw.WriteLine("                    </td>");
							sw.WriteLine("                </tr>");
							sw.WriteLine("            </table>");
						}
						if (tempGenre != null)
						{
							sw.WriteLine("        </td>");
							sw.WriteLine("    </tr>");
							sw.WriteLine("</table>");
						}
						sw.WriteLine("<table lvl=1 style=\"" + displayStyle + "\" border=0 cellspacing=0 cellpadding=0>");
						sw.WriteLine("    <tr>");
						sw.WriteLine("        <td>&nbsp;&nbsp;&nbsp;&nbsp;</td>");
						// The genre cell is left open so the artist, album and song tables written
						// next land inside it, which is what lets fnGetTags find them from a click
						// on that cell.
						sw.WriteLine("        <td class=genre lvl=1 style=\"cursor:hand\">");
						sw.WriteLine("            " + FormatForHTML(genre));
						// Clearing the artist and album makes both open fresh tables under the new
						// genre even when the names repeat.
						tempGenre = genre;
						tempArtist = null;
						tempAlbum = null;
					}
					// An artist change closes an open album and the previous artist table before
					// opening a lvl 2 table for the new artist.
					if (this.includeArtist == true && artist != tempArtist) 
						{
						if (this.includeAlbum == true && tempAlbum != null)
						{
							sw.WriteLine("                                    </table>");
							sw.WriteLine("                                </td>");
							sw.WriteLine("                            </tr>");
							sw.WriteLine("                        </table>");
						}
						if (tempArtist != null)
						{
							sw.WriteLine("                    </td>");
							sw.WriteLine("                </tr>");
							sw.WriteLine("            </table>");
						}
						sw.WriteLine("            <table lvl=2 style=\"" + displayStyleGenre + "\" border=0 cellspacing=0 cellpadding=0>");
						sw.WriteLine("                <tr>");
						sw.WriteLine("                    <td>&nbsp;&nbsp;&nbsp;&nbsp;</td>");
						sw.WriteLine("                    <td class=artist lvl=2 style=\"cursor:hand\">");
						sw.WriteLine("                        " + FormatForHTML(artist));
						tempArtist = artist;
						tempAlbum = null;
					}
					// An album change opens the lvl 3 album table and, inside its cell, the lvl 4
					// table that receives the song rows that follow.
					if (this.includeAlbum == true && album != tempAlbum)
					{
						if (tempAlbum != null)
						{
							sw.WriteLine("                                    </table>");
							sw.WriteLine("                                </td>");
							sw.WriteLine("                            </tr>");
							sw.WriteLine("                        </table>");
						}
						sw.WriteLine("                        <table lvl=3 style=\"" + displayStyleArtist + "\" border=0 cellspacing=0 cellpadding=0>");
						sw.WriteLine("                            <tr>");
						sw.WriteLine("                                <td>&nbsp;&nbsp;&nbsp;&nbsp;</td>");
						sw.WriteLine("                                <td class=album lvl=3 style=\"cursor:hand\">");
						sw.WriteLine("                                    " + FormatForHTML(album));
						sw.WriteLine("                                    <table lvl=4 style=\"" + displayStyleAlbum + "\" border=0 cellspacing=0 cellpadding=0>");
						tempAlbum = album;
					}
					// Song rows go into whichever table is innermost and open; without Album
					// checked that is the artist or genre cell rather than a lvl 4 table.
					if(this.includeTrack == true || this.includeTitle == true || this.includeYear == true || this.includeBitrate == true || this.includeSize == true || this.includeRating == true || this.includePlaycount == true) 
					{
						sw.WriteLine("                                        <tr>");
						sw.WriteLine("                                            <td>&nbsp;&nbsp;&nbsp;&nbsp;</td>");
						if (this.includeTrack == true)
						{
							sw.WriteLine("                                            <td class=tracknum lvl=4>");
							sw.WriteLine("                                                " + (Convert.ToInt16(dr["track"])).ToString("00"));
							sw.WriteLine("                                            </td>");
						}
						if (this.includeTitle == true) 
						{
							sw.WriteLine("                                            <td class=song lvl=4>");
							sw.WriteLine("                                                &nbsp;&nbsp;" + FormatForHTML(dr["title"].ToString()));
							sw.WriteLine("                                            </td>");
						}
						if (this.includeYear == true) 
						{
							sw.WriteLine("                                            <td class=year lvl=4>");
							sw.WriteLine("                                                &nbsp;&nbsp;" + (Convert.ToInt32(dr["year"])).ToString("#"));
							sw.WriteLine("                                            </td>");
						}
						if (this.includeBitrate == true) 
						{
							sw.WriteLine("                                            <td class=bitrate lvl=4>");
							sw.WriteLine("                                                &nbsp;&nbsp;" + dr["bitrate"].ToString() + " kbps");
							sw.WriteLine("                                            </td>");
						}
						if (this.includeSize == true) 
						{
							sw.WriteLine("                                            <td class=size lvl=4>");
							sw.WriteLine("                                                &nbsp;&nbsp;" + size.ToString("#,###,##0") + " KB");
							sw.WriteLine("                                            </td>");
						}
						if (this.includeRating == true) 
						{
							sw.WriteLine("                                            <td class=rating lvl=4>");
							sw.WriteLine("                                                &nbsp;&nbsp;" + new String('*', rating));
							sw.WriteLine("                                            </td>");
						}
						if (this.includePlaycount == true) 
						{
							sw.WriteLine("                                            <td class=playcount lvl=4>");
							sw.WriteLine("                                                &nbsp;&nbsp;played: " + dr["playcount"].ToString());
							sw.WriteLine("                                            </td>");
						}
						sw.WriteLine("                                        </tr>");
					}
				}
				// Closes the cell, row and outer lvl=0 table that were opened before the loop.
				sw.WriteLine("</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("</table>");
			}
			catch (Exception ex)
			{
				// As in the static export, an exception is reported here and the partial output
				// stays in the file.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Writes a plain text listing from drArray: a fixed heading, the date and a song count,
		/// then heading lines at each group change and one indented line of detail values per song.
		/// </summary>
		private void ExportText()
		{
			try
			{
				// Write the header
				this.sw.WriteLine("iPod Music Listing");
				this.sw.WriteLine("Listing Created: " + DateTime.Today.ToLongDateString());
				// The count is the row count of SongTable, which matches drArray because
				// btnOK_Click selects every row of the table into it.
				this.sw.WriteLine("Song Count: " + this.SongTable.Rows.Count.ToString());

				string tempGenre = null;
				string tempArtist = null;
				string tempAlbum = null;
				foreach (DataRow dr in this.drArray)
				{
					string genre = dr["genre"].ToString();
					string artist = dr["artist"].ToString();
					string album = dr["album"].ToString();					
					double size = Convert.ToDouble(dr["size"].ToString());
					size /= 1024;
					int rating = Convert.ToInt32(dr["rating"]) / 20;

					// The genre heading sits between two rows of asterisks as wide as its text:
					// "Genre: Rock" is 11 characters, so each rule has 7 + 4 = 11 asterisks.
					if (this.includeGenre == true && genre != tempGenre)
					{
						tempGenre = genre;
						tempArtist = null;
						tempAlbum = null;
						this.sw.WriteLine("");
						this.sw.WriteLine(new String('*', 7 + genre.Length));
						this.sw.WriteLine("Genre: " + genre);
						this.sw.WriteLine(new String('*', 7 + genre.Length));
					}
					// A new artist line clears the remembered album, so the album line follows it.
					if (this.includeArtist == true && (artist != tempArtist || (this.includeAlbum == true && album != tempAlbum)))
					{
						tempArtist = artist;
						tempAlbum = null;
						this.sw.WriteLine();
						this.sw.WriteLine(artist);
					}
					if (this.includeAlbum == true && (album != tempAlbum || (this.includeArtist == true && artist != tempArtist)))
					{
						tempAlbum = album;
						this.sw.WriteLine(album);
					}
					if(this.includeTrack == true || this.includeTitle == true || this.includeYear == true || this.includeBitrate == true || this.includeSize == true || this.includeRating == true || this.includePlaycount == true) 
					{
						// Each detail value is followed by two spaces, so every song line ends
						// with two trailing spaces before the line break.
						this.sw.Write("    ");
						if (this.includeTrack == true)
							this.sw.Write(Convert.ToInt16(dr["track"]).ToString("00") + "  ");
						if (this.includeTitle == true)
							this.sw.Write(dr["title"].ToString() + "  ");
						// Year is written as stored, so a year of 0 appears here as 0, while the
						// HTML and CSV outputs leave it blank.
						if (this.includeYear == true)
							this.sw.Write(dr["year"].ToString() + "  ");
						if (this.includeBitrate == true)
							this.sw.Write(dr["bitrate"].ToString() + " kbps  ");
						if (this.includeSize == true)
							this.sw.Write(size.ToString("#,###,##0") + " KB  ");
						if (this.includeRating == true)
							this.sw.Write(new String('*', rating) + "  ");
						if (this.includePlaycount == true)
							this.sw.Write("played: " + dr["playcount"].ToString() + "  ");
						this.sw.WriteLine();
					}
				}
			}
			catch (Exception ex)
			{
				// An exception is reported here, and the text already written stays in the file.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Writes a header of quoted column names for the included elements, then one line per row
		/// of drArray, skipping any line identical to the one just before it. Each value is
		/// preceded by a comma, and the leading comma is removed when the line is written.
		/// </summary>
		private void ExportCSV()
		{
			try 
			{
				// Write header line
				StringBuilder sb = new StringBuilder();
				if (this.includeGenre == true)
					sb.Append(",\"Genre\"");
				if (this.includeArtist == true)
					sb.Append(",\"Artist\"");
				if (this.includeAlbum == true)
					sb.Append(",\"Album\"");
				if (this.includeTrack == true)
					sb.Append(",\"Track\"");
				if (this.includeTitle == true)
					sb.Append(",\"Title\"");
				if (this.includeYear == true)
					sb.Append(",\"Year\"");
				if (this.includeBitrate == true)
					sb.Append(",\"Bitrate (kbps)\"");
				if (this.includeSize == true)
					sb.Append(",\"Size (KB)\"");
				if (this.includeRating == true)
					sb.Append(",\"My Rating\"");
				if (this.includePlaycount == true)
					sb.Append(",\"Play Count\"");
				// Substring(1) drops the leading comma, so ,"Genre","Title" becomes
				// "Genre","Title"; btnOK_Click requires a checked element, so the builder is never
				// empty here.
				this.sw.WriteLine(sb.ToString().Substring(1));

				// Write data
				double size;
				int rating;
				// previousLine holds the last built line, leading comma included, so runs of equal
				// lines collapse to one; with only Genre checked, a sorted library yields one line
				// per genre.
				string previousLine = "";
				foreach (DataRow dr in this.drArray)
				{
					size = Convert.ToDouble(dr["size"].ToString());
					size /= 1024;
					rating = Convert.ToInt32(dr["rating"]) / 20;

					sb = new StringBuilder();;
					if (this.includeGenre == true)
						sb.Append(",\"" + dr["genre"].ToString().Replace("\"", "'") + "\"");
					if (this.includeArtist == true)
						sb.Append(",\"" + dr["artist"].ToString().Replace("\"", "'")+ "\"");
					if (this.includeAlbum == true)
						sb.Append(",\"" + dr["album"].ToString().Replace("\"", "'") + "\"");
					// Track is written unquoted with format "#", so 12 gives 12 and 0 gives an
					// empty field.
					if (this.includeTrack == true)
						sb.Append("," + (Convert.ToInt16(dr["track"])).ToString("#"));
					if (this.includeTitle == true)
						sb.Append(",\"" + dr["title"].ToString().Replace("\"", "'")+ "\"");
					if (this.includeYear == true)
						sb.Append(",\"" + (Convert.ToInt32(dr["year"])).ToString("#") + "\"");
					if (this.includeBitrate == true)
						sb.Append(",\"" + dr["bitrate"].ToString() + "\"");
					// A size such as 4,102 contains a comma, so the quotes keep it in one field.
					if (this.includeSize == true)
						sb.Append(",\"" + size.ToString("#,###,##0") + "\"");
					if (this.includeRating == true)
						sb.Append(",\"" + new String('*', rating) + "\"");
					if (this.includePlaycount == true)
						sb.Append(",\"" + dr["playcount"].ToString() + "\"");
					
					if (sb.ToString() != previousLine)
						this.sw.WriteLine(sb.ToString().Substring(1));

					// previousLine is updated for every row, written or not, so each line is
					// compared with the row just before it.
					previousLine = sb.ToString();
				}
			}
			catch (Exception ex)
			{
				// An exception is reported here, and the lines already written stay in the file.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Reloads the page title, the background color and the twelve element colors and fonts
		/// from the "Export Listing" settings into the fields that convertFontToCSS and the HTML
		/// writers read.
		/// </summary>
		private void GetHTMLFontStyles()
		{
			// Header Stuff
			SettingsDB sldb = new SettingsDB();

			this.title = sldb.Get("Export Listing", "ListingTitle", "iPod Music Listing");
			// Colors are stored as ARGB integers in text, and the fallback is the field's current
			// ARGB, so a missing key leaves the color as it was. FromArgb returns an unnamed
			// color, which ColorTranslator.ToHtml later writes as #RRGGBB.
			this.backgroundColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing",
				"ListingBackground", this.backgroundColor.ToArgb().ToString())));
			this.titleColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingTitleColor", this.titleColor.ToArgb().ToString())));
			this.subtitleColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingSubtitleColor", this.subtitleColor.ToArgb().ToString())));
			this.genreColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingGenreColor", this.genreColor.ToArgb().ToString())));
			this.artistColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingArtistColor", this.artistColor.ToArgb().ToString())));
			this.albumColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingAlbumColor", this.albumColor.ToArgb().ToString())));
			this.songColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingSongColor", this.songColor.ToArgb().ToString())));
			this.yearColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingYearColor", this.yearColor.ToArgb().ToString())));
			this.bitrateColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingBitrateColor", this.bitrateColor.ToArgb().ToString())));
			this.trackColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingTrackColor", this.trackColor.ToArgb().ToString())));
			this.sizeColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingSizeColor", this.sizeColor.ToArgb().ToString())));
			this.ratingColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingRatingColor", this.ratingColor.ToArgb().ToString())));
            this.playcountColor = Color.FromArgb(Convert.ToInt32(sldb.Get("Export Listing", 
				"ListingPlaycountColor", this.playcountColor.ToArgb().ToString())));
	
			string fontStreamString;
			// Fonts are stored as Base64 text of a BinaryFormatter stream, and FontOnlyBinder
			// limits the types the formatter may resolve. An empty stored value keeps the current
			// font.
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new FontOnlyBinder();
			fontStreamString = sldb.Get("Export Listing", "ListingTitleFont", "");
			if (fontStreamString.Length > 0)
				this.titleFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingSubtitleFont", "");
			if (fontStreamString.Length > 0)
			this.subtitleFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingGenreFont", "");
			if (fontStreamString.Length > 0)
			this.genreFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingArtistFont", "");
			if (fontStreamString.Length > 0)
			this.artistFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingAlbumFont", "");
			if (fontStreamString.Length > 0)
			this.albumFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingSongFont", "");
			if (fontStreamString.Length > 0)
			this.songFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingYearFont", "");
			if (fontStreamString.Length > 0)
			this.yearFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingBitrateFont", "");
			if (fontStreamString.Length > 0)
			this.bitrateFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingTrackFont", "");
			if (fontStreamString.Length > 0)
			this.trackFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingSizeFont", "");
			if (fontStreamString.Length > 0)
			this.sizeFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingRatingFont", "");
			if (fontStreamString.Length > 0)
			this.ratingFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));

			fontStreamString = sldb.Get("Export Listing", "ListingPlaycountFont", "");
			if (fontStreamString.Length > 0)
			this.playcountFont = (Font)bf.Deserialize(new MemoryStream(Convert.FromBase64String(fontStreamString)));
		}

		/// <summary>
		/// Builds one CSS declaration string: weight, optional italic, size in points and family
		/// through the font shorthand, then the color, then text-decoration when underline or
		/// strikeout is set. An 8 pt bold Verdana in #000080 gives "font : bold 8pt Verdana; color
		/// : #000080; ".
		/// </summary>
		private string convertFontToCSS(Font f, Color c) 
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("font : ");
			if (f.Bold)
				sb.Append("bold ");
			else
				sb.Append("normal ");
			if (f.Italic)
				sb.Append("italic ");
			sb.Append(f.SizeInPoints + "pt ");
			sb.Append(f.FontFamily.Name + "; ");
			sb.Append("color : " + ColorTranslator.ToHtml(c) + "; ");

			// Both decorations can share one value, giving "underline line-through ".
			if (f.Underline || f.Strikeout)
			{
				sb.Append("text-decoration : ");
				if (f.Underline)
					sb.Append("underline ");
				if (f.Strikeout)
					sb.Append("line-through ");
				sb.Append("; ");
			}
			return sb.ToString();
		}    

		/// <summary>
		/// Escapes &amp;, &lt;, &gt; and the double quote for HTML text. &amp; is replaced first so
		/// the ampersands of entities added afterwards are not escaped again: "Rock &amp; Roll"
		/// gives "Rock &amp;amp; Roll". An empty value becomes &amp;nbsp; so the cell still has
		/// content.
		/// </summary>
		private string FormatForHTML(string TextToFormat)
		{
			string RetValue = TextToFormat;
			if (TextToFormat.Length > 0) 
			{
				RetValue = RetValue.Replace("&", "&amp;");
				RetValue = RetValue.Replace("<", "&lt;");
				RetValue = RetValue.Replace(">", "&gt;");
				RetValue = RetValue.Replace("\"", "&quot;");
			} else {
				RetValue = "&nbsp;";
			}
			return RetValue;
		}

		/// <summary>
		/// Stores each element's check state by its fixed list index, the trimmed destination and
		/// each format button's state. bool.ToString writes True or False, which Convert.ToBoolean
		/// in the constructor reads back.
		/// </summary>
		private void SaveSettings()
		{
			// Save Settings
			SettingsDB sldb = new SettingsDB();
			
			sldb.Set("Export Listing", "ListingIncludeGenre", this.clbElements.GetItemChecked(0).ToString());
			sldb.Set("Export Listing", "ListingIncludeArtist", this.clbElements.GetItemChecked(1).ToString());
			sldb.Set("Export Listing", "ListingIncludeAlbum", this.clbElements.GetItemChecked(2).ToString());
			sldb.Set("Export Listing", "ListingIncludeTrack", this.clbElements.GetItemChecked(3).ToString());
			sldb.Set("Export Listing", "ListingIncludeTitle", this.clbElements.GetItemChecked(4).ToString());
			sldb.Set("Export Listing", "ListingIncludeYear", this.clbElements.GetItemChecked(5).ToString());
			sldb.Set("Export Listing", "ListingIncludeBitrate", this.clbElements.GetItemChecked(6).ToString());
			sldb.Set("Export Listing", "ListingIncludeSize", this.clbElements.GetItemChecked(7).ToString());
			sldb.Set("Export Listing", "ListingIncludeRating", this.clbElements.GetItemChecked(8).ToString());
			sldb.Set("Export Listing", "ListingIncludePlaycount", this.clbElements.GetItemChecked(9).ToString());
			
			sldb.Set("Export Listing", "ListingDestinationPath", this.txtDestination.Text.Trim());
			
			// All four format states are stored, so the constructor can restore whichever button
			// was checked.
			sldb.Set("Export Listing", "ListingFormatDynamic", this.radFormatHTMLTree.Checked.ToString());
			sldb.Set("Export Listing", "ListingFormatCSV", this.radFormatCSV.Checked.ToString());
			sldb.Set("Export Listing", "ListingFormatStatic", this.radFormatHTMLStatic.Checked.ToString());
			sldb.Set("Export Listing", "ListingFormatText", this.radFormatText.Checked.ToString());
		}

		/// <summary>
		/// Resolves only the Font, FontStyle and GraphicsUnit type names, without looking at the
		/// assembly name, and throws SerializationException for any other type. Deserializing a
		/// stored font that names anything else therefore fails, and the exception reaches the
		/// calling HTML writer's catch block.
		/// </summary>
		private sealed class FontOnlyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(Font).FullName)
					return typeof(Font);
				if (typeName == typeof(FontStyle).FullName)
					return typeof(FontStyle);
				if (typeName == typeof(GraphicsUnit).FullName)
					return typeof(GraphicsUnit);
				throw new SerializationException("Unexpected type in stored font: " + typeName);
			}
		}
	}
}
