using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using Xunit;

namespace Galsato.Mark.Ellatec.Tests
{
	/// <summary>
	/// Weather Channel, Horoscope and RSS News as the main window loads them, on a stand-in iPod,
	/// with the web stand-in answering from pages written here (tests/InternetNotesData).
	/// </summary>
	public class InternetNotesTests : IDisposable
	{
		const string WeatherUrl = "http://xml.weather.com/weather/local/";
		const string HoroscopeUrl = "http://astrology.yahoo.com/astrology/general/dailyextended/";
		const string FeedUrl = "http://news.example.org/rss.xml";
		/// <summary>
		/// The data folder is found one level above the folder of the test assembly.
		/// </summary>
		static readonly string Data = Path.Combine(Path.GetDirectoryName(typeof(InternetNotesTests).Assembly.Location), "..", "tests", "InternetNotesData");

		string temp;
		WebStandIn.WebStandIn web;
		string root;
		MainForm main;
		List<string> boxes = new List<string>();

		public InternetNotesTests()
		{
			temp = Path.Combine(Path.GetTempPath(), "InternetNotesTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(temp);
			web = new WebStandIn.WebStandIn(Path.Combine(temp, "pages"), 0);
			web.Start();
			SettingsDB settings = new SettingsDB();
			settings.Set("Proxy", "ProxyUsed", "True");
			settings.Set("Proxy", "ProxyAddress", "127.0.0.1");
			settings.Set("Proxy", "ProxyPort", web.Port.ToString());
			// Five days: RssNews_DatesAndRetention ages one note to six days (removed) and one to
			// four (kept).
			settings.Set("RSS News", "RetentionDays", "5");
			// The plugins' stored lists are removed, so each test starts with no locations, signs
			// or feeds.
			foreach (string db in new string[] { "Weather Channel.xml", "Horoscope.xml", "RSS News.xml" })
				File.Delete(Path.Combine(Application.UserAppDataPath, db));
			root = StandIniPod.StandIniPod.Create(Path.Combine(temp, "ipod"), "Test iPod", "M9282");
		}

		public void Dispose()
		{
			// Null when the test never called Load.
			if (main != null)
				main.Dispose();
			web.Stop();
			Directory.Delete(temp, true);
			foreach (string db in new string[] { "Weather Channel.xml", "Horoscope.xml", "RSS News.xml" })
				File.Delete(Path.Combine(Application.UserAppDataPath, db));
		}

		#region Helpers
		void Page(string Url, string Text)
		{
			string file = WebStandIn.WebStandIn.PageFile(Path.Combine(temp, "pages"), Url);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, Text);
		}

		static string DataFile(string Name)
		{
			return File.ReadAllText(Path.Combine(Data, Name));
		}

		/// <summary>
		/// The plugin as the main window loads it from the plugin table, on the stand-in iPod,
		/// shown.
		/// </summary>
		GenericPlugin Load(string Name)
		{
			// Boxes shown while the window loads are answered OK and forgotten, so each test sees
			// only its own.
			Answering(delegate { main = TestHost.OpenMainForm(root); });
			boxes.Clear();
			GenericPlugin plugin = TestHost.GetPlugin(main, Name);
			// Its toolbar button brings it to the front.
			main.GetType().GetMethod("ShowPlugin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { plugin });
			// Lets the window finish the work queued by showing the plugin.
			Application.DoEvents();
			return plugin;
		}

		/// <summary>
		/// The main window's full sync, then its Remove All Data from iPod, checking the folder
		/// fills and empties again.
		/// </summary>
		void FullSyncAndRemoveAll(string Folder, int Notes)
		{
			Answering(delegate { main.SynchronizeAll(); });
			// Counted over subfolders too, since RSS notes sit in a folder per feed.
			Assert.Equal(Notes, Directory.GetFiles(Folder, "*", SearchOption.AllDirectories).Length);
			main.RemoveAllData();
			Assert.False(Directory.Exists(Folder));
		}

		/// <summary>
		/// Runs Act; each modal window it opens gets the next answer in turn (an action on the form,
		/// which may close it itself, or a button's result; OK when none is left), and its caption
		/// goes into boxes.
		/// </summary>
		void Answering(Action Act, params object[] Answers)
		{
			Queue<object> answers = new Queue<object>(Answers);
			// A WinForms timer ticks on the UI thread, so it runs inside the modal loop of a
			// dialog that Act is waiting on.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
					if (form.Modal && form.Visible && form.Tag == null)
					{
						// Marked so a form still closing is not answered a second time at the next
						// tick.
						form.Tag = "answered";
						boxes.Add(form.Text);
						object answer = answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
						if (answer is Action<Form>)
						{
							((Action<Form>)answer)(form);
							answer = DialogResult.OK;
						}
						// An action may already have closed the form; setting DialogResult on a
						// shown modal form closes it.
						if (form.Visible)
							form.DialogResult = (DialogResult)answer;
						// One form per tick; the loop does not go on over a collection that
						// closing may change.
						break;
					}
			};
			timer.Start();
			try
			{
				Act();
			}
			finally
			{
				// Stopped even when Act throws, so no answers reach a later step.
				timer.Stop();
			}
		}

