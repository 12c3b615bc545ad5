using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using Xunit;

namespace Galsato.Mark.Ellatec.Tests
{
	/// <summary>
	/// The three showtimes plugins (Scoot, Tribute, Yahoo) as the main window loads them, reading
	/// pages from the web stand-in and writing notes onto the stand-in iPod.
	/// </summary>
	public class ShowtimesTests : IDisposable
	{
		static readonly string DataFolder = Path.Combine(Path.GetDirectoryName(typeof(ShowtimesTests).Assembly.Location), "..", "tests", "ShowtimesData");
		/// <summary>
		/// The process id keeps concurrent test runs from serving each other's pages.
		/// </summary>
		static readonly string Pages = Path.Combine(Path.GetTempPath(), "showtimes-pages-" + System.Diagnostics.Process.GetCurrentProcess().Id);
		static WebStandIn.WebStandIn web;

		MainForm main;
		string root;
		ArrayList dialogs = new ArrayList();

		public ShowtimesTests()
		{
			if(web == null)
			{
				Directory.CreateDirectory(Pages);
				web = new WebStandIn.WebStandIn(Pages, 0);
				web.Start();
			}
			SettingsDB settings = new SettingsDB();
			settings.Set("Proxy", "ProxyUsed", "true");
			settings.Set("Proxy", "ProxyAddress", "127.0.0.1");
			settings.Set("Proxy", "ProxyPort", web.Port.ToString());
			foreach(string section in new string[] {"Movies - Scoot", "Movies - Tribute", "Movies - Yahoo"})
			{
				// "Orgnization" is the key as the plugins spell it. "B" gives both the By
				// Theatre/Cinema and By Movie folders. Two days means every dated plugin fetches
				// today and tomorrow, which is why ServeTribute and ServeYahoo serve both days.
				settings.Set(section, "Orgnization", "B");
				settings.Set(section, "Days", "2");
			}
		}

		public void Dispose()
		{
			if(main != null) main.Dispose();
			DeleteLists();
		}

		#region helpers

