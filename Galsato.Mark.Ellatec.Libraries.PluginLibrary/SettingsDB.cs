using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Settings of the application and its plugins, kept as DataSet XML in the user's data folder
	/// (Application.UserAppDataPath) and written through on every Set, so every instance sees what
	/// another one wrote.
	/// </summary>
	public class SettingsDB
	{
		#region "variable declarations"

		/// <summary>
		/// Guards the settings file; downloads read the proxy settings on worker threads.
		/// </summary>
		private static object fileLock = new object();

		private DataSet settingsData = new DataSet("settings");

		#endregion "variable declarations"

		public SettingsDB()
		{
			DataTable dt = settingsData.Tables.Add("setting");
			dt.Columns.Add("section", typeof(string));
			dt.Columns.Add("key", typeof(string));
			dt.Columns.Add("value", typeof(string));
			lock(fileLock)
			{
				if(File.Exists(SettingsFile)) settingsData.ReadXml(SettingsFile, XmlReadMode.IgnoreSchema);
			}
		}

		#region "Properties"

		/// <summary>
		/// Full path of the settings file
		/// </summary>
		private static string SettingsFile { get { return Path.Combine(Application.UserAppDataPath, "Settings.xml"); } }

		#endregion "Properties"

		#region "Methods"

		/// <summary>
		/// Returns the value stored for the key of the section, or DefaultValue when there is none.
		/// </summary>
		public string Get(string Section, string Key, string DefaultValue)
		{
			DataRow dr = FindRow(Section, Key);
			return (dr == null) ? DefaultValue : dr["value"].ToString();
		}

		/// <summary>
		/// Stores the value for the key of the section and saves the settings file.
		/// </summary>
		public void Set(string Section, string Key, string Value)
		{
			lock(fileLock)
			{
				// Read again so that what another instance wrote since this one was made is kept.
				settingsData.Clear();
				if(File.Exists(SettingsFile)) settingsData.ReadXml(SettingsFile, XmlReadMode.IgnoreSchema);
				DataRow dr = FindRow(Section, Key);
				if(dr == null)
				{
					dr = settingsData.Tables["setting"].NewRow();
					dr["section"] = Section;
					dr["key"] = Key;
					settingsData.Tables["setting"].Rows.Add(dr);
				}
				dr["value"] = Value;
				settingsData.WriteXml(SettingsFile);
			}
		}

		private DataRow FindRow(string Section, string Key)
		{
			foreach(DataRow dr in settingsData.Tables["setting"].Rows)
			{
				if(dr["section"].ToString() == Section && dr["key"].ToString() == Key) return dr;
			}
			return null;
		}

		#endregion "Methods"
	}
}
