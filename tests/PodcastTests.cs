using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using iTunesLib;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;
using Galsato.Mark.Ellatec.Plugins.PodcastPlugin;

namespace Galsato.Mark.Ellatec.Tests
{
	/// <summary>
	/// The Podcast plugin as the main window loads it. Feeds, the directory and the episodes come from
	/// the web stand-in (reached through the Proxy settings, serving a copy of PodcastData/pages);
	/// episodes go into the iTunes stand-in's library, notes onto a stand-in iPod.
	/// </summary>
	public class PodcastTests : IDisposable
	{
		private const string AlphaUrl = "http://feeds.example.com/alpha.xml";
		private const string BetaUrl = "http://feeds.example.com/beta.xml";

		private string temp, pages, downloads, root;
		private WebStandIn.WebStandIn web;
		private ArrayList handlers = new ArrayList();
		private List<string> unexpected = new List<string>();
		private Timer dialogTimer = new Timer();

		public PodcastTests()
		{
			temp = Path.Combine(Path.GetTempPath(), "podcast-" + Guid.NewGuid().ToString("N"));
			pages = Path.Combine(temp, "pages");
			// A copy, so a test may change its pages without touching the shared data.
			CopyFolder(Path.Combine(Path.GetDirectoryName(typeof(PodcastTests).Assembly.Location), "..", "tests", "PodcastData", "pages"), pages);
			web = new WebStandIn.WebStandIn(pages, 0);
			web.Start();
			// Ends in a separator, so downloads + "ep1.mp3" is the full path the tests compare
			// with.
			downloads = Path.Combine(temp, "downloads") + Path.DirectorySeparatorChar;
			Environment.SetEnvironmentVariable("ITUNES_LIBRARY", Path.Combine(temp, "iTunes", "iTunes Library.xml"));

			SettingsDB settings = new SettingsDB();
			settings.Set("Proxy", "ProxyUsed", "True");
			settings.Set("Proxy", "ProxyAddress", "127.0.0.1");
			settings.Set("Proxy", "ProxyPort", web.Port.ToString());
			settings.Set("Notes Library", "NoteLocation", "N");
			settings.Set("Notes Library", "IncludeAppFolder", "False");
			settings.Set("Podcast", "PlaylistName", "Podcasts");
			// Three days: the retention test ages one episode to ten.
			settings.Set("Podcast", "RetentionDays", "3");
			settings.Set("Podcast", "MakeBookmarkable", "False");
			settings.Set("Podcast", "UseiTunes", "True");
			settings.Set("Podcast", "PodcastDirectory", downloads);
			// A fresh start: no podcasts, no download history, and no proxy chosen yet in this process.
			File.Delete(DataFile("Podcast.xml"));
			File.Delete(DataFile("Podcast Downloads.xml"));
			// DefaultWebProxy is shared by the whole process; reset so a proxy set by an earlier
			// test does not carry over.
			WebRequest.DefaultWebProxy = new WebProxy();
			root = TestHost.NewiPod();
			// As on a real iPod, a song database (empty), which the Song Browser plugin reads.
			StandIniPod.StandIniPod.AddSongs(root, "Test iPod", new ArrayList());

			// Answers the dialogs the test expects; closes any other message box and keeps its caption and text.
			dialogTimer.Interval = 50;
			// Ticks on the UI thread, so it runs inside the modal loop a PerformClick waits in.
			dialogTimer.Tick += new EventHandler(dialogTimer_Tick);
			dialogTimer.Start();
		}

		public void Dispose()
		{
			dialogTimer.Dispose();
			web.Stop();
			// Leaves no podcasts behind for the full syncs of other tests.
			File.Delete(DataFile("Podcast.xml"));
			File.Delete(DataFile("Podcast Downloads.xml"));
			Environment.SetEnvironmentVariable("ITUNES_LIBRARY", null);
			Directory.Delete(temp, true);
		}

		#region Jobs