		/// <summary>
		/// Clicks a button of the plugin, answering the windows it opens.
		/// </summary>
		void Click(Control Owner, string Button, params object[] Answers)
		{
			// Calls the private handler named after the button, e.g. "btnAdd_Click", with a null
			// sender.
			Answering(delegate { Owner.GetType().GetMethod(Button + "_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Owner, new object[] { null, EventArgs.Empty }); }, Answers);
		}

		static Action<Form> Fill(string Member, object Value, params object[] More)
		{
			return delegate(Form form)
			{
				form.GetType().GetProperty(Member).SetValue(form, Value, null);
				// More holds name and value pairs; a trailing name without a value is ignored.
				for (int i = 0; i + 1 < More.Length; i += 2)
					form.GetType().GetProperty((string)More[i]).SetValue(form, More[i + 1], null);
			};
		}

		static ListView List(Control Plugin)
		{
			// Searches nested controls too and takes the first match; throws when there is none.
			return (ListView)Plugin.Controls.Find("lvwItems", true)[0];
		}

		/// <summary>
		/// Ticks the rows whose column Column reads one of Texts.
		/// </summary>
		static void Tick(Control Plugin, int Column, params string[] Texts)
		{
			// Only ticks; rows already ticked stay ticked.
			foreach (ListViewItem item in List(Plugin).Items)
				if (Array.IndexOf(Texts, item.SubItems[Column].Text) >= 0)
					item.Checked = true;
		}

		string Notes(string Folder)
		{
			return Path.Combine(root, "Notes", Folder);
		}

		static string[] Names(string Folder)
		{
			// A folder never made reads as empty, so "no notes" holds either way.
			if (!Directory.Exists(Folder))
				return new string[0];
			string[] names = Directory.GetFiles(Folder);
			for (int i = 0; i < names.Length; i++)
				names[i] = Path.GetFileName(names[i]);
			// Sorted, so comparisons do not depend on the order the file system lists files in.
			Array.Sort(names);
			return names;
		}

		static string Note(string File)
		{
			return System.IO.File.ReadAllText(File, Encoding.Unicode);
		}

		void WeatherPage(string Code, string Query, string Text)
		{
			Page(WeatherUrl + Code + "?cc=*&dayf=" + Query, Text);
		}
		#endregion

		#region Weather Channel
		[Fact]
		public void Weather_LocationsAddedEditedRemovedTickedSyncedAndCleared()
		{
			WeatherPage("USNY0996", "2&ut=F&ud=m&us=m&up=i", DataFile("Weather.xml"));
			// The same forecast with place and unit changed, so "68&deg;C" shows the unit comes
			// from ut.
			WeatherPage("UKXX0085", "1&ut=C&ud=k&us=k&up=m", DataFile("Weather.xml").Replace("New York, NY", "London, UK").Replace("<ut>F</ut>", "<ut>C</ut>"));
			GenericPlugin weather = Load("WeatherChannel");

			Click(weather, "btnAdd", Fill("Code", "USNY0996", "Days", 2, "TemperatureScale", "Imperial", "Description", "New York"));
			Click(weather, "btnAdd", Fill("Code", "UKXX0085", "Days", 1, "TemperatureScale", "Metric", "Description", "London"));
			Click(weather, "btnAdd", Fill("Code", "XXXX0000", "Days", 1, "TemperatureScale", "Metric", "Description", "Nowhere"));
			List(weather).Items[0].Selected = true;
			Click(weather, "btnEdit", Fill("Description", "Manhattan"));
			List(weather).Items[2].Selected = true;
			Click(weather, "btnRemove", DialogResult.Yes);
			// Column 3 holds the description.
			Tick(weather, 3, "Manhattan", "London");
			Click(weather, "btnSync");

			string folder = Notes("Weather Channel");
			Assert.Equal(new string[] { "London.txt", "Manhattan.txt" }, Names(folder));
			string london = Note(Path.Combine(folder, "London.txt"));
			Assert.StartsWith("<TITLE>London</TITLE>", london);
			Assert.Contains("London, UK", london);
			Assert.Contains("Temp: 68&deg;C", london);
			// London asks for one day, so the second day's name appears only in Manhattan.
			Assert.DoesNotContain("Tuesday", london);
			Assert.Contains("Tuesday", Note(Path.Combine(folder, "Manhattan.txt")));

			Click(weather, "btnCleariPod", DialogResult.Yes);
			Assert.False(Directory.Exists(folder));
			FullSyncAndRemoveAll(folder, 2);
			// With the location dialogs left out, only the two confirmations remain, in this
			// order.
			Assert.Equal(new string[] { "Confirm Delete", "Verify Clear Data" }, boxes.FindAll(delegate(string s) { return !s.StartsWith("Weather Location"); }).ToArray());
		}

		[Fact]
		public void Weather_RejectedCodeOrNonXmlPageGivesTheCodesMessagesAndNoNote()
		{
			// An error document, an HTML page and no page at all must each give their own caption,
			// in list order.
			WeatherPage("USNY0996", "1&ut=F&ud=m&us=m&up=i", "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\n<error><err type=\"0\">Invalid location provided.</err></error>");
			WeatherPage("USMA0046", "1&ut=F&ud=m&us=m&up=i", "<html><body>Service unavailable</body></html>");
			GenericPlugin weather = Load("WeatherChannel");
			Click(weather, "btnAdd", Fill("Code", "USNY0996", "Days", 1, "Description", "Home"));
			Click(weather, "btnAdd", Fill("Code", "USMA0046", "Days", 1, "Description", "Work"));
			Click(weather, "btnAdd", Fill("Code", "MISSING1", "Days", 1, "Description", "Away"));
			Tick(weather, 3, "Home", "Work", "Away");
			// Drops the captions of the Add dialogs.
			boxes.Clear();

			Click(weather, "btnSync");

			Assert.Equal(new string[] { "Invalid RSS Feed", "Forecast Unavailable", "Web Download Error" }, boxes.ToArray());
			Assert.Empty(Names(Notes("Weather Channel")));
		}

		[Fact]
		public void Weather_ForecastXmlRules()
		{
			// Days are matched on their d attribute, not their order; N/A values get no unit; the
			// days count limits the forecast; a missing head child loses the whole location.
			string xml = DataFile("Weather.xml");
			int first = xml.IndexOf("<day d=\"0\""), second = xml.IndexOf("<day d=\"1\""), end = xml.IndexOf("</dayf>");
			// Puts the day 1 block before the day 0 block and leaves the rest as it was.
			string swapped = xml.Substring(0, first) + xml.Substring(second, end - second) + xml.Substring(first, second - first) + xml.Substring(end);
			WeatherPage("USNY0996", "2&ut=F&ud=m&us=m&up=i", swapped);
			// Without ur in the head the second location must give no note at all.
			WeatherPage("USNY0997", "2&ut=F&ud=m&us=m&up=i", xml.Replace("<ur>in</ur>", ""));
			GenericPlugin weather = Load("WeatherChannel");
			Click(weather, "btnAdd", Fill("Code", "USNY0996", "Days", 2, "Description", "Swapped"));
			Click(weather, "btnAdd", Fill("Code", "USNY0997", "Days", 2, "Description", "Broken"));
			Tick(weather, 3, "Swapped", "Broken");
			boxes.Clear();

			Answering(delegate { weather.Synchronize(); });

			string note = Note(Path.Combine(Notes("Weather Channel"), "Swapped.txt"));
			Assert.True(note.IndexOf("Monday") < note.IndexOf("Tuesday"));
			Assert.Contains("High: 79&deg;F\r\nLow: N/A\r\n", note);
			Assert.Contains("Wind Gusts: N/A\r\n", note);
			Assert.Contains("Barometer: 30.12 in (rising)", note);
			Assert.Equal(new string[] { "Swapped.txt" }, Names(Notes("Weather Channel")));
			Assert.Equal(new string[] { "Transfer Weather Error" }, boxes.ToArray());
		}
		#endregion

		#region Horoscope
		[Fact]
		public void Horoscope_TickedSignsSyncedAndCleared()
		{
			foreach (string sign in new string[] { "Aries", "Leo" })
				Page(HoroscopeUrl + sign, DataFile("Horoscope.html").Replace("SIGN", sign));
			GenericPlugin horoscope = Load("Horoscope");
			// All twelve signs are listed whether or not a page exists.
			Assert.Equal(12, List(horoscope).Items.Count);
			Tick(horoscope, 2, "Aries", "Leo");

			Click(horoscope, "btnSync");

			string folder = Notes("Horoscopes");
			Assert.Equal(new string[] { "Aries.txt", "Leo.txt" }, Names(folder));
			string leo = Note(Path.Combine(folder, "Leo.txt"));
			Assert.StartsWith("<TITLE>Leo</TITLE>", leo);
			Assert.Contains("\nA friend's news lifts your spirits, Leo. Say \"yes\" to the plan & enjoy it.", leo);

			Click(horoscope, "btnCleariPod", DialogResult.Yes);
			Assert.False(Directory.Exists(folder));
			FullSyncAndRemoveAll(folder, 2);
		}

		[Fact]
		public void Horoscope_MarkersAndFailedDownloads()
		{
			// The forecast is the cell after "Daily Teen Forecast", not the first cell of the page;
			// a sign whose page is missing gets no note while the others still do.
			Page(HoroscopeUrl + "Leo", DataFile("Horoscope.html").Replace("SIGN", "Leo").Replace("<td class=\"nav\">Daily Overview", "<td>Menu<br>\nDaily Overview"));
			GenericPlugin horoscope = Load("Horoscope");
			Tick(horoscope, 2, "Aries", "Leo");

			Answering(delegate { horoscope.Synchronize(); });

			Assert.Equal(new string[] { "Leo.txt" }, Names(Notes("Horoscopes")));
			Assert.Contains("friend's news lifts your spirits, Leo", Note(Path.Combine(Notes("Horoscopes"), "Leo.txt")));
			Assert.DoesNotContain("Overview", Note(Path.Combine(Notes("Horoscopes"), "Leo.txt")));
		}
		#endregion

		#region RSS News
		void FeedPages(string Feed)
		{
			Page(FeedUrl, Feed);
			// Each story's page is named after its first word, lower-cased, e.g. "bridge.html".
			foreach (string title in new string[] { "Bridge reopens", "Library extends hours", "Market day" })
				Page("http://news.example.org/" + title.Split(' ')[0].ToLower() + ".html", DataFile("Story.html").Replace("TITLE", title));
		}

		[Fact]
		public void RssNews_FeedsAddedSuggestedSetUpSyncedAndCleared()
		{
			FeedPages(DataFile("News.xml"));
			GenericPlugin news = Load("RSSNews");

			// PullLinkedPages makes the note carry the linked story too, checked below as "Full
			// Story".
			Click(news, "btnAdd", Fill("Description", "Town", "URL", FeedUrl, "PullLinkedPages", true));
			Click(news, "btnAdd", Fill("Description", "Gone", "URL", "http://news.example.org/gone.xml"));
			List(news).Items[1].Selected = true;
			Click(news, "btnRemove", DialogResult.Yes);
			List(news).Items[0].Selected = true;
			Click(news, "btnEdit", Fill("Description", "Town News"));
			// The first two suggested feeds are ticked; the dialog then closes on OK and they are
			// added after Town News.
			Click(news, "btnSuggestions", (Action<Form>)delegate(Form form)
			{
				ListView feeds = (ListView)form.Controls.Find("lvwFeeds", true)[0];
				feeds.Items[0].Checked = true;
				feeds.Items[1].Checked = true;
			});
			Click(news, "btnSettings", (Action<Form>)delegate(Form form)
			{
				((NumericUpDown)form.Controls.Find("nudRetentionDays", true)[0]).Value = 3;
				((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
			});
			// The constructor stored 5, so "3" can only come from the dialog.
			Assert.Equal("3", new SettingsDB().Get("RSS News", "RetentionDays", "5"));
			Assert.Equal(new string[] { "Town News", "BBC News - World", "NASA Breaking News" }, Column(news, 2));
			Tick(news, 2, "Town News");

			Click(news, "btnSync");

			string folder = Path.Combine(Notes("RSS News"), "Town News");
			Assert.Equal(new string[] { "Bridge reopens.txt", "Library extends hours.txt", "Market day.txt" }, Names(folder));
			string bridge = Note(Path.Combine(folder, "Bridge reopens.txt"));
			Assert.Contains("Bridge reopens\r\nBy: ann@news.example.org\r\n", bridge);
			Assert.Contains("The old bridge reopens on Monday.", bridge);
			Assert.Contains("Full Story", bridge);
			Assert.Contains("The whole story of Bridge reopens, told in full.", bridge);

			Click(news, "btnCleariPod", DialogResult.Yes);
			Assert.False(Directory.Exists(Notes("RSS News")));
			FullSyncAndRemoveAll(Notes("RSS News"), 3);
		}

		static string[] Column(Control Plugin, int Column)
		{
			List<string> texts = new List<string>();
			foreach (ListViewItem item in List(Plugin).Items)
				texts.Add(item.SubItems[Column].Text);
			return texts.ToArray();
		}

		[Fact]
		public void RssNews_DatesAndRetention()
		{
			// Items are taken once: the next sync takes only items dated after the newest one seen
			// (time zones counted); notes older than the retention days are removed, newer kept.
			FeedPages(DataFile("News.xml"));
			GenericPlugin news = Load("RSSNews");
			// A feed that cannot be read is reported, and the feeds after it still sync.
			Click(news, "btnAdd", Fill("Description", "Gone", "URL", "http://news.example.org/gone.xml"));
			Click(news, "btnAdd", Fill("Description", "Town", "URL", FeedUrl));
			// Gone comes first in the list, so Town syncs after the failing feed.
			Tick(news, 2, "Town", "Gone");
			boxes.Clear();
			Answering(delegate { news.Synchronize(); });
			Assert.Equal(new string[] { "Error" }, boxes.ToArray());
			string folder = Path.Combine(Notes("RSS News"), "Town");
			File.SetLastWriteTime(Path.Combine(folder, "Market day.txt"), DateTime.Now.AddDays(-6));
			File.SetLastWriteTime(Path.Combine(folder, "Library extends hours.txt"), DateTime.Now.AddDays(-4));
			// Aged six days (past five), aged four, and deleted; the deleted one must not be
			// fetched again.
			File.Delete(Path.Combine(folder, "Bridge reopens.txt"));

			// Late, 05:30 -0400, is 09:30 UTC; Early, 10:59 +0200, is 08:59 UTC; only Late is
			// taken.
			FeedPages(DataFile("News.xml").Replace("10:00:00 GMT</lastBuildDate>", "12:00:00 GMT</lastBuildDate>")
				.Replace("</channel>", "<item><title>Late</title><pubDate>Mon, 02 Jun 2025 05:30:00 -0400</pubDate></item><item><title>Early</title><pubDate>Mon, 02 Jun 2025 10:59:00 +0200</pubDate></item></channel>"));
			Answering(delegate { news.Synchronize(); });

			Assert.Equal(new string[] { "Late.txt", "Library extends hours.txt" }, Names(folder));
		}
		#endregion
	}
}
