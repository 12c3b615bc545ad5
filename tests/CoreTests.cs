using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Tests
{
	public class CoreTests
	{
		[Fact]
		public void FirstStartSetsUpTheTrialAndShowsTheiTunesReminder()
		{
			// A fresh, empty home per run, so the app finds no earlier data or registry and must
			// behave as on a first start.
			string home = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			ProcessStartInfo psi = new ProcessStartInfo("mono", "Galsato.Mark.Ellatec.App.exe");
			psi.WorkingDirectory = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
			psi.UseShellExecute = false;
			// HOME and XDG_CONFIG_HOME both point into that home, so the data folder and the
			// registry key checked below are created only there.
			psi.EnvironmentVariables["HOME"] = home;
			psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
			Process app = Process.Start(psi);
			try
			{
				string dataPath = Path.Combine(home, ".config", Application.CompanyName, Application.ProductName, Application.ProductVersion);
				// Mirrors where the Mono registry keeps CurrentUser values under HOME; names below
				// the product level are lower-cased, the version is not.
				string trialKey = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", Application.CompanyName.ToLower(), Application.ProductName.ToLower(), Application.ProductVersion, "siasd", "values.xml");
				// Polls at most 300 times at 100 ms, about 30 seconds, and stops as soon as both
				// files exist.
				for(int i = 0; i < 300 && !(File.Exists(Path.Combine(dataPath, "WinIPA.sys")) && File.Exists(trialKey)); i++) Thread.Sleep(100);
				Assert.True(File.Exists(Path.Combine(dataPath, "WinIPA.sys")));
				Assert.Contains("MRTID", File.ReadAllText(trialKey));
				// The process must still be running once the files exist: the first start does not
				// end it.
				Assert.False(app.HasExited);
			}
			finally
			{
				// Killed in finally, so the child process never outlives a failed assertion.
				app.Kill();
			}
		}

		[Fact]
		public void TrialIsInForceAndRegistrationRefusesACode()
		{
			TestHost.BeginBehindTrial();
			Assert.True(AppMain.IsTrial);
			Registration reg = new Registration();
			Assert.False(reg.Register("John Smith", "IPSAGNT-1234-5678-9012"));
			Assert.False(reg.IsRegistered());
			Assert.True(reg.IsTrialPeriod(AppMain.TrialDays));
		}

		[Fact]
		public void MainWindowFindsTheiPodThroughTheSetting()
		{
			string root = TestHost.NewiPod();
			using(MainForm form = TestHost.OpenMainForm(root))
			{
				Assert.Equal(root, form.iPodDrive);
				Assert.Equal("Test iPod", AppMain.iPodName);
				Assert.True(AppMain.iPodMounted);
				// SysInfo, once read, is not held open.
				File.Open(Path.Combine(root, "iPod_Control", "Device", "SysInfo"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
				foreach(GenericPlugin plugin in form.plugins)
				{
					Assert.Equal(root, plugin.iPodDrive);
					Assert.True(plugin.iPodMounted);
				}

				// The disk gone: the window lets go of the iPod.
				Directory.Delete(root, true);
				// Nothing polls for the disk here, so the search is called directly.
				form.FindiPod();
				Assert.Equal("", form.iPodDrive);
				Assert.False(AppMain.iPodMounted);
			}
		}

		[Fact]
		public void PreferencesAreSavedAndReadBackAndScheduleTheNextSync()
		{
			using(MainForm form = TestHost.OpenMainForm(TestHost.NewiPod()))
			{
				DateTime tomorrow = DateTime.Today.AddDays(1);
				// Three-letter day names, e.g. "Tue", match the names of the Preferences controls.
				string day = tomorrow.DayOfWeek.ToString().Substring(0, 3);
				// Every day switched off first, so no sync can be pending and the next one is
				// DateTime.MaxValue.
				foreach(string d in new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" }) new SettingsDB().Set(Application.ProductName, "Sync" + d, "False");
				form.DetermineNextAutoSync();
				Assert.Equal(DateTime.MaxValue, form.nextAutoSync);

				Preferences pref = new Preferences();
				pref.Show();
				TestHost.Find<CheckBox>(pref, "chkSyncOnDock").Checked = true;
				TestHost.Find<CheckBox>(pref, "chkSync" + day).Checked = true;
				// Tomorrow at 21:30 is always in the future, whatever time the test runs.
				TestHost.Find<DateTimePicker>(pref, "dtp" + day).Value = tomorrow.AddHours(21).AddMinutes(30);
				TestHost.Find<Button>(pref, "btnOK").PerformClick();

				Assert.Equal("True", new SettingsDB().Get(Application.ProductName, "SyncOnDock", ""));
				Assert.Equal(tomorrow.AddHours(21).AddMinutes(30), form.nextAutoSync);
				// A new window, so the ticked day must come from the saved settings, not from the
				// one just closed.
				Preferences again = new Preferences();
				Assert.True(TestHost.Find<CheckBox>(again, "chkSync" + day).Checked);
				again.Dispose();
			}
		}

		[Fact]
		public void ClosingTheMainWindowShowsNoBoxWhenOutlookTasksWasNeverShown()
		{
			List<string> boxes = new List<string>();
			// A WinForms timer ticks on the UI thread, so it still runs while Close waits in a
			// message box.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach(Form f in Application.OpenForms)
				{
					if(f.GetType().Name != "MessageBoxForm") continue;
					boxes.Add(f.Text);
					f.Close();
					// One box per tick; the next tick looks again.
					return;
				}
			};
			MainForm form = TestHost.OpenMainForm(TestHost.NewiPod());
			timer.Start();
			form.Close();
			timer.Dispose();
			Assert.Empty(boxes);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void ADownloadAfterTheProxyIsSwitchedOffNoLongerGoesThroughIt()
		{
			// An .invalid name never resolves, so only the proxy can answer; with the proxy off
			// the text must differ.
			const string Url = "http://www.example.invalid/page.html";
			string pages = Path.Combine(Path.GetTempPath(), "pages-" + Guid.NewGuid().ToString("N"));
			string file = WebStandIn.WebStandIn.PageFile(pages, Url);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "from the web stand-in");
			// Port 0 here; the port actually used is read back from web.Port.
			WebStandIn.WebStandIn web = new WebStandIn.WebStandIn(pages, 0);
			web.Start();
			try
			{
				SetProxy(true, web.Port);
				Assert.Equal("from the web stand-in", new InternetLibrary().WebDownloadToString(Url));
				SetProxy(false, web.Port);
				Assert.NotEqual("from the web stand-in", new InternetLibrary().WebDownloadToString(Url));
			}
			finally
			{
				web.Stop();
				Directory.Delete(pages, true);
			}
		}

		/// <summary>
		/// Ticks or unticks "Use a proxy server" in Tools > Proxy, on 127.0.0.1 at the port, and presses OK.
		/// </summary>
		private static void SetProxy(bool Used, int Port)
		{
			using(ProxySettings proxy = new ProxySettings())
			{
				proxy.Show();
				TestHost.Find<CheckBox>(proxy, "chkProxyUsed").Checked = Used;
				TestHost.Find<TextBox>(proxy, "txtAddress").Text = "127.0.0.1";
				TestHost.Find<TextBox>(proxy, "txtPort").Text = Port.ToString();
				TestHost.Find<Button>(proxy, "btnOK").PerformClick();
			}
		}

		[Fact]
		public void NotesAreWrittenAsNotesOrAsContacts()
		{
			string root = TestHost.NewiPod();
			SettingsDB settingsDB = new SettingsDB();
			// Without the app folder, notes go straight under Notes, as the paths below expect.
			settingsDB.Set("Notes Library", "IncludeAppFolder", "False");
			try
			{
				settingsDB.Set("Notes Library", "NoteLocation", "N");
				string note = NotesLibrary.TransferNoteToiPod(root, "Leo", "Good day<br>Lucky number 7", "Horoscopes");
				// The note is UTF-16; line ends are folded to "|" so the comparison holds for CR
				// LF and LF, and "<br>" must have become a line break.
				Assert.Equal("<TITLE>Leo</TITLE>|Good day|Lucky number 7", File.ReadAllText(Path.Combine(root, "Notes", "Horoscopes", "Leo.txt"), Encoding.Unicode).TrimEnd().Replace("\r", "").Replace("\n", "|"));
				Assert.NotEqual("", note);

				settingsDB.Set("Notes Library", "NoteLocation", "C");
				NotesLibrary.TransferNoteToiPod(root, "Leo", "Good day", "Horoscopes");
				string card = File.ReadAllText(Path.Combine(root, "Contacts", Application.ProductName, "Horoscopes", "Leo.vcf"), Encoding.Unicode);
				Assert.Contains("BEGIN:VCARD", card);
				Assert.Contains("FN:_Leo", card);
				Assert.Contains("ORG:Good day", card);
				// Its folder is listed from the product folder, where contacts always go.
				Assert.EndsWith("Horoscopes", (string)NotesLibrary.GetFolderList(root, "", true).Rows[0]["folderpath"]);
			}
			finally
			{
				// Put back for the other tests sharing the settings store.
				settingsDB.Set("Notes Library", "NoteLocation", "N");
			}
		}

		[Fact]
		public void ALongNoteIsSplitIntoLinkedPages()
		{
			string root = TestHost.NewiPod();
			new SettingsDB().Set("Notes Library", "NoteLocation", "N");
			// 4000 characters, which must give three linked pages.
			string body = new string('a', 2000) + new string('b', 2000);
			string folder = NotesLibrary.TransferNoteToiPod(root, "Long", body, "Test");
			string pages = Path.Combine(root, "Notes", "Test", "Long");
			Assert.True(Directory.Exists(pages), folder);
			Assert.Equal(3, Directory.GetFiles(pages).Length);
			Assert.Contains("<a href=\"Page 2.txt\">", File.ReadAllText(Path.Combine(pages, "Page 1.txt"), Encoding.Unicode));
			StringBuilder all = new StringBuilder();
			for(int i = 1; i <= 3; i++) all.Append(File.ReadAllText(Path.Combine(pages, "Page " + i + ".txt"), Encoding.Unicode));
			// Counts the "b"s over all pages: all 2000 must survive the split, none lost at a page
			// edge.
			Assert.Equal(2000, all.ToString().Split('b').Length - 1);

			// Saved again over the old one, it replaces it.
			Assert.Equal(folder, NotesLibrary.TransferNoteToiPod(root, "Long", new string('c', 2000), "Test", true, "Long"));
			// The old folder is reused, not joined by a second one, and its third page is gone:
			// 2000 characters fill only two files.
			Assert.Equal(new string[] { pages }, Directory.GetDirectories(Path.Combine(root, "Notes", "Test")));
			Assert.Equal(2, Directory.GetFiles(pages).Length);
		}

		[Fact]
		public void ALogEntryIsWrittenWhileAnEarlierEntrysBoxIsOpen()
		{
			string log = Path.Combine(Application.UserAppDataPath, "iPodAgent.log");
			// Deleted first, so the text read below comes from this run only.
			File.Delete(log);
			Exception second = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach(Form f in Application.OpenForms)
				{
					if(f.GetType().Name != "MessageBoxForm") continue;
					// Stopped first, so the nested WriteLog below runs only once, inside this
					// tick.
					timer.Stop();
					try
					{
						LogFile.WriteLog("Second", "logged while the box is open", false, false);
					}
					catch(Exception ex)
					{
						second = ex;
					}
					f.Close();
					return;
				}
			};
			timer.Start();
			// Shows a box and blocks until the timer closes it; the second entry is written
			// meanwhile.
			LogFile.WriteLog("First", "shown in a box", true, true);
			timer.Dispose();
			Assert.Null(second);
			string text = File.ReadAllText(log);
			Assert.Contains("** ERROR ** Date/Time", text);
			Assert.Contains("Message:   logged while the box is open", text);
		}
	}
}