		[Fact]
		public void PodcastsAreAddedTickedEditedAndRemoved()
		{
			using(MainForm form = Open())
			{
				Control podcast = TestHost.GetPlugin(form, "Podcast");
				ListView list = TestHost.Find<ListView>(podcast, "lvwItems");

				// Registered before the click, since the click does not return until the dialog is
				// closed.
				OnDialog("Edit", delegate(Form dlg)
				{
					TestHost.Find<TextBox>(dlg, "txtDescription").Text = "Alpha";
					TestHost.Find<TextBox>(dlg, "txtURL").Text = AlphaUrl;
					TestHost.Find<Button>(dlg, "btnOK").PerformClick();
					return true;
				});
				TestHost.Find<Button>(podcast, "btnAdd").PerformClick();
				Assert.Equal("Alpha", list.Items[0].SubItems[2].Text);
				list.Items[0].Checked = true;
				// Ticking the row is stored at once, without any OK.
				Assert.True(Convert.ToBoolean(Feeds().Rows[0]["sync"]));

				// Starts at Now, so MinValue below can only come from the dialog.
				DateTime shown = DateTime.Now;
				list.Items[0].Selected = true;
				OnDialog("Edit", delegate(Form dlg)
				{
					shown = ((Edit)dlg).LastSyncTime;
					TestHost.Find<TextBox>(dlg, "txtDescription").Text = "Alpha Tech Talk";
					TestHost.Find<Button>(dlg, "btnOK").PerformClick();
					return true;
				});
				TestHost.Find<Button>(podcast, "btnEdit").PerformClick();
				Assert.Equal(DateTime.MinValue, shown);
				DataRow row = Feeds().Rows[0];
				Assert.Equal("Alpha Tech Talk", row["description"]);
				Assert.Equal(AlphaUrl, row["url"]);

				list.Items[0].Selected = true;
				OnMessageBox("Yes");
				TestHost.Find<Button>(podcast, "btnRemove").PerformClick();
				Assert.Empty(list.Items);
				Assert.Equal(0, Feeds().Rows.Count);
				Assert.Empty(unexpected);
			}
		}

		[Fact]
		public void DirectoryAddsTheTickedFeedsNotYetListed()
		{
			using(MainForm form = Open())
			{
				Control podcast = TestHost.GetPlugin(form, "Podcast");
				// First only one feed, from inside the folder once it is opened.
				int waits = 0;
				OnDialog("OPMLBrowser", delegate(Form dlg)
				{
					TreeView tree = TestHost.Find<TreeView>(dlg, "tvwItems");
					if(tree.Nodes.Count == 0 && ++waits < 100) return false;
					TreeNode folder = tree.Nodes[0];
					Assert.Equal("Technology", folder.Text);
					folder.Expand();
					folder.Nodes[0].Checked = true;
					TestHost.Find<Button>(dlg, "btnOK").PerformClick();
					return true;
				});
				TestHost.Find<Button>(podcast, "btnOPML").PerformClick();
				Assert.Equal(1, Feeds().Rows.Count);

				// Then the whole folder: only the feed not yet listed is added.
				OnDialog("OPMLBrowser", delegate(Form dlg)
				{
					TreeView tree = TestHost.Find<TreeView>(dlg, "tvwItems");
					if(tree.Nodes.Count == 0) return false;
					tree.Nodes[0].Checked = true;
					TestHost.Find<Button>(dlg, "btnOK").PerformClick();
					return true;
				});
				TestHost.Find<Button>(podcast, "btnOPML").PerformClick();
				DataTable feeds = Feeds();
				Assert.Equal(2, feeds.Rows.Count);
				// Alpha was added from the directory unticked; Beta gets the next id, 2.
				Assert.Equal("Alpha Tech Talk|" + AlphaUrl + "|False", feeds.Rows[0]["description"] + "|" + feeds.Rows[0]["url"] + "|" + feeds.Rows[0]["sync"]);
				Assert.Equal("Beta Bytes|" + BetaUrl + "|2", feeds.Rows[1]["description"] + "|" + feeds.Rows[1]["url"] + "|" + feeds.Rows[1]["id"]);
				Assert.Equal(2, TestHost.Find<ListView>(podcast, "lvwItems").Items.Count);
				Assert.Empty(unexpected);
			}
		}

