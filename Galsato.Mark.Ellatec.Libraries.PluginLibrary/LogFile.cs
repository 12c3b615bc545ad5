using System;
using System.IO;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// This class is used for maintaining a log file.  If the log file grows over 50KB in size,
	/// it is moved to iPodAgent_old.log and a new file is created.
	/// </summary>
	public class LogFile
	{
		public LogFile()
		{
		}

		/// <summary>
		/// Rotates the log before each append, so one entry can push the file past 50000 bytes; the
		/// size is checked again only on the next call.
		/// </summary>
		public static void WriteLog(string Module, string LogText, bool Error, bool DisplayMessageBox)
		{
			string LogFileName;
			
			LogFileName = System.Windows.Forms.Application.UserAppDataPath + "\\iPodAgent.log";
			
			if(System.IO.File.Exists(LogFileName))
			{
				// Any rotation failure is swallowed and the entry is appended to the oversized
				// file instead.
				try
				{
					System.IO.FileInfo logFileInfo;
					string oldLogFile;

					logFileInfo = new System.IO.FileInfo(LogFileName);
					if (logFileInfo.Length > 50000)
					{
						// move it to an old log file
						oldLogFile = System.Windows.Forms.Application.UserAppDataPath + "\\iPodAgent_old.log";
						if (System.IO.File.Exists(oldLogFile)) System.IO.File.Delete(oldLogFile);
						System.IO.File.Move(LogFileName, oldLogFile);
					}
				}
				catch {}
			}

			// Opened outside the try, so a failure to open the file is thrown to the caller rather
			// than swallowed.
			System.IO.StreamWriter w = new System.IO.StreamWriter(LogFileName, true);
			try 
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.Append("Date/Time: " + DateTime.Now.ToShortDateString() + ":" + DateTime.Now.ToShortTimeString() + "\r\n");
				sb.Append("Module:    " + Module + "\r\n");
				sb.Append("Message:   " + LogText + "\r\n");

				// A blank line separates entries; error entries get a marker in front of the date
				// line.
				w.WriteLine();
				if (Error) w.Write("** ERROR ** ");
				w.WriteLine(sb.ToString());
				// The file is closed before the box shows, so a log call made while it is open
				// can write too.
				w.Close();
				if (DisplayMessageBox) if (Error) MessageBox.Show(sb.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1); else MessageBox.Show(sb.ToString(), "Message", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch {}
			finally
			{
				w.Close();
			}
		}
	}
}
