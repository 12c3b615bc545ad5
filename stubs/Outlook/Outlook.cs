// Stand-in for Microsoft Outlook: Outlook is a host program that is not on this machine. This
// assembly holds the few parts of Outlook's object model (namespace Outlook) that the plugin library
// and the Outlook Tasks plugin call. Its stores, folders and task items are read from a store file,
// Outlook/Store.xml under the user's application data folder ($XDG_CONFIG_HOME on Linux), which a run
// or a test writes, e.g.:
//   <outlook>
//     <store name="Personal Folders">
//       <folder name="Tasks" type="olTaskItem">
//         <task subject="Call Bob" due="2024-05-01" status="olTaskNotStarted" importance="olImportanceHigh" />
//       </folder>
//     </store>
//   </outlook>
// A task's other attributes: entryid, body, datecompleted, created, start, modified,
// percentcomplete, sensitivity. A date left out is "no date", which Outlook gives as 1/1/4501.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Outlook
{
	/// <summary>
	/// Kinds of Outlook item; a folder's DefaultItemType.
	/// </summary>
	public enum OlItemType
	{
		olMailItem = 0,
		olAppointmentItem = 1,
		olContactItem = 2,
		olTaskItem = 3,
		olNoteItem = 5
	}

	public enum OlSensitivity
	{
		olNormal = 0,
		olPersonal = 1,
		olPrivate = 2,
		olConfidential = 3
	}

	public enum OlImportance
	{
		olImportanceLow = 0,
		olImportanceNormal = 1,
		olImportanceHigh = 2
	}

	public enum OlTaskStatus
	{
		olTaskNotStarted = 0,
		olTaskInProgress = 1,
		olTaskComplete = 2,
		olTaskWaiting = 3,
		olTaskDeferred = 4
	}

	/// <summary>
	/// The running Outlook.
	/// </summary>
	public class Application
	{
		private NameSpace mapi;

		/// <summary>
		/// Only the "MAPI" namespace exists.
		/// </summary>
		public NameSpace GetNamespace(string Type)
		{
			if (Type != "MAPI")
				throw new ArgumentException("Unknown namespace " + Type);
			if (mapi == null)
				mapi = new NameSpace();
			return mapi;
		}
	}

	/// <summary>
	/// The MAPI session: its top-level folders are the stores of the store file.
	/// </summary>
	public class NameSpace
	{
		private Folders stores = new Folders();
		private DateTime storeTime = DateTime.MinValue;

		/// <summary>
		/// The store file this session reads.
		/// </summary>
		public static string StoreFile
		{
			get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Outlook"), "Store.xml"); }
		}

		/// <summary>
		/// Opens the session. There is one profile, so the profile, password and dialog choice are
		/// taken as given.
		/// </summary>
		public void Logon(object Profile, object Password, object ShowDialog, object NewSession)
		{
			ReadStore();
		}

		public Folders Folders
		{
			get { ReadStore(); return stores; }
		}

		/// <summary>
		/// Finds a folder by its entry id within the store whose id is StoreID.
		/// </summary>
		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
		{
			foreach (MAPIFolder store in Folders)
				if (store.StoreID == (string)EntryIDStore)
				{
					MAPIFolder f = Find(store, EntryIDFolder);
					if (f != null)
						return f;
				}
			throw new ArgumentException("The folder " + EntryIDFolder + " was not found.");
		}

		private MAPIFolder Find(MAPIFolder f, string EntryID)
		{
			if (f.EntryID == EntryID)
				return f;
			foreach (MAPIFolder f2 in f.Folders)
			{
				MAPIFolder found = Find(f2, EntryID);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Reads the store file again whenever it has changed, as Outlook shows its current data.
		/// </summary>
		private void ReadStore()
		{
			DateTime t = File.Exists(StoreFile) ? File.GetLastWriteTimeUtc(StoreFile) : DateTime.MinValue;
			if (t == storeTime)
				return;
			storeTime = t;
			stores = new Folders();
			if (t == DateTime.MinValue)
				return;
			XmlDocument doc = new XmlDocument();
			doc.Load(StoreFile);
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("store"))
				stores.Add(new MAPIFolder(e, this, MAPIFolder.MakeID(e.GetAttribute("name")), ""));
		}
	}

	/// <summary>
	/// A collection of folders.
	/// </summary>
	public class Folders : IEnumerable
	{
		private ArrayList list = new ArrayList();

		public int Count
		{
			get { return list.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		internal void Add(MAPIFolder f)
		{
			list.Add(f);
		}
	}

	/// <summary>
	/// A folder of a store, or the store's top folder.
	/// </summary>
	public class MAPIFolder
	{
		private string name;
		private string entryID;
		private string storeID;
		private object parent;
		private OlItemType defaultItemType;
		private Folders folders = new Folders();
		private Items items = new Items();

		internal MAPIFolder(XmlElement e, object Parent, string StoreID, string ParentPath)
		{
			name = e.GetAttribute("name");
			parent = Parent;
			storeID = StoreID;
			// A folder's id is made from its path in the store unless the file gives one.
			string path = ParentPath + "/" + name;
			entryID = e.HasAttribute("entryid") ? e.GetAttribute("entryid") : MakeID(path);
			defaultItemType = e.HasAttribute("type") ? (OlItemType)Enum.Parse(typeof(OlItemType), e.GetAttribute("type")) : OlItemType.olMailItem;
			foreach (XmlElement e2 in e.SelectNodes("folder"))
				folders.Add(new MAPIFolder(e2, this, storeID, path));
			int n = 0;
			foreach (XmlElement e2 in e.SelectNodes("task"))
				items.Add(new TaskItem(e2, MakeID(path + "/" + (++n).ToString())));
		}

		/// <summary>
		/// An entry id in Outlook's form: hex digits.
		/// </summary>
		internal static string MakeID(string Path)
		{
			return BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(Path)).Replace("-", "");
		}

		public string Name { get { return name; } }
		public string EntryID { get { return entryID; } }
		public string StoreID { get { return storeID; } }
		/// <summary>
		/// The folder above, or the NameSpace for a store's top folder.
		/// </summary>
		public object Parent { get { return parent; } }
		public OlItemType DefaultItemType { get { return defaultItemType; } }
		public Folders Folders { get { return folders; } }
		public Items Items { get { return items; } }
	}

	/// <summary>
	/// The items of a folder.
	/// </summary>
	public class Items : IEnumerable
	{
		private ArrayList list = new ArrayList();

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		internal void Add(object Item)
		{
			list.Add(Item);
		}
	}

	/// <summary>
	/// A task item.
	/// </summary>
	public class TaskItem
	{
		private XmlElement e;
		private string entryID;

		internal TaskItem(XmlElement Element, string DefaultEntryID)
		{
			e = Element;
			entryID = e.HasAttribute("entryid") ? e.GetAttribute("entryid") : DefaultEntryID;
		}

		public string MessageClass { get { return "IPM.Task"; } }
		public string EntryID { get { return entryID; } }
		public string Subject { get { return e.GetAttribute("subject"); } }
		/// <summary>
		/// Null when the task has no body text.
		/// </summary>
		public string Body { get { return e.HasAttribute("body") ? e.GetAttribute("body") : null; } }
		public bool Complete { get { return Status == OlTaskStatus.olTaskComplete; } }
		public int PercentComplete { get { return e.HasAttribute("percentcomplete") ? int.Parse(e.GetAttribute("percentcomplete")) : (Complete ? 100 : 0); } }
		public DateTime DueDate { get { return Date("due"); } }
		public DateTime StartDate { get { return Date("start"); } }
		public DateTime DateCompleted { get { return Date("datecompleted"); } }
		public DateTime CreationTime { get { return Date("created"); } }
		public DateTime LastModificationTime { get { return Date("modified"); } }
		public OlSensitivity Sensitivity { get { return (OlSensitivity)Value(typeof(OlSensitivity), "sensitivity", OlSensitivity.olNormal); } }
		public OlImportance Importance { get { return (OlImportance)Value(typeof(OlImportance), "importance", OlImportance.olImportanceNormal); } }
		public OlTaskStatus Status { get { return (OlTaskStatus)Value(typeof(OlTaskStatus), "status", OlTaskStatus.olTaskNotStarted); } }

		/// <summary>
		/// A date attribute (yyyy-MM-dd or yyyy-MM-ddTHH:mm:ss, local time); "no date" is 1/1/4501.
		/// </summary>
		private DateTime Date(string Name)
		{
			if (e.HasAttribute(Name) == false)
				return new DateTime(4501, 1, 1);
			return DateTime.Parse(e.GetAttribute(Name), CultureInfo.InvariantCulture);
		}

		private object Value(Type EnumType, string Name, object Default)
		{
			if (e.HasAttribute(Name) == false)
				return Default;
			return Enum.Parse(EnumType, e.GetAttribute(Name));
		}
	}
}
