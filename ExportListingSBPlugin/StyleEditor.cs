/*
 * Edits the listing title and the per-item colours and fonts for an HTML song listing, and keeps
 * them in a settings store between sessions. The constructor loads each item's colour (an ARGB
 * integer string) and font (a Base64 string holding a binary-serialized Font) into two arrays
 * indexed by the item constants, falling back to built-in defaults. The combo box maps each
 * display name to one of those indexes. Picking an item shows its font and colour on a sample
 * label, and the style button edits that array slot through a font or colour dialog. SaveSettings
 * writes the arrays back; OK saves and then closes, while Preview saves and then renders the
 * sample rows to an HTML file that it opens through the shell.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace ExportListingSBPlugin
{
	public class StyleEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Every value this form reads or writes goes through this one object, under the "Export
		/// Listing" section with one key per item.
		/// </summary>
		SettingsDB settingsLib = new SettingsDB();
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtListTitle;
        private System.Windows.Forms.GroupBox grpStyles;
        private System.Windows.Forms.ComboBox cboItems;
        private System.Windows.Forms.Button btnStyle;
        private System.Windows.Forms.Label lblSample;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnPreview;
        private System.Windows.Forms.FontDialog fntDialog;
        private System.Windows.Forms.ColorDialog colDialog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Both arrays are indexed by the item constants below. Slot BACKGROUND in the font array
        /// is never filled, so it stays null.
        /// </summary>
        private Font[] itemFont = new Font[ITEMCOUNT];
        private Color[] itemColor = new Color[ITEMCOUNT];
        private const int BACKGROUND = 0;
        private const int TITLE = 1;
        private const int SUBTITLE = 2;
        private const int GENRE = 3;
        private const int ARTIST = 4;
        private const int ALBUM = 5;
        private const int SONG = 6;
        private const int YEAR = 7;
        private const int BITRATE = 8;
        private const int TRACK = 9;
        private const int SIZE = 10;
        private const int RATING = 11;
        private const int PLAYCOUNT = 12;
        /// <summary>
        /// The arrays are sized from this count, so it must stay one more than the highest item
        /// index (PLAYCOUNT = 12 gives 13 slots).
        /// </summary>
        private const int ITEMCOUNT = 13;

        /// <summary>
        /// Holds the caller's rows, not a copy. Preview writes placeholder text into these rows, so
        /// the caller's data changes too.
        /// </summary>
        System.Data.DataRow[] sampleSongs;

        /// <summary>
        /// Used when reading saved fonts: the stream may only name Font, FontStyle or GraphicsUnit.
        /// Matching is by full type name alone, and the assembly name is ignored.
        /// </summary>
        private sealed class FontBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if(typeName == typeof(Font).FullName)
                    return typeof(Font);
                if(typeName == typeof(FontStyle).FullName)
                    return typeof(FontStyle);
                if(typeName == typeof(GraphicsUnit).FullName)
                    return typeof(GraphicsUnit);
                // Any other type name in a stored font stops deserialization with this exception.
                // The constructor does not catch it.
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in font setting: " + typeName);
            }
        }

		/// <summary>
		/// The order of steps matters here. The combo box is bound first, then colours and fonts
		/// are loaded, and only then is the first item selected, so the selection handler finds
		/// filled arrays.
		/// </summary>
		public StyleEditor(System.Data.DataRow[] SampleSongs)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Each row pairs a display name with an array index, for example "Artist" with 4. The
			// combo box's SelectedValue can then index the style arrays directly.
			System.Data.DataTable dtItems = new System.Data.DataTable("items");
			dtItems.Columns.Add("itemname",typeof(System.String));
			dtItems.Columns.Add("itemnum",typeof(System.Int32));

			dtItems.Rows.Add(new object[] {"Background",BACKGROUND});
			dtItems.Rows.Add(new object[] {"Title",TITLE});
			dtItems.Rows.Add(new object[] {"Subtitle",SUBTITLE});
			dtItems.Rows.Add(new object[] {"Genre",GENRE});
			dtItems.Rows.Add(new object[] {"Artist",ARTIST});
			dtItems.Rows.Add(new object[] {"Album",ALBUM});
			dtItems.Rows.Add(new object[] {"Song",SONG});
			dtItems.Rows.Add(new object[] {"Year",YEAR});
			dtItems.Rows.Add(new object[] {"Bitrate",BITRATE});
			dtItems.Rows.Add(new object[] {"Track #",TRACK});
			dtItems.Rows.Add(new object[] {"Size",SIZE});
			dtItems.Rows.Add(new object[] {"Rating",RATING});
			dtItems.Rows.Add(new object[] {"Play Count",PLAYCOUNT});

			// DataSource is set before ValueMember. While binding, SelectedValue can briefly be
			// the whole row view, which is why the selection handler checks for that text.
			cboItems.DataSource = dtItems;
			cboItems.DisplayMember = "itemname";
			cboItems.ValueMember = "itemnum";

            sampleSongs = SampleSongs;

			// A colour comes back as a signed decimal ARGB value; white is stored as "-1" and
			// black as "-16777216". If a stored value is not numeric, Convert.ToInt32 throws out
			// of the constructor.
			txtListTitle.Text = settingsLib.Get("Export Listing","ListingTitle","iPod Music Listing");

            //item 0 background
            itemColor[BACKGROUND] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingBackground",
                Color.White.ToArgb().ToString())));
            //item 1 title
            itemColor[TITLE] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingTitleColor",
                Color.Black.ToArgb().ToString())));
            //item 2 subtitle
            itemColor[SUBTITLE] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingSubtitleColor",
                Color.Black.ToArgb().ToString())));
            //item 3 genre
            itemColor[GENRE] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingGenreColor",
                Color.Navy.ToArgb().ToString())));
            //item 4 artist
            itemColor[ARTIST] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingArtistColor",
                Color.Maroon.ToArgb().ToString())));
            //item 5 album
            itemColor[ALBUM] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingAlbumColor",
                Color.Green.ToArgb().ToString())));
            //item 6 song
            itemColor[SONG] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingSongColor",
                Color.Black.ToArgb().ToString())));
            //item 7 year
            itemColor[YEAR] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingYearColor",
                Color.Maroon.ToArgb().ToString())));
            //item 8 bitrate
            itemColor[BITRATE] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingBitrateColor",
                Color.Maroon.ToArgb().ToString())));
            //item 9 track
            itemColor[TRACK] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingTrackColor",
                Color.Maroon.ToArgb().ToString())));
            //item SIZE size
            itemColor[SIZE] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingSizeColor",
                Color.Maroon.ToArgb().ToString())));
            //item RATING rating
            itemColor[RATING] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingRatingColor",
                Color.Maroon.ToArgb().ToString())));
            //item PLAYCOUNT playcount
            itemColor[PLAYCOUNT] = Color.FromArgb(
                Convert.ToInt32(settingsLib.Get("Export Listing","ListingPlaycountColor",
                Color.Maroon.ToArgb().ToString())));

            // The binder is attached before any Deserialize call, so it governs every font read
            // below.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfmt =
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(); 			
			bfmt.Binder = new FontBinder();
			string fnt;
			// An empty setting means no font has been saved yet. Verdana is then used: 12 pt for
			// the title, 6 pt for the subtitle and 8 pt for all other items.
			fnt = settingsLib.Get("Export Listing","ListingTitleFont","");
			if(fnt.Length > 0)
				itemFont[TITLE] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[TITLE] = new Font("Verdana", 12, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingSubtitleFont","");
			if(fnt.Length > 0)
				itemFont[SUBTITLE] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[SUBTITLE] = new Font("Verdana", 6, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingGenreFont","");
			if(fnt.Length > 0)
				itemFont[GENRE] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[GENRE] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingArtistFont","");
			if(fnt.Length > 0)
				itemFont[ARTIST] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[ARTIST] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingAlbumFont","");
			if(fnt.Length > 0)
				itemFont[ALBUM] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[ALBUM] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingSongFont","");
			if(fnt.Length > 0)
				itemFont[SONG] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[SONG] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingYearFont","");
			if(fnt.Length > 0)
				itemFont[YEAR] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[YEAR] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingBitrateFont","");
			if(fnt.Length > 0)
				itemFont[BITRATE] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[BITRATE] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingTrackFont","");
			if(fnt.Length > 0)
				itemFont[TRACK] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[TRACK] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingSizeFont","");
			if(fnt.Length > 0)
				itemFont[SIZE] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[SIZE] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingRatingFont","");
			if(fnt.Length > 0)
				itemFont[RATING] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[RATING] = new Font("Verdana", 8, FontStyle.Regular);
			fnt = settingsLib.Get("Export Listing","ListingPlaycountFont","");
			if(fnt.Length > 0)
				itemFont[PLAYCOUNT] = (Font)bfmt.Deserialize(new System.IO.MemoryStream(Convert.FromBase64String(fnt)));
			else itemFont[PLAYCOUNT] = new Font("Verdana", 8, FontStyle.Regular);

			// The selection handler sets only Font and ForeColor, so the background colour has to
			// be put on the sample label here. The style button changes it later.
			lblSample.BackColor = itemColor[BACKGROUND];

			// This starts the form on the Background row. For that row the handler reads the null
			// font slot.
			cboItems.SelectedIndex = 0;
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
			this.label2 = new System.Windows.Forms.Label();
			this.txtListTitle = new System.Windows.Forms.TextBox();
			this.grpStyles = new System.Windows.Forms.GroupBox();
			this.lblSample = new System.Windows.Forms.Label();
			this.btnStyle = new System.Windows.Forms.Button();
			this.cboItems = new System.Windows.Forms.ComboBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnPreview = new System.Windows.Forms.Button();
			this.fntDialog = new System.Windows.Forms.FontDialog();
			this.colDialog = new System.Windows.Forms.ColorDialog();
			this.grpStyles.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.TabIndex = 0;
			this.label2.Text = "List Title";
			// 
			// txtListTitle
			// 
			this.txtListTitle.BackColor = System.Drawing.Color.White;
			this.txtListTitle.ForeColor = System.Drawing.Color.Black;
			this.txtListTitle.Location = new System.Drawing.Point(16, 32);
			this.txtListTitle.Name = "txtListTitle";
			this.txtListTitle.Size = new System.Drawing.Size(304, 20);
			this.txtListTitle.TabIndex = 1;
			this.txtListTitle.Text = "";
			// 
			// grpStyles
			// 
			this.grpStyles.Controls.Add(this.lblSample);
			this.grpStyles.Controls.Add(this.btnStyle);
			this.grpStyles.Controls.Add(this.cboItems);
			this.grpStyles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpStyles.Location = new System.Drawing.Point(16, 72);
			this.grpStyles.Name = "grpStyles";
			this.grpStyles.Size = new System.Drawing.Size(384, 184);
			this.grpStyles.TabIndex = 2;
			this.grpStyles.TabStop = false;
			this.grpStyles.Text = "Item Styles";
			// 
			// lblSample
			// 
			this.lblSample.BackColor = System.Drawing.Color.White;
			this.lblSample.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSample.ForeColor = System.Drawing.Color.Black;
			this.lblSample.Location = new System.Drawing.Point(16, 72);
			this.lblSample.Name = "lblSample";
			this.lblSample.Size = new System.Drawing.Size(352, 88);
			this.lblSample.TabIndex = 2;
			this.lblSample.Text = "Sample Text";
			this.lblSample.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnStyle
			// 
			this.btnStyle.Location = new System.Drawing.Point(264, 32);
			this.btnStyle.Name = "btnStyle";
			this.btnStyle.Size = new System.Drawing.Size(104, 20);
			this.btnStyle.TabIndex = 1;
			this.btnStyle.Text = "Change Style...";
			this.btnStyle.Click += new System.EventHandler(this.btnStyle_Click);
			// 
			// cboItems
			// 
			this.cboItems.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboItems.Location = new System.Drawing.Point(16, 32);
			this.cboItems.Name = "cboItems";
			this.cboItems.Size = new System.Drawing.Size(232, 21);
			this.cboItems.TabIndex = 0;
			this.cboItems.SelectedIndexChanged += new System.EventHandler(this.cboItems_SelectedIndexChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 272);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(232, 272);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnPreview
			// 
			this.btnPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPreview.Location = new System.Drawing.Point(16, 272);
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Size = new System.Drawing.Size(80, 23);
			this.btnPreview.TabIndex = 3;
			this.btnPreview.Text = "Preview...";
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// fntDialog
			// 
			this.fntDialog.ShowColor = true;
			// 
			// colDialog
			// 
			this.colDialog.AnyColor = true;
			this.colDialog.FullOpen = true;
			// 
			// StyleEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(418, 312);
			this.Controls.Add(this.btnPreview);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.grpStyles);
			this.Controls.Add(this.txtListTitle);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StyleEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "HTML Export Style Editor";
			this.grpStyles.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        private void cboItems_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A selection of -1 (nothing chosen) and the row-view value seen during binding are
            // both skipped, because neither converts to an item index.
            if(cboItems.SelectedIndex > -1 
         && cboItems.SelectedValue.ToString() != "System.Data.DataRowView") {
                int iSelectedValue = Convert.ToInt32(cboItems.SelectedValue);
                lblSample.Font = itemFont[iSelectedValue];
                lblSample.ForeColor = itemColor[iSelectedValue];
            }
        }

        private void btnStyle_Click(object sender, System.EventArgs e)
        {
            // The selected value is the item index from the bound table, for example 6 for "Song".
            int iSelectedValue = Convert.ToInt32(cboItems.SelectedValue);

            // The background has only a colour, so the colour dialog is used. All other items get
            // the font dialog, which also shows a colour picker because ShowColor is set, so font
            // and colour are edited together.
            if(iSelectedValue == BACKGROUND) {
                // The dialog is loaded with the current sample values so that it opens on what is
                // shown now.
                colDialog.Color = lblSample.BackColor;
                colDialog.ShowDialog();
                lblSample.BackColor = colDialog.Color;
                // The value is written both to the sample label and to the array. Only the array
                // is persisted by SaveSettings.
                itemColor[BACKGROUND] = colDialog.Color;
            } else {
                //all other options
                fntDialog.Font = lblSample.Font;
                fntDialog.Color = lblSample.ForeColor;
                fntDialog.ShowDialog();
                lblSample.Font = fntDialog.Font;
                lblSample.ForeColor = fntDialog.Color;
                itemFont[iSelectedValue] = fntDialog.Font;
                itemColor[iSelectedValue] = fntDialog.Color;
            }
        }

		/// <summary>
		/// Preview first saves the current styles. If saving fails, nothing is exported.
		/// </summary>
		private void btnPreview_Click(object sender, System.EventArgs e)
		{
			try {
				if(SaveSettings()) {
					ExportListing elp = new ExportListing();
					// Every column flag is switched on so that the preview shows a style for each
					// item.
					elp.includeAlbum = true;
					elp.includeArtist = true;
					elp.includeBitrate = true;
					elp.includeGenre = true;
					elp.includeSize = true;
					elp.includeTitle = true;
					elp.includeTrack = true;
					elp.includeYear = true;
                    elp.includeRating = true;
                    elp.includePlaycount = true;

					// This is a relative name, so the file is created in, and overwritten in, the
					// process's current working directory.
					string tmpFileName = "ExportPreview.html";

					System.IO.StreamWriter sw;
					sw = System.IO.File.CreateText(tmpFileName);

                    // Blank or whitespace-only genre, artist and album values are replaced with
                    // bracketed placeholders. This changes the shared sample rows themselves.
                    foreach(System.Data.DataRow dr in sampleSongs) {
						if(dr["genre"].ToString().Trim().Length == 0)
							dr["genre"] = "[No Genre]";
						if(dr["artist"].ToString().Trim().Length == 0)
							dr["artist"] = "[No Artist]";
						if(dr["album"].ToString().Trim().Length == 0)
							dr["album"] = "[No Album]";
					}

					// The exporter is disposed and the writer closed before the file is opened, so
					// the whole HTML is flushed to disk first.
					elp.ExportStaticHTML(sw,sampleSongs);
					elp.Dispose();
					sw.Close();

					System.Diagnostics.Process pr = new System.Diagnostics.Process();
					pr.StartInfo = new System.Diagnostics.ProcessStartInfo();
					// With shell execute on, the HTML file opens in whatever program is associated
					// with its extension.
					pr.StartInfo.UseShellExecute = true;
					pr.StartInfo.FileName = tmpFileName;
					pr.Start();
				}
			} catch(Exception ex) {
				// Any failure in saving, writing or launching ends up here and is shown in a
				// message box. The form stays open.
				MessageBox.Show(ex.Message,"Error during preview");
			}
		}

		/// <summary>
		/// Closes without saving. Changes kept only in the arrays are lost, but anything already
		/// saved by Preview stays saved.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The form closes only when saving succeeds. After an error message, the user stays in
			// the editor.
			if(SaveSettings())
				this.Close();
		}

		/// <summary>
		/// Returns true once every value has been written. On the first exception it shows the
		/// message and returns false, and writing stops at that point.
		/// </summary>
		private bool SaveSettings()
		{
			try {
				// The title is trimmed before it is stored, so leading and trailing spaces are not
				// saved.
				settingsLib.Set("Export Listing","ListingTitle",txtListTitle.Text.Trim());
                // No binder is needed for writing; the FontBinder only restricts what the
                // constructor reads back.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfmt =
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(); 			
				System.IO.MemoryStream ms;
				// Each font gets a fresh stream. This way every Base64 string holds exactly one
				// serialized Font, the same shape the constructor decodes.
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[TITLE]);
				settingsLib.Set("Export Listing","ListingTitleFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[SUBTITLE]);
				settingsLib.Set("Export Listing","ListingSubtitleFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[GENRE]);
				settingsLib.Set("Export Listing","ListingGenreFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[ARTIST]);
				settingsLib.Set("Export Listing","ListingArtistFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[ALBUM]);
				settingsLib.Set("Export Listing","ListingAlbumFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[SONG]);
				settingsLib.Set("Export Listing","ListingSongFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[YEAR]);
				settingsLib.Set("Export Listing","ListingYearFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[BITRATE]);
				settingsLib.Set("Export Listing","ListingBitrateFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[TRACK]);
				settingsLib.Set("Export Listing","ListingTrackFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[SIZE]);
				settingsLib.Set("Export Listing","ListingSizeFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[RATING]);
				settingsLib.Set("Export Listing","ListingRatingFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				ms = new System.IO.MemoryStream();
				bfmt.Serialize(ms,itemFont[PLAYCOUNT]);
				settingsLib.Set("Export Listing","ListingPlaycountFont",Convert.ToBase64String(ms.ToArray()));
				ms.Close();
				// Colours are stored as signed ARGB integers in decimal text, the same form the
				// constructor parses with Convert.ToInt32 and Color.FromArgb.
				settingsLib.Set("Export Listing","ListingBackground",itemColor[BACKGROUND].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingTitleColor",itemColor[TITLE].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingSubtitleColor",itemColor[SUBTITLE].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingGenreColor",itemColor[GENRE].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingArtistColor",itemColor[ARTIST].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingAlbumColor",itemColor[ALBUM].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingSongColor",itemColor[SONG].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingYearColor",itemColor[YEAR].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingBitrateColor",itemColor[BITRATE].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingTrackColor",itemColor[TRACK].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingSizeColor",itemColor[SIZE].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingRatingColor",itemColor[RATING].ToArgb().ToString());
				settingsLib.Set("Export Listing","ListingPlaycountColor",itemColor[PLAYCOUNT].ToArgb().ToString());
                return true;
			} catch(Exception ex) {
				MessageBox.Show(ex.Message,"Error Saving Settings",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
		}
	}
}
