using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Galsato.Mark.Ellatec.App;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Tests
{
	/// <summary>
	/// Opens the main window the way the program does: behind the trial check, on a stand-in iPod.
	/// </summary>
	public static class TestHost
	{
		/// <summary>
		/// Runs AppMain's licence check on a machine with no trial yet: the first start sets up the
		/// 15-day trial.
		/// </summary>
		public static void BeginBehindTrial()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + Application.CompanyName + @"\" + Application.ProductName + @"\" + Application.ProductVersion, false);
			File.Delete(Path.Combine(Application.UserAppDataPath, "WinIPA.sys"));
			Registration reg = new Registration();
			AppMain.IsRegistered = reg.IsRegistered();
			if(!AppMain.IsRegistered)
			{
				if(reg.NoTrialInfo()) reg.SetupTrial();
				AppMain.IsTrial = reg.IsTrialPeriod(AppMain.TrialDays);
			}
		}

		/// <summary>
		/// Lays out a new stand-in iPod and returns its root, with the trailing separator.
		/// </summary>
		public static string NewiPod()
		{
			return StandIniPod.StandIniPod.Create(Path.Combine(Path.GetTempPath(), "ipod-" + Guid.NewGuid().ToString("N")), "Test iPod", "M9282");
		}

		/// <summary>
		/// Opens the main window on the iPod at Root (saved as the iPodDrive setting) with every
		/// installed plugin loaded.
		/// </summary>
		public static MainForm OpenMainForm(string Root)
		{
			BeginBehindTrial();
			new SettingsDB().Set(Application.ProductName, "iPodDrive", Root);
			Plugin p = new Plugin();
			foreach(DataRow dr in p.GetPluginTable().Rows) dr["load"] = true;
			p.SavePluginTable();

			MainForm form = new MainForm();
			AppMain.mainForm = form;
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// The loaded plugin whose control has this Name.
		/// </summary>
		public static GenericPlugin GetPlugin(MainForm Form, string Name)
		{
			foreach(GenericPlugin plugin in Form.plugins)
			{
				if(plugin.Name == Name) return plugin;
			}
			throw new InvalidOperationException("plugin " + Name + " is not loaded");
		}

		/// <summary>
		/// The control of the form (or of its children) with this Name.
		/// </summary>
		public static T Find<T>(Control Parent, string Name) where T : Control
		{
			return (T)Parent.Controls.Find(Name, true)[0];
		}
	}
}
