using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// The table of plugins installed in the program's folder: each plugin class found in its DLLs,
	/// its type, and the user's choices (load it, include it in the full sync), kept as DataSet XML
	/// in the user's data folder. The sync choice is keyed by the plugin control's Name.
	/// </summary>
	public class Plugin
	{
		/// <summary>
		/// Kinds of plugin, after the library class each one derives from
		/// </summary>
		public enum PluginType
		{
			Generic,
			Internet,
			Outlook,
			iPodSongs
		}

		#region "variable declarations"

		private static object fileLock = new object();

		/// <summary>
		/// Plugin classes found in the program folder: { assembly path, Type } pairs, looked up once.
		/// </summary>
		private static ArrayList pluginClasses;

		private DataSet pluginData;

		#endregion "variable declarations"

		public Plugin()
		{
		}

		#region "Properties"

		private static string PluginFile { get { return Path.Combine(Application.UserAppDataPath, "Plugins.xml"); } }

		#endregion "Properties"

		#region "Methods"

		/// <summary>
		/// Loads the plugin table: the saved rows in their order, new plugin classes appended with
		/// load set from their LoadByDefault, rows of classes no longer installed dropped.
		/// Columns: name, caption, plugintype, load, sync, assemblypath, classname.
		/// </summary>
		public DataTable GetPluginTable()
		{
			pluginData = new DataSet("plugins");
			DataTable dt = pluginData.Tables.Add("plugin");
			dt.Columns.Add("name", typeof(string));
			dt.Columns.Add("caption", typeof(string));
			dt.Columns.Add("plugintype", typeof(int));
			dt.Columns.Add("load", typeof(bool));
			dt.Columns.Add("sync", typeof(bool));
			dt.Columns.Add("assemblypath", typeof(string));
			dt.Columns.Add("classname", typeof(string));

			lock(fileLock)
			{
				if(File.Exists(PluginFile)) pluginData.ReadXml(PluginFile, XmlReadMode.IgnoreSchema);
			}

			Hashtable found = new Hashtable();
			foreach(object[] pc in GetPluginClasses())
			{
				Type t = (Type)pc[1];
				found[t.FullName] = pc;
				DataRow[] rows = dt.Select("classname = '" + t.FullName + "'");
				if(rows.Length > 0)
				{
					rows[0]["assemblypath"] = pc[0];
					continue;
				}
				DataRow dr = dt.NewRow();
				dr["plugintype"] = (int)GetPluginType(t);
				dr["assemblypath"] = pc[0];
				dr["classname"] = t.FullName;
				dr["name"] = t.Name;
				dr["caption"] = t.Name;
				dr["load"] = false;
				dr["sync"] = true;
				try
				{
					GenericPlugin p = (GenericPlugin)Activator.CreateInstance(t);
					dr["name"] = p.Name;
					dr["caption"] = p.Caption;
					dr["load"] = p.LoadByDefault;
					p.Dispose();
				}
				catch(Exception ex)
				{
					LogFile.WriteLog("Plugin.GetPluginTable", t.FullName + ": " + ex.ToString(), true, false);
				}
				dt.Rows.Add(dr);
			}
			for(int i = dt.Rows.Count - 1; i >= 0; i--)
			{
				if(!found.ContainsKey(dt.Rows[i]["classname"].ToString())) dt.Rows.RemoveAt(i);
			}
			dt.AcceptChanges();
			return dt;
		}

		/// <summary>
		/// Saves the table loaded by GetPluginTable, with the choices made in it.
		/// </summary>
		public void SavePluginTable()
		{
			lock(fileLock)
			{
				pluginData.WriteXml(PluginFile);
			}
		}

		/// <summary>
		/// Returns true when the plugin whose control has this Name is included in the full sync.
		/// </summary>
		public bool GetPluginSyncStatus(string Name)
		{
			DataRow dr = FindRow(Name);
			return (dr == null) ? true : Convert.ToBoolean(dr["sync"]);
		}

		/// <summary>
		/// Includes or leaves out the plugin whose control has this Name in the full sync, and saves it.
		/// </summary>
		public void UpdatePluginSyncStatus(string Name, bool IncludeInFullSync)
		{
			DataRow dr = FindRow(Name);
			if(dr == null) return;
			dr["sync"] = IncludeInFullSync;
			SavePluginTable();
		}

		private DataRow FindRow(string Name)
		{
			foreach(DataRow dr in pluginData.Tables["plugin"].Rows)
			{
				if(dr["name"].ToString() == Name) return dr;
			}
			return null;
		}

		/// <summary>
		/// The type of plugin, from the library class it derives from.
		/// </summary>
		private static PluginType GetPluginType(Type t)
		{
			for(Type b = t; b != null; b = b.BaseType)
			{
				if(b.Assembly != typeof(Plugin).Assembly) continue;
				if(b.Name == "iPodSongsPlugin") return PluginType.iPodSongs;
				if(b.Name == "OutlookPlugin") return PluginType.Outlook;
				if(b.Name == "InternetPlugin") return PluginType.Internet;
			}
			return PluginType.Generic;
		}

		/// <summary>
		/// Looks through the DLLs of the program folder for public plugin classes.
		/// </summary>
		private static ArrayList GetPluginClasses()
		{
			lock(fileLock)
			{
				if(pluginClasses != null) return pluginClasses;
				pluginClasses = new ArrayList();
				string[] files = Directory.GetFiles(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "*.dll");
				Array.Sort(files);
				foreach(string file in files)
				{
					Type[] types;
					try
					{
						Assembly a = Assembly.LoadFrom(file);
						if(a == typeof(Plugin).Assembly) continue;
						types = a.GetExportedTypes();
					}
					catch
					{
						continue;
					}
					foreach(Type t in types)
					{
						if(t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(GenericPlugin))) pluginClasses.Add(new object[] { file, t });
					}
				}
				return pluginClasses;
			}
		}

		#endregion "Methods"
	}
}
