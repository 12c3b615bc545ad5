// Stand-in for the iTunes application object of iTunes' scripting interface: iTunes is not on this machine.
// The library (tracks: name, album, artist, genre, file location, rating, play count), the library playlist
// and the user's playlists live in one DataSet XML file, read and written on every call, so that several
// application objects see the same library and a run can be checked afterwards. The file is named by the
// environment variable ITUNES_LIBRARY, else it is "iTunes Library.xml" in the folder "iTunes" of the user's
// application data. A file added to a playlist gets its name, artist, album and genre from the file's ID3
// (version 2.3/2.4) text tags, or its file name when there are none. A conversion copies the file, with the
// current encoder's extension, into the folder "iTunes Music" beside the library file and adds the copy as
// a new track: nothing is re-encoded.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;

namespace iTunesLib
{
	/// <summary>
	/// The application object, with its library kept in LibraryFile.
	/// </summary>
	public class iTunesAppClass : iTunesApp
	{
		public const string LibraryPlaylistName = "Library";

		private static EncoderItem[] encoders = new EncoderItem[] { new EncoderItem("AAC", ".m4a"), new EncoderItem("MP3", ".mp3"), new EncoderItem("WAV", ".wav") };
		private static EncoderItem currentEncoder = encoders[1];

		public iTunesAppClass()
		{
		}

		#region Properties

