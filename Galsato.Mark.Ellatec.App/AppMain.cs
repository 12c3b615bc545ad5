/*
 * Starts the desktop program as a single instance, reads command-line switches and stored
 * settings, works out beta or trial licence state, carries per-user data over from an earlier
 * version folder, and then runs the main form. Main does these steps in that order, and it stops
 * early if another instance holds the mutex, the beta has expired, or the dialog is not confirmed.
 * The public static fields keep the start-up results for the rest of the process.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;

using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.App
{
	public class AppMain
	{
		public static MainForm mainForm;
		public static HelpProvider AppHelp = new HelpProvider();

		public static string iPodDriveLetter = "";
		public static string iPodName = "";
		public static bool iPodMounted = false;
		public static bool iPodConnected = false;
		public static bool LCDCancel = false;
		public static bool ShowM4POptions = false;
		public static bool IsRegistered = false;
		public static bool IsTrial = false;
		public static bool IsBeta = true;
		public static int TrialDays = 15;
		public static int BetaDays = 60;
		public static DateTime BetaExpirationDate = DateTime.MinValue;

		public AppMain()
		{
		}

		[STAThread]
		static void Main(string[] args)
		{
			bool newapp;
			// The mutex is named after the product name, so a second launch finds it already
			// owned, gets newapp false, shows the message and exits.
			Mutex appmutex = new Mutex(true, Application.ProductName, out newapp);
			
			if(!newapp)
			{
				MessageBox.Show("You are already running an instance of " + Application.ProductName + ".", Application.ProductName + " Already Running", MessageBoxButtons.OK, MessageBoxIcon.Information);
				Application.ExitThread();
			}
			else
			{
				AppHelp.HelpNamespace = Application.StartupPath + @"\iPod Agent.chm";
				
				bool StartMinimized = false;

				foreach(string arg in args)
				{
					// The switches match in any letter case, so "/min" works too.
					if(arg.ToUpper() == "/M4P") ShowM4POptions = true;
					if(arg.ToUpper() == "/MIN") StartMinimized = true;
				}

				SettingsDB settings = new SettingsDB();
				// The stored setting is read only when /MIN was not passed, and it defaults to
				// "False".
				if(!StartMinimized) StartMinimized = Convert.ToBoolean(settings.Get(Application.ProductName, "MinOnLaunch", "False"));

				int revision = Assembly.GetExecutingAssembly().GetName().Version.Revision;
				IsBeta = !(revision == 0);

				bool HasExpiredBeta = false;

				if(IsBeta)
				{
					string filefullpath = Application.ExecutablePath;
					DateTime LastModified = File.GetLastWriteTime(filefullpath);
					// The expiry counts from the executable's last write time, so a file written
					// 10 days ago has 50 days left.
					BetaExpirationDate = LastModified.AddDays(BetaDays);
					if(BetaExpirationDate < DateTime.Now) 
					{
						HasExpiredBeta = true;
						MessageBox.Show("This beta version of "  + Application.ProductName + " has expired. Please download a new version to continue using all the great features of " + Application.ProductName + ".", "Beta Expired", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}

				// HasExpiredBeta is only ever set for betas, so this test is the same as checking
				// for a beta that has not expired.
				if(!IsBeta || !HasExpiredBeta)
				{
					if(!IsBeta)
					{
						Registration reg = new Registration();
						IsRegistered = reg.IsRegistered();
						if(!IsRegistered)
						{
							if(reg.NoTrialInfo()) reg.SetupTrial();
							IsTrial = reg.IsTrialPeriod(TrialDays);
						}
						// The program still goes on to start after this message.
						if(!IsRegistered && !IsTrial) MessageBox.Show("The trial period for " + Application.ProductName + " has expired. Register this applicaiton to gain full functionality.", "Trial Period Expired", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}

					CheckForUpgrade();
				
					bool DisplayiTunesMsg = Convert.ToBoolean(settings.Get(Application.ProductName, "DisplayiTunesSyncMsg", "true"));
					bool LetsRun = true;

					if(DisplayiTunesMsg)
					{	
						DisableiTunesSync disable = new DisableiTunesSync();
						// Any result other than OK keeps the main form from opening.
						LetsRun = (disable.ShowDialog() == DialogResult.OK);
					}

					if(LetsRun)
					{
						mainForm = new MainForm();
						if(StartMinimized) mainForm.WindowState = FormWindowState.Minimized;
						Application.Run(mainForm);
					}
				}
			}
			// Keeps the mutex from being collected, and so released, while the program runs.
			GC.KeepAlive(appmutex);
		}

		private static void CheckForUpgrade()
		{
			try 
			{
				string newPath = Application.UserAppDataPath;
                string[] pathArray = { "1.1.1.0", "1.1.0.0", "1.0.1.0", "1.0.0.0", "0.8.1.1", "0.8.0.9", "0.8.0.8", "0.8.0.7", "0.8.0.5", "0.8.0.4", "0.8.0.3", "0.8.0.2", "0.8.0.1" };

				string curVersion = Application.ProductVersion;
				int versionIndex = newPath.IndexOf(curVersion);

				if(versionIndex > 0)
				{
					// The list runs newest first, and the break after the first folder found means
					// only that one folder is carried over.
					foreach(string version in pathArray)
					{
						string oldPath = newPath.Substring(0, versionIndex) + version;
						if(Directory.Exists(oldPath))
						{
							string[] entries = Directory.GetFileSystemEntries(oldPath);
							foreach(string e in entries)
							{
								try
								{
									if(e.IndexOf("WinIPA.sys") == -1)
                                    {
										int lastSeparator = e.LastIndexOf(@"\");
										string moveTo = newPath + @"\" + e.Substring(lastSeparator + 1);
										// Folders are moved, but files are copied without
										// overwrite, so a file already in the new folder stays as
										// it is and that entry is logged and skipped.
										if(Directory.Exists(e)) Directory.Move(e, moveTo); else File.Copy(e, moveTo, false);
									}
								}
								catch(Exception ex)	
								{
									Debug.WriteLine(ex.Message);
								}
							}
							// The delete is recursive, so it also removes skipped entries and any
							// files that failed to copy.
							Directory.Delete(oldPath, true);
							break;
						}
					} 
				}
			}
			catch {}
		}
	}
}
