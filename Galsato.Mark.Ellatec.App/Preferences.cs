/*
 * Implements a preferences dialog. The constructor lists mail profile names found in the current
 * user's registry and loads every stored option from settingsDB into the controls. btnOK_Click
 * writes the options back under the same section and key names, asks the main form to recompute
 * the next automatic sync, and closes. The CheckedChanged handlers keep dependent controls enabled
 * or mutually exclusive, and some of them fire while the constructor is loading values. Values are
 * stored as strings, so the keys and text formats used in the constructor and in btnOK_Click must
 * stay in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using Microsoft.Win32;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.App
{
	public class Preferences : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton radNotesNotes;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton radNotesContacts;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TabControl tabPref;
		private System.Windows.Forms.TabPage tpgDataLocation;
		private System.Windows.Forms.TabPage tpgAppFolder;
		/// <summary>
		/// Created with the form and shared by the constructor's reads and btnOK_Click's writes.
		/// Options live under two sections: "Notes Library" for note placement and
		/// Application.ProductName for everything else.
		/// </summary>
		private SettingsDB settingsDB = new SettingsDB();
		private System.Windows.Forms.TabPage tpgStartup;
		private System.Windows.Forms.TabPage tpgSync;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox chkMinimizeOnLaunch;
		private System.Windows.Forms.CheckBox chkIncludeAppFolder;
		private System.Windows.Forms.GroupBox grpDock;
		private System.Windows.Forms.CheckBox chkSyncOnDock;
		private System.Windows.Forms.GroupBox grpScheduled;
		private System.Windows.Forms.CheckBox chkEjectSat;
		private System.Windows.Forms.CheckBox chkEjectFri;
		private System.Windows.Forms.CheckBox chkEjectThu;
		private System.Windows.Forms.CheckBox chkEjectWed;
		private System.Windows.Forms.CheckBox chkEjectTue;
		private System.Windows.Forms.CheckBox chkEjectMon;
		private System.Windows.Forms.CheckBox chkEjectSun;
		private System.Windows.Forms.DateTimePicker dtpSat;
		private System.Windows.Forms.DateTimePicker dtpFri;
		private System.Windows.Forms.DateTimePicker dtpThu;
		private System.Windows.Forms.DateTimePicker dtpWed;
		private System.Windows.Forms.DateTimePicker dtpTue;
		private System.Windows.Forms.DateTimePicker dtpMon;
		private System.Windows.Forms.DateTimePicker dtpSun;
		private System.Windows.Forms.CheckBox chkSyncSat;
		private System.Windows.Forms.CheckBox chkSyncFri;
		private System.Windows.Forms.CheckBox chkSyncThu;
		private System.Windows.Forms.CheckBox chkSyncWed;
		private System.Windows.Forms.CheckBox chkSyncTue;
		private System.Windows.Forms.CheckBox chkSyncMon;
		private System.Windows.Forms.CheckBox chkSyncSun;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.CheckBox chkPluginDesc;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.LinkLabel lnkExpressClickYesWebsite;
		private System.Windows.Forms.CheckBox chkLaunchExpressClickYes;
		private System.Windows.Forms.CheckBox chkUseExpressClickYes;
		private System.Windows.Forms.TextBox txtExpressClickYesLocation;
		private System.Windows.Forms.Button btnBrowseClickYes;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.OpenFileDialog dlgBrowse;
		private System.Windows.Forms.CheckBox chkDeactivateExpressClickYes;
		private System.Windows.Forms.CheckBox chkCloseExpressClickYes;
		private System.Windows.Forms.TabPage tpgOutlook;
		private System.Windows.Forms.GroupBox grpClickYes;
		private System.Windows.Forms.GroupBox grpOLProfiles;
		private System.Windows.Forms.ComboBox cboOutlookProfile;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.RadioButton radProfilePrompt;
		private System.Windows.Forms.RadioButton radProfileUse;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent must run first, because every control field is null until then.
		/// Setting Checked below raises CheckedChanged wherever the loaded value differs from the
		/// designer default. For example, chkSyncSun starts checked, so a stored "false" fires
		/// chkSyncSun_CheckedChanged and disables dtpSun and chkEjectSun; a stored "true" fires
		/// nothing and leaves them enabled.
		/// </summary>
		public Preferences()
		{
			InitializeComponent();

			string strRegConfig = "";
			// Holds one empty string, so the combo box gets a single blank entry when the registry
			// lookup fails or finds nothing.
			string[] profiles = new string[1] {""};

			//Get the default profile
			try
			{
				// Opens the path one level at a time, each level read-only. A missing level leaves
				// rk null and skips the remaining steps. Any exception is swallowed by the empty
				// catch, which keeps the empty defaults.
				RegistryKey rk = Registry.CurrentUser;
				if (rk != null) rk = rk.OpenSubKey(@"Software", false);
				if (rk != null) rk = rk.OpenSubKey(@"Microsoft", false);
				if (rk != null) rk = rk.OpenSubKey(@"Windows NT", false);
				if (rk != null) rk = rk.OpenSubKey(@"CurrentVersion", false);
				if (rk != null) rk = rk.OpenSubKey(@"Windows Messaging Subsystem", false);
				if (rk != null) rk = rk.OpenSubKey(@"Profiles", false);
				if (rk != null) 
				{
					// If DefaultProfile is absent, there is no default profile; the profiles are
					// still listed.
					strRegConfig = rk.GetValue("DefaultProfile", "").ToString();
					// The subkey names under Profiles are the profile names that fill the combo
					// box.
					profiles = rk.GetSubKeyNames();
				}	
			}
			catch {}

			//Add the profiles to the combobox
			foreach (string s in profiles) cboOutlookProfile.Items.Add(s);

			#region Get Plugin Values
			// "N" selects the notes area, and any other stored value selects the contacts option.
			// btnOK_Click writes back only "N" or "C".
			string strStyle = settingsDB.Get("Notes Library", "NoteLocation", "N");
			if (strStyle == "N")
				radNotesNotes.Checked = true;
			else
				radNotesContacts.Checked = true;

			// Stored flags must read "True" or "False" in any letter case. Any other text makes
			// Convert.ToBoolean or Boolean.Parse throw FormatException, and no handler surrounds
			// these reads, so the exception leaves the constructor.
			chkMinimizeOnLaunch.Checked = Convert.ToBoolean(settingsDB.Get(Application.ProductName, "MinOnLaunch", "False"));
			chkPluginDesc.Checked = Convert.ToBoolean(settingsDB.Get(Application.ProductName, "PluginDescriptions", "True"));
			chkIncludeAppFolder.Checked	= Convert.ToBoolean(settingsDB.Get("Notes Library", "IncludeAppFolder", "False"));
			chkLaunchExpressClickYes.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "LaunchClickYes", "false"));
			txtExpressClickYesLocation.Text = settingsDB.Get(Application.ProductName, "ClickYesLocation", "");
			chkUseExpressClickYes.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "UseClickYes", "false"));
			chkDeactivateExpressClickYes.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "DeactivateClickYes", "false"));
			chkCloseExpressClickYes.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "CloseClickYes", "false"));
			
			//Get the Outlook profiles
			string strProfile = settingsDB.Get(Application.ProductName, "OutlookProfile", strRegConfig);
			bool blnPrompt = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "OutlookProfilePrompt", "true"));
			// Setting Text rather than SelectedIndex allows a saved name that is no longer in the
			// registry list to still appear.
			cboOutlookProfile.Text = strProfile;
			// Neither radio button is checked by the designer, so checking one here always fires
			// its CheckedChanged handler. That runs SetProfileAccess and sets the combo box's
			// enabled state.
			if (blnPrompt)
				radProfilePrompt.Checked = true;
			else
				radProfileUse.Checked = true;

			chkSyncOnDock.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncOnDock", "false"));
			chkSyncSun.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncSun", "false"));
			chkSyncMon.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncMon", "false"));
			chkSyncTue.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncTue", "false"));
			chkSyncWed.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncWed", "false"));
			chkSyncThu.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncThu", "false"));
			chkSyncFri.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncFri", "false"));
			chkSyncSat.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncSat", "false"));

			// A time-only string such as "12:00 AM" parses to that time on today's date. The
			// pickers display only hh:mm tt. Parsing uses the current culture, as
			// ToShortTimeString does in btnOK_Click, so a value round-trips only under the same
			// culture.
			dtpSun.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeSun", "12:00 AM"));
			dtpMon.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeMon", "12:00 AM"));
			dtpTue.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeTue", "12:00 AM"));
			dtpWed.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeWed", "12:00 AM"));
			dtpThu.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeThu", "12:00 AM"));
			dtpFri.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeFri", "12:00 AM"));
			dtpSat.Value = DateTime.Parse(settingsDB.Get(Application.ProductName, "SyncTimeSat", "12:00 AM"));

			chkEjectSun.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectSun", "false"));
			chkEjectMon.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectMon", "false"));
			chkEjectTue.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectTue", "false"));
			chkEjectWed.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectWed", "false"));
			chkEjectThu.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectThu", "false"));
			chkEjectFri.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectFri", "false"));
			chkEjectSat.Checked = System.Boolean.Parse(settingsDB.Get(Application.ProductName, "SyncEjectSat", "false"));
			#endregion
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			// Only managed components are released, and only when disposing is true.
			if( disposing )
			{
				if (components != null) 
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
			this.chkIncludeAppFolder = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.radNotesNotes = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.radNotesContacts = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.tabPref = new System.Windows.Forms.TabControl();
			this.tpgStartup = new System.Windows.Forms.TabPage();
			this.label13 = new System.Windows.Forms.Label();
			this.chkPluginDesc = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.chkMinimizeOnLaunch = new System.Windows.Forms.CheckBox();
			this.tpgSync = new System.Windows.Forms.TabPage();
			this.grpScheduled = new System.Windows.Forms.GroupBox();
			this.chkEjectSat = new System.Windows.Forms.CheckBox();
			this.chkEjectFri = new System.Windows.Forms.CheckBox();
			this.chkEjectThu = new System.Windows.Forms.CheckBox();
			this.chkEjectWed = new System.Windows.Forms.CheckBox();
			this.chkEjectTue = new System.Windows.Forms.CheckBox();
			this.chkEjectMon = new System.Windows.Forms.CheckBox();
			this.chkEjectSun = new System.Windows.Forms.CheckBox();
			this.dtpSat = new System.Windows.Forms.DateTimePicker();
			this.dtpFri = new System.Windows.Forms.DateTimePicker();
			this.dtpThu = new System.Windows.Forms.DateTimePicker();
			this.dtpWed = new System.Windows.Forms.DateTimePicker();
			this.dtpTue = new System.Windows.Forms.DateTimePicker();
			this.dtpMon = new System.Windows.Forms.DateTimePicker();
			this.dtpSun = new System.Windows.Forms.DateTimePicker();
			this.chkSyncSat = new System.Windows.Forms.CheckBox();
			this.chkSyncFri = new System.Windows.Forms.CheckBox();
			this.chkSyncThu = new System.Windows.Forms.CheckBox();
			this.chkSyncWed = new System.Windows.Forms.CheckBox();
			this.chkSyncTue = new System.Windows.Forms.CheckBox();
			this.chkSyncMon = new System.Windows.Forms.CheckBox();
			this.chkSyncSun = new System.Windows.Forms.CheckBox();
			this.label12 = new System.Windows.Forms.Label();
			this.grpDock = new System.Windows.Forms.GroupBox();
			this.chkSyncOnDock = new System.Windows.Forms.CheckBox();
			this.tpgOutlook = new System.Windows.Forms.TabPage();
			this.grpOLProfiles = new System.Windows.Forms.GroupBox();
			this.radProfileUse = new System.Windows.Forms.RadioButton();
			this.radProfilePrompt = new System.Windows.Forms.RadioButton();
			this.label15 = new System.Windows.Forms.Label();
			this.cboOutlookProfile = new System.Windows.Forms.ComboBox();
			this.grpClickYes = new System.Windows.Forms.GroupBox();
			this.lnkExpressClickYesWebsite = new System.Windows.Forms.LinkLabel();
			this.btnBrowseClickYes = new System.Windows.Forms.Button();
			this.txtExpressClickYesLocation = new System.Windows.Forms.TextBox();
			this.chkUseExpressClickYes = new System.Windows.Forms.CheckBox();
			this.chkLaunchExpressClickYes = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.chkDeactivateExpressClickYes = new System.Windows.Forms.CheckBox();
			this.chkCloseExpressClickYes = new System.Windows.Forms.CheckBox();
			this.tpgAppFolder = new System.Windows.Forms.TabPage();
			this.tpgDataLocation = new System.Windows.Forms.TabPage();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.dlgBrowse = new System.Windows.Forms.OpenFileDialog();
			this.tabPref.SuspendLayout();
			this.tpgStartup.SuspendLayout();
			this.tpgSync.SuspendLayout();
			this.grpScheduled.SuspendLayout();
			this.grpDock.SuspendLayout();
			this.tpgOutlook.SuspendLayout();
			this.grpOLProfiles.SuspendLayout();
			this.grpClickYes.SuspendLayout();
			this.tpgAppFolder.SuspendLayout();
			this.tpgDataLocation.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkIncludeAppFolder
			// 
			this.chkIncludeAppFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkIncludeAppFolder.Location = new System.Drawing.Point(16, 16);
			this.chkIncludeAppFolder.Name = "chkIncludeAppFolder";
			this.chkIncludeAppFolder.Size = new System.Drawing.Size(336, 24);
			this.chkIncludeAppFolder.TabIndex = 1;
			this.chkIncludeAppFolder.Text = "Include application folder when transferring items to iPod";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(16, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(440, 48);
			this.label3.TabIndex = 0;
			this.label3.Text = "Select where you want to save data from plugins that store data as notes. This i" +
				"ncludes Outlook Mail, Outlook Notes, weather, RSS news, movies and horoscopes.";
			// 
			// radNotesNotes
			// 
			this.radNotesNotes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radNotesNotes.Location = new System.Drawing.Point(16, 72);
			this.radNotesNotes.Name = "radNotesNotes";
			this.radNotesNotes.Size = new System.Drawing.Size(216, 24);
			this.radNotesNotes.TabIndex = 1;
			this.radNotesNotes.Text = "Save to iPod Notes area (default)";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.ForeColor = System.Drawing.Color.Black;
			this.label4.Location = new System.Drawing.Point(48, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(408, 48);
			this.label4.TabIndex = 2;
			this.label4.Text = @"This option should be used if you are syncing to a 3rd generation (3G) or later iPod, iPod photo, or iPod mini. Earlier iPods (1G and 2G) do not have a Notes function.";
			// 
			// radNotesContacts
			// 
			this.radNotesContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radNotesContacts.Location = new System.Drawing.Point(16, 152);
			this.radNotesContacts.Name = "radNotesContacts";
			this.radNotesContacts.Size = new System.Drawing.Size(216, 24);
			this.radNotesContacts.TabIndex = 3;
			this.radNotesContacts.Text = "Save to iPod Contacts area";
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.ForeColor = System.Drawing.Color.Black;
			this.label5.Location = new System.Drawing.Point(48, 184);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(400, 120);
			this.label5.TabIndex = 4;
			this.label5.Text = @"This option should be used if you are syncing to a 1st or 2nd generation (1G or 2G) iPod. These iPods do not include a Notes function. Users of newer iPods and iPod minis may also consider this option as saving items in the Contacts area doesn't impose the 4kb size limitation as when saved as Notes. However, when items are saved as Contacts, they will all be mixed together in one list including actual contact information.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 56);
			this.label1.TabIndex = 2;
			this.label1.Text = "When this is checked, all data this program stores as notes on the iPod will be u" +
				"nder a folder with this application\'s name.";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(56, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(208, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Example path when not checked:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(80, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(208, 23);
			this.label6.TabIndex = 4;
			this.label6.Text = "x:\\Notes\\Horoscopes\\Leo";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(56, 144);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(208, 23);
			this.label7.TabIndex = 5;
			this.label7.Text = "Example path when checked:";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(80, 168);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(208, 23);
			this.label8.TabIndex = 6;
			this.label8.Text = "x:\\Notes\\iPod Agent\\Horoscopes\\Leo";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(56, 200);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(400, 64);
			this.label9.TabIndex = 7;
			this.label9.Text = "The main reason you may want to turn this on is if you are using mutliple program" +
				"s to transfer notes to your iPod. Having this checked will ensure the data from " +
				"each application do not interfere with each other.";
			// 
			// tabPref
			// 
			this.tabPref.Controls.Add(this.tpgStartup);
			this.tabPref.Controls.Add(this.tpgSync);
			this.tabPref.Controls.Add(this.tpgOutlook);
			this.tabPref.Controls.Add(this.tpgDataLocation);
			this.tabPref.Controls.Add(this.tpgAppFolder);
			this.tabPref.Location = new System.Drawing.Point(16, 16);
			this.tabPref.Name = "tabPref";
			this.tabPref.SelectedIndex = 0;
			this.tabPref.Size = new System.Drawing.Size(472, 376);
			this.tabPref.TabIndex = 0;
			// 
			// tpgStartup
			// 
			this.tpgStartup.BackColor = System.Drawing.SystemColors.Window;
			this.tpgStartup.Controls.Add(this.label13);
			this.tpgStartup.Controls.Add(this.chkPluginDesc);
			this.tpgStartup.Controls.Add(this.label10);
			this.tpgStartup.Controls.Add(this.chkMinimizeOnLaunch);
			this.tpgStartup.Location = new System.Drawing.Point(4, 22);
			this.tpgStartup.Name = "tpgStartup";
			this.tpgStartup.Size = new System.Drawing.Size(464, 350);
			this.tpgStartup.TabIndex = 2;
			this.tpgStartup.Text = "Startup/Display";
			// 
			// label13
			// 
			this.label13.BackColor = System.Drawing.Color.Transparent;
			this.label13.ForeColor = System.Drawing.Color.Black;
			this.label13.Location = new System.Drawing.Point(56, 128);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(400, 40);
			this.label13.TabIndex = 39;
			this.label13.Text = "When checked, a short description of what each plugin does will be displayed belo" +
				"w the plugin name";
			// 
			// chkPluginDesc
			// 
			this.chkPluginDesc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPluginDesc.Location = new System.Drawing.Point(16, 96);
			this.chkPluginDesc.Name = "chkPluginDesc";
			this.chkPluginDesc.Size = new System.Drawing.Size(208, 24);
			this.chkPluginDesc.TabIndex = 38;
			this.chkPluginDesc.Text = "Display plug-in descriptions";
			// 
			// label10
			// 
			this.label10.BackColor = System.Drawing.Color.Transparent;
			this.label10.ForeColor = System.Drawing.Color.Black;
			this.label10.Location = new System.Drawing.Point(56, 48);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(400, 40);
			this.label10.TabIndex = 37;
			this.label10.Text = "Checking this option will cause iPod Agent to startup minimized to the task bar w" +
				"hen launched";
			// 
			// chkMinimizeOnLaunch
			// 
			this.chkMinimizeOnLaunch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkMinimizeOnLaunch.Location = new System.Drawing.Point(16, 16);
			this.chkMinimizeOnLaunch.Name = "chkMinimizeOnLaunch";
			this.chkMinimizeOnLaunch.TabIndex = 0;
			this.chkMinimizeOnLaunch.Text = "Start Minimized";
			// 
			// tpgSync
			// 
			this.tpgSync.BackColor = System.Drawing.SystemColors.Window;
			this.tpgSync.Controls.Add(this.grpScheduled);
			this.tpgSync.Controls.Add(this.grpDock);
			this.tpgSync.Location = new System.Drawing.Point(4, 22);
			this.tpgSync.Name = "tpgSync";
			this.tpgSync.Size = new System.Drawing.Size(464, 350);
			this.tpgSync.TabIndex = 3;
			this.tpgSync.Text = "Auto Sync";
			// 
			// grpScheduled
			// 
			this.grpScheduled.Controls.Add(this.chkEjectSat);
			this.grpScheduled.Controls.Add(this.chkEjectFri);
			this.grpScheduled.Controls.Add(this.chkEjectThu);
			this.grpScheduled.Controls.Add(this.chkEjectWed);
			this.grpScheduled.Controls.Add(this.chkEjectTue);
			this.grpScheduled.Controls.Add(this.chkEjectMon);
			this.grpScheduled.Controls.Add(this.chkEjectSun);
			this.grpScheduled.Controls.Add(this.dtpSat);
			this.grpScheduled.Controls.Add(this.dtpFri);
			this.grpScheduled.Controls.Add(this.dtpThu);
			this.grpScheduled.Controls.Add(this.dtpWed);
			this.grpScheduled.Controls.Add(this.dtpTue);
			this.grpScheduled.Controls.Add(this.dtpMon);
			this.grpScheduled.Controls.Add(this.dtpSun);
			this.grpScheduled.Controls.Add(this.chkSyncSat);
			this.grpScheduled.Controls.Add(this.chkSyncFri);
			this.grpScheduled.Controls.Add(this.chkSyncThu);
			this.grpScheduled.Controls.Add(this.chkSyncWed);
			this.grpScheduled.Controls.Add(this.chkSyncTue);
			this.grpScheduled.Controls.Add(this.chkSyncMon);
			this.grpScheduled.Controls.Add(this.chkSyncSun);
			this.grpScheduled.Controls.Add(this.label12);
			this.grpScheduled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpScheduled.Location = new System.Drawing.Point(24, 80);
			this.grpScheduled.Name = "grpScheduled";
			this.grpScheduled.Size = new System.Drawing.Size(424, 256);
			this.grpScheduled.TabIndex = 1;
			this.grpScheduled.TabStop = false;
			this.grpScheduled.Text = "Scheduled Sync";
			// 
			// chkEjectSat
			// 
			this.chkEjectSat.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectSat.Location = new System.Drawing.Point(216, 216);
			this.chkEjectSat.Name = "chkEjectSat";
			this.chkEjectSat.Size = new System.Drawing.Size(128, 24);
			this.chkEjectSat.TabIndex = 21;
			this.chkEjectSat.Text = "Auto eject after sync";
			// 
			// chkEjectFri
			// 
			this.chkEjectFri.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectFri.Location = new System.Drawing.Point(216, 192);
			this.chkEjectFri.Name = "chkEjectFri";
			this.chkEjectFri.Size = new System.Drawing.Size(128, 24);
			this.chkEjectFri.TabIndex = 18;
			this.chkEjectFri.Text = "Auto eject after sync";
			// 
			// chkEjectThu
			// 
			this.chkEjectThu.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectThu.Location = new System.Drawing.Point(216, 168);
			this.chkEjectThu.Name = "chkEjectThu";
			this.chkEjectThu.Size = new System.Drawing.Size(128, 24);
			this.chkEjectThu.TabIndex = 15;
			this.chkEjectThu.Text = "Auto eject after sync";
			// 
			// chkEjectWed
			// 
			this.chkEjectWed.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectWed.Location = new System.Drawing.Point(216, 144);
			this.chkEjectWed.Name = "chkEjectWed";
			this.chkEjectWed.Size = new System.Drawing.Size(128, 24);
			this.chkEjectWed.TabIndex = 12;
			this.chkEjectWed.Text = "Auto eject after sync";
			// 
			// chkEjectTue
			// 
			this.chkEjectTue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectTue.Location = new System.Drawing.Point(216, 120);
			this.chkEjectTue.Name = "chkEjectTue";
			this.chkEjectTue.Size = new System.Drawing.Size(128, 24);
			this.chkEjectTue.TabIndex = 9;
			this.chkEjectTue.Text = "Auto eject after sync";
			// 
			// chkEjectMon
			// 
			this.chkEjectMon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectMon.Location = new System.Drawing.Point(216, 96);
			this.chkEjectMon.Name = "chkEjectMon";
			this.chkEjectMon.Size = new System.Drawing.Size(128, 24);
			this.chkEjectMon.TabIndex = 6;
			this.chkEjectMon.Text = "Auto eject after sync";
			// 
			// chkEjectSun
			// 
			this.chkEjectSun.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEjectSun.Location = new System.Drawing.Point(216, 72);
			this.chkEjectSun.Name = "chkEjectSun";
			this.chkEjectSun.Size = new System.Drawing.Size(128, 24);
			this.chkEjectSun.TabIndex = 3;
			this.chkEjectSun.Text = "Auto eject after sync";
			// 
			// dtpSat
			// 
			this.dtpSat.CustomFormat = "hh:mm tt";
			this.dtpSat.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpSat.Location = new System.Drawing.Point(120, 216);
			this.dtpSat.Name = "dtpSat";
			this.dtpSat.ShowUpDown = true;
			this.dtpSat.Size = new System.Drawing.Size(80, 20);
			this.dtpSat.TabIndex = 20;
			// 
			// dtpFri
			// 
			this.dtpFri.CustomFormat = "hh:mm tt";
			this.dtpFri.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpFri.Location = new System.Drawing.Point(120, 192);
			this.dtpFri.Name = "dtpFri";
			this.dtpFri.ShowUpDown = true;
			this.dtpFri.Size = new System.Drawing.Size(80, 20);
			this.dtpFri.TabIndex = 17;
			// 
			// dtpThu
			// 
			this.dtpThu.CustomFormat = "hh:mm tt";
			this.dtpThu.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpThu.Location = new System.Drawing.Point(120, 168);
			this.dtpThu.Name = "dtpThu";
			this.dtpThu.ShowUpDown = true;
			this.dtpThu.Size = new System.Drawing.Size(80, 20);
			this.dtpThu.TabIndex = 14;
			// 
			// dtpWed
			// 
			this.dtpWed.CustomFormat = "hh:mm tt";
			this.dtpWed.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpWed.Location = new System.Drawing.Point(120, 144);
			this.dtpWed.Name = "dtpWed";
			this.dtpWed.ShowUpDown = true;
			this.dtpWed.Size = new System.Drawing.Size(80, 20);
			this.dtpWed.TabIndex = 11;
			// 
			// dtpTue
			// 
			this.dtpTue.CustomFormat = "hh:mm tt";
			this.dtpTue.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpTue.Location = new System.Drawing.Point(120, 120);
			this.dtpTue.Name = "dtpTue";
			this.dtpTue.ShowUpDown = true;
			this.dtpTue.Size = new System.Drawing.Size(80, 20);
			this.dtpTue.TabIndex = 8;
			// 
			// dtpMon
			// 
			this.dtpMon.CustomFormat = "hh:mm tt";
			this.dtpMon.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpMon.Location = new System.Drawing.Point(120, 96);
			this.dtpMon.Name = "dtpMon";
			this.dtpMon.ShowUpDown = true;
			this.dtpMon.Size = new System.Drawing.Size(80, 20);
			this.dtpMon.TabIndex = 5;
			// 
			// dtpSun
			// 
			this.dtpSun.CustomFormat = "hh:mm tt";
			this.dtpSun.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpSun.Location = new System.Drawing.Point(120, 72);
			this.dtpSun.Name = "dtpSun";
			this.dtpSun.ShowUpDown = true;
			this.dtpSun.Size = new System.Drawing.Size(80, 20);
			this.dtpSun.TabIndex = 2;
			// 
			// chkSyncSat
			// 
			this.chkSyncSat.Checked = true;
			this.chkSyncSat.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncSat.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncSat.Location = new System.Drawing.Point(32, 216);
			this.chkSyncSat.Name = "chkSyncSat";
			this.chkSyncSat.TabIndex = 19;
			this.chkSyncSat.Text = "Saturday";
			this.chkSyncSat.CheckedChanged += new System.EventHandler(this.chkSyncSat_CheckedChanged);
			// 
			// chkSyncFri
			// 
			this.chkSyncFri.Checked = true;
			this.chkSyncFri.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncFri.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncFri.Location = new System.Drawing.Point(32, 192);
			this.chkSyncFri.Name = "chkSyncFri";
			this.chkSyncFri.TabIndex = 16;
			this.chkSyncFri.Text = "Friday";
			this.chkSyncFri.CheckedChanged += new System.EventHandler(this.chkSyncFri_CheckedChanged);
			// 
			// chkSyncThu
			// 
			this.chkSyncThu.Checked = true;
			this.chkSyncThu.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncThu.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncThu.Location = new System.Drawing.Point(32, 168);
			this.chkSyncThu.Name = "chkSyncThu";
			this.chkSyncThu.TabIndex = 13;
			this.chkSyncThu.Text = "Thursday";
			this.chkSyncThu.CheckedChanged += new System.EventHandler(this.chkSyncThu_CheckedChanged);
			// 
			// chkSyncWed
			// 
			this.chkSyncWed.Checked = true;
			this.chkSyncWed.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncWed.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncWed.Location = new System.Drawing.Point(32, 144);
			this.chkSyncWed.Name = "chkSyncWed";
			this.chkSyncWed.TabIndex = 10;
			this.chkSyncWed.Text = "Wednesday";
			this.chkSyncWed.CheckedChanged += new System.EventHandler(this.chkSyncWed_CheckedChanged);
			// 
			// chkSyncTue
			// 
			this.chkSyncTue.Checked = true;
			this.chkSyncTue.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncTue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncTue.Location = new System.Drawing.Point(32, 120);
			this.chkSyncTue.Name = "chkSyncTue";
			this.chkSyncTue.TabIndex = 7;
			this.chkSyncTue.Text = "Tuesday";
			this.chkSyncTue.CheckedChanged += new System.EventHandler(this.chkSyncTue_CheckedChanged);
			// 
			// chkSyncMon
			// 
			this.chkSyncMon.Checked = true;
			this.chkSyncMon.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncMon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncMon.Location = new System.Drawing.Point(32, 96);
			this.chkSyncMon.Name = "chkSyncMon";
			this.chkSyncMon.TabIndex = 4;
			this.chkSyncMon.Text = "Monday";
			this.chkSyncMon.CheckedChanged += new System.EventHandler(this.chkSyncMon_CheckedChanged);
			// 
			// chkSyncSun
			// 
			this.chkSyncSun.Checked = true;
			this.chkSyncSun.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSyncSun.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncSun.Location = new System.Drawing.Point(32, 72);
			this.chkSyncSun.Name = "chkSyncSun";
			this.chkSyncSun.TabIndex = 1;
			this.chkSyncSun.Text = "Sunday";
			this.chkSyncSun.CheckedChanged += new System.EventHandler(this.chkSyncSun_CheckedChanged);
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.Color.Transparent;
			this.label12.ForeColor = System.Drawing.Color.Black;
			this.label12.Location = new System.Drawing.Point(16, 24);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(392, 40);
			this.label12.TabIndex = 0;
			this.label12.Text = "You can schedule a particular time when you want to have iPod Agent automatically" +
				" synchronize your iPod.";
			// 
			// grpDock
			// 
			this.grpDock.Controls.Add(this.chkSyncOnDock);
			this.grpDock.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpDock.Location = new System.Drawing.Point(24, 16);
			this.grpDock.Name = "grpDock";
			this.grpDock.Size = new System.Drawing.Size(424, 56);
			this.grpDock.TabIndex = 0;
			this.grpDock.TabStop = false;
			this.grpDock.Text = "Dock Sync";
			// 
			// chkSyncOnDock
			// 
			this.chkSyncOnDock.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncOnDock.Location = new System.Drawing.Point(24, 24);
			this.chkSyncOnDock.Name = "chkSyncOnDock";
			this.chkSyncOnDock.Size = new System.Drawing.Size(208, 24);
			this.chkSyncOnDock.TabIndex = 1;
			this.chkSyncOnDock.Text = "Auto sync whenever iPod is docked";
			// 
			// tpgOutlook
			// 
			this.tpgOutlook.BackColor = System.Drawing.SystemColors.Window;
			this.tpgOutlook.Controls.Add(this.grpOLProfiles);
			this.tpgOutlook.Controls.Add(this.grpClickYes);
			this.tpgOutlook.Location = new System.Drawing.Point(4, 22);
			this.tpgOutlook.Name = "tpgOutlook";
			this.tpgOutlook.Size = new System.Drawing.Size(464, 350);
			this.tpgOutlook.TabIndex = 4;
			this.tpgOutlook.Text = "Outlook";
			// 
			// grpOLProfiles
			// 
			this.grpOLProfiles.Controls.Add(this.radProfileUse);
			this.grpOLProfiles.Controls.Add(this.radProfilePrompt);
			this.grpOLProfiles.Controls.Add(this.label15);
			this.grpOLProfiles.Controls.Add(this.cboOutlookProfile);
			this.grpOLProfiles.Location = new System.Drawing.Point(24, 216);
			this.grpOLProfiles.Name = "grpOLProfiles";
			this.grpOLProfiles.Size = new System.Drawing.Size(424, 120);
			this.grpOLProfiles.TabIndex = 1;
			this.grpOLProfiles.TabStop = false;
			this.grpOLProfiles.Text = "Outlook Profiles";
			// 
			// radProfileUse
			// 
			this.radProfileUse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radProfileUse.Location = new System.Drawing.Point(32, 64);
			this.radProfileUse.Name = "radProfileUse";
			this.radProfileUse.Size = new System.Drawing.Size(192, 24);
			this.radProfileUse.TabIndex = 2;
			this.radProfileUse.Text = "Always use this profile";
			this.radProfileUse.CheckedChanged += new System.EventHandler(this.radProfileUse_CheckedChanged);
			// 
			// radProfilePrompt
			// 
			this.radProfilePrompt.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radProfilePrompt.Location = new System.Drawing.Point(32, 40);
			this.radProfilePrompt.Name = "radProfilePrompt";
			this.radProfilePrompt.Size = new System.Drawing.Size(192, 24);
			this.radProfilePrompt.TabIndex = 1;
			this.radProfilePrompt.Text = "Prompt for a profile to be used";
			this.radProfilePrompt.CheckedChanged += new System.EventHandler(this.radProfilePrompt_CheckedChanged);
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(16, 24);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(344, 23);
			this.label15.TabIndex = 0;
			this.label15.Text = "When starting the first iPod Agent Outlook plugin, use this profile:";
			// 
			// cboOutlookProfile
			// 
			this.cboOutlookProfile.Location = new System.Drawing.Point(48, 88);
			this.cboOutlookProfile.Name = "cboOutlookProfile";
			this.cboOutlookProfile.Size = new System.Drawing.Size(360, 21);
			this.cboOutlookProfile.TabIndex = 3;
			// 
			// grpClickYes
			// 
			this.grpClickYes.Controls.Add(this.lnkExpressClickYesWebsite);
			this.grpClickYes.Controls.Add(this.btnBrowseClickYes);
			this.grpClickYes.Controls.Add(this.txtExpressClickYesLocation);
			this.grpClickYes.Controls.Add(this.chkUseExpressClickYes);
			this.grpClickYes.Controls.Add(this.chkLaunchExpressClickYes);
			this.grpClickYes.Controls.Add(this.label14);
			this.grpClickYes.Controls.Add(this.label16);
			this.grpClickYes.Controls.Add(this.chkDeactivateExpressClickYes);
			this.grpClickYes.Controls.Add(this.chkCloseExpressClickYes);
			this.grpClickYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpClickYes.Location = new System.Drawing.Point(24, 16);
			this.grpClickYes.Name = "grpClickYes";
			this.grpClickYes.Size = new System.Drawing.Size(424, 192);
			this.grpClickYes.TabIndex = 0;
			this.grpClickYes.TabStop = false;
			this.grpClickYes.Text = "Express ClickYes";
			// 
			// lnkExpressClickYesWebsite
			// 
			this.lnkExpressClickYesWebsite.BackColor = System.Drawing.Color.Transparent;
			this.lnkExpressClickYesWebsite.ForeColor = System.Drawing.Color.Black;
			this.lnkExpressClickYesWebsite.Location = new System.Drawing.Point(16, 160);
			this.lnkExpressClickYesWebsite.Name = "lnkExpressClickYesWebsite";
			this.lnkExpressClickYesWebsite.Size = new System.Drawing.Size(144, 23);
			this.lnkExpressClickYesWebsite.TabIndex = 1;
			this.lnkExpressClickYesWebsite.TabStop = true;
			this.lnkExpressClickYesWebsite.Text = " Express ClickYes Website";
			this.lnkExpressClickYesWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkExpressClickYesWebsite_LinkClicked);
			// 
			// btnBrowseClickYes
			// 
			this.btnBrowseClickYes.Enabled = false;
			this.btnBrowseClickYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowseClickYes.Location = new System.Drawing.Point(344, 64);
			this.btnBrowseClickYes.Name = "btnBrowseClickYes";
			this.btnBrowseClickYes.Size = new System.Drawing.Size(64, 20);
			this.btnBrowseClickYes.TabIndex = 5;
			this.btnBrowseClickYes.Text = "Browse...";
			this.btnBrowseClickYes.Click += new System.EventHandler(this.btnBrowseClickYes_Click);
			// 
			// txtExpressClickYesLocation
			// 
			this.txtExpressClickYesLocation.Enabled = false;
			this.txtExpressClickYesLocation.Location = new System.Drawing.Point(184, 64);
			this.txtExpressClickYesLocation.Name = "txtExpressClickYesLocation";
			this.txtExpressClickYesLocation.Size = new System.Drawing.Size(160, 20);
			this.txtExpressClickYesLocation.TabIndex = 4;
			this.txtExpressClickYesLocation.Text = "";
			// 
			// chkUseExpressClickYes
			// 
			this.chkUseExpressClickYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseExpressClickYes.Location = new System.Drawing.Point(168, 96);
			this.chkUseExpressClickYes.Name = "chkUseExpressClickYes";
			this.chkUseExpressClickYes.Size = new System.Drawing.Size(224, 24);
			this.chkUseExpressClickYes.TabIndex = 6;
			this.chkUseExpressClickYes.Text = "Activate Express ClickYes during sync";
			// 
			// chkLaunchExpressClickYes
			// 
			this.chkLaunchExpressClickYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkLaunchExpressClickYes.Location = new System.Drawing.Point(168, 24);
			this.chkLaunchExpressClickYes.Name = "chkLaunchExpressClickYes";
			this.chkLaunchExpressClickYes.Size = new System.Drawing.Size(216, 24);
			this.chkLaunchExpressClickYes.TabIndex = 2;
			this.chkLaunchExpressClickYes.Text = "Launch Express ClickYes on sync";
			this.chkLaunchExpressClickYes.CheckedChanged += new System.EventHandler(this.chkLaunchExpressClickYes_CheckedChanged);
			// 
			// label14
			// 
			this.label14.BackColor = System.Drawing.Color.Transparent;
			this.label14.ForeColor = System.Drawing.Color.Black;
			this.label14.Location = new System.Drawing.Point(16, 24);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(144, 144);
			this.label14.TabIndex = 0;
			this.label14.Text = "Express ClickYes is a free tiny program that sits in the System Tray and clicks t" +
				"he \'Yes\' button on behalf of you, when Outlook\'s Security Guard opens prompt dia" +
				"log saying that a program is trying to send an email with Outlook or access its " +
				"address book.";
			// 
			// label16
			// 
			this.label16.BackColor = System.Drawing.Color.Transparent;
			this.label16.ForeColor = System.Drawing.Color.Black;
			this.label16.Location = new System.Drawing.Point(184, 48);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(50, 16);
			this.label16.TabIndex = 3;
			this.label16.Text = "Location:";
			this.label16.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// chkDeactivateExpressClickYes
			// 
			this.chkDeactivateExpressClickYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDeactivateExpressClickYes.Location = new System.Drawing.Point(168, 120);
			this.chkDeactivateExpressClickYes.Name = "chkDeactivateExpressClickYes";
			this.chkDeactivateExpressClickYes.Size = new System.Drawing.Size(224, 24);
			this.chkDeactivateExpressClickYes.TabIndex = 7;
			this.chkDeactivateExpressClickYes.Text = "Deactivate Express ClickYes after sync";
			this.chkDeactivateExpressClickYes.CheckedChanged += new System.EventHandler(this.chkDeactivateExpressClickYes_CheckedChanged);
			// 
			// chkCloseExpressClickYes
			// 
			this.chkCloseExpressClickYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCloseExpressClickYes.Location = new System.Drawing.Point(168, 144);
			this.chkCloseExpressClickYes.Name = "chkCloseExpressClickYes";
			this.chkCloseExpressClickYes.Size = new System.Drawing.Size(224, 24);
			this.chkCloseExpressClickYes.TabIndex = 8;
			this.chkCloseExpressClickYes.Text = "Close Express ClickYes after sync";
			this.chkCloseExpressClickYes.CheckedChanged += new System.EventHandler(this.chkCloseExpressClickYes_CheckedChanged);
			// 
			// tpgAppFolder
			// 
			this.tpgAppFolder.BackColor = System.Drawing.SystemColors.Window;
			this.tpgAppFolder.Controls.Add(this.chkIncludeAppFolder);
			this.tpgAppFolder.Controls.Add(this.label7);
			this.tpgAppFolder.Controls.Add(this.label2);
			this.tpgAppFolder.Controls.Add(this.label8);
			this.tpgAppFolder.Controls.Add(this.label9);
			this.tpgAppFolder.Controls.Add(this.label1);
			this.tpgAppFolder.Controls.Add(this.label6);
			this.tpgAppFolder.Location = new System.Drawing.Point(4, 22);
			this.tpgAppFolder.Name = "tpgAppFolder";
			this.tpgAppFolder.Size = new System.Drawing.Size(464, 350);
			this.tpgAppFolder.TabIndex = 1;
			this.tpgAppFolder.Text = "iPod Notes Folder";
			// 
			// tpgDataLocation
			// 
			this.tpgDataLocation.BackColor = System.Drawing.SystemColors.Window;
			this.tpgDataLocation.Controls.Add(this.radNotesContacts);
			this.tpgDataLocation.Controls.Add(this.label3);
			this.tpgDataLocation.Controls.Add(this.radNotesNotes);
			this.tpgDataLocation.Controls.Add(this.label5);
			this.tpgDataLocation.Controls.Add(this.label4);
			this.tpgDataLocation.Location = new System.Drawing.Point(4, 22);
			this.tpgDataLocation.Name = "tpgDataLocation";
			this.tpgDataLocation.Size = new System.Drawing.Size(464, 350);
			this.tpgDataLocation.TabIndex = 0;
			this.tpgDataLocation.Text = "iPod Data Location";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(408, 408);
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
			this.btnCancel.Location = new System.Drawing.Point(320, 408);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// dlgBrowse
			// 
			this.dlgBrowse.AddExtension = false;
			this.dlgBrowse.DefaultExt = "exe";
			this.dlgBrowse.Filter = "Program Files (*.exe)|*.exe|All Files (*.*)|*.*";
			this.dlgBrowse.RestoreDirectory = true;
			// 
			// Preferences
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(506, 448);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabPref);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Preferences";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preferences";
			this.tabPref.ResumeLayout(false);
			this.tpgStartup.ResumeLayout(false);
			this.tpgSync.ResumeLayout(false);
			this.grpScheduled.ResumeLayout(false);
			this.grpDock.ResumeLayout(false);
			this.tpgOutlook.ResumeLayout(false);
			this.grpOLProfiles.ResumeLayout(false);
			this.grpClickYes.ResumeLayout(false);
			this.tpgAppFolder.ResumeLayout(false);
			this.tpgDataLocation.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// btnCancel already carries DialogResult.Cancel, so this sets the same result
			// explicitly before closing.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Writes every option in sequence and closes only if all writes and the reschedule call
		/// succeed. If a call throws partway through, the keys already written stay saved, the
		/// error is logged, and the dialog remains open with its current values.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				string strStyle;
				// Mirrors the constructor's mapping: the notes radio gives "N" and the contacts
				// radio gives "C".
				if (radNotesNotes.Checked)
					strStyle = "N";
				else
					strStyle = "C";
				
				settingsDB.Set("Notes Library", "NoteLocation", strStyle);	
				// bool.ToString yields "True" or "False", which the constructor's
				// Convert.ToBoolean and Boolean.Parse calls accept.
				settingsDB.Set(Application.ProductName, "MinOnLaunch", chkMinimizeOnLaunch.Checked.ToString());
				settingsDB.Set(Application.ProductName, "PluginDescriptions", chkPluginDesc.Checked.ToString());
				settingsDB.Set("Notes Library", "IncludeAppFolder", chkIncludeAppFolder.Checked.ToString());			
				settingsDB.Set(Application.ProductName, "LaunchClickYes", chkLaunchExpressClickYes.Checked.ToString());			
				// Trimmed so stray spaces around a typed path are not stored.
				settingsDB.Set(Application.ProductName, "ClickYesLocation", txtExpressClickYesLocation.Text.Trim());			
				settingsDB.Set(Application.ProductName, "UseClickYes", chkUseExpressClickYes.Checked.ToString());			
				settingsDB.Set(Application.ProductName, "DeactivateClickYes", chkDeactivateExpressClickYes.Checked.ToString());			
				settingsDB.Set(Application.ProductName, "CloseClickYes", chkCloseExpressClickYes.Checked.ToString());			
				// Text captures both a picked entry and a name typed by hand into the editable
				// combo box.
				settingsDB.Set(Application.ProductName, "OutlookProfile", cboOutlookProfile.Text);			
				// Stores the prompt choice itself. The constructor reads it back with "true" as
				// its default and checks radProfileUse when the value is false.
				settingsDB.Set(Application.ProductName, "OutlookProfilePrompt", radProfilePrompt.Checked.ToString());			

				// Eject flags and times are saved even for days that are unchecked and whose
				// controls are disabled, so they reappear if the day is re-enabled.
				settingsDB.Set(Application.ProductName, "SyncOnDock", chkSyncOnDock.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncSun", chkSyncSun.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncMon", chkSyncMon.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncTue", chkSyncTue.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncWed", chkSyncWed.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncThu", chkSyncThu.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncFri", chkSyncFri.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncSat", chkSyncSat.Checked.ToString());

				// Produces the short-time text for the current culture, for example "7:30 PM"
				// under en-US. The constructor parses this text back with DateTime.Parse.
				settingsDB.Set(Application.ProductName, "SyncTimeSun", dtpSun.Value.ToShortTimeString());
				settingsDB.Set(Application.ProductName, "SyncTimeMon", dtpMon.Value.ToShortTimeString());
				settingsDB.Set(Application.ProductName, "SyncTimeTue", dtpTue.Value.ToShortTimeString());
				settingsDB.Set(Application.ProductName, "SyncTimeWed", dtpWed.Value.ToShortTimeString());
				settingsDB.Set(Application.ProductName, "SyncTimeThu", dtpThu.Value.ToShortTimeString());
				settingsDB.Set(Application.ProductName, "SyncTimeFri", dtpFri.Value.ToShortTimeString());
				settingsDB.Set(Application.ProductName, "SyncTimeSat", dtpSat.Value.ToShortTimeString());

				settingsDB.Set(Application.ProductName, "SyncEjectSun", chkEjectSun.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncEjectMon", chkEjectMon.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncEjectTue", chkEjectTue.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncEjectWed", chkEjectWed.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncEjectThu", chkEjectThu.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncEjectFri", chkEjectFri.Checked.ToString());
				settingsDB.Set(Application.ProductName, "SyncEjectSat", chkEjectSat.Checked.ToString());
				
				// Called only after every sync key above has been written without error.
				AppMain.mainForm.DetermineNextAutoSync();
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception ex)
			{
				// The message is logged and the dialog stays open with DialogResult unset.
				LogFile.WriteLog("Preferences.btnOK_Click", ex.Message, true, true);
			}
		}

		/// <summary>
		/// A day's time picker and its eject checkbox are usable only while that day is checked.
		/// The same pattern repeats for each of the seven days.
		/// </summary>
		private void chkSyncSun_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpSun.Enabled = this.chkSyncSun.Checked;
			this.chkEjectSun.Enabled = this.chkSyncSun.Checked;
		}

		private void chkSyncMon_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpMon.Enabled = this.chkSyncMon.Checked;
			this.chkEjectMon.Enabled = this.chkSyncMon.Checked;
		}

		private void chkSyncTue_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpTue.Enabled = this.chkSyncTue.Checked;
			this.chkEjectTue.Enabled = this.chkSyncTue.Checked;
		}

		private void chkSyncWed_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpWed.Enabled = this.chkSyncWed.Checked;
			this.chkEjectWed.Enabled = this.chkSyncWed.Checked;
		}

		private void chkSyncThu_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpThu.Enabled = this.chkSyncThu.Checked;
			this.chkEjectThu.Enabled = this.chkSyncThu.Checked;
		}

		private void chkSyncFri_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpFri.Enabled = this.chkSyncFri.Checked;
			this.chkEjectFri.Enabled = this.chkSyncFri.Checked;
		}

		private void chkSyncSat_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpSat.Enabled = this.chkSyncSat.Checked;
			this.chkEjectSat.Enabled = this.chkSyncSat.Checked;
		}

		private void lnkExpressClickYesWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens the address through the shell. If this fails, the error text is shown in a
				// message box instead of propagating.
				Process.Start("http://www.contextmagic.com/express-clickyes/");
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Error Linking to Website", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}	
		}

		/// <summary>
		/// The location box and the Browse button are enabled only while launch-on-sync is checked.
		/// The second line copies the first control's state so the two always agree.
		/// </summary>
		private void chkLaunchExpressClickYes_CheckedChanged(object sender, System.EventArgs e)
		{
			txtExpressClickYesLocation.Enabled = chkLaunchExpressClickYes.Checked;
			btnBrowseClickYes.Enabled = txtExpressClickYesLocation.Enabled;
		}

		private void btnBrowseClickYes_Click(object sender, System.EventArgs e)
		{
			dlgBrowse.Title = "Select the Express ClickYes program";
			// The full text of the box is used as the starting directory even when it holds a file
			// path rather than a folder.
			dlgBrowse.InitialDirectory = txtExpressClickYesLocation.Text.Trim();
			dlgBrowse.FileName = "ClickYes.exe";
			// Any result other than Cancel replaces the location with the chosen file.
			if (dlgBrowse.ShowDialog() != DialogResult.Cancel)
				txtExpressClickYesLocation.Text = dlgBrowse.FileName;
		}

		private void chkDeactivateExpressClickYes_CheckedChanged(object sender, System.EventArgs e)
		{
			// Deactivate and close exclude each other, though both may be unchecked. Clearing the
			// other box fires its handler, which does nothing because that box is now unchecked,
			// so the two handlers do not loop.
			if (chkDeactivateExpressClickYes.Checked) chkCloseExpressClickYes.Checked = false;
		}

		private void chkCloseExpressClickYes_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkCloseExpressClickYes.Checked) chkDeactivateExpressClickYes.Checked = false;		
		}

		private void radProfilePrompt_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both radio handlers delegate to SetProfileAccess, which reads radProfileUse, so the
			// result is the same whichever button's event arrives.
			SetProfileAccess();
		}

		private void radProfileUse_CheckedChanged(object sender, System.EventArgs e)
		{
			SetProfileAccess();
		}

		/// <summary>
		/// The combo box is editable only under "Always use this profile". In prompt mode it stays
		/// disabled, but its text is still saved by btnOK_Click.
		/// </summary>
		private void SetProfileAccess() { cboOutlookProfile.Enabled = radProfileUse.Checked; }
	}
}