		/// <summary>
		/// The XML file holding the library.
		/// </summary>
		public static string LibraryFile
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("ITUNES_LIBRARY");
				if(file != null && file.Length > 0) return file;
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "iTunes"), "iTunes Library.xml");
			}
		}

		public IITLibraryPlaylist LibraryPlaylist
		{
			get { return new LibraryPlaylistItem(); }
		}

		public IITSource LibrarySource
		{
			get { return new LibrarySourceItem(); }
		}

		/// <summary>
		/// The encoder conversions use, for the life of the process; MP3 at first.
		/// </summary>
		public IITEncoder CurrentEncoder
		{
			get { return currentEncoder; }
			set { currentEncoder = (EncoderItem)value; }
		}

		public IITEncoderCollection Encoders
		{
			get { return new EncoderCollection(encoders); }
		}

		#endregion

		#region Methods

		public IITPlaylist CreatePlaylist(string PlaylistName)
		{
			DataSet ds = Load();
			DataTable pl = ds.Tables["playlist"];
			int id = pl.Rows.Count == 0 ? 1 : Convert.ToInt32(pl.Compute("MAX(id)", "")) + 1;
			pl.Rows.Add(new object[] { id, PlaylistName });
			Save(ds);
			return new UserPlaylistItem(id);
		}

		/// <summary>
		/// Copies the file, with the current encoder's extension, into "iTunes Music" beside the library
		/// file and adds the copy to the library; done at once. A missing file gives null.
		/// </summary>
		public IITConvertOperationStatus ConvertFile2(string FilePath)
		{
			if(!File.Exists(FilePath)) return null;
			string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(LibraryFile)), "iTunes Music");
			Directory.CreateDirectory(folder);
			string name = Path.GetFileNameWithoutExtension(FilePath);
			string target = Path.Combine(folder, name + currentEncoder.Extension);
			for(int n = 1; File.Exists(target); n++) target = Path.Combine(folder, name + " " + n + currentEncoder.Extension);
			File.Copy(FilePath, target);
			DataSet ds = Load();
			int trackID = AddTrack(ds, target);
			Save(ds);
			TrackCollection converted = new TrackCollection();
			converted.Add(new TrackItem(ds.Tables["track"].Select("id = " + trackID)[0]));
			return new OperationStatus(converted);
		}

		/// <summary>
		/// Nothing plays, so there is nothing to stop.
		/// </summary>
		public void Stop()
		{
		}

		/// <summary>
		/// Reads the library file; a missing file gives an empty library.
		/// </summary>
		internal static DataSet Load()
		{
			DataSet ds = new DataSet("library");
			DataTable t = ds.Tables.Add("track");
			t.Columns.Add("id", typeof(int));
			t.Columns.Add("name", typeof(string));
			t.Columns.Add("album", typeof(string));
			t.Columns.Add("artist", typeof(string));
			t.Columns.Add("genre", typeof(string));
			t.Columns.Add("location", typeof(string));
			t.Columns.Add("rating", typeof(int));
			t.Columns.Add("playedcount", typeof(int));
			DataTable p = ds.Tables.Add("playlist");
			p.Columns.Add("id", typeof(int));
			p.Columns.Add("name", typeof(string));
			DataTable pt = ds.Tables.Add("playlisttrack");
			pt.Columns.Add("playlistid", typeof(int));
			pt.Columns.Add("trackid", typeof(int));
			if(File.Exists(LibraryFile)) ds.ReadXml(LibraryFile, XmlReadMode.IgnoreSchema);
			return ds;
		}

		internal static void Save(DataSet ds)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LibraryFile)));
			ds.WriteXml(LibraryFile);
		}

		/// <summary>
		/// Adds the file to the library unless a track already has that location; returns the track's id.
		/// </summary>
		internal static int AddTrack(DataSet ds, string FilePath)
		{
			string location = Path.GetFullPath(FilePath);
			DataTable t = ds.Tables["track"];
			foreach(DataRow r in t.Rows)
			{
				if(r["location"].ToString() == location) return Convert.ToInt32(r["id"]);
			}
			Hashtable tags = ReadTags(location);
			int id = t.Rows.Count == 0 ? 1 : Convert.ToInt32(t.Compute("MAX(id)", "")) + 1;
			t.Rows.Add(new object[] { id,
				tags.Contains("TIT2") ? tags["TIT2"] : Path.GetFileNameWithoutExtension(location),
				tags["TALB"], tags["TPE1"], tags["TCON"], location, 0, 0 });
			return id;
		}

		/// <summary>
		/// The text frames of the file's ID3v2.3/2.4 tag, by frame id (TIT2 title, TPE1 artist, TALB album,
		/// TCON genre).
		/// </summary>
		private static Hashtable ReadTags(string FilePath)
		{
			Hashtable tags = new Hashtable();
			byte[] head = new byte[10];
			using(FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
			{
				if(fs.Read(head, 0, 10) < 10 || Encoding.ASCII.GetString(head, 0, 3) != "ID3" || head[3] < 3) return tags;
				int size = (head[6] << 21) | (head[7] << 14) | (head[8] << 7) | head[9];
				byte[] tag = new byte[size];
				size = fs.Read(tag, 0, size);
				for(int pos = 0; pos + 10 <= size && tag[pos] != 0; )
				{
					string id = Encoding.ASCII.GetString(tag, pos, 4);
					int len = head[3] == 4
						? (tag[pos + 4] << 21) | (tag[pos + 5] << 14) | (tag[pos + 6] << 7) | tag[pos + 7]
						: (tag[pos + 4] << 24) | (tag[pos + 5] << 16) | (tag[pos + 6] << 8) | tag[pos + 7];
					if(len < 0 || pos + 10 + len > size) break;
					if(id[0] == 'T' && len > 1)
					{
						Encoding enc = tag[pos + 10] == 0 ? Encoding.GetEncoding("ISO-8859-1") : tag[pos + 10] == 3 ? Encoding.UTF8
							: tag[pos + 10] == 2 ? Encoding.BigEndianUnicode : Encoding.Unicode;
						int start = pos + 11, count = len - 1;
						if(tag[pos + 10] == 1 && count >= 2)
						{
							if(tag[start] == 0xFE) enc = Encoding.BigEndianUnicode;
							start += 2;
							count -= 2;
						}
						tags[id] = enc.GetString(tag, start, count).TrimEnd('\0');
					}
					pos += 10 + len;
				}
			}
			return tags;
		}

		#endregion
	}

	#region Library objects

	/// <summary>
	/// The library source.
	/// </summary>
	internal class LibrarySourceItem : IITSource
	{
		public IITPlaylistCollection Playlists
		{
			get { return new PlaylistCollection(); }
		}
	}

	/// <summary>
	/// The library playlist and the user's playlists.
	/// </summary>
	internal class PlaylistCollection : IITPlaylistCollection
	{
		public IITPlaylist get_ItemByName(string Name)
		{
			if(Name == iTunesAppClass.LibraryPlaylistName) return new LibraryPlaylistItem();
			foreach(DataRow r in iTunesAppClass.Load().Tables["playlist"].Rows)
			{
				if(r["name"].ToString() == Name) return new UserPlaylistItem(Convert.ToInt32(r["id"]));
			}
			return null;
		}
	}

	/// <summary>
	/// A playlist: PlaylistID 0 is the library playlist (every track), others are rows of the playlist table.
	/// </summary>
	internal class PlaylistItem : IITPlaylist
	{
		protected int playlistID;

		public IITTrackCollection Search(string SearchText, ITPlaylistSearchField SearchFields)
		{
			DataSet ds = iTunesAppClass.Load();
			TrackCollection found = new TrackCollection();
			foreach(DataRow r in ds.Tables["track"].Rows)
			{
				if(playlistID != 0 && ds.Tables["playlisttrack"].Select("playlistid = " + playlistID + " AND trackid = " + r["id"]).Length == 0) continue;
				string text = r["name"].ToString();
				if(SearchFields == ITPlaylistSearchField.ITPlaylistSearchFieldVisible) text += "\n" + r["album"] + "\n" + r["artist"] + "\n" + r["genre"];
				if(text.ToLower().IndexOf(SearchText.ToLower()) > -1) found.Add(new TrackItem(r));
			}
			return found;
		}
	}

	internal class LibraryPlaylistItem : PlaylistItem, IITLibraryPlaylist
	{
	}

	internal class UserPlaylistItem : PlaylistItem, IITUserPlaylist
	{
		public UserPlaylistItem(int PlaylistID)
		{
			playlistID = PlaylistID;
		}

		/// <summary>
		/// Adds the file at once; the returned status is never in progress. A missing file gives null.
		/// </summary>
		public IITOperationStatus AddFile(string FilePath)
		{
			if(!File.Exists(FilePath)) return null;
			DataSet ds = iTunesAppClass.Load();
			int trackID = iTunesAppClass.AddTrack(ds, FilePath);
			ds.Tables["playlisttrack"].Rows.Add(new object[] { playlistID, trackID });
			iTunesAppClass.Save(ds);
			TrackCollection added = new TrackCollection();
			added.Add(new TrackItem(ds.Tables["track"].Select("id = " + trackID)[0]));
			return new OperationStatus(added);
		}

		public IITTrackCollection Tracks
		{
			get
			{
				DataSet ds = iTunesAppClass.Load();
				TrackCollection tracks = new TrackCollection();
				foreach(DataRow pt in ds.Tables["playlisttrack"].Select("playlistid = " + playlistID))
				{
					DataRow[] r = ds.Tables["track"].Select("id = " + pt["trackid"]);
					if(r.Length > 0) tracks.Add(new TrackItem(r[0]));
				}
				return tracks;
			}
		}
	}

	internal class TrackCollection : ArrayList, IITTrackCollection
	{
		IITTrack IITTrackCollection.this[int Index]
		{
			get { return (IITTrack)this[Index - 1]; }
		}
	}

	/// <summary>
	/// An encoder and the extension of the files it makes.
	/// </summary>
	internal class EncoderItem : IITEncoder
	{
		private string format;
		internal string Extension;

		public EncoderItem(string Format, string FileExtension)
		{
			format = Format;
			Extension = FileExtension;
		}

		public string Name { get { return format + " Encoder"; } }
		public string Format { get { return format; } }
	}

	internal class EncoderCollection : ArrayList, IITEncoderCollection
	{
		public EncoderCollection(ICollection Encoders) : base(Encoders)
		{
		}
	}

	/// <summary>
	/// A track; setting the rating or play count writes the library file.
	/// </summary>
	internal class TrackItem : IITFileOrCDTrack
	{
		private int trackID;
		private string name, album, artist, genre, location;

		public TrackItem(DataRow r)
		{
			trackID = Convert.ToInt32(r["id"]);
			name = r["name"].ToString();
			album = r["album"].ToString();
			artist = r["artist"].ToString();
			genre = r["genre"].ToString();
			location = r["location"].ToString();
		}

		public string Name { get { return name; } }
		public string Album { get { return album; } }
		public string Artist { get { return artist; } }
		public string Genre { get { return genre; } }
		public string Location { get { return location; } }
		public int Rating { get { return Convert.ToInt32(Get("rating")); } set { Set("rating", value); } }
		public int PlayedCount { get { return Convert.ToInt32(Get("playedcount")); } set { Set("playedcount", value); } }

		public void Delete()
		{
			DataSet ds = iTunesAppClass.Load();
			foreach(DataRow r in ds.Tables["playlisttrack"].Select("trackid = " + trackID)) r.Delete();
			foreach(DataRow r in ds.Tables["track"].Select("id = " + trackID)) r.Delete();
			iTunesAppClass.Save(ds);
		}

		private object Get(string Column)
		{
			return iTunesAppClass.Load().Tables["track"].Select("id = " + trackID)[0][Column];
		}

		private void Set(string Column, object Value)
		{
			DataSet ds = iTunesAppClass.Load();
			ds.Tables["track"].Select("id = " + trackID)[0][Column] = Value;
			iTunesAppClass.Save(ds);
		}
	}

	internal class OperationStatus : IITConvertOperationStatus
	{
		private IITTrackCollection tracks;

		public OperationStatus(IITTrackCollection Tracks)
		{
			tracks = Tracks;
		}

		public bool InProgress { get { return false; } }
		public IITTrackCollection Tracks { get { return tracks; } }
		public int progressValue { get { return 1; } }
		public int maxProgressValue { get { return 1; } }
	}

	#endregion
}
