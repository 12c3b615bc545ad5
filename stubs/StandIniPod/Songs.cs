// Stand-in for the music part of an iPod's disk (part of the stand-in iPod tool): writes the songs' files
// under iPod_Control/Music/Fxx/ and the iTunesDB database that iTunes writes when it syncs an iPod: a
// master playlist of all songs and one playlist per name given in the songs' Playlists. A song's file is
// a copy of the file named in the list, or, when none is named or it is not found, a placeholder of the
// given size and the named file's type holding only an ID3 tag with the song's title, artist, album and genre.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace StandIniPod
{
	/// <summary>
	/// A song to put on the stand-in iPod.
	/// </summary>
	public class Song
	{
		public string Title = "", Artist = "", Album = "", Genre = "";

		/// <summary>
		/// The music file to copy; empty (an .mp3) or not found for a placeholder file.
		/// </summary>
		public string File = "";

		/// <summary>
		/// The playlists the song is in besides the master playlist, separated by ';'.
		/// </summary>
		public string Playlists = "";

		/// <summary>
		/// Rating is 0 to 100 (20 a star); Size in bytes (0: the copied file's length).
		/// </summary>
		public int Track, Year, Bitrate, Size, Rating, PlayCount;
	}

	public partial class StandIniPod
	{
		#region Songs

		/// <summary>
		/// Reads a song list: a header line naming the columns (title, artist, album, genre, track, year,
		/// bitrate, size, rating, playcount, file, playlists; any order, any subset), then one song a line.
		/// Values are separated by commas; a value holding commas is put in double quotes.
		/// </summary>
		public static ArrayList ReadSongList(string ListFile)
		{
			ArrayList songs = new ArrayList();
			string[] lines = System.IO.File.ReadAllLines(ListFile);
			string[] columns = SplitCSV(lines[0]);
			for(int i = 1; i < lines.Length; i++)
			{
				if(lines[i].Trim().Length == 0) continue;
				string[] values = SplitCSV(lines[i]);
				Song s = new Song();
				for(int c = 0; c < columns.Length && c < values.Length; c++)
				{
					string v = values[c].Trim();
					switch(columns[c].Trim().ToLower())
					{
						case "title": s.Title = v; break;
						case "artist": s.Artist = v; break;
						case "album": s.Album = v; break;
						case "genre": s.Genre = v; break;
						case "file": s.File = v; break;
						case "playlists": s.Playlists = v; break;
						case "track": s.Track = ToInt(v); break;
						case "year": s.Year = ToInt(v); break;
						case "bitrate": s.Bitrate = ToInt(v); break;
						case "size": s.Size = ToInt(v); break;
						case "rating": s.Rating = ToInt(v); break;
						case "playcount": s.PlayCount = ToInt(v); break;
					}
				}
				songs.Add(s);
			}
			return songs;
		}

		/// <summary>
		/// Puts the songs on the iPod laid out by Create at Root: their files under iPod_Control/Music/Fxx/
		/// and a new iPod_Control/iTunes/iTunesDB listing them, with the master playlist named Name.
		/// </summary>
		public static void AddSongs(string Root, string Name, ArrayList Songs)
		{
			string music = Path.Combine(Path.Combine(Root, "iPod_Control"), "Music");
			for(int f = 0; f < 20; f++) Directory.CreateDirectory(Path.Combine(music, "F" + f.ToString("00")));

			// Track list: each song an mhit with its string mhods; ids start at 100.
			MemoryStream tracks = new MemoryStream();
			string[] paths = new string[Songs.Count];
			for(int i = 0; i < Songs.Count; i++)
			{
				Song s = (Song)Songs[i];
				string ext = s.File.Length > 0 ? Path.GetExtension(s.File) : ".mp3";
				string folder = "F" + (i % 20).ToString("00");
				string fileName = FourLetters(100 + i) + ext;
				string target = Path.Combine(Path.Combine(music, folder), fileName);
				if(System.IO.File.Exists(s.File)) System.IO.File.Copy(s.File, target, true);
				else WritePlaceholder(target, s);
				int size = s.Size > 0 ? s.Size : (int)new FileInfo(target).Length;
				paths[i] = ":iPod_Control:Music:" + folder + ":" + fileName;

				byte[] mhods = Concat(StringMhod(1, s.Title), StringMhod(2, paths[i]), StringMhod(3, s.Album),
					StringMhod(4, s.Artist), StringMhod(5, s.Genre));
				byte[] mhit = Header("mhit", 156, 156 + mhods.Length);
				PutInt(mhit, 12, CountMhods(s));
				PutInt(mhit, 16, 100 + i);				// unique id
				PutInt(mhit, 20, 1);					// visible
				mhit[31] = (byte)s.Rating;
				PutInt(mhit, 36, size);
				PutInt(mhit, 44, s.Track);
				PutInt(mhit, 52, s.Year);
				PutInt(mhit, 56, s.Bitrate);
				PutInt(mhit, 60, 44100 << 16);			// sample rate
				PutInt(mhit, 80, s.PlayCount);
				PutInt(mhit, 92, 1);					// disc 1 of 1
				PutInt(mhit, 96, 1);
				tracks.Write(mhit, 0, mhit.Length);
				tracks.Write(mhods, 0, mhods.Length);
			}
			byte[] mhlt = Header("mhlt", 92, Songs.Count);

			// Playlists: the master playlist with every song, then the named ones in order of appearance.
			ArrayList names = new ArrayList();
			foreach(Song s in Songs)
				foreach(string p in s.Playlists.Split(';'))
					if(p.Trim().Length > 0 && !names.Contains(p.Trim())) names.Add(p.Trim());
			MemoryStream playlists = new MemoryStream();
			WritePlaylist(playlists, Name, true, Songs, null);
			foreach(string p in names) WritePlaylist(playlists, p, false, Songs, p);
			byte[] mhlp = Header("mhlp", 92, names.Count + 1);

			byte[] trackSection = Concat(mhlt, tracks.ToArray());
			byte[] playlistSection = Concat(mhlp, playlists.ToArray());
			byte[] mhsd1 = Header("mhsd", 96, 96 + trackSection.Length);
			PutInt(mhsd1, 12, 1);
			byte[] mhsd2 = Header("mhsd", 96, 96 + playlistSection.Length);
			PutInt(mhsd2, 12, 2);
			byte[] body = Concat(mhsd1, trackSection, mhsd2, playlistSection);
			byte[] mhbd = Header("mhbd", 104, 104 + body.Length);
			PutInt(mhbd, 12, 1);
			PutInt(mhbd, 16, 0x0c);					// database version
			PutInt(mhbd, 20, 2);					// sections
			System.IO.File.WriteAllBytes(Path.Combine(Path.Combine(Path.Combine(Root, "iPod_Control"), "iTunes"), "iTunesDB"), Concat(mhbd, body));
		}

		/// <summary>
		/// One playlist: mhyp, its name mhod, its position mhod, then an mhip with a position mhod per song.
		/// </summary>
		private static void WritePlaylist(MemoryStream ms, string Name, bool Master, ArrayList Songs, string Playlist)
		{
			MemoryStream items = new MemoryStream();
			int count = 0;
			for(int i = 0; i < Songs.Count; i++)
			{
				if(!Master && Array.IndexOf(Split(((Song)Songs[i]).Playlists), Playlist) < 0) continue;
				count++;
				byte[] mhip = Header("mhip", 76, 76 + 44);
				PutInt(mhip, 12, 1);
				PutInt(mhip, 24, 100 + i);			// track id
				items.Write(mhip, 0, mhip.Length);
				byte[] pos = PositionMhod(count);
				items.Write(pos, 0, pos.Length);
			}
			byte[] head = Concat(StringMhod(1, Name), PositionMhod(0));
			byte[] mhyp = Header("mhyp", 108, 108 + head.Length + (int)items.Length);
			PutInt(mhyp, 12, 2);
			PutInt(mhyp, 16, count);
			mhyp[20] = (byte)(Master ? 1 : 0);
			ms.Write(mhyp, 0, mhyp.Length);
			ms.Write(head, 0, head.Length);
			items.WriteTo(ms);
		}

		private static string[] Split(string Playlists)
		{
			string[] names = Playlists.Split(';');
			for(int i = 0; i < names.Length; i++) names[i] = names[i].Trim();
			return names;
		}

		/// <summary>
		/// A string mhod: 40 bytes of header, then the text in UTF-16LE. Empty text gives no mhod.
		/// </summary>
		private static byte[] StringMhod(int Type, string Text)
		{
			if(Text == null || Text.Length == 0) return new byte[0];
			byte[] text = Encoding.Unicode.GetBytes(Text);
			byte[] mhod = Header("mhod", 40, 40 + text.Length);
			PutInt(mhod, 4, 24);					// header length
			PutInt(mhod, 12, Type);
			PutInt(mhod, 24, 1);
			PutInt(mhod, 28, text.Length);
			PutInt(mhod, 32, 1);
			return Concat(mhod, text);
		}

		/// <summary>
		/// A type-100 mhod holding a playlist position.
		/// </summary>
		private static byte[] PositionMhod(int Position)
		{
			byte[] mhod = Header("mhod", 44, 44);
			PutInt(mhod, 4, 24);
			PutInt(mhod, 12, 100);
			PutInt(mhod, 24, Position);
			return mhod;
		}

		private static int CountMhods(Song s)
		{
			int n = 1;
			foreach(string v in new string[] { s.Title, s.Album, s.Artist, s.Genre }) if(v.Length > 0) n++;
			return n;
		}

		/// <summary>
		/// A record of Length bytes starting with its tag, its header length and the given third field.
		/// </summary>
		private static byte[] Header(string Tag, int Length, int Third)
		{
			byte[] b = new byte[Length];
			Encoding.ASCII.GetBytes(Tag, 0, 4, b, 0);
			PutInt(b, 4, Length);
			PutInt(b, 8, Third);
			return b;
		}

		private static void PutInt(byte[] b, int Offset, int Value)
		{
			BitConverter.GetBytes(Value).CopyTo(b, Offset);
		}

		private static byte[] Concat(params byte[][] Parts)
		{
			MemoryStream ms = new MemoryStream();
			foreach(byte[] p in Parts) ms.Write(p, 0, p.Length);
			return ms.ToArray();
		}

		/// <summary>
		/// A four-letter file name from a number, like the names iTunes gives songs on an iPod.
		/// </summary>
		private static string FourLetters(int n)
		{
			char[] c = new char[4];
			for(int i = 3; i >= 0; i--, n /= 26) c[i] = (char)('A' + n % 26);
			return new string(c);
		}

		/// <summary>
		/// A placeholder music file: an ID3v2.3 tag with the song's text fields, padded to the song's size.
		/// </summary>
		private static void WritePlaceholder(string Target, Song s)
		{
			MemoryStream frames = new MemoryStream();
			string[,] tags = { { "TIT2", s.Title }, { "TPE1", s.Artist }, { "TALB", s.Album }, { "TCON", s.Genre } };
			for(int i = 0; i < 4; i++)
			{
				if(tags[i, 1].Length == 0) continue;
				byte[] text = Concat(new byte[] { 1 }, Encoding.Unicode.GetPreamble(), Encoding.Unicode.GetBytes(tags[i, 1]));
				byte[] size = BitConverter.GetBytes(text.Length);
				Array.Reverse(size);
				byte[] frame = Concat(Encoding.ASCII.GetBytes(tags[i, 0]), size, new byte[2], text);
				frames.Write(frame, 0, frame.Length);
			}
			int len = (int)frames.Length;
			byte[] head = { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, (byte)(len >> 21 & 0x7f), (byte)(len >> 14 & 0x7f), (byte)(len >> 7 & 0x7f), (byte)(len & 0x7f) };
			byte[] data = Concat(head, frames.ToArray());
			byte[] file = new byte[Math.Max(s.Size, data.Length)];
			data.CopyTo(file, 0);
			System.IO.File.WriteAllBytes(Target, file);
		}

		private static string[] SplitCSV(string Line)
		{
			ArrayList values = new ArrayList();
			StringBuilder v = new StringBuilder();
			bool quoted = false;
			for(int i = 0; i < Line.Length; i++)
			{
				char c = Line[i];
				if(c == '"' && quoted && i + 1 < Line.Length && Line[i + 1] == '"') { v.Append('"'); i++; }
				else if(c == '"') quoted = !quoted;
				else if(c == ',' && !quoted) { values.Add(v.ToString()); v.Length = 0; }
				else v.Append(c);
			}
			values.Add(v.ToString());
			return (string[])values.ToArray(typeof(string));
		}

		private static int ToInt(string Value)
		{
			return Value.Length == 0 ? 0 : int.Parse(Value);
		}

		#endregion
	}
}
