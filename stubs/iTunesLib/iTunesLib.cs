// Stand-in for iTunes' scripting interface (the iTunesLib COM library that comes with iTunes): iTunes is a
// host program that is not on this machine. Only the types and members the plugins call are here. The
// application object keeps the library and its playlists in one XML file (see iTunesAppClass.LibraryFile),
// so that what a run added can be checked. It plays, encodes and syncs nothing.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace iTunesLib
{
	#region Enumerations

	/// <summary>
	/// Which track fields a playlist search looks in.
	/// </summary>
	public enum ITPlaylistSearchField
	{
		ITPlaylistSearchFieldVisible = 1,
		ITPlaylistSearchFieldSongNames = 5
	}

	#endregion

	#region Interfaces

	/// <summary>
	/// The application. "new iTunesApp()" makes an iTunesAppClass.
	/// </summary>
	[ComImport, Guid("880319e2-39a6-4941-9aa1-9b8bf72476d5"), CoClass(typeof(iTunesAppClass))]
	public interface iTunesApp
	{
		/// <summary>
		/// The playlist holding every track of the library.
		/// </summary>
		IITLibraryPlaylist LibraryPlaylist { get; }

		/// <summary>
		/// The library source, whose playlists are the library playlist and the user's playlists.
		/// </summary>
		IITSource LibrarySource { get; }

		/// <summary>
		/// Creates an empty user playlist.
		/// </summary>
		IITPlaylist CreatePlaylist(string PlaylistName);

		/// <summary>
		/// The encoder that imports and conversions use.
		/// </summary>
		IITEncoder CurrentEncoder { get; set; }

		/// <summary>
		/// The encoders to choose from.
		/// </summary>
		IITEncoderCollection Encoders { get; }

		/// <summary>
		/// Converts the file with the current encoder into a new library track.
		/// </summary>
		IITConvertOperationStatus ConvertFile2(string FilePath);

		/// <summary>
		/// Stops playback.
		/// </summary>
		void Stop();
	}

	/// <summary>
	/// An encoder; Format is e.g. "AAC" or "MP3".
	/// </summary>
	public interface IITEncoder
	{
		string Name { get; }
		string Format { get; }
	}

	/// <summary>
	/// The encoders of the application.
	/// </summary>
	public interface IITEncoderCollection : IEnumerable
	{
	}

	/// <summary>
	/// A source of tracks; here only the library.
	/// </summary>
	public interface IITSource
	{
		IITPlaylistCollection Playlists { get; }
	}

	/// <summary>
	/// The playlists of a source.
	/// </summary>
	public interface IITPlaylistCollection
	{
		/// <summary>
		/// The playlist with this name, or null when there is none.
		/// </summary>
		IITPlaylist get_ItemByName(string Name);
	}

	/// <summary>
	/// A playlist.
	/// </summary>
	public interface IITPlaylist
	{
		/// <summary>
		/// The playlist's tracks whose chosen field holds the text (any case).
		/// </summary>
		IITTrackCollection Search(string SearchText, ITPlaylistSearchField SearchFields);
	}

	/// <summary>
	/// The playlist of the whole library.
	/// </summary>
	public interface IITLibraryPlaylist : IITPlaylist
	{
	}

	/// <summary>
	/// A playlist the user made; files can be added to it.
	/// </summary>
	public interface IITUserPlaylist : IITPlaylist
	{
		/// <summary>
		/// Adds the file to the library (once) and to this playlist.
		/// </summary>
		IITOperationStatus AddFile(string FilePath);

		/// <summary>
		/// The playlist's tracks, in playlist order.
		/// </summary>
		IITTrackCollection Tracks { get; }
	}

	/// <summary>
	/// A list of tracks.
	/// </summary>
	public interface IITTrackCollection : IEnumerable
	{
		int Count { get; }

		/// <summary>
		/// The track at Index, counted from 1.
		/// </summary>
		IITTrack this[int Index] { get; }
	}

	/// <summary>
	/// A track of the library.
	/// </summary>
	public interface IITTrack
	{
		string Name { get; }
		string Album { get; }
		string Artist { get; }
		string Genre { get; }

		/// <summary>
		/// 0 to 100; 20 a star.
		/// </summary>
		int Rating { get; set; }
		int PlayedCount { get; set; }

		/// <summary>
		/// Removes the track from the library and from every playlist.
		/// </summary>
		void Delete();
	}

	/// <summary>
	/// A track that is a file.
	/// </summary>
	public interface IITFileOrCDTrack : IITTrack
	{
		/// <summary>
		/// The full path of the track's file.
		/// </summary>
		string Location { get; }
	}

	/// <summary>
	/// The state of an add operation.
	/// </summary>
	public interface IITOperationStatus
	{
		bool InProgress { get; }
		IITTrackCollection Tracks { get; }
	}

	/// <summary>
	/// The state of a conversion: progressValue of maxProgressValue done.
	/// </summary>
	public interface IITConvertOperationStatus : IITOperationStatus
	{
		int progressValue { get; }
		int maxProgressValue { get; }
	}

	#endregion
}
