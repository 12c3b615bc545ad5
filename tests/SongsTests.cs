using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using Galsato.Mark.Ellatec.Plugins.ExportMusicSBPlugin;

namespace Galsato.Mark.Ellatec.Tests
{
	/// <summary>
	/// The Song Browser and its two song plugins, run from the main window on a stand-in iPod that holds
	/// the sample songs (stubs/StandIniPod/SampleSongs.csv: 8 songs, playlists "Road Trip" and "Quiet").
	/// </summary>
	public class SongsTests
	{
		#region Helpers

		private static string NewFolder(string Name)
		{
			// The random suffix gives every call its own empty folder, so files from earlier runs
			// never show up in the listings checked below.
			string folder = Path.Combine(Path.GetTempPath(), Name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Opens the main window on a new stand-in iPod with the sample songs and shows the Song Browser.
		/// </summary>
		private static MainForm OpenSongBrowser(out Control SongBrowser)
		{
			string root = TestHost.NewiPod();
			string bin = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
			// The sample list is read from the stubs folder beside the test binaries' folder, and
			// its songs are added to the new iPod before the window opens on it.
			StandIniPod.StandIniPod.AddSongs(root, "Test iPod", StandIniPod.StandIniPod.ReadSongList(Path.Combine(bin, "..", "stubs", "StandIniPod", "SampleSongs.csv")));
			MainForm form = TestHost.OpenMainForm(root);
			SongBrowser = TestHost.GetPlugin(form, "SongBrowser");
			SongBrowser.Visible = true;
			// Lets the browser handle its pending messages before tests look for its controls.
			Application.DoEvents();
			return form;
		}

		private static DataView Songs(Control SongBrowser)
		{
			// The grid is bound to a DataView, so the browser's filters show up as its RowFilter
			// and its rows.
			return (DataView)TestHost.Find<DataGrid>(SongBrowser, "grdSongs").DataSource;
		}

		private static string Titles(DataView Songs)
		{
			ArrayList titles = new ArrayList();
			// Titles come in the view's own order, so the expected strings also check the sort.
			foreach(DataRowView drv in Songs) titles.Add(drv["title"].ToString());
			return String.Join(", ", (string[])titles.ToArray(typeof(string)));
		}

		private static void Pick(ListBox List, params string[] Items)
		{
			// Clearing first makes each call replace the earlier selection rather than add to it.
			List.ClearSelected();
			for(int i = 0; i < List.Items.Count; i++)
				if(Array.IndexOf(Items, List.GetItemText(List.Items[i])) > -1) List.SetSelected(i, true);
			// Lets the selection handlers run, so the dependent lists and the grid are refiltered
			// before the caller reads them.
			Application.DoEvents();
		}

		private static ArrayList ListItems(ListBox List)
		{
			ArrayList items = new ArrayList();
			foreach(object o in List.Items) items.Add(List.GetItemText(o));
			return items;
		}

		/// <summary>
		/// Ticks every song shown and runs the Actions menu item with this caption. Its dialog is modal:
		/// while it runs, Steps are done one a timer tick, each on the topmost window whose type has the
		/// step's name; message boxes are answered with Answer. Returns the message boxes' captions.
		/// </summary>
		private static ArrayList RunAction(Control SongBrowser, string Caption, DialogResult Answer, params object[] Steps)
		{
			// Only ticked rows go to an action, so every shown row is ticked first.
			TestHost.Find<Button>(SongBrowser, "btnSelectAll").PerformClick();
			// The Actions menu is a private field and is read by reflection.
			ContextMenu menu = (ContextMenu)SongBrowser.GetType().GetField("ctxActions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SongBrowser);
			MenuItem item = null;
			foreach(MenuItem mi in menu.MenuItems) if(mi.Text == Caption) item = mi;
			return RunModal(new MethodInvoker(item.PerformClick), Answer, Steps);
		}

		/// <summary>
		/// Steps alternate: the name of a window type, then a ModalStep to do on that window.
		/// </summary>
		private delegate void ModalStep(Form Window);

		/// <summary>
		/// The texts of the message boxes answered by the last RunModal.
		/// </summary>
		private static ArrayList messages = new ArrayList();

		private static ArrayList RunModal(MethodInvoker Start, DialogResult Answer, params object[] Steps)
		{
			// A fresh list for each call, so the captions returned belong to this call only.
			ArrayList captions = new ArrayList();
			messages.Clear();
			int next = 0;
			bool started = true;
			// Past this deadline each tick closes the topmost window other than the main window,
			// so a dialog no step handles cannot hold the test forever.
			DateTime end = DateTime.Now.AddSeconds(90);
			Timer timer = new Timer();
			timer.Interval = 100;
			// A Windows Forms timer ticks on the UI thread, and it keeps ticking inside the modal
			// loop that Start blocks in.
			timer.Tick += delegate
			{
				Form top = null;
				foreach(Form f in Application.OpenForms)
				{
					if(!f.Visible) continue;
					// A visible message box is answered before any step runs, so a step only ever
					// sees its own window on top.
					if(f.GetType().Name == "MessageBoxForm")
					{
						captions.Add(f.Text);
						messages.Add(f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
						// Setting DialogResult closes the modal box with that answer.
						f.DialogResult = Answer;
						return;
					}
					// The last visible form in OpenForms is taken as the topmost.
					top = f;
				}
				if(DateTime.Now > end && !(top is MainForm)) top.Close();
				// A step waits until the previous one has begun. Its window must be on top and its
				// type must have the name given.
				if(!started || next >= Steps.Length || top == null || top.GetType().Name != (string)Steps[next]) return;
				ModalStep step = (ModalStep)Steps[next + 1];
				// Steps alternate between a window type name and a delegate, so each one done
				// moves on by two.
				next += 2;
				started = false;
				Form window = top;
				// The step runs posted rather than inside the tick. Started is set before the step
				// so the timer can drive any dialog the step opens modally.
				top.BeginInvoke(new MethodInvoker(delegate { started = true; step(window); }));
			};
			timer.Start();
			try
			{
				Start();
			}
			finally
			{
				timer.Stop();
			}
			// Fails unless every step was done.
			Assert.Equal(Steps.Length, next);
			return captions;
		}

		#endregion

		#region Jobs

		[Fact]
		public void SongBrowserListsFiltersSelectsAndPlaysTheiPodsSongs()
		{
			Control sb;
			using(MainForm form = OpenSongBrowser(out sb))
			{
				ComboBox playlists = TestHost.Find<ComboBox>(sb, "cboPlaylist");
				ListBox genres = TestHost.Find<ListBox>(sb, "lstGenre");
				ListBox artists = TestHost.Find<ListBox>(sb, "lstArtist");
				// Item 0 is the whole iPod, then the two sample playlists.
				Assert.Equal("Test iPod (All)", playlists.GetItemText(playlists.Items[0]));
				Assert.Equal(3, playlists.Items.Count);
				// The count in "All" is the number of entries after it, [No Genre] included.
				Assert.Equal(new string[] { "All (4 Genres)", "[No Genre]", "Folk", "Jazz", "Rock" }, ListItems(genres).ToArray());
				Assert.Equal("Blue Hour, Fieldwork, Harbour Lights, Morning Light, Paper Boats, Salt Road, Slow Rain, Untitled Demo", Titles(Songs(sb)));

				Pick(genres, "Rock");
				Assert.Equal(new string[] { "All (1 Artists)", "The Harbours" }, ListItems(artists).ToArray());
				Pick(artists, "The Harbours");
				Assert.Equal("Harbour Lights, Morning Light, Paper Boats, Salt Road", Titles(Songs(sb)));
				// Narrowing to one album drops Paper Boats, the artist's song on another album.
				Pick(TestHost.Find<ListBox>(sb, "lstAlbum"), "Tidewater");
				Assert.Equal("Harbour Lights, Morning Light, Salt Road", Titles(Songs(sb)));

				Pick(genres, "All (4 Genres)");
				// Only Harbour Lights is an M4P among all eight songs.
				TestHost.Find<CheckBox>(sb, "chkM4P").Checked = true;
				Assert.Equal("Harbour Lights", Titles(Songs(sb)));
				TestHost.Find<CheckBox>(sb, "chkM4P").Checked = false;
				// Index 2 is the second playlist. Index 0 is the whole iPod.
				playlists.SelectedIndex = 2;
				Application.DoEvents();
				Assert.Equal("Blue Hour, Harbour Lights, Salt Road, Slow Rain", Titles(Songs(sb)));

				// Select all, none, and the highlighted rows.
				DataGrid grid = TestHost.Find<DataGrid>(sb, "grdSongs");
				TestHost.Find<Button>(sb, "btnSelectAll").PerformClick();
				foreach(DataRowView drv in Songs(sb)) Assert.True((bool)drv["selected"]);
				TestHost.Find<Button>(sb, "btnUnselectAll").PerformClick();
				// Highlighting rows 1 and 3 ticks nothing by itself. Only btnSelectHighlighted
				// turns the highlight into ticks.
				grid.Select(1);
				grid.Select(3);
				TestHost.Find<Button>(sb, "btnSelectHighlighted").PerformClick();
				ArrayList ticked = new ArrayList();
				foreach(DataRowView drv in Songs(sb)) if((bool)drv["selected"]) ticked.Add(drv["title"]);
				Assert.Equal(new object[] { "Harbour Lights", "Slow Rain" }, ticked.ToArray());

				// Double-click plays the current song: its iPod file goes to the desktop's opener.
				// Double-click plays the current song: its file on the iPod is handed to the desktop. Mono
				// opens no document this way, but says "Access denied" only for a file that is there.
				grid.CurrentRowIndex = 3;
				// Calls the private double-click handler directly. The one message box is answered
				// OK.
				ArrayList boxes = RunModal(delegate { sb.GetType().GetMethod("grdSongs_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sb, new object[] { grid, EventArgs.Empty }); }, DialogResult.OK);
				Assert.Equal(new object[] { "Problem Attempting to Play Song" }, boxes.ToArray());
				Assert.Equal("Access denied", messages[0]);
			}
		}

		[Fact]
		public void SongBrowserOpensWithTheSavedM4POnlyChoiceBeforeAnyiPodIsFound()
		{
			// Saved before the window opens. The finally block puts back "False" so later tests
			// start without the M4P filter.
			new SettingsDB().Set("Song Browser", "TransferM4POnly", "True");
			try
			{
				// A folder that does not exist, so no iPod is found.
				using(MainForm form = TestHost.OpenMainForm(Path.Combine(Path.GetTempPath(), "no-ipod-" + Guid.NewGuid().ToString("N"))))
				{
					Control sb = TestHost.GetPlugin(form, "SongBrowser");
					sb.Visible = true;
					Application.DoEvents();
					Assert.True(TestHost.Find<CheckBox>(sb, "chkM4P").Checked);
					// Both song plugins are in the menu even with no iPod.
					Assert.Equal(2, ((ContextMenu)sb.GetType().GetField("ctxActions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sb)).MenuItems.Count);
				}
			}
			finally
			{
				new SettingsDB().Set("Song Browser", "TransferM4POnly", "False");
			}
		}

		[Fact]
		public void ActionsMenuHoldsTheSongPluginsOfThePluginTableAndNotTheToolbar()
		{
			Control sb;
			using(MainForm form = OpenSongBrowser(out sb))
			{
				Hashtable songPlugins = new Hashtable();
				foreach(DataRow dr in new Plugin().GetPluginTable().Rows)
					if((Plugin.PluginType)dr["plugintype"] == Plugin.PluginType.iPodSongs) songPlugins[dr["classname"]] = dr["caption"];
				Assert.Equal("Export Music Listing", songPlugins["ExportListingSBPlugin.ExportListing"]);
				Assert.Equal("Copy Music from iPod", songPlugins["Galsato.Mark.Ellatec.Plugins.ExportMusicSBPlugin.ExportMusic"]);
				Assert.Equal(2, songPlugins.Count);
				// Song plugins appear only in the Actions menu, never among the toolbar's loaded
				// plugins.
				foreach(GenericPlugin plugin in form.plugins) Assert.False(plugin is iPodSongsPlugin);

				ContextMenu menu = (ContextMenu)sb.GetType().GetField("ctxActions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sb);
				Assert.Equal(2, menu.MenuItems.Count);
				Assert.Equal("Export Music Listing", menu.MenuItems[0].Text);
				Assert.Equal("Copy Music from iPod", menu.MenuItems[1].Text);
			}
		}

		[Fact]
		public void ExportListingWritesTheChosenFormatsAndColumns()
		{
			Control sb;
			using(MainForm form = OpenSongBrowser(out sb))
			{
				string folder = NewFolder("listing");
				// Jazz and [No Genre] together give three songs.
				Pick(TestHost.Find<ListBox>(sb, "lstGenre"), "Jazz", "[No Genre]");
				// The export dialog stays open after each OK: every export shows a "Completed"
				// box, then the next step runs on the same dialog until Cancel.
				ArrayList captions = RunAction(sb, "Export Music Listing", DialogResult.OK,
					"ActionPlugin", (ModalStep)delegate(Form w)
					{
						CheckedListBox items = TestHost.Find<CheckedListBox>(w, "clbElements");
						// Columns are checked by caption. The CSV header uses its own names, so
						// "Rating" becomes "My Rating" and "Playcount" becomes "Play Count".
						for(int i = 0; i < items.Items.Count; i++) items.SetItemChecked(i, Array.IndexOf(new string[] { "Genre", "Artist", "Title", "Rating", "Playcount" }, items.Items[i]) > -1);
						TestHost.Find<RadioButton>(w, "radFormatCSV").Checked = true;
						TestHost.Find<TextBox>(w, "txtDestination").Text = Path.Combine(folder, "list.csv");
						TestHost.Find<Button>(w, "btnOK").PerformClick();
					},
					"ActionPlugin", (ModalStep)delegate(Form w)
					{
						TestHost.Find<RadioButton>(w, "radFormatText").Checked = true;
						TestHost.Find<TextBox>(w, "txtDestination").Text = Path.Combine(folder, "list.txt");
						TestHost.Find<Button>(w, "btnOK").PerformClick();
					},
					"ActionPlugin", (ModalStep)delegate(Form w)
					{
						TestHost.Find<RadioButton>(w, "radFormatHTMLStatic").Checked = true;
						TestHost.Find<TextBox>(w, "txtDestination").Text = Path.Combine(folder, "list.html");
						TestHost.Find<Button>(w, "btnOK").PerformClick();
					},
					"ActionPlugin", (ModalStep)delegate(Form w)
					{
						TestHost.Find<RadioButton>(w, "radFormatHTMLTree").Checked = true;
						TestHost.Find<TextBox>(w, "txtDestination").Text = Path.Combine(folder, "tree.html");
						TestHost.Find<Button>(w, "btnOK").PerformClick();
					},
					"ActionPlugin", (ModalStep)delegate(Form w) { TestHost.Find<Button>(w, "btnCancel").PerformClick(); });
				Assert.Equal(new object[] { "Completed", "Completed", "Completed", "Completed" }, captions.ToArray());

				// Blue Hour's rating is 40 in the iTunes library written below and "**" here: 20
				// per star, and 0 is left empty. [No Genre] sorts before Jazz.
				Assert.Equal(new string[] {
					"\"Genre\",\"Artist\",\"Title\",\"My Rating\",\"Play Count\"",
					"\"[No Genre]\",\"Amos Grey\",\"Untitled Demo\",\"\",\"1\"",
					"\"Jazz\",\"Nina O'Brien\",\"Blue Hour\",\"**\",\"2\"",
					"\"Jazz\",\"Nina O'Brien\",\"Slow Rain\",\"*\",\"0\"" }, File.ReadAllLines(Path.Combine(folder, "list.csv")));
				string text = File.ReadAllText(Path.Combine(folder, "list.txt"));
				Assert.Contains("Song Count: 3", text);
				Assert.Contains("Genre: Jazz", text);
				Assert.Contains("Blue Hour", text);
				string html = File.ReadAllText(Path.Combine(folder, "list.html"));
				Assert.Contains("<td class=genre colspan=8>Jazz<br><hr></td>", html);
				Assert.Contains("Slow Rain", html);
				// Salt Road is Rock, so the genre filter leaves it out.
				Assert.DoesNotContain("Salt Road", html);
				string tree = File.ReadAllText(Path.Combine(folder, "tree.html"));
				Assert.Contains("fnGetTags", tree);
				Assert.Contains("lvl=2", tree);
				Assert.Contains("Nina O'Brien", tree);

				SettingsDB settings = new SettingsDB();
				// The settings keep the last run's choices: the tree destination, Album unchecked,
				// and the dynamic format.
				Assert.Equal(Path.Combine(folder, "tree.html"), settings.Get("Export Listing", "ListingDestinationPath", ""));
				Assert.Equal("False", settings.Get("Export Listing", "ListingIncludeAlbum", ""));
				Assert.Equal("True", settings.Get("Export Listing", "ListingFormatDynamic", ""));
			}
		}

		[Fact]
		public void StyleEditorKeepsTitleAndColoursAndPreviewWritesThePage()
		{
			Control sb;
			using(MainForm form = OpenSongBrowser(out sb))
			{
				string folder = NewFolder("style");
				string cwd = Environment.CurrentDirectory;
				// Preview writes into the working folder. The finally block restores it so other
				// tests keep their paths.
				Environment.CurrentDirectory = folder;
				try
				{
					// Preview writes ExportPreview.html in the working folder and hands it to the desktop
					// (which Mono refuses for a file that is not a program: "Error during preview").
					RunAction(sb, "Export Music Listing", DialogResult.OK,
						"ActionPlugin", (ModalStep)delegate(Form w) { TestHost.Find<Button>(w, "btnStyleEditor").PerformClick(); },
						"StyleEditor", (ModalStep)delegate(Form w)
						{
							// The title is saved trimmed: "  My Songs " becomes "My Songs".
							TestHost.Find<TextBox>(w, "txtListTitle").Text = "  My Songs ";
							TestHost.Find<ComboBox>(w, "cboItems").SelectedIndex = 0;
							TestHost.Find<Button>(w, "btnStyle").PerformClick();
						},
						"DialogForm", (ModalStep)delegate(Form w)
						{
							Form editor = null;
							foreach(Form f in Application.OpenForms) if(f.GetType().Name == "StyleEditor") editor = f;
							((ColorDialog)editor.GetType().GetField("colDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor)).Color = Color.FromArgb(255, 0, 128);
							w.DialogResult = DialogResult.Cancel;
						},
						"StyleEditor", (ModalStep)delegate(Form w) { TestHost.Find<Button>(w, "btnPreview").PerformClick(); },
						"StyleEditor", (ModalStep)delegate(Form w) { TestHost.Find<Button>(w, "btnOK").PerformClick(); },
						"ActionPlugin", (ModalStep)delegate(Form w)
						{
							TestHost.Find<RadioButton>(w, "radFormatHTMLStatic").Checked = true;
							TestHost.Find<TextBox>(w, "txtDestination").Text = Path.Combine(folder, "list.html");
							TestHost.Find<Button>(w, "btnOK").PerformClick();
						},
						"ActionPlugin", (ModalStep)delegate(Form w) { TestHost.Find<Button>(w, "btnCancel").PerformClick(); });
				}
				finally
				{
					Environment.CurrentDirectory = cwd;
				}
				SettingsDB settings = new SettingsDB();
				Assert.Equal("My Songs", settings.Get("Export Listing", "ListingTitle", ""));
				// Stored as the decimal ToArgb value. The page writes it as hex: 255, 0, 128 gives
				// #FF0080.
				Assert.Equal(Color.FromArgb(255, 0, 128).ToArgb().ToString(), settings.Get("Export Listing", "ListingBackground", ""));
				string preview = File.ReadAllText(Path.Combine(folder, "ExportPreview.html"));
				Assert.Contains("<title>My Songs</title>", preview);
				Assert.Contains("Untitled Demo", preview);
				string html = File.ReadAllText(Path.Combine(folder, "list.html"));
				Assert.Contains("<title>My Songs</title>", html);
				Assert.Contains("<body bgcolor=\"#FF0080\">", html);
			}
		}

		[Fact]
		public void CopyMusicCopiesTheSongsIntoTheFolderTreeAndTheiTunesPlaylist()
		{
			Control sb;
			using(MainForm form = OpenSongBrowser(out sb))
			{
				string folder = NewFolder("music");
				string library = Path.Combine(NewFolder("itunes"), "library.xml");
				// The iTunes transfer writes to the file this variable names, and that file is
				// read back below.
				Environment.SetEnvironmentVariable("ITUNES_LIBRARY", library);
				// Jazz and Folk give three songs: Fieldwork, Blue Hour and Slow Rain.
				Pick(TestHost.Find<ListBox>(sb, "lstGenre"), "Jazz", "Folk");
				bool joined = false;
				// The only message box, "Insufficient Space", is answered Yes, and the copy still
				// goes ahead, as the files below show.
				ArrayList captions = RunAction(sb, "Copy Music from iPod", DialogResult.Yes,
					"ActionPlugin", (ModalStep)delegate(Form w) { TestHost.Find<Button>(w, "btnAdvanced").PerformClick(); },
					"Advanced", (ModalStep)delegate(Form w)
					{
						TestHost.Find<ComboBox>(w, "cboDirectoryFormat").SelectedIndex = 0;
						// Index 4 is the custom name, saved as "4". %T gives the two-digit track
						// ("07"), %s the title and %y the year.
						TestHost.Find<ComboBox>(w, "cboFilenameFormat").SelectedIndex = 4;
						TestHost.Find<TextBox>(w, "txtFilenameFormat").Text = "%T %s (%y)";
						TestHost.Find<CheckBox>(w, "chkOrganizeBySize").Checked = false;
						TestHost.Find<CheckBox>(w, "chkNewSongsOnly").Checked = true;
						TestHost.Find<TextBox>(w, "txtPlaylistName").Text = "From my iPod";
						TestHost.Find<Button>(w, "btnOK").PerformClick();
					},
					"ActionPlugin", (ModalStep)delegate(Form w)
					{
						// The ActionPlugin window hosts the plugin as its first control. The
						// plugin must have been handed a SetProgressCancelled delegate.
						joined = ((iPodSongsPlugin)w.Controls[0]).SetProgressCancelled != null;
						TestHost.Find<TextBox>(w, "txtDestination").Text = folder;
						TestHost.Find<CheckBox>(w, "chkTransferToiTunes").Checked = true;
						TestHost.Find<Button>(w, "btnTransfer").PerformClick();
					});
				Assert.Equal(new object[] { "Insufficient Space" }, captions.ToArray());
				Assert.True(joined);

				SettingsDB settings = new SettingsDB();
				Assert.Equal("%T %s (%y)", settings.Get("Export Music", "TransferCustomFilename", ""));
				Assert.Equal("4", settings.Get("Export Music", "TransferFilenameOption", ""));
				Assert.Equal("From my iPod", settings.Get("Export Music", "PlaylistName", ""));
				Assert.Equal(folder, settings.Get("Export Music", "TransferDestination", ""));

				string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
				Array.Sort(files);
				Assert.Equal(new string[] {
					Path.Combine(folder, "Folk/Amos Grey/Open Country/07 Fieldwork (2010).mp3"),
					Path.Combine(folder, "Jazz/Nina O'Brien/Night Songs/03 Blue Hour (1999).mp3"),
					Path.Combine(folder, "Jazz/Nina O'Brien/Night Songs/04 Slow Rain (1999).mp3") }, files);
				// The copy keeps the sample file's full 61000 bytes.
				Assert.Equal(61000, new FileInfo(files[0]).Length);

				DataSet itunes = new DataSet();
				itunes.ReadXml(library);
				Assert.Equal("From my iPod", itunes.Tables["playlist"].Rows[0]["name"]);
				Assert.Equal(3, itunes.Tables["playlisttrack"].Rows.Count);
				DataRow blueHour = itunes.Tables["track"].Select("name = 'Blue Hour'")[0];
				Assert.Equal("Nina O'Brien", blueHour["artist"]);
				Assert.Equal("Night Songs", blueHour["album"]);
				Assert.Equal("40", blueHour["rating"]);
				Assert.Equal("2", blueHour["playedcount"]);
				Assert.Equal(files[1], blueHour["location"]);
			}
		}

		#endregion

		#region Rules

		[Fact]
		public void FilterCombinesTheListsAndQuotesNames()
		{
			Control sb;
			using(MainForm form = OpenSongBrowser(out sb))
			{
				ListBox genres = TestHost.Find<ListBox>(sb, "lstGenre");
				ListBox artists = TestHost.Find<ListBox>(sb, "lstArtist");

				// [No Genre] matches songs without one, next to named genres.
				Pick(genres, "[No Genre]", "Jazz");
				Assert.Equal(new string[] { "All (2 Artists)", "Amos Grey", "Nina O'Brien" }, ListItems(artists).ToArray());
				Assert.Equal("Blue Hour, Slow Rain, Untitled Demo", Titles(Songs(sb)));

				// A quote in a name is doubled in the filter.
				Pick(artists, "Nina O'Brien");
				Assert.Equal("Blue Hour, Slow Rain", Titles(Songs(sb)));
				// [No Genre] becomes "genre IS NULL", a quote is doubled ('Nina O''Brien'), and
				// each list's clause ends with a space.
				Assert.Equal("(genre IS NULL OR genre IN ('Jazz') ) AND artist IN ('Nina O''Brien') ", Songs(sb).RowFilter);

				// "All" picked with other entries drops them.
				Pick(genres, "All (4 Genres)", "Jazz");
				// Picking "All" together with other genres leaves "All" as the only selection.
				Assert.Equal(1, genres.SelectedIndices.Count);
				Assert.Equal(8, Songs(sb).Count);

				// Ticks made under one filter are kept and only the shown rows go to an action.
				Pick(genres, "Folk");
				TestHost.Find<Button>(sb, "btnSelectAll").PerformClick();
				Pick(genres, "All (4 Genres)");
				int ticked = 0;
				foreach(DataRowView drv in Songs(sb)) if((bool)drv["selected"]) ticked++;
				// The Folk tick on Fieldwork survives the change of filter, and none of the other
				// seven songs is ticked.
				Assert.Equal(1, ticked);
			}
		}

		[Fact]
		public void ListingRepeatsTheAlbumUnderEachArtistThatHasIt()
		{
			DataTable songs = new DataTable("song");
			foreach(string c in new string[] { "title", "album", "artist", "genre" }) songs.Columns.Add(c, typeof(string));
			foreach(string c in new string[] { "track", "year", "bitrate", "size", "rating", "playcount" }) songs.Columns.Add(c, typeof(int));
			songs.Rows.Add(new object[] { "Sunny Days", "Greatest Hits", "Artist A", "Pop", 1, 2001, 128, 30000, 60, 3 });
			songs.Rows.Add(new object[] { "Rainy Nights", "Greatest Hits", "Artist B", "Pop", 1, 2002, 128, 31000, 40, 2 });
			string folder = NewFolder("albums");
			foreach(string format in new string[] { "radFormatText", "radFormatHTMLStatic" })
			{
				// The plugin runs without the main window, on a table built here.
				ExportListingSBPlugin.ExportListing listing = new ExportListingSBPlugin.ExportListing();
				listing.SongTable = songs;
				CheckedListBox items = TestHost.Find<CheckedListBox>(listing, "clbElements");
				for(int i = 0; i < items.Items.Count; i++) items.SetItemChecked(i, Array.IndexOf(new string[] { "Artist", "Album", "Title" }, items.Items[i]) > -1);
				TestHost.Find<RadioButton>(listing, format).Checked = true;
				TestHost.Find<TextBox>(listing, "txtDestination").Text = Path.Combine(folder, format);
				Assert.Equal(new object[] { "Completed" }, RunModal(delegate { listing.GetType().GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(listing, new object[] { null, EventArgs.Empty }); }, DialogResult.OK).ToArray());
			}
			Assert.Equal(2, Array.FindAll(File.ReadAllLines(Path.Combine(folder, "radFormatText")), delegate(string line) { return line == "Greatest Hits"; }).Length);
			// Three parts from the split means two album rows, one under each artist.
			Assert.Equal(3, File.ReadAllText(Path.Combine(folder, "radFormatHTMLStatic")).Split(new string[] { "<td class=album colspan=8>Greatest Hits</td>" }, StringSplitOptions.None).Length);
		}

		[Fact]
		public void PathPatternsBuildFolderAndFileNames()
		{
			DataTable songs = new DataTable("song");
			foreach(string c in new string[] { "title", "path", "album", "artist", "genre" }) songs.Columns.Add(c, typeof(string));
			foreach(string c in new string[] { "track", "year", "bitrate" }) songs.Columns.Add(c, typeof(int));
			// The iPod path uses ':' as separator. Its last part, ABCD.m4a, is the file name kept
			// when no file pattern is given.
			DataRow song = songs.Rows.Add(new object[] { "What? Now", ":iPod_Control:Music:F03:ABCD.m4a", "Live: 1999", "AC/DC", "Rock", 4, 1999, 256 });

			// Characters not allowed in paths are dropped: "AC/DC" becomes "ACDC" and "Live: 1999"
			// becomes "Live 1999". %r is the bitrate, and true means a sample, so no folders are
			// made.
			Assert.Equal(@"D:\Music\Rock\ACDC\Live 1999\04 - ACDC - What Now [1999, 256].m4a",
				ExportMusic.EncodePathFileName(song, @"D:\Music", "%T - %a - %s [%y, %r]", @"%g\%a\%b", true));
			// No file pattern keeps the iPod's file name; no folder pattern is a single folder.
			Assert.Equal(@"D:\Music\ABCD.m4a", ExportMusic.EncodePathFileName(song, @"D:\Music\", "", "", true));
			// %t is the unpadded track ("4"), unlike %T ("04").
			Assert.Equal(@"D:\Music\ACDC\4\ABCD.m4a", ExportMusic.EncodePathFileName(song, @"D:\Music", "", @"%a\%t", true));

			// Too long a folder gives "Directory Too Long"; too long a name is cut, leaving room for a
			// "_NNNN" suffix under 259 characters.
			string longFolder = new string('f', 240);
			Assert.Equal(@"D:\" + @"Directory Too Long\ABCD.m4a", ExportMusic.EncodePathFileName(song, @"D:\", "", longFolder + @"\%a", true));
			string cut = ExportMusic.EncodePathFileName(song, @"D:\Music", "%s " + new string('x', 300), "", true);
			// 254 characters, leaving 5 for "_NNNN" under 259.
			Assert.Equal(259 - 5, cut.Length);
			Assert.EndsWith(".m4a", cut);

			// The folders are made when it is not only a sample.
			string root = NewFolder("paths");
			string file = ExportMusic.EncodePathFileName(song, root, "%s", @"%g\%b", false);
			Assert.True(Directory.Exists(Path.Combine(root, "Rock", "Live 1999")));
			Assert.EndsWith(@"Rock\Live 1999\What Now.m4a", file);
		}

		[Fact]
		public void DiskSplitStartsANewDiskWhenTheNextSongWouldReachTheSize()
		{
			string root = TestHost.NewiPod();
			ArrayList list = new ArrayList();
			int[] sizes = { 400, 500, 100, 1000, 1500, 300 };
			for(int i = 0; i < sizes.Length; i++)
			{
				StandIniPod.Song s = new StandIniPod.Song();
				s.Title = "Song " + i;
				s.Artist = "Artist";
				s.Album = "Album";
				s.Genre = "Genre";
				s.Size = sizes[i];
				list.Add(s);
			}
			StandIniPod.StandIniPod.AddSongs(root, "Test iPod", list);
			string folder = NewFolder("disks");
			SettingsDB settings = new SettingsDB();
			settings.Set("Export Music", "TransferDestination", folder);
			settings.Set("Export Music", "TransferCustomDirectory", "");
			settings.Set("Export Music", "TransferCustomFilename", "%s");
			settings.Set("Export Music", "TransferOrgBySize", "True");
			settings.Set("Export Music", "TransferOrgSize", "1000");
			settings.Set("Export Music", "TransferToiTunes", "False");

			ExportMusic em = new ExportMusic();
			em.iPodDrive = root;
			em.SongTable = new iTunesDB(root).GetSongDataTable();
			em.ProgressStart = delegate { };
			em.ProgressUpdate = delegate { };
			em.ProgressStop = delegate { };
			em.GetProgressCancelled = delegate { return false; };
			// No steps and no message boxes are expected. The No answer only matters if one
			// appears.
			Assert.Empty(RunModal(new MethodInvoker(em.TransferSongs), DialogResult.No));

			// 400+500 fit; +100 would reach 1000; 1000 alone; 1500 is over on its own; 300 starts the next.
			string[] disks = { "Disk 1/Song 0.mp3", "Disk 1/Song 1.mp3", "Disk 2/Song 2.mp3", "Disk 3/Song 3.mp3", "Disk 4/Song 4.mp3", "Disk 5/Song 5.mp3" };
			ArrayList files = new ArrayList();
			foreach(string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories)) files.Add(f.Substring(folder.Length + 1));
			files.Sort();
			Assert.Equal(disks, files.ToArray());
		}

		#endregion
	}
}