		[Fact]
		public void SettingsDialogShowsAndSavesThePodcastKeys()
		{
			using(MainForm form = Open())
			{
				string playlist = "";
				OnDialog("Settings", delegate(Form dlg)
				{
					playlist = TestHost.Find<TextBox>(dlg, "txtPlaylistName").Text;
					TestHost.Find<TextBox>(dlg, "txtPlaylistName").Text = "My Casts";
					TestHost.Find<NumericUpDown>(dlg, "numRetentionDays").Value = 7;
					TestHost.Find<CheckBox>(dlg, "chkMakeBookmarkable").Checked = true;
					TestHost.Find<CheckBox>(dlg, "chkUseiTunes").Checked = false;
					TestHost.Find<TextBox>(dlg, "txtPodcastDirectory").Text = temp;
					TestHost.Find<Button>(dlg, "btnOK").PerformClick();
					return true;
				});
				TestHost.Find<Button>(TestHost.GetPlugin(form, "Podcast"), "btnSettings").PerformClick();
				// The dialog first shows the stored name.
				Assert.Equal("Podcasts", playlist);
				SettingsDB settings = new SettingsDB();
				Assert.Equal("My Casts|7|True|False|" + temp, settings.Get("Podcast", "PlaylistName", "") + "|" + settings.Get("Podcast", "RetentionDays", "")
					+ "|" + settings.Get("Podcast", "MakeBookmarkable", "") + "|" + settings.Get("Podcast", "UseiTunes", "") + "|" + settings.Get("Podcast", "PodcastDirectory", ""));
			}
		}

