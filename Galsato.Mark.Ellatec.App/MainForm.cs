using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.App
{
	/// <summary>
	/// The main window: hosts the plugins chosen in the plugin table, finds the iPod, shows the
	/// plugins' progress and messages, and runs the full and scheduled synchronizations.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region "variable declarations"

		/// <summary>
		/// Plugins that load when the application is neither registered nor in its trial period
		/// </summary>
		private const int UnregisteredPluginLimit = 3;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuSynchronize;
		private System.Windows.Forms.MenuItem mnuRemoveData;
		private System.Windows.Forms.MenuItem mnuFileSep;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuTools;
		private System.Windows.Forms.MenuItem mnuPlugins;
		private System.Windows.Forms.MenuItem mnuPreferences;
		private System.Windows.Forms.MenuItem mnuProxy;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuRegistration;
		private System.Windows.Forms.ToolBar tbrPlugins;
		private System.Windows.Forms.ImageList imlPlugins;
		private System.Windows.Forms.Label lblInformation;
		private System.Windows.Forms.Panel pnlPlugin;
		private System.Windows.Forms.Panel pnlProgress;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.ProgressBar prgProgress;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.StatusBar sbrStatus;
		private System.Windows.Forms.Timer tmrCheck;

		/// <summary>
		/// The loaded plugins, in the order of the plugin table
		/// </summary>
		internal ArrayList plugins = new ArrayList();

		/// <summary>
		/// Root of the iPod found, with its trailing separator; "" when there is none
		/// </summary>
		internal string iPodDrive = "";

		/// <summary>
		/// An ejected iPod is let go of until its disk is gone
		/// </summary>
		private string ejectediPodDrive = "";

		/// <summary>
		/// Time of the next scheduled synchronization, DateTime.MaxValue when none is scheduled
		/// </summary>
		internal DateTime nextAutoSync = DateTime.MaxValue;

		private bool progressCancelled = false;
		private bool synchronizingAll = false;

		#endregion "variable declarations"

		public MainForm()
		{
			InitializeComponent();
			this.Text = Application.ProductName;

			LoadPlugins();
			FindiPod();
			DetermineNextAutoSync();
			tmrCheck.Enabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuSynchronize = new System.Windows.Forms.MenuItem();
			this.mnuRemoveData = new System.Windows.Forms.MenuItem();
			this.mnuFileSep = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.mnuTools = new System.Windows.Forms.MenuItem();
			this.mnuPlugins = new System.Windows.Forms.MenuItem();
			this.mnuPreferences = new System.Windows.Forms.MenuItem();
			this.mnuProxy = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuRegistration = new System.Windows.Forms.MenuItem();
			this.tbrPlugins = new System.Windows.Forms.ToolBar();
			this.imlPlugins = new System.Windows.Forms.ImageList(this.components);
			this.lblInformation = new System.Windows.Forms.Label();
			this.pnlPlugin = new System.Windows.Forms.Panel();
			this.pnlProgress = new System.Windows.Forms.Panel();
			this.lblProgress = new System.Windows.Forms.Label();
			this.prgProgress = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.sbrStatus = new System.Windows.Forms.StatusBar();
			this.tmrCheck = new System.Windows.Forms.Timer(this.components);
			this.pnlProgress.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuFile, this.mnuTools, this.mnuHelp });
			// 
			// mnuFile
			// 
			this.mnuFile.Text = "&File";
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuSynchronize, this.mnuRemoveData, this.mnuFileSep, this.mnuExit });
			this.mnuSynchronize.Text = "&Synchronize All";
			this.mnuSynchronize.Click += new System.EventHandler(this.mnuSynchronize_Click);
			this.mnuRemoveData.Text = "&Remove All Data from iPod";
			this.mnuRemoveData.Click += new System.EventHandler(this.mnuRemoveData_Click);
			this.mnuFileSep.Text = "-";
			this.mnuExit.Text = "E&xit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// mnuTools
			// 
			this.mnuTools.Text = "&Tools";
			this.mnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuPlugins, this.mnuPreferences, this.mnuProxy });
			this.mnuPlugins.Text = "P&lugins...";
			this.mnuPlugins.Click += new System.EventHandler(this.mnuPlugins_Click);
			this.mnuPreferences.Text = "&Preferences...";
			this.mnuPreferences.Click += new System.EventHandler(this.mnuPreferences_Click);
			this.mnuProxy.Text = "Pro&xy...";
			this.mnuProxy.Click += new System.EventHandler(this.mnuProxy_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Text = "&Help";
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.mnuRegistration });
			this.mnuRegistration.Text = "&Registration...";
			this.mnuRegistration.Click += new System.EventHandler(this.mnuRegistration_Click);
			// 
			// tbrPlugins
			// 
			this.tbrPlugins.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbrPlugins.AutoSize = false;
			this.tbrPlugins.ButtonSize = new System.Drawing.Size(72, 56);
			this.tbrPlugins.Size = new System.Drawing.Size(760, 60);
			this.tbrPlugins.ImageList = this.imlPlugins;
			this.tbrPlugins.Name = "tbrPlugins";
			this.tbrPlugins.ShowToolTips = true;
			this.tbrPlugins.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbrPlugins_ButtonClick);
			// 
			// imlPlugins
			// 
			this.imlPlugins.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imlPlugins.ImageSize = new System.Drawing.Size(32, 32);
			// 
			// lblInformation
			// 
			this.lblInformation.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblInformation.Name = "lblInformation";
			this.lblInformation.Size = new System.Drawing.Size(760, 40);
			this.lblInformation.Visible = false;
			// 
			// pnlPlugin
			// 
			this.pnlPlugin.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPlugin.Name = "pnlPlugin";
			// 
			// pnlProgress
			// 
			this.pnlProgress.Controls.Add(this.lblProgress);
			this.pnlProgress.Controls.Add(this.prgProgress);
			this.pnlProgress.Controls.Add(this.btnCancel);
			this.pnlProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlProgress.Name = "pnlProgress";
			this.pnlProgress.Size = new System.Drawing.Size(760, 56);
			this.pnlProgress.Visible = false;
			// 
			// lblProgress
			// 
			this.lblProgress.Location = new System.Drawing.Point(8, 4);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(648, 20);
			// 
			// prgProgress
			// 
			this.prgProgress.Location = new System.Drawing.Point(8, 28);
			this.prgProgress.Name = "prgProgress";
			this.prgProgress.Size = new System.Drawing.Size(648, 20);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(668, 26);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// sbrStatus
			// 
			this.sbrStatus.Name = "sbrStatus";
			this.sbrStatus.Text = "No iPod found";
			// 
			// tmrCheck
			// 
			this.tmrCheck.Interval = 5000;
			this.tmrCheck.Tick += new System.EventHandler(this.tmrCheck_Tick);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(760, 540);
			this.Controls.Add(this.pnlPlugin);
			this.Controls.Add(this.lblInformation);
			this.Controls.Add(this.pnlProgress);
			this.Controls.Add(this.tbrPlugins);
			this.Controls.Add(this.sbrStatus);
			this.Menu = this.mnuMain;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pnlProgress.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region "plugins"

		/// <summary>
		/// Loads the plugins whose load flag is set, in the order of the plugin table. The iPod songs
		/// plugins are left to the Song Browser, which runs them on its songs.
		/// </summary>
		private void LoadPlugins()
		{
			Version appVersion = new Version(Application.ProductVersion);
			DataTable dt = new Plugin().GetPluginTable();
			foreach(DataRow dr in dt.Rows)
			{
				// Rows skipped here, unloaded or iPodSongs, don't count towards the limit.
				if(!Convert.ToBoolean(dr["load"]) || (Plugin.PluginType)dr["plugintype"] == Plugin.PluginType.iPodSongs) continue;
				// Only plugins that actually loaded count, so failed or version-rejected rows
				// don't use up the limit. With 3 loaded, the next chosen row stops the loop and
				// the status says why.
				if(!AppMain.IsRegistered && !AppMain.IsTrial && plugins.Count >= UnregisteredPluginLimit)
				{
					sbrStatus.Text = "Only " + UnregisteredPluginLimit + " plugins are loaded: register " + Application.ProductName + " to load them all";
					break;
				}
				try
				{
					// Any failure to load or create the plugin is logged, and the row is skipped
					// without stopping the others.
					GenericPlugin plugin = (GenericPlugin)Assembly.LoadFrom(dr["assemblypath"].ToString()).CreateInstance(dr["classname"].ToString());
					// A null requirement means any version will do. Versions compare part by part,
					// e.g. "2.1" > "2.0.5".
					if(plugin.ApplicationVersionRequired != null && new Version(plugin.ApplicationVersionRequired) > appVersion)
					{
						MessageBox.Show("The plugin " + plugin.Caption + " needs version " + plugin.ApplicationVersionRequired + " of " + Application.ProductName + " and was not loaded.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
						plugin.Dispose();
						continue;
					}
					// The callbacks are wired before the plugin is shown so that its progress and
					// messages reach this form.
					plugin.ProgressStart = new ProgressStartDelegate(this.ProgressStart);
					plugin.ProgressUpdate = new ProgressUpdateDelegate(this.ProgressUpdate);
					plugin.ProgressStop = new ProgressStopDelegate(this.ProgressStop);
					plugin.MessageStart = new MessageStartDelegate(this.MessageStart);
					plugin.MessageUpdate = new MessageUpdateDelegate(this.MessageUpdate);
					plugin.MessageStop = new MessageStopDelegate(this.MessageStop);
					plugin.GetProgressCancelled = new GetProgressCancelledDelegate(this.GetProgressCancelled);
					plugin.SetProgressCancelled = new SetProgressCancelledDelegate(this.SetProgressCancelled);
					plugin.MainForm = this;
					plugin.Dock = DockStyle.Fill;
					// The plugin stays hidden until ShowPlugin picks it.
					plugin.Visible = false;
					pnlPlugin.Controls.Add(plugin);
					plugins.Add(plugin);

					ToolBarButton button = new ToolBarButton(plugin.ShortCaption);
					button.ToolTipText = plugin.Caption;
					button.Tag = plugin;
					// Images are added only for plugins that have one, so the button takes the
					// index of the image just added.
					if(plugin.LargeImage != null)
					{
						imlPlugins.Images.Add(plugin.LargeImage);
						button.ImageIndex = imlPlugins.Images.Count - 1;
					}
					tbrPlugins.Buttons.Add(button);
				}
				catch(Exception ex)
				{
					LogFile.WriteLog("MainForm.LoadPlugins", dr["classname"].ToString() + ": " + ex.ToString(), true, false);
				}
			}
			// With no plugins loaded, nothing is shown.
			if(plugins.Count > 0) ShowPlugin((GenericPlugin)plugins[0]);
		}

		/// <summary>
		/// Unloads every plugin and loads the plugins chosen in the plugin table again.
		/// </summary>
		private void ReloadPlugins()
		{
			// Each plugin is taken off the panel and disposed before the list is cleared.
			foreach(GenericPlugin plugin in plugins)
			{
				pnlPlugin.Controls.Remove(plugin);
				plugin.Dispose();
			}
			plugins.Clear();
			tbrPlugins.Buttons.Clear();
			// Image indices restart from 0 on reload, so the old images must go.
			imlPlugins.Images.Clear();
			LoadPlugins();
			// LoadPlugins doesn't set the iPod, so the new plugins are told about the current one
			// here.
			UpdatePlugins();
		}

		/// <summary>
		/// Shows the chosen plugin, and its information text when the PluginDescriptions setting is on.
		/// </summary>
		private void ShowPlugin(GenericPlugin plugin)
		{
			foreach(GenericPlugin p in plugins) p.Visible = (p == plugin);
			lblInformation.Text = plugin.Information;
			// When the setting is absent, the information is shown.
			lblInformation.Visible = Convert.ToBoolean(new SettingsDB().Get(Application.ProductName, "PluginDescriptions", "True"));
		}

		/// <summary>
		/// Hands the iPod found on to every plugin.
		/// </summary>
		private void UpdatePlugins()
		{
			// With no iPod, the plugins get iPod4G as the type. The trailing separator is trimmed
			// for iPod.
			iPod.iPodTypes type = (iPodDrive == "") ? iPod.iPodTypes.iPod4G : new iPod(iPodDrive.TrimEnd('\\', '/')).iPodType;
			foreach(GenericPlugin plugin in plugins)
			{
				plugin.iPodDrive = iPodDrive;
				plugin.iPodName = AppMain.iPodName;
				plugin.iPodMounted = (iPodDrive != "");
				plugin.iPodType = type;
				// iPodChanged is called only after all the iPod properties are set.
				plugin.iPodChanged();
			}
		}

		/// <summary>
		/// True when the plugin can work with the iPod found.
		/// </summary>
		private bool WorksWithiPod(GenericPlugin plugin)
		{
			if(plugin.RequiresiPod && !plugin.iPodMounted) return false;
			if(!plugin.WorksWithShuffle && plugin.iPodType == iPod.iPodTypes.iPodshuffle) return false;
			// Plugins needing notes are kept from 1G, 2G and shuffle iPods.
			if(plugin.RequiresiPodWithNotes && (plugin.iPodType == iPod.iPodTypes.iPod1G || plugin.iPodType == iPod.iPodTypes.iPod2G || plugin.iPodType == iPod.iPodTypes.iPodshuffle)) return false;
			return true;
		}

		/// <summary>
		/// Synchronizes every loaded plugin that can sync and is included in the full sync.
		/// </summary>
		internal void SynchronizeAll()
		{
			// Without an iPod, the cancel flag and the progress panel are left as they are.
			if(iPodDrive == "")
			{
				sbrStatus.Text = "No iPod found: connect your iPod to synchronize";
				return;
			}
			// While set, this keeps ProgressStart and MessageStart from clearing the cancel flag
			// between plugins, so one Cancel ends the whole run. It also keeps the timer from
			// starting a second run.
			synchronizingAll = true;
			progressCancelled = false;
			try
			{
				foreach(GenericPlugin plugin in plugins)
				{
					if(progressCancelled) break;
					if(!plugin.CanSync || !plugin.IncludeInFullSync || !WorksWithiPod(plugin)) continue;
					// A plugin that throws is logged, and the rest still synchronize.
					try
					{
						plugin.Synchronize();
					}
					catch(Exception ex)
					{
						LogFile.WriteLog("MainForm.SynchronizeAll", plugin.Name + ": " + ex.ToString(), true, false);
					}
				}
			}
			finally
			{
				// This runs even on an exception, so the flag never stays set and the panel is
				// hidden.
				synchronizingAll = false;
				ProgressStop();
			}
		}

		/// <summary>
		/// Removes from the iPod all the data that the loaded plugins put there.
		/// </summary>
		internal void RemoveAllData()
		{
			// Every loaded plugin is asked, whether or not it syncs or suits the iPod.
			foreach(GenericPlugin plugin in plugins)
			{
				try
				{
					plugin.RemoveDataFromiPod();
				}
				catch(Exception ex)
				{
					LogFile.WriteLog("MainForm.RemoveAllData", plugin.Name + ": " + ex.ToString(), true, false);
				}
			}
		}

		#endregion "plugins"

		#region "iPod"

		/// <summary>
		/// Finds the iPod: the drive saved in the iPodDrive setting when it holds iPod_Control, else
		/// the first logical drive that does. On a change the plugins are told; with SyncOnDock on, an
		/// iPod that arrives while the program runs is synchronized.
		/// </summary>
		internal void FindiPod()
		{
			SettingsDB settingsDB = new SettingsDB();
			string drive = settingsDB.Get(Application.ProductName, "iPodDrive", "");
			if(!IsiPodDrive(drive))
			{
				drive = "";
				foreach(string root in Environment.GetLogicalDrives())
				{
					if(IsiPodDrive(root))
					{
						drive = root;
						break;
					}
				}
			}
			// This makes "E:" into "E:\" so it compares equal to the stored iPodDrive.
			if(drive != "" && !drive.EndsWith("\\") && !drive.EndsWith("/")) drive += Path.DirectorySeparatorChar;
			// The ejected drive is forgotten once a different drive, or none, is found, so
			// plugging the iPod in again finds it.
			if(drive != ejectediPodDrive) ejectediPodDrive = "";
			// With no change the plugins are not told again, so ticks stay cheap.
			if(drive == iPodDrive || (drive != "" && drive == ejectediPodDrive)) return;

			// An iPod already there at start-up, before the timer runs, has not arrived.
			bool arrived = (iPodDrive == "") && tmrCheck.Enabled;
			iPodDrive = drive;
			AppMain.iPodDriveLetter = drive;
			AppMain.iPodMounted = AppMain.iPodConnected = (drive != "");
			AppMain.iPodName = (drive == "") ? "" : iPod.GetiPodName(drive.TrimEnd('\\', '/'));
			sbrStatus.Text = (drive == "") ? "No iPod found" : "iPod \"" + AppMain.iPodName + "\" found at " + drive;
			UpdatePlugins();

			// SyncOnDock is off when the setting is absent.
			if(drive != "" && arrived && Convert.ToBoolean(settingsDB.Get(Application.ProductName, "SyncOnDock", "False"))) SynchronizeAll();
		}

		private static bool IsiPodDrive(string drive)
		{
			// The "" check stops Path.Combine from yielding a relative path under the current
			// directory.
			return drive != "" && Directory.Exists(Path.Combine(drive, "iPod_Control"));
		}

		/// <summary>
		/// Lets go of the iPod, as if it had been ejected, and tells the plugins.
		/// </summary>
		private void EjectiPod()
		{
			// This is remembered so that FindiPod ignores the disk while it is still mounted.
			ejectediPodDrive = iPodDrive;
			iPodDrive = "";
			AppMain.iPodDriveLetter = AppMain.iPodName = "";
			AppMain.iPodMounted = AppMain.iPodConnected = false;
			sbrStatus.Text = "iPod ejected";
			UpdatePlugins();
		}

		/// <summary>
		/// Works out the next scheduled synchronization from the SyncSun..SyncSat and
		/// SyncTimeSun..SyncTimeSat settings.
		/// </summary>
		public void DetermineNextAutoSync()
		{
			SettingsDB settingsDB = new SettingsDB();
			DateTime now = DateTime.Now;
			// This stays MaxValue when no day is ticked, so the timer never syncs.
			nextAutoSync = DateTime.MaxValue;
			// Eight days covers today through the same weekday next week. For example, on Monday
			// at 14:00 with only Monday at 09:00 set, day 0 has passed and day 7 gives next Monday
			// at 09:00.
			for(int i = 0; i < 8; i++)
			{
				DateTime day = now.Date.AddDays(i);
				// The enum name is cut to three letters, e.g. "Sunday" → "Sun", giving the keys
				// SyncSun and SyncTimeSun.
				string dayName = day.DayOfWeek.ToString().Substring(0, 3);
				if(!Convert.ToBoolean(settingsDB.Get(Application.ProductName, "Sync" + dayName, "False"))) continue;
				// Only the time of day is used. The default "12:00 AM" is midnight.
				DateTime syncTime = day + DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTime" + dayName, "12:00 AM")).TimeOfDay;
				if(syncTime > now)
				{
					nextAutoSync = syncTime;
					break;
				}
			}
		}

		private void tmrCheck_Tick(object sender, System.EventArgs e)
		{
			FindiPod();
			// The tick can fire during DoEvents inside a manual full sync, so it must not start
			// another.
			if(DateTime.Now < nextAutoSync || synchronizingAll) return;

			// The day is taken before DetermineNextAutoSync moves nextAutoSync. The eject setting
			// belongs to the day of this run.
			string dayName = nextAutoSync.DayOfWeek.ToString().Substring(0, 3);
			// The timer is stopped so no tick runs during the sync's DoEvents.
			tmrCheck.Enabled = false;
			SynchronizeAll();
			if(iPodDrive != "" && Convert.ToBoolean(new SettingsDB().Get(Application.ProductName, "SyncEject" + dayName, "False"))) EjectiPod();
			// The run is over and the next time must be later than now, so the same time isn't
			// picked again.
			DetermineNextAutoSync();
			tmrCheck.Enabled = true;
		}

		#endregion "iPod"

		#region "progress and message display"

		private void ProgressStart(string Title, string Message, int MinimumValue, int MaximumValue, int CurrentValue, bool DisplayCancelButton)
		{
			// Cancel is reset only for a plugin's own operation, never between plugins in a full
			// sync.
			if(!synchronizingAll) progressCancelled = false;
			lblProgress.Text = Title + " " + Message;
			prgProgress.Visible = true;
			prgProgress.Minimum = MinimumValue;
			// The ProgressBar throws on out-of-range values, so they are clamped. E.g. min 0, max
			// 100, current 150 gives 100.
			prgProgress.Maximum = Math.Max(MinimumValue, MaximumValue);
			prgProgress.Value = Math.Min(Math.Max(CurrentValue, prgProgress.Minimum), prgProgress.Maximum);
			btnCancel.Visible = DisplayCancelButton;
			pnlProgress.Visible = true;
			// Work runs on the UI thread, so DoEvents repaints the panel and lets a Cancel click
			// through.
			Application.DoEvents();
		}

		private void ProgressUpdate(string Message, int CurrentValue)
		{
			lblProgress.Text = Message;
			prgProgress.Value = Math.Min(Math.Max(CurrentValue, prgProgress.Minimum), prgProgress.Maximum);
			Application.DoEvents();
		}

		private void ProgressStop()
		{
			pnlProgress.Visible = false;
		}

		private void MessageStart(string Title, string Message, bool DisplayCancelButton)
		{
			if(!synchronizingAll) progressCancelled = false;
			lblProgress.Text = Title + " " + Message;
			prgProgress.Visible = false;
			btnCancel.Visible = DisplayCancelButton;
			pnlProgress.Visible = true;
			Application.DoEvents();
		}

		private void MessageUpdate(string Message)
		{
			lblProgress.Text = Message;
			Application.DoEvents();
		}

		private void MessageStop()
		{
			pnlProgress.Visible = false;
		}

		private bool GetProgressCancelled()
		{
			return progressCancelled;
		}

		private void SetProgressCancelled(bool Cancelled)
		{
			progressCancelled = Cancelled;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// This only sets the flag. Plugins stop when they read it through
			// GetProgressCancelled.
			progressCancelled = true;
		}

		#endregion "progress and message display"

		#region "commands"

		private void tbrPlugins_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The Tag holds the plugin that LoadPlugins put there.
			ShowPlugin((GenericPlugin)e.Button.Tag);
		}

		private void mnuSynchronize_Click(object sender, System.EventArgs e)
		{
			SynchronizeAll();
		}

		private void mnuRemoveData_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show("Remove all the data that " + Application.ProductName + " put on your iPod?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) RemoveAllData();
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mnuPlugins_Click(object sender, System.EventArgs e)
		{
			using(PluginSettings pluginSettings = new PluginSettings())
			{
				// Plugins are reloaded only when the dialog saved with OK.
				if(pluginSettings.ShowDialog(this) == DialogResult.OK) ReloadPlugins();
			}
		}

		private void mnuPreferences_Click(object sender, System.EventArgs e)
		{
			using(Preferences preferences = new Preferences())
			{
				preferences.ShowDialog(this);
			}
		}

		private void mnuProxy_Click(object sender, System.EventArgs e)
		{
			using(ProxySettings proxySettings = new ProxySettings())
			{
				proxySettings.ShowDialog(this);
			}
		}

		private void mnuRegistration_Click(object sender, System.EventArgs e)
		{
			using(Registration registration = new Registration())
			{
				registration.ShowDialog(this);
			}
		}

		#endregion "commands"
	}
}