		/// <summary>
		/// Opens the main window with every plugin loaded on a new stand-in iPod, the showtimes
		/// plugins' saved theater lists emptied first, and returns the named plugin, shown.
		/// </summary>
		GenericPlugin Open(string name)
		{
			// Emptied before the window opens so the plugin starts without theaters left by an
			// earlier test or run. File.Delete does not throw when the file is absent.
			DeleteLists();
			root = TestHost.NewiPod();
			Answering(new Hashtable(), delegate { main = TestHost.OpenMainForm(root); });
			// Any boxes shown while the window loads are dropped, so each test's dialog checks
			// cover only its own actions.
			dialogs.Clear();
			GenericPlugin plugin = TestHost.GetPlugin(main, name);
			// its toolbar button brings it to the front
			main.GetType().GetMethod("ShowPlugin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, new object[] {plugin});
			return plugin;
		}

		static void DeleteLists()
		{
			foreach(string site in new string[] {"Scoot", "Tribute", "Yahoo"}) File.Delete(Path.Combine(Application.UserAppDataPath, "Showtimes " + site + ".xml"));
		}

		/// <summary>
		/// Serves a page of tests/ShowtimesData for the address.
		/// </summary>
		static void Serve(string url, string page)
		{
			string file = WebStandIn.WebStandIn.PageFile(Pages, url);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// Overwrites, so a test may serve a different page at an address an earlier test used.
			File.Copy(Path.Combine(DataFolder, page), file, true);
		}

		/// <summary>
		/// Answers each dialog that opens while the action runs: the handler for its type or caption
		/// fills it in and closes it; any other dialog (a message box) is closed. Each dialog's
		/// caption, and a message box's text, is kept in dialogs.
		/// </summary>
		void Answering(Hashtable handlers, Action action)
		{
			ArrayList seen = new ArrayList();
			// A Windows Forms timer ticks on the UI thread, so it still fires while the action is
			// blocked inside a modal ShowDialog loop. That makes it the only way to answer dialogs
			// the action opens. At 100 ms, each tick handles at most one dialog.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach(Form f in Application.OpenForms)
				{
					// A dialog stays open and modal until its close is processed, so seen keeps
					// later ticks from recording or answering it a second time.
					if(!f.Modal || !f.Visible || seen.Contains(f)) continue;
					seen.Add(f);
					// This private field exists only on message box forms. For any other form the
					// lookup gives null and only the caption is recorded.
					System.Reflection.FieldInfo text = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					dialogs.Add(f.Text + (text == null ? "" : ": " + text.GetValue(f)));
					// A handler keyed by form type name wins over one keyed by caption.
					Action<Form> handler = (Action<Form>)(handlers[f.GetType().Name] ?? handlers[f.Text]);
					if(handler != null) handler(f); else f.Close();
					// Stops enumerating Application.OpenForms once a form has been handled and
					// possibly closed. Any further dialog, including one the handler opened, is
					// picked up on a later tick.
					return;
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Stopped in finally so a failing action cannot leave the timer answering dialogs
				// during a later step of the test.
				timer.Stop();
			}
		}

		static Hashtable Answer(string caption, DialogResult result)
		{
			Hashtable handlers = new Hashtable();
			// Setting DialogResult on a modal form closes it, and ShowDialog returns that result.
			handlers[caption] = (Action<Form>)delegate(Form f) { f.DialogResult = result; };
			return handlers;
		}

		static void Click(Control parent, string name)
		{
			TestHost.Find<Button>(parent, name).PerformClick();
		}

		/// <summary>
		/// Adds the theaters the search finds: fills the search dialog with the values (control name,
		/// text), ticks every theater in the list, and then ticks them in the plugin's list for sync.
		/// </summary>
		void AddTheaters(GenericPlugin plugin, params string[] values)
		{
			Hashtable handlers = new Hashtable();
			handlers["SearchParameters"] = (Action<Form>)delegate(Form f)
			{
				// values come in name/text pairs. An odd count throws on the missing text.
				for(int i = 0; i < values.Length; i += 2) TestHost.Find<Control>(f, values[i]).Text = values[i + 1];
				Click(f, "btnOK");
			};
			handlers["TheaterList"] = (Action<Form>)delegate(Form f)
			{
				foreach(ListViewItem item in TestHost.Find<ListView>(f, "lvwTheaters").Items) item.Checked = true;
				Click(f, "btnOK");
			};
			Answering(handlers, delegate { Click(plugin, "btnAdd"); });
			// Exactly the search dialog and the theater list. Any extra message box means the
			// search failed.
			Assert.Equal(2, dialogs.Count);
			dialogs.Clear();
			foreach(ListViewItem item in TestHost.Find<ListView>(plugin, "lvwItems").Items) item.Checked = true;
		}

		/// <summary>
		/// The notes under Notes/Showtimes - site, as relative paths with '/' and the note text.
		/// </summary>
		SortedList Notes(string site)
		{
			SortedList notes = new SortedList();
			string dir = Path.Combine(Path.Combine(root, "Notes"), "Showtimes - " + site);
			if(!Directory.Exists(dir)) return notes;
			foreach(string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				notes[file.Substring(dir.Length + 1).Replace('\\', '/')] = File.ReadAllText(file);
			return notes;
		}

		static string Date(int days)
		{
			// Folder names cannot hold '/' or '\', so a short date like d/M/yyyy becomes d-M-yyyy.
			// It uses the current culture, so the Canadian-culture test gets matching names.
			return DateTime.Today.AddDays(days).ToShortDateString().Replace("\\", "-").Replace("/", "-");
		}

		#endregion

		#region Scoot

		const string ScootTimes = "http://www.scoot.co.uk/cinemafinder/details/cintimes.asp?a=LON&ae=&cc={0}&c=&ce=&";

		[Fact]
		public void Scoot_AddTheaters_SavesTheCinemasOfTheLocation()
		{
			GenericPlugin plugin = Open("ShowtimesScoot");
			Serve("http://www.scoot.co.uk/cinemafinder/cinemas.asp?a=LON", "scoot-cinemas.html");

			AddTheaters(plugin, "txtLocationName", "London", "txtLocationCode", "LON");

			DataSet ds = new DataSet();
			ds.ReadXml(Path.Combine(Application.UserAppDataPath, "Showtimes Scoot.xml"));
			DataTable dt = ds.Tables[0];
			Assert.Equal(2, dt.Rows.Count);
			Assert.Equal(new object[] {1, true, "1001", "Odeon Leicester Square", "London", "LON"}, dt.Rows[0].ItemArray);
			Assert.Equal(new object[] {2, true, "1002", "Curzon Soho", "London", "LON"}, dt.Rows[1].ItemArray);
		}

		[Fact]
		public void Scoot_SynchronizeAll_WritesNotesByCinemaAndByMovie_ClearRemovesThem()
		{
			GenericPlugin plugin = Open("ShowtimesScoot");
			Serve("http://www.scoot.co.uk/cinemafinder/cinemas.asp?a=LON", "scoot-cinemas.html");
			Serve(string.Format(ScootTimes, "1001"), "scoot-times.html");
			Serve(string.Format(ScootTimes, "1002"), "scoot-times.html");
			AddTheaters(plugin, "txtLocationName", "London", "txtLocationCode", "LON");

			// the other plugins sync too, and may show their own boxes
			Answering(new Hashtable(), delegate { main.SynchronizeAll(); });

			SortedList notes = Notes("Scoot");
			Assert.Equal(new string[] {
				"By Cinema/Curzon Soho/Shrek 2.txt", "By Cinema/Curzon Soho/Troy.txt",
				"By Cinema/Odeon Leicester Square/Shrek 2.txt", "By Cinema/Odeon Leicester Square/Troy.txt",
				"By Movie/Shrek 2/Curzon Soho.txt", "By Movie/Shrek 2/Odeon Leicester Square.txt",
				"By Movie/Troy/Curzon Soho.txt", "By Movie/Troy/Odeon Leicester Square.txt"}, new ArrayList(notes.Keys).ToArray());
			// Only the title line ends with Environment.NewLine. The fields are always separated
			// by \r\n.
			Assert.Equal("<TITLE>Shrek 2</TITLE>" + Environment.NewLine + "Theatre:  Odeon Leicester Square\r\n\r\nLocation: London\r\n\r\nMovie:    Shrek 2\r\n\r\n" +
				"Rating:   U\r\n\r\nShowtime: 13:00, 15:30, 18:00\r\n\r\n", notes["By Cinema/Odeon Leicester Square/Shrek 2.txt"]);
			Assert.Contains("Rating:   15\r\n\r\nShowtime: 12:10, 20:00", (string)notes["By Movie/Troy/Curzon Soho.txt"]);

			main.RemoveAllData();
			Assert.Empty(Notes("Scoot"));
		}

		[Fact]
		public void Scoot_Remove_DropsTheSelectedCinemaFromTheSavedList()
		{
			GenericPlugin plugin = Open("ShowtimesScoot");
			Serve("http://www.scoot.co.uk/cinemafinder/cinemas.asp?a=LON", "scoot-cinemas.html");
			AddTheaters(plugin, "txtLocationName", "London", "txtLocationCode", "LON");
			ListView items = TestHost.Find<ListView>(plugin, "lvwItems");
			items.Items[0].Selected = true;

			Answering(Answer("Confirm Delete", DialogResult.Yes), delegate { Click(plugin, "btnRemove"); });

			Assert.Equal(1, items.Items.Count);
			Assert.Equal("Curzon Soho", items.Items[0].SubItems[3].Text);
			DataSet ds = new DataSet();
			ds.ReadXml(Path.Combine(Application.UserAppDataPath, "Showtimes Scoot.xml"));
			Assert.Equal(new object[] {2, true, "1002", "Curzon Soho", "London", "LON"}, ds.Tables[0].Rows[0].ItemArray);
			Assert.Equal(1, ds.Tables[0].Rows.Count);
		}

		[Fact]
		public void Scoot_Sync_FilmWithoutShowtimesCell_EndsThePageAndKeepsTheFilmsBefore()
		{
			GenericPlugin plugin = Open("ShowtimesScoot");
			Serve("http://www.scoot.co.uk/cinemafinder/cinemas.asp?a=LON", "scoot-cinemas.html");
			Serve(string.Format(ScootTimes, "1001"), "scoot-times-nocell.html");
			Serve(string.Format(ScootTimes, "1002"), "scoot-times.html");
			AddTheaters(plugin, "txtLocationName", "London", "txtLocationCode", "LON");

			Answering(new Hashtable(), delegate { Click(plugin, "btnSync"); });

			// A page cut short by a film with no showtimes cell raises no dialog. Odeon keeps only
			// Troy, the film before it.
			Assert.Empty(dialogs);
			SortedList notes = Notes("Scoot");
			Assert.Equal(new string[] {
				"By Cinema/Curzon Soho/Shrek 2.txt", "By Cinema/Curzon Soho/Troy.txt", "By Cinema/Odeon Leicester Square/Troy.txt",
				"By Movie/Shrek 2/Curzon Soho.txt", "By Movie/Troy/Curzon Soho.txt", "By Movie/Troy/Odeon Leicester Square.txt"}, new ArrayList(notes.Keys).ToArray());
		}

		#endregion

		#region Tribute

		const string TributeTimes = "http://tribute.ca/showtimes/fullSearchAction.asp?caseTypes={0}&province=Ontario&city={1}&theatre={2}&movies=NA&dates={3}";

		static void ServeTribute(string caseType, string city, string theatre, string page)
		{
			for(int day = 0; day < 2; day++)
				Serve(string.Format(TributeTimes, caseType, city, theatre, DateTime.Today.AddDays(day).ToString("MM'/'dd'/'yyyy")), page);
		}

		[Fact]
		public void Tribute_AddTheaters_SavesTheTheatresOfTheCity()
		{
			GenericPlugin plugin = Open("ShowtimesTribute");
			Serve("http://tribute.ca/showtimes/theatres.asp?province=Ontario&city=London", "tribute-theatres.html");

			AddTheaters(plugin, "cboProvince", "Ontario", "txtCity", "London");

			DataSet ds = new DataSet();
			ds.ReadXml(Path.Combine(Application.UserAppDataPath, "Showtimes Tribute.xml"));
			DataTable dt = ds.Tables[0];
			Assert.Equal(2, dt.Rows.Count);
			Assert.Equal(new object[] {1, true, "301", "Galaxy Cinemas London", "Ontario", "London"}, dt.Rows[0].ItemArray);
			Assert.Equal(new object[] {2, true, "302", "Rainbow Cinemas", "Ontario", "London"}, dt.Rows[1].ItemArray);
		}

		[Fact]
		public void Tribute_Sync_WritesEachDaysNotesByTheatreAndByMovie()
		{
			GenericPlugin plugin = Open("ShowtimesTribute");
			Serve("http://tribute.ca/showtimes/theatres.asp?province=Ontario&city=London", "tribute-theatres.html");
			ServeTribute("3", "London", "Galaxy+Cinemas+London", "tribute-times.html");
			ServeTribute("3", "London", "Rainbow+Cinemas", "tribute-times.html");
			AddTheaters(plugin, "cboProvince", "Ontario", "txtCity", "London");

			Answering(new Hashtable(), delegate { Click(plugin, "btnSync"); });

			Assert.Empty(dialogs);
			SortedList notes = Notes("Tribute");
			// 2 theatres × 2 films × 2 days × 2 views = 16.
			Assert.Equal(16, notes.Count);
			string today = Date(0);
			Assert.Equal("<TITLE>Shrek 2</TITLE>" + Environment.NewLine + "Date:     " + DateTime.Today.ToShortDateString() + "\r\n\r\nTheatre:  Galaxy Cinemas London\r\n\r\n" +
				"Province: Ontario\r\n\r\nCity:     London\r\n\r\nMovie:    Shrek 2\r\n\r\nRating:   G\r\n\r\nShowtime: 1:00 3:15 7:00\r\n\r\n",
				notes[today + "/By Theatre/Galaxy Cinemas London/Shrek 2.txt"]);
			Assert.Contains("Rating:   14A\r\n\r\nShowtime: 6:45 9:50", (string)notes[Date(1) + "/By Movie/Troy/Rainbow Cinemas.txt"]);
		}

		[Fact]
		public void Tribute_Settings_ByTheatreForOneDay_SyncWritesOnlyThat()
		{
			GenericPlugin plugin = Open("ShowtimesTribute");
			Serve("http://tribute.ca/showtimes/theatres.asp?province=Ontario&city=London", "tribute-theatres.html");
			ServeTribute("3", "London", "Galaxy+Cinemas+London", "tribute-times.html");
			ServeTribute("3", "London", "Rainbow+Cinemas", "tribute-times.html");
			AddTheaters(plugin, "cboProvince", "Ontario", "txtCity", "London");
			Hashtable handlers = new Hashtable();
			handlers["Settings"] = (Action<Form>)delegate(Form f)
			{
				TestHost.Find<RadioButton>(f, "radTheater").Checked = true;
				// One day leaves only Date(0). "T" drops the By Theatre and By Movie level, so
				// notes sit directly under the date.
				TestHost.Find<NumericUpDown>(f, "nudDays").Value = 1;
				Click(f, "btnOK");
			};

			Answering(handlers, delegate { Click(plugin, "btnSettings"); });
			Answering(new Hashtable(), delegate { Click(plugin, "btnSync"); });

			Assert.Equal("T", new SettingsDB().Get("Movies - Tribute", "Orgnization", ""));
			Assert.Equal(new string[] {
				Date(0) + "/Galaxy Cinemas London/Shrek 2.txt", Date(0) + "/Galaxy Cinemas London/Troy.txt",
				Date(0) + "/Rainbow Cinemas/Shrek 2.txt", Date(0) + "/Rainbow Cinemas/Troy.txt"}, new ArrayList(Notes("Tribute").Keys).ToArray());
		}

		[Fact]
		public void Tribute_Sync_ProvinceOnlyInCanadianCulture_AsksForCaseType1AndTheDateAsMMddyyyy()
		{
			GenericPlugin plugin = Open("ShowtimesTribute");
			Serve("http://tribute.ca/showtimes/theatres.asp?province=Ontario&city=", "tribute-theatres.html");
			ServeTribute("1", "", "Galaxy+Cinemas+London", "tribute-times.html");
			// A page with no results adds no notes and no dialog, so only Galaxy's 2 films × 2
			// days × 2 views = 8 remain.
			ServeTribute("1", "", "Rainbow+Cinemas", "tribute-noresults.html");
			AddTheaters(plugin, "cboProvince", "Ontario", "txtCity", "");

			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Restored in finally so the culture does not carry into other tests on this thread.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-CA");
			try
			{
				Answering(new Hashtable(), delegate { Click(plugin, "btnSync"); });

				Assert.Empty(dialogs);
				SortedList notes = Notes("Tribute");
				Assert.Equal(8, notes.Count);
				// With no city, the note has no City line.
				Assert.DoesNotContain("City:", (string)notes[Date(0) + "/By Theatre/Galaxy Cinemas London/Troy.txt"]);
				Assert.True(notes.ContainsKey(Date(1) + "/By Movie/Shrek 2/Galaxy Cinemas London.txt"));
				foreach(string key in notes.Keys) Assert.Contains("Galaxy Cinemas London", key);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		#endregion

		#region Yahoo

		const string YahooTimes = "http://movies.yahoo.com/showtimes/theater?id={0}&date={1}";

		static void ServeYahoo(string code, string page)
		{
			for(int day = 0; day < 2; day++)
				Serve(string.Format(YahooTimes, code, DateTime.Today.AddDays(day).ToString("yyyyMMdd")), page);
		}

		[Fact]
		public void Yahoo_AddTheaters_SavesTheTheatersNearTheZipCode_OneWithoutBreakHasNoLocation()
		{
			GenericPlugin plugin = Open("ShowtimesYahoo");
			Serve("http://movies.yahoo.com/showtimes/theaters?z=94612", "yahoo-theaters.html");
			Serve("http://movies.yahoo.com/showtimes/theaters?z=10012", "yahoo-theaters-nobreak.html");

			AddTheaters(plugin, "txtZipCode", "94612", "txtDescription", "Oakland");
			// a page whose first theater has no <br> after its link
			AddTheaters(plugin, "txtZipCode", "10012", "txtDescription", "New York");

			DataSet ds = new DataSet();
			ds.ReadXml(Path.Combine(Application.UserAppDataPath, "Showtimes Yahoo.xml"));
			DataTable dt = ds.Tables[0];
			// The second search appends to the saved list, and numbering continues at 3.
			Assert.Equal(4, dt.Rows.Count);
			Assert.Equal(new object[] {1, true, "4519", "Grand Lake Theatre", "3200 Grand Ave, Oakland, CA", "94612", "Oakland"}, dt.Rows[0].ItemArray);
			Assert.Equal(new object[] {2, true, "4520", "Parkway Speakeasy Theater", "1834 Park Blvd, Oakland, CA", "94612", "Oakland"}, dt.Rows[1].ItemArray);
			// With no <br> after its link, Angelika's location is saved empty.
			Assert.Equal(new object[] {3, true, "7001", "Angelika Film Center", "", "10012", "New York"}, dt.Rows[2].ItemArray);
			Assert.Equal(new object[] {4, true, "7002", "Film Forum", "209 W Houston St", "10012", "New York"}, dt.Rows[3].ItemArray);
		}

		[Fact]
		public void Yahoo_Sync_WritesEachDaysNotesByTheaterAndByMovie()
		{
			GenericPlugin plugin = Open("ShowtimesYahoo");
			Serve("http://movies.yahoo.com/showtimes/theaters?z=94612", "yahoo-theaters.html");
			ServeYahoo("4519", "yahoo-times.html");
			ServeYahoo("4520", "yahoo-times.html");
			AddTheaters(plugin, "txtZipCode", "94612", "txtDescription", "Oakland");

			Answering(new Hashtable(), delegate { Click(plugin, "btnSync"); });

			Assert.Empty(dialogs);
			SortedList notes = Notes("Yahoo");
			Assert.Equal(16, notes.Count);
			Assert.Equal("<TITLE>Shrek 2</TITLE>" + Environment.NewLine + "Date:     " + DateTime.Today.ToShortDateString() + "\r\n\r\nTheater:  Grand Lake Theatre\r\n\r\n" +
				"Location: 3200 Grand Ave, Oakland, CA\r\n\r\nMovie:    Shrek 2\r\n\r\nRating:   PG\r\n\r\nRun Time: 1 hr. 32 min.\r\n\r\n" +
				"Showtime: 12:00pm, 5:00pm\r\n\r\n", notes[Date(0) + "/By Theatre/Grand Lake Theatre/Shrek 2.txt"]);
			Assert.Contains("Rating:   R\r\n\r\nRun Time: 2 hr. 43 min.\r\n\r\nShowtime: 1:00pm, 7:30pm", (string)notes[Date(1) + "/By Movie/Troy/Parkway Speakeasy Theater.txt"]);

			Answering(Answer("Verify Clear Data", DialogResult.Yes), delegate { Click(plugin, "btnCleariPod"); });
			Assert.Empty(Notes("Yahoo"));
		}

		[Fact]
		public void Yahoo_Sync_UnknownTheaterIsReported_NotRatedKept_FilmWithoutRatingDropped()
		{
			GenericPlugin plugin = Open("ShowtimesYahoo");
			Serve("http://movies.yahoo.com/showtimes/theaters?z=94612", "yahoo-theaters.html");
			ServeYahoo("4519", "yahoo-times-rules.html");
			ServeYahoo("4520", "yahoo-unknown.html");
			AddTheaters(plugin, "txtZipCode", "94612", "txtDescription", "Oakland");

			Answering(new Hashtable(), delegate { Click(plugin, "btnSync"); });

			// One box per day for the unknown theater, since Days is 2.
			Assert.Equal(new object[] {
				"Movie List Unavailable: Movie information not available for theater code 4520",
				"Movie List Unavailable: Movie information not available for theater code 4520"}, dialogs.ToArray());
			SortedList notes = Notes("Yahoo");
			// Grand Lake only: 2 films × 2 days × 2 views. The film without a rating adds none.
			Assert.Equal(8, notes.Count);
			Assert.Contains("Movie:    Metropolis\r\n\r\nRating:   Not Rated\r\n\r\nRun Time: 1 hr. 54 min.\r\n\r\nShowtime: 2:00pm",
				(string)notes[Date(0) + "/By Theatre/Grand Lake Theatre/Metropolis.txt"]);
			// An empty run time is still written as a field.
			Assert.Contains("Rating:   R\r\n\r\nRun Time: \r\n\r\nShowtime: 1:00pm, 7:30pm", (string)notes[Date(1) + "/By Movie/Troy/Grand Lake Theatre.txt"]);
			foreach(string key in notes.Keys) Assert.DoesNotContain("Short Film Festival", key);
		}

		#endregion
	}
}