		[Fact]
		public void FullSyncDownloadsNewEpisodesIntoiTunesAndNotesOnlyOnce()
		{
			// Beta unticked, so only Alpha is synced.
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue }, new object[] { "Beta Bytes", BetaUrl, false, DateTime.MinValue });
			using(MainForm form = Open())
			{
				form.SynchronizeAll();
				// Other plugins may show boxes during a full sync; only those naming Podcast
				// count.
				Assert.Empty(unexpected.FindAll(delegate(string box) { return box.Contains("Podcast"); }));
				AssertAlphaSynced();
				// The last sync time is the newest episode's date, 11 December 09:00 UTC.
				Assert.Equal(new DateTime(2025, 12, 11, 9, 0, 0, DateTimeKind.Utc), Convert.ToDateTime(Feeds().Rows[0]["lastsync"]).ToUniversalTime());

				// Nothing new: nothing is downloaded, added or noted again.
				File.Delete(downloads + "ep1.mp3");
				form.SynchronizeAll();
				Assert.Empty(unexpected.FindAll(delegate(string box) { return box.Contains("Podcast"); }));
				Assert.False(File.Exists(downloads + "ep1.mp3"));
				Assert.Equal(2, History().Rows.Count);
				Assert.Equal(2, Playlist().Tracks.Count);
				Assert.Equal(2, Directory.GetFiles(NotesFolder("Alpha Tech Talk")).Length);
			}
		}

		[Fact]
		public void CleariPodRemovesNotesFilesHistoryAndTracks()
		{
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue });
			using(MainForm form = Open())
			{
				Control podcast = TestHost.GetPlugin(form, "Podcast");
				TestHost.Find<Button>(podcast, "btnSync").PerformClick();
				AssertAlphaSynced();

				OnMessageBox("Yes");
				TestHost.Find<Button>(podcast, "btnCleariPod").PerformClick();
				Assert.Empty(unexpected);
				Assert.False(Directory.Exists(Path.Combine(root, "Notes", "Podcasts")));
				Assert.Empty(Directory.GetFiles(downloads));
				Assert.Equal(0, History().Rows.Count);
				Assert.Equal(0, Playlist().Tracks.Count);
				Assert.Equal(0, new iTunesAppClass().LibraryPlaylist.Search("Episode", ITPlaylistSearchField.ITPlaylistSearchFieldVisible).Count);
				// Cleared to MinValue, so the next sync takes every episode again.
				Assert.Equal(DateTime.MinValue, Convert.ToDateTime(Feeds().Rows[0]["lastsync"]));
			}
		}

		#endregion

		#region Rules

		[Fact]
		public void OnlyAudioEpisodesNewerThanTheLastSyncAreTaken()
		{
			// Beside the two audio episodes of 4 and 11 December: one older than the last sync, one
			// without a date (always new), and a newer one that is not audio.
			File.Copy(Path.Combine(pages, "media.example.com", "alpha", "ep1.mp3"), Path.Combine(pages, "media.example.com", "alpha", "old.mp3"));
			File.Copy(Path.Combine(pages, "media.example.com", "alpha", "ep1.mp3"), Path.Combine(pages, "media.example.com", "alpha", "undated.m4p"));
			File.WriteAllText(Path.Combine(pages, "media.example.com", "alpha", "notes.pdf"), "%PDF");
			string feed = File.ReadAllText(Path.Combine(pages, "feeds.example.com", "alpha.xml")).Replace("</channel>",
				Item("Old show", "Mon, 01 Dec 2025 09:00:00 GMT", "old.mp3") + Item("Undated show", "", "undated.m4p") + Item("Show notes", "Fri, 12 Dec 2025 09:00:00 GMT", "notes.pdf") + "</channel>");
			File.WriteAllText(Path.Combine(pages, "feeds.example.com", "alpha.xml"), feed);
			// Last sync 2 December: Old (1 December) is skipped, ep1 and ep2 (4 and 11 December)
			// and the undated one are taken, and the PDF is not audio.
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, new DateTime(2025, 12, 2) });

			using(MainForm form = Open())
			{
				TestHost.Find<Button>(TestHost.GetPlugin(form, "Podcast"), "btnSync").PerformClick();
				Assert.Empty(unexpected);
				string[] files = Directory.GetFiles(downloads);
				Array.Sort(files);
				Assert.Equal(new string[] { downloads + "ep1.mp3", downloads + "ep2.mp3", downloads + "undated.m4p" }, files);
				Assert.Equal(3, History().Rows.Count);
				// The newest date seen, the one of the episode that is not audio included.
				Assert.Equal(new DateTime(2025, 12, 12, 9, 0, 0, DateTimeKind.Utc), Convert.ToDateTime(Feeds().Rows[0]["lastsync"]).ToUniversalTime());
			}
		}

		[Fact]
		public void AFeedThatCannotBeReadIsReportedAndTheOthersStillSync()
		{
			WriteFeeds(new object[] { "Gone", "http://feeds.example.com/gone.xml", true, DateTime.MinValue }, new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue });
			using(MainForm form = Open())
			{
				TestHost.Find<Button>(TestHost.GetPlugin(form, "Podcast"), "btnSync").PerformClick();
				Assert.Single(unexpected);
				// Caption and text joined by the timer; the caption is the feed's description.
				Assert.Contains("Gone:", unexpected[0]);
				AssertAlphaSynced();
				// Row 1 is Alpha, after the failing feed.
				Assert.Equal(new DateTime(2025, 12, 11, 9, 0, 0, DateTimeKind.Utc), Convert.ToDateTime(Feeds().Rows[1]["lastsync"]).ToUniversalTime());
			}
		}

		[Fact]
		public void AnEpisodeOfEarlierTodayIsDownloadedOnceOverTwoSyncsAndCleared()
		{
			// Episode 2 (and so the feed) published a minute ago: earlier today, unless the test starts just after midnight.
			string feed = Path.Combine(pages, "feeds.example.com", "alpha.xml");
			// Formatted "r", the same form as the feed's other dates; with today's date both syncs
			// must still give each episode once.
			File.WriteAllText(feed, File.ReadAllText(feed).Replace("Thu, 11 Dec 2025 09:00:00 GMT", DateTime.UtcNow.AddMinutes(-1).ToString("r")));
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue });
			using(MainForm form = Open())
			{
				Control podcast = TestHost.GetPlugin(form, "Podcast");
				TestHost.Find<Button>(podcast, "btnSync").PerformClick();
				TestHost.Find<Button>(podcast, "btnSync").PerformClick();
				Assert.Empty(unexpected);
				Assert.Equal(2, History().Rows.Count);
				Assert.Equal(2, Playlist().Tracks.Count);
				Assert.Equal(2, Directory.GetFiles(NotesFolder("Alpha Tech Talk")).Length);

				OnMessageBox("Yes");
				TestHost.Find<Button>(podcast, "btnCleariPod").PerformClick();
				Assert.Empty(unexpected);
				Assert.Equal(0, Playlist().Tracks.Count);
			}
		}

		[Fact]
		public void RetentionRemovesOldEpisodesAndNotesEvenBeforeRecentOnes()
		{
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue });
			using(MainForm form = Open())
			{
				TestHost.Find<Button>(TestHost.GetPlugin(form, "Podcast"), "btnSync").PerformClick();
			}
			AssertAlphaSynced();
			// Episode 2 (the first row) was downloaded and noted ten days ago; episode 1 today.
			DataSet history = new DataSet();
			history.ReadXml(DataFile("Podcast Downloads.xml"), XmlReadMode.ReadSchema);
			// Row 0 is episode 2; ten days is past the three-day retention.
			history.Tables[0].Rows[0]["downloaddate"] = DateTime.Today.AddDays(-10);
			history.WriteXml(DataFile("Podcast Downloads.xml"), XmlWriteMode.WriteSchema);
			// The note's own time is aged too, as episode 2's note must be removed as well.
			File.SetLastWriteTime(Path.Combine(NotesFolder("Alpha Tech Talk"), "Episode 2 - Small disks.txt"), DateTime.Today.AddDays(-10));

			using(MainForm form = Open())
			{
				TestHost.Find<Button>(TestHost.GetPlugin(form, "Podcast"), "btnSync").PerformClick();
				Assert.Empty(unexpected);
				Assert.Equal(new string[] { downloads + "ep1.mp3" }, Directory.GetFiles(downloads));
				Assert.Equal(new string[] { Path.Combine(NotesFolder("Alpha Tech Talk"), "Episode 1 - Hello.txt") }, Directory.GetFiles(NotesFolder("Alpha Tech Talk")));
				Assert.Equal("Episode 1 - Hello", History().Rows[0]["tracktitle"]);
				Assert.Equal(1, History().Rows.Count);
				// iTunes track collections start at 1.
				Assert.Equal("Episode 1 - Hello", Playlist().Tracks[1].Name);
				Assert.Equal(1, Playlist().Tracks.Count);
			}
		}

		[Fact]
		public void BookmarkableEpisodesAreConvertedAndClearedWithTheirDownloads()
		{
			new SettingsDB().Set("Podcast", "MakeBookmarkable", "True");
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue });
			using(MainForm form = Open())
			{
				Control podcast = TestHost.GetPlugin(form, "Podcast");
				TestHost.Find<Button>(podcast, "btnSync").PerformClick();
				Assert.Empty(unexpected);
				IITTrackCollection tracks = Playlist().Tracks;
				Assert.Equal(2, tracks.Count);
				string[] files = new string[] { ((IITFileOrCDTrack)tracks[1]).Location, ((IITFileOrCDTrack)tracks[2]).Location };
				// The bookmarkable copy has the .m4b extension.
				Assert.EndsWith("ep2.m4b", files[0]);
				Assert.True(File.Exists(files[1]));
				// Only the bookmarkable tracks stay in the library, and the encoder is as it was.
				Assert.Equal(2, new iTunesAppClass().LibraryPlaylist.Search("Episode", ITPlaylistSearchField.ITPlaylistSearchFieldVisible).Count);
				Assert.Equal("MP3", new iTunesAppClass().CurrentEncoder.Format);

				OnMessageBox("Yes");
				TestHost.Find<Button>(podcast, "btnCleariPod").PerformClick();
				Assert.Empty(unexpected);
				Assert.False(File.Exists(files[0]) || File.Exists(files[1]));
				Assert.Empty(Directory.GetFiles(downloads));
			}
		}

		[Fact]
		public void WithoutiTunesEpisodesAreDownloadedOnceAndNothingElse()
		{
			new SettingsDB().Set("Podcast", "UseiTunes", "False");
			WriteFeeds(new object[] { "Alpha Tech Talk", AlphaUrl, true, DateTime.MinValue });
			using(MainForm form = Open())
			{
				Button sync = TestHost.Find<Button>(TestHost.GetPlugin(form, "Podcast"), "btnSync");
				sync.PerformClick();
				sync.PerformClick();
				Assert.Empty(unexpected);
				Assert.Equal(2, Directory.GetFiles(downloads).Length);
				Assert.Equal(2, History().Rows.Count);
				Assert.Equal(downloads + "ep1.mp3", History().Rows[1]["downloadpath"].ToString().Replace(@"/\", "/"));
				Assert.False(Directory.Exists(Path.Combine(root, "Notes", "Podcasts")));
				// No playlist is made when iTunes is switched off.
				Assert.Null(new iTunesAppClass().LibrarySource.Playlists.get_ItemByName("Podcasts"));
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// The main window on the stand-in iPod, as TestHost opens it, with the Podcast plugin brought
		/// to the front (as its toolbar button does); boxes that other plugins show while it loads are
		/// closed and forgotten.
		/// </summary>
		private MainForm Open()
		{
			MainForm form = TestHost.OpenMainForm(root);
			// ShowPlugin is private, so it is called by reflection.
			form.GetType().GetMethod("ShowPlugin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { TestHost.GetPlugin(form, "Podcast") });
			Application.DoEvents();
			// Forgets boxes from loading, so a test sees only what its own steps show.
			unexpected.Clear();
			return form;
		}

		/// <summary>
		/// What one sync of the Alpha feed makes: both episodes downloaded, in the playlist, noted with
		/// their Listen links, and in the history.
		/// </summary>
		private void AssertAlphaSynced()
		{
			Assert.True(File.Exists(downloads + "ep1.mp3"));
			Assert.True(File.Exists(downloads + "ep2.mp3"));
			IITTrackCollection tracks = Playlist().Tracks;
			// Newest first; indexes start at 1.
			Assert.Equal("Episode 2 - Small disks|Episode 1 - Hello", tracks[1].Name + "|" + tracks[2].Name);
			string note = File.ReadAllText(Path.Combine(NotesFolder("Alpha Tech Talk"), "Episode 2 - Small disks.txt"), Encoding.Unicode);
			Assert.StartsWith("<TITLE>Episode 2 - Small disks</TITLE>", note);
			Assert.Contains("By: Ann Alpha", note);
			Assert.Contains("<A HREF=\"ipod:music?playlist=Podcasts&song=Episode 2 - Small disks\">Listen</A>", note);
			Assert.True(File.Exists(Path.Combine(NotesFolder("Alpha Tech Talk"), "Episode 1 - Hello.txt")));
			DataTable history = History();
			Assert.Equal(2, history.Rows.Count);
			// The download date must read as DateTime.Today, i.e. the day only, at midnight.
			Assert.Equal("Podcasts|Episode 2 - Small disks|Ann Alpha|Alpha Tech Talk|http://media.example.com/alpha/ep2.mp3|" + DateTime.Today,
				history.Rows[0]["playlist"] + "|" + history.Rows[0]["tracktitle"] + "|" + history.Rows[0]["trackartist"] + "|" + history.Rows[0]["trackalbum"]
				+ "|" + history.Rows[0]["sourceurl"] + "|" + Convert.ToDateTime(history.Rows[0]["downloaddate"]));
		}

		private static string Item(string Title, string PubDate, string File)
		{
			// An empty date leaves pubDate out, giving an undated item.
			return "<item><title>" + Title + "</title><description>x</description>" + (PubDate.Length > 0 ? "<pubDate>" + PubDate + "</pubDate>" : "")
				+ "<enclosure url=\"http://media.example.com/alpha/" + File + "\" /></item>";
		}

		/// <summary>
		/// Writes the plugin's podcast list: rows of description, url, sync, lastsync.
		/// </summary>
		private static void WriteFeeds(params object[][] Rows)
		{
			DataSet ds = new DataSet();
			DataTable dt = ds.Tables.Add("podcasts");
			dt.Columns.Add("id", typeof(int));
			dt.Columns.Add("sync", typeof(bool));
			dt.Columns.Add("description", typeof(string));
			dt.Columns.Add("url", typeof(string));
			dt.Columns.Add("lastsync", typeof(DateTime));
			// Rows come as description, url, sync, lastsync and are stored in column order, with
			// ids from 1.
			for(int i = 0; i < Rows.Length; i++) dt.Rows.Add(new object[] { i + 1, Rows[i][2], Rows[i][0], Rows[i][1], Rows[i][3] });
			// Written with the schema, so types survive a read with ReadSchema.
			ds.WriteXml(DataFile("Podcast.xml"), XmlWriteMode.WriteSchema);
		}

		private static DataTable Feeds()
		{
			return ReadTable("Podcast.xml");
		}

		private static DataTable History()
		{
			return ReadTable("Podcast Downloads.xml");
		}

		private static DataTable ReadTable(string Name)
		{
			DataSet ds = new DataSet();
			ds.ReadXml(DataFile(Name), XmlReadMode.ReadSchema);
			return ds.Tables[0];
		}

		private static string DataFile(string Name)
		{
			return Path.Combine(Application.UserAppDataPath, Name);
		}

		private string NotesFolder(string Feed)
		{
			return Path.Combine(root, "Notes", "Podcasts", Feed);
		}

		private static IITUserPlaylist Playlist()
		{
			return (IITUserPlaylist)new iTunesAppClass().LibrarySource.Playlists.get_ItemByName("Podcasts");
		}

		private static void CopyFolder(string From, string To)
		{
			Directory.CreateDirectory(To);
			foreach(string file in Directory.GetFiles(From)) File.Copy(file, Path.Combine(To, Path.GetFileName(file)));
			foreach(string dir in Directory.GetDirectories(From)) CopyFolder(dir, Path.Combine(To, Path.GetFileName(dir)));
		}

		/// <summary>
		/// Works the dialog; false when it is not ready yet (asked again at the next tick).
		/// </summary>
		private delegate bool DialogHandler(Form Dialog);

		/// <summary>
		/// Runs Handler on the next shown form whose class has this name.
		/// </summary>
		private void OnDialog(string ClassName, DialogHandler Handler)
		{
			// Handlers wait in order; only the first is tried against open forms.
			handlers.Add(new object[] { ClassName, Handler });
		}

		/// <summary>
		/// Answers the next message box with the button showing Answer.
		/// </summary>
		private void OnMessageBox(string Answer)
		{
			OnDialog("MessageBoxForm", delegate(Form dlg)
			{
				foreach(Control c in dlg.Controls)
				{
					if(c is Button && c.Text == Answer)
					{
						((Button)c).PerformClick();
						break;
					}
				}
				return true;
			});
		}

		private void dialogTimer_Tick(object sender, EventArgs e)
		{
			foreach(Form f in Application.OpenForms)
			{
				// Hidden forms are skipped.
				if(!f.Visible) continue;
				if(handlers.Count > 0 && ((string)((object[])handlers[0])[0]) == f.GetType().Name)
				{
					try
					{
						// False keeps the handler for the next tick.
						if(((DialogHandler)((object[])handlers[0])[1])(f)) handlers.RemoveAt(0);
					}
					catch(Exception ex)
					{
						// On failure the handler is dropped, the message kept and the form closed,
						// so the waiting click returns and the test fails on unexpected.
						handlers.RemoveAt(0);
						unexpected.Add(ex.Message);
						f.Close();
					}
					// One form per tick.
					return;
				}
				if(f.GetType().Name == "MessageBoxForm")
				{
					// The box's text is read from its private field msgbox_text.
					unexpected.Add(f.Text + ": " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
					f.Close();
					return;
				}
			}
		}

		#endregion
	}
}
