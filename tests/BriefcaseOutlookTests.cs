using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Tests
{
	/// <summary>
	/// Backup Briefcase and Outlook Tasks, loaded by the main window on a stand-in iPod.
	/// </summary>
	public class BriefcaseOutlookTests
	{
		#region helpers

		/// <summary>
		/// Forgets the briefcase list, the ticked task folders and both plugins' settings; no sync
		/// starts when the main window finds the iPod.
		/// </summary>
		private static void Reset()
		{
			// File.Delete does nothing for a file that is not there, so a first run needs no
			// check.
			foreach(string f in new string[] { "Briefcase.xml", "CheckedFolders_olTaskItem.xml" }) File.Delete(Path.Combine(Application.UserAppDataPath, f));
			SettingsDB s = new SettingsDB();
			// Every test starts from these values: settings and app data are shared by all tests
			// and kept between runs.
			s.Set(Application.ProductName, "SyncOnDock", "False");
			s.Set("Briefcase", "RemoveMissingFiles", "False");
			foreach(string key in new string[] { "IncludeCompletedTasks", "SingleTaskFiles", "AppendDate" }) s.Set("Outlook Task", key, "False");
		}

		/// <summary>
		/// A plugin as the user sees it after choosing its toolbar button.
		/// </summary>
		private static GenericPlugin Show(MainForm Form, string Name)
		{
			GenericPlugin plugin = TestHost.GetPlugin(Form, Name);
			plugin.Visible = true;
			return plugin;
		}

		private static void Click(Control Parent, string Name)
		{
			TestHost.Find<Button>(Parent, Name).PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Answers the next message box with Answer.
		/// </summary>
		private static void Answer(DialogResult Answer)
		{
			// The message box is modal and blocks the click that shows it, so this timer must
			// start first. Its ticks run inside the box's message loop and look for the box every
			// 100 ms.
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				foreach(Form f in Application.OpenForms)
				{
					// The box is found by its form's type name; a form of another type is never
					// answered.
					if(f.GetType().Name != "MessageBoxForm") continue;
					t.Stop();
					t.Dispose();
					// Setting DialogResult closes a modal form with that answer. The timer stops
					// here, so one call answers one box.
					f.DialogResult = Answer;
					return;
				}
			};
			t.Start();
		}

		/// <summary>
		/// Drops files and folders from a file manager onto the briefcase list.
		/// </summary>
		private static void Drop(ListView List, params string[] Paths)
		{
			DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, Paths), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy);
			// OnDragDrop is protected, so it is called by reflection to raise DragDrop without a
			// real drag.
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List, new object[] { e });
		}

		private static string NewFolder(string Name)
		{
			// A new GUID per folder keeps runs and tests from sharing source files.
			string dir = Path.Combine(Path.GetTempPath(), Name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Writes the stand-in Outlook's store: one task folder holding Tasks.
		/// </summary>
		private static void WriteStore(string Tasks)
		{
			string file = Outlook.NameSpace.StoreFile;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "<outlook><store name=\"Personal Folders\"><folder name=\"Inbox\" type=\"olMailItem\" />"
				+ "<folder name=\"Tasks\" type=\"olTaskItem\">" + Tasks + "</folder></store></outlook>");
		}

		/// <summary>
		/// Opens the main window with the task folder ticked in Outlook Tasks' folder tree.
		/// </summary>
		private static MainForm OpenWithTaskFolder(string Root, out GenericPlugin Tasks)
		{
			MainForm form = TestHost.OpenMainForm(Root);
			Tasks = Show(form, "OutlookTask");
			TreeView tree = TestHost.Find<TreeView>(Tasks, "trvFolders");
			tree.Nodes[0].Expand();
			// Nodes[0] is the store and its first child the task folder; the mail folder Inbox is
			// not listed.
			tree.Nodes[0].Nodes[0].Checked = true;
			return form;
		}

		private static string AllTasks(string Root)
		{
			// The single file all tasks go to unless one file per task is chosen.
			return File.ReadAllText(Path.Combine(Root, "Calendars", "Tasks_" + Application.ProductName + ".ics"));
		}

		#endregion

		[Fact]
		public void BriefcaseCopiesTickedFilesAndFoldersAndDropsRemovedEntries()
		{
			Reset();
			string src = NewFolder("brief");
			string a = Path.Combine(src, "a.txt"), b = Path.Combine(src, "b.txt"), docs = Path.Combine(src, "Docs");
			File.WriteAllText(a, "alpha");
			File.WriteAllText(b, "beta");
			Directory.CreateDirectory(Path.Combine(docs, "Sub"));
			File.WriteAllText(Path.Combine(docs, "d.txt"), "d");
			File.WriteAllText(Path.Combine(docs, "Sub", "c.txt"), "c");
			string root = TestHost.NewiPod();
			using(MainForm form = TestHost.OpenMainForm(root))
			{
				GenericPlugin briefcase = Show(form, "Briefcase");
				ListView list = TestHost.Find<ListView>(briefcase, "lvwItems");
				// One box is answered for both drops; a second box would wait for a click.
				Answer(DialogResult.Yes);
				Drop(list, a, b);
				Drop(list, docs);
				Assert.Equal(3, list.Items.Count);
				// The description column starts as the dropped file's or folder's name.
				Assert.Equal(new string[] { "a.txt", "b.txt", "Docs" }, new string[] { list.Items[0].SubItems[2].Text, list.Items[1].SubItems[2].Text, list.Items[2].SubItems[2].Text });
				foreach(ListViewItem item in list.Items) item.Checked = true;

				Click(briefcase, "btnSync");
				string bc = Path.Combine(root, "Briefcase");
				// With the default destination each entry gets its own folder named by its
				// description, so a.txt lands at Briefcase\a.txt\a.txt; a folder keeps its tree.
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(bc, "a.txt", "a.txt")));
				Assert.Equal("beta", File.ReadAllText(Path.Combine(bc, "b.txt", "b.txt")));
				Assert.Equal("c", File.ReadAllText(Path.Combine(bc, "Docs", "Sub", "c.txt")));
				Assert.True(File.Exists(Path.Combine(bc, "Docs", "d.txt")));

				// The Settings form turns on the removal of files no longer in the briefcase.
				Form settings = (Form)Activator.CreateInstance(briefcase.GetType().Assembly.GetType("Galsato.Mark.Ellatec.Plugins.BriefcasePlugin.Settings"));
				settings.Show();
				TestHost.Find<CheckBox>(settings, "chkRemoveMissingFiles").Checked = true;
				Click(settings, "btnOK");
				// The setting is saved when OK is clicked.
				Assert.Equal("True", new SettingsDB().Get("Briefcase", "RemoveMissingFiles", "False"));

				// Items[1] is b.txt. Removing it changes only the list; its copy on the iPod goes
				// at the next sync, since RemoveMissingFiles is on.
				list.Items[1].Selected = true;
				Answer(DialogResult.Yes);
				Click(briefcase, "btnRemove");
				Assert.Equal(2, list.Items.Count);

				// Outlook Tasks, with no folder ticked, is left out of the full sync (Tools > Plugins).
				TestHost.GetPlugin(form, "OutlookTask").IncludeInFullSync = false;
				form.SynchronizeAll();
				Assert.False(Directory.Exists(Path.Combine(bc, "b.txt")));
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(bc, "a.txt", "a.txt")));
				Assert.Equal("c", File.ReadAllText(Path.Combine(bc, "Docs", "Sub", "c.txt")));

				// Clears everything the plugins wrote, the Briefcase folder among it.
				form.RemoveAllData();
				Assert.False(Directory.Exists(bc));
			}
		}

		[Fact]
		public void BriefcaseCopiesAFileOnlyWhenTheiPodsCopyIsMissingOrOlder()
		{
			Reset();
			string src = NewFolder("newer");
			string a = Path.Combine(src, "a.txt");
			File.WriteAllText(a, "first");
			string root = TestHost.NewiPod();
			using(MainForm form = TestHost.OpenMainForm(root))
			{
				GenericPlugin briefcase = Show(form, "Briefcase");
				ListView list = TestHost.Find<ListView>(briefcase, "lvwItems");
				Drop(list, a);
				list.Items[0].Checked = true;
				string copy = Path.Combine(root, "Briefcase", "a.txt", "a.txt");

				Click(briefcase, "btnSync");
				Assert.Equal("first", File.ReadAllText(copy));

				// Same time on both sides: nothing is copied.
				File.WriteAllText(a, "second");
				// A copy is made only when the source is newer; equal times leave the older text
				// on the iPod.
				File.SetLastWriteTime(a, File.GetLastWriteTime(copy));
				Click(briefcase, "btnSync");
				Assert.Equal("first", File.ReadAllText(copy));

				File.SetLastWriteTime(a, File.GetLastWriteTime(copy).AddSeconds(10));
				Click(briefcase, "btnSync");
				Assert.Equal("second", File.ReadAllText(copy));

				// A missing copy is made again whatever the times.
				File.Delete(copy);
				Click(briefcase, "btnSync");
				Assert.Equal("second", File.ReadAllText(copy));
			}
		}

		[Fact]
		public void BriefcaseEditsAnEntrysDescriptionAndDestination()
		{
			Reset();
			string src = NewFolder("edit");
			string a = Path.Combine(src, "a.txt");
			File.WriteAllText(a, "alpha");
			string root = TestHost.NewiPod();
			Directory.CreateDirectory(Path.Combine(root, "Backup", "Texts"));
			using(MainForm form = TestHost.OpenMainForm(root))
			{
				GenericPlugin briefcase = Show(form, "Briefcase");
				ListView list = TestHost.Find<ListView>(briefcase, "lvwItems");
				Drop(list, a);
				list.Items[0].Checked = true;
				list.Items[0].Selected = true;

				// The Edit dialog: a new description and a folder on the iPod picked in its browser.
				Timer t = new Timer();
				t.Interval = 100;
				t.Tick += delegate
				{
					foreach(Form f in Application.OpenForms)
					{
						if(f.Name != "Edit") continue;
						t.Stop();
						TestHost.Find<TextBox>(f, "txtDescription").Text = "Letters";
						// The default destination is shown as iPod\Briefcase.
						Assert.Equal("iPod\\Briefcase", TestHost.Find<TextBox>(f, "txtDestinationFolder").Text);
						TestHost.Find<TextBox>(f, "txtDestinationFolder").Text = "iPod\\Backup\\Texts";
						TestHost.Find<Button>(f, "btnOK").PerformClick();
						return;
					}
				};
				t.Start();
				Click(briefcase, "btnEdit");
				Assert.Equal("Letters", list.Items[0].SubItems[2].Text);
				// SubItems[6] holds the destination.
				Assert.Equal("iPod\\Backup\\Texts", list.Items[0].SubItems[6].Text);

				Click(briefcase, "btnSync");
				// With a chosen destination the file goes straight into that folder:
				// Backup\Texts\a.txt, with no folder named after the entry.
				Assert.Equal("alpha", File.ReadAllText(Path.Combine(root, "Backup", "Texts", "a.txt")));
			}
		}

		[Fact]
		public void OutlookTasksListsTheFolderAndSyncsItsTasksAsToDos()
		{
			Reset();
			WriteStore("<task subject=\"Call Bob\" status=\"olTaskNotStarted\" />"
				+ "<task subject=\"Write report\" status=\"olTaskInProgress\" />"
				+ "<task subject=\"Book flights\" status=\"olTaskComplete\" />");
			string root = TestHost.NewiPod();
			GenericPlugin tasks;
			using(MainForm form = OpenWithTaskFolder(root, out tasks))
			{
				Assert.Equal(Plugin.PluginType.Outlook, (Plugin.PluginType)new Plugin().GetPluginTable().Select("name = 'OutlookTask'")[0]["plugintype"]);
				TreeView tree = TestHost.Find<TreeView>(tasks, "trvFolders");
				Assert.Equal("Personal Folders", tree.Nodes[0].Text);
				Assert.Single(tree.Nodes[0].Nodes);
				Assert.Equal("Tasks", tree.Nodes[0].Nodes[0].Text);

				Click(tasks, "btnSync");
				string ics = AllTasks(root);
				// The file may start with a byte order mark.
				Assert.StartsWith("BEGIN:VCALENDAR", ics.TrimStart('\uFEFF'));
				Assert.Contains("SUMMARY:Call Bob", ics);
				Assert.Contains("SUMMARY:Write report", ics);
				// Completed tasks are left out while IncludeCompletedTasks is False, as Reset
				// leaves it.
				Assert.DoesNotContain("Book flights", ics);

				// Settings: completed tasks included, one file per task.
				Form settings = (Form)Activator.CreateInstance(tasks.GetType().Assembly.GetType("Galsato.Mark.Ellatec.Plugins.OutlookTaskPlugin.Settings"));
				settings.Show();
				TestHost.Find<CheckBox>(settings, "chkIncludeCompletedTasks").Checked = true;
				TestHost.Find<CheckBox>(settings, "chkSingleFiles").Checked = true;
				Click(settings, "btnOK");

				tasks.IncludeInFullSync = true;
				form.SynchronizeAll();
				// With one file per task the combined file is not written. Each task gets a file
				// under Calendars\<product>\Tasks\<store>\<folder>, three here as the completed
				// task now counts.
				Assert.False(File.Exists(Path.Combine(root, "Calendars", "Tasks_" + Application.ProductName + ".ics")));
				string[] files = Directory.GetFiles(Path.Combine(root, "Calendars", Application.ProductName, "Tasks", "Personal Folders", "Tasks"), "*.ics");
				Assert.Equal(3, files.Length);
				StringBuilder all = new StringBuilder();
				foreach(string f in files) all.Append(File.ReadAllText(f));
				Assert.Contains("SUMMARY:Book flights", all.ToString());

				form.RemoveAllData();
				Assert.False(Directory.Exists(Path.Combine(root, "Calendars", Application.ProductName, "Tasks")));
			}

			// The ticked folder is remembered by the next start.
			using(MainForm form = TestHost.OpenMainForm(root))
			{
				GenericPlugin again = Show(form, "OutlookTask");
				TreeView tree = TestHost.Find<TreeView>(again, "trvFolders");
				tree.Nodes[0].Expand();
				Assert.True(tree.Nodes[0].Nodes[0].Checked);
			}
		}

		[Fact]
		public void AnUntickedSubfolderStaysUntickedWhenItsTreeIsOpenedAgain()
		{
			Reset();
			WriteStore("<task subject=\"Call Bob\" /><folder name=\"Work\" type=\"olTaskItem\"><task subject=\"Plan\" /></folder>");
			string root = TestHost.NewiPod();
			GenericPlugin tasks;
			using(MainForm form = OpenWithTaskFolder(root, out tasks))
			{
				TreeNode store = TestHost.Find<TreeView>(tasks, "trvFolders").Nodes[0];
				// Ticking Tasks ticked Work below it; Work is unticked on its own.
				Assert.True(store.Nodes[0].Nodes[0].Checked);
				store.Nodes[0].Nodes[0].Checked = false;

				// Collapsing and expanding again must keep the ticks as the user left them, parent
				// ticked and child not.
				store.Collapse();
				store.Expand();
				store.Nodes[0].Expand();
				Assert.True(store.Nodes[0].Checked);
				Assert.False(store.Nodes[0].Nodes[0].Checked);

				Click(tasks, "btnSync");
				Assert.Contains("SUMMARY:Call Bob", AllTasks(root));
				// Tasks of an unticked subfolder are left out even when its parent is ticked.
				Assert.DoesNotContain("Plan", AllTasks(root));
			}
		}

		[Fact]
		public void ToDoCarriesTheTasksFieldsAndLeavesOutMissingDates()
		{
			Reset();
			// AppendDate puts the due date as yyMMdd_ before the subject: due 2024-05-01 gives
			// "240501_Pay rent"; a task with no due date keeps its subject.
			new SettingsDB().Set("Outlook Task", "AppendDate", "True");
			WriteStore("<task entryid=\"00A1\" subject=\"Pay rent\" due=\"2024-05-01T00:00:00\" start=\"2024-04-20T00:00:00\" created=\"2024-04-01T09:00:00\" "
				+ "modified=\"2024-04-02T10:30:00\" status=\"olTaskDeferred\" importance=\"olImportanceHigh\" sensitivity=\"olConfidential\" "
				+ "percentcomplete=\"25\" body=\"first line&#13;&#10;second line\" />"
				+ "<task entryid=\"00A2\" subject=\"Someday\" status=\"olTaskWaiting\" importance=\"olImportanceLow\" sensitivity=\"olPersonal\" />");
			string root = TestHost.NewiPod();
			GenericPlugin tasks;
			using(MainForm form = OpenWithTaskFolder(root, out tasks))
			{
				Click(tasks, "btnSync");
				string ics = AllTasks(root);
				// Piece 0 is the calendar header and each later piece one to-do, so two tasks give
				// 3 pieces.
				string[] todos = ics.Split(new string[] { "BEGIN:VTODO\r\n" }, StringSplitOptions.None);
				Assert.Equal(3, todos.Length);

				string rent = todos[1];
				// UID is the task's entryid.
				Assert.Contains("SUMMARY:240501_Pay rent\r\n", rent);
				Assert.Contains("UID:00A1\r\n", rent);
				Assert.Contains("CLASS:CONFIDENTIAL\r\n", rent);
				Assert.Contains("CREATED:" + Utilities.ConvertToiCalDateTime(new DateTime(2024, 4, 1, 9, 0, 0)) + "\r\n", rent);
				Assert.Contains("DTSTART:" + Utilities.ConvertToiCalDateTime(new DateTime(2024, 4, 20)) + "\r\n", rent);
				Assert.Contains("LAST-MOD:" + Utilities.ConvertToiCalDateTime(new DateTime(2024, 4, 2, 10, 30, 0)) + "\r\n", rent);
				Assert.Contains("DUE:" + Utilities.ConvertToiCalDateTime(new DateTime(2024, 5, 1)) + "\r\n", rent);
				Assert.Contains("PERCENT-COMPLETE:25\r\n", rent);
				// High importance gives PRIORITY 1, low gives 9; deferred gives CANCELLED and
				// waiting NEEDS-ACTION.
				Assert.Contains("PRIORITY:1\r\n", rent);
				Assert.Contains("STATUS:CANCELLED\r\n", rent);
				// A line break in the body is written as the two characters \n, keeping
				// DESCRIPTION on one line.
				Assert.Contains("DESCRIPTION:first line\\nsecond line\r\n", rent);
				Assert.DoesNotContain("COMPLETED:", rent);

				string someday = todos[2];
				Assert.Contains("SUMMARY:Someday\r\n", someday);
				Assert.Contains("CLASS:PRIVATE\r\n", someday);
				Assert.Contains("PRIORITY:9\r\n", someday);
				Assert.Contains("STATUS:NEEDS-ACTION\r\n", someday);
				Assert.Contains("DTSTAMP:", someday);
				// A task without dates or body gets no such fields, but DTSTAMP is always written.
				foreach(string field in new string[] { "DUE:", "DTSTART:", "CREATED:", "LAST-MOD:", "DESCRIPTION:" }) Assert.DoesNotContain(field, someday);
			}
		}
	}
}
