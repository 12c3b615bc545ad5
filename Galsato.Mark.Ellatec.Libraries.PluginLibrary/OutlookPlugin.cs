using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Base class of the plugins that read Outlook. The first one created logs on to Outlook with
	/// the profile chosen in Preferences, and all of them share that session (oApp, oNS). Express
	/// ClickYes, which answers Outlook's security prompts, is started and stopped around a sync
	/// as Preferences says.
	/// </summary>
	public class OutlookPlugin : GenericPlugin
	{
		#region "variable declarations"

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Outlook, shared by every Outlook plugin; null when Outlook could not be started.
		/// </summary>
		protected static Outlook.Application oApp;

		/// <summary>
		/// The MAPI session, logged on once per run.
		/// </summary>
		protected static Outlook.NameSpace oNS;

		#endregion "variable declarations"

		#region "Windows API"

		[DllImport("user32.dll")]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		private static extern uint RegisterWindowMessage(string lpString);

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		private const uint WM_CLOSE = 0x0010;

		#endregion "Windows API"

		/// <summary>
		/// Constructor
		/// </summary>
		public OutlookPlugin()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			if (oNS == null)
				Logon();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// This sets the Name to "OutlookPlugin"; a derived plugin renames the control.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "OutlookPlugin";
		}

		#region "protected functions"

		/// <summary>
		/// Starts Outlook and logs on: with "OutlookProfilePrompt" Outlook asks for the profile,
		/// otherwise "OutlookProfile" is used.
		/// </summary>
		private void Logon()
		{
			try
			{
				SettingsDB settings = new SettingsDB();
				bool prompt = bool.Parse(settings.Get(Application.ProductName, "OutlookProfilePrompt", "true"));
				string profile = settings.Get(Application.ProductName, "OutlookProfile", "");

				oApp = new Outlook.Application();
				Outlook.NameSpace ns = oApp.GetNamespace("MAPI");
				if (prompt)
					ns.Logon(Type.Missing, Type.Missing, true, false);
				else
					ns.Logon(profile, Type.Missing, false, false);
				oNS = ns;
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("OutlookPlugin.Logon", ex.Message, true, false);
			}
		}

		/// <summary>
		/// Launches Express ClickYes ("LaunchClickYes", "ClickYesLocation") and activates it
		/// ("UseClickYes"). Returns its window, which ClickYesStop takes back; IntPtr.Zero when
		/// it is not used.
		/// </summary>
		protected IntPtr ClickYesStart()
		{
			IntPtr hWnd = IntPtr.Zero;
			try
			{
				SettingsDB settings = new SettingsDB();
				if (bool.Parse(settings.Get(Application.ProductName, "UseClickYes", "false")) == false)
					return hWnd;

				hWnd = FindWindow("EXCLICKYES_WND", null);
				string location = settings.Get(Application.ProductName, "ClickYesLocation", "");
				if (hWnd == IntPtr.Zero && bool.Parse(settings.Get(Application.ProductName, "LaunchClickYes", "false")) && File.Exists(location))
				{
					Process.Start(location).WaitForInputIdle(10000);
					hWnd = FindWindow("EXCLICKYES_WND", null);
				}
				if (hWnd != IntPtr.Zero)
					SendMessage(hWnd, RegisterWindowMessage("CLICKYES_SUSPEND_RESUME"), (IntPtr)1, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("OutlookPlugin.ClickYesStart", ex.Message, true, false);
			}
			return hWnd;
		}

		/// <summary>
		/// After a sync: deactivates ("DeactivateClickYes") or closes ("CloseClickYes") Express
		/// ClickYes.
		/// </summary>
		protected void ClickYesStop(IntPtr hWnd)
		{
			if (hWnd == IntPtr.Zero)
				return;
			try
			{
				SettingsDB settings = new SettingsDB();
				if (bool.Parse(settings.Get(Application.ProductName, "DeactivateClickYes", "false")))
					SendMessage(hWnd, RegisterWindowMessage("CLICKYES_SUSPEND_RESUME"), IntPtr.Zero, IntPtr.Zero);
				if (bool.Parse(settings.Get(Application.ProductName, "CloseClickYes", "false")))
					SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				LogFile.WriteLog("OutlookPlugin.ClickYesStop", ex.Message, true, false);
			}
		}

		/// <summary>
		/// The folder's path from its store down, e.g. "\\Personal Folders\Tasks".
		/// </summary>
		protected string GetFolderPath(Outlook.MAPIFolder Folder)
		{
			string path = Folder.Name;
			object parent = Folder.Parent;
			while (parent is Outlook.MAPIFolder)
			{
				path = ((Outlook.MAPIFolder)parent).Name + @"\" + path;
				parent = ((Outlook.MAPIFolder)parent).Parent;
			}
			return @"\\" + path;
		}

		#endregion "protected functions"
	}
}
