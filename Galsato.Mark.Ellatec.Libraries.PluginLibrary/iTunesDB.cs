using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Text;


namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Summary description for iTunesDB.
	/// </summary>
	public class iTunesDB
	{
		#region Vaiables

		private byte[] junkBytes;        //a repository for data we don't care about
		private BinaryReader br;         //used to read the binary iTunesDB file
		private string iPodPath;         //used to get the ITunesDB from the iPod

		//we'll populate the DataSet with iPod data based on its internal structure
		//data is stored within the iTunesDB in chunks of bytes
		//each chunk is identified (4 type of each chunk is: mhdb - database chunk; mhsd - section chunk; mhlt - list of tracks chunk (song data),
		//                                                                  mhit - track data chunk; mhod - sub chunk (track data); mhyp - playlist chunk                                 
		
		private DataSet ds;
		

		private DataRow songRow;
		private DataRow playlistRow;
		private DataRow playlistSongRow;

		private bool readingSongs = false;  //flag to determine whether we are reading a song section (True/Yes) or a playlist section (False/No)
		private bool startedSong = false;
		private bool startedPlaylist = false;
		private int playlistIndex = 0;

		#endregion
	
		#region Constructor
		/// <summary>
		/// Parses iTunesDB into song, playlist and playlistsong tables. The path is concatenated
		/// with "Ipod_Control\\..." without a separator, so the argument must end in a backslash,
		/// e.g. "E:\\" (unlike iPod, which expects no trailing one).
		/// </summary>
		public iTunesDB(string iPodDriveLetter)
		{
			try
			{
				iPodPath = iPodDriveLetter; //set our local iPod path equal to the one passed in by the user (function parameter)

				FileStream fs = new FileStream(iPodPath + "Ipod_Control\\iTunes\\iTunesDB",FileMode.Open,FileAccess.Read); //open the iTunesDB file
				long lngFileSize = fs.Length;  //used to set the number of bytes we read
				br = new BinaryReader(fs);  //used to read the iTunesDB file
	
				ds = new DataSet(); //our container dataset that the iPod parsed data will be stored into

 				#region Song datatable/row construction
				DataTable songs = new DataTable("song");
				songs.Columns.Add("title",Type.GetType("System.String"));
				songs.Columns.Add("path",Type.GetType("System.String"));
				songs.Columns.Add("album",Type.GetType("System.String"));
				songs.Columns.Add("artist",Type.GetType("System.String"));
				songs.Columns.Add("genre",Type.GetType("System.String"));
				songs.Columns.Add("track",Type.GetType("System.Int32"));  
				songs.Columns.Add("year",Type.GetType("System.Int32"));
				songs.Columns.Add("bitrate",Type.GetType("System.Int32"));  
				songs.Columns.Add("size",Type.GetType("System.Int32"));  
				songs.Columns.Add("index",Type.GetType("System.Int32"));
				songs.Columns.Add("rating",Type.GetType("System.Int32"));
				songs.Columns.Add("totaltracks",Type.GetType("System.Int32"));
				songs.Columns.Add("volumeadjustment",Type.GetType("System.Int32"));
				songs.Columns.Add("playcount",Type.GetType("System.Int32"));
				songs.Columns.Add("cd",Type.GetType("System.Int32"));
				songs.Columns.Add("totalcds",Type.GetType("System.Int32"));
				songs.Columns.Add("priorrating",Type.GetType("System.Int32"));
				songs.Columns.Add("ratingstars",Type.GetType("System.String"));
				ds.Tables.Add(songs);

				#endregion

				#region Playlist datatable/row construction
				DataTable playlist = new DataTable("playlist");
				playlist.Columns.Add("index",Type.GetType("System.Int32"));
				playlist.Columns.Add("type",Type.GetType("System.Int32"));
				playlist.Columns.Add("songcount",Type.GetType("System.Int32"));
				playlist.Columns.Add("name",Type.GetType("System.String"));
				ds.Tables.Add(playlist);

				#endregion

				#region Playlist song index datatable/row construction
				DataTable playlistsong = new DataTable("playlistsong");
				playlistsong.Columns.Add("playlistindex",Type.GetType("System.Int32"));
				playlistsong.Columns.Add("songindex",Type.GetType("System.Int32"));

				ds.Tables.Add(playlistsong);
				#endregion
				

				// Every chunk starts with a 4-byte ASCII tag; each Read method consumes the rest
				// of its chunk so the stream lands on the next tag.
				string chunkID = Encoding.ASCII.GetString(br.ReadBytes(4)); //determines what type of chunk we are reading

				

				// Parsing is a flat walk over tags; unknown tags are skipped by just 4 bytes,
				// which will desynchronise the stream unless the next bytes happen to be a tag.
				do  //a do/while loop seemed to be suitable for reading through all the chunks in the iTunesDB file
				{
					switch  (chunkID)
				
					{
						case "mhbd"	:	ReadMhbd();	break; //database chunk
						case "mhsd": ReadMhsd(); break;    //section chunk
						case "mhlt": ReadMhlt(); break;    //list of tracks chunk
						// A song row is only added when the next mhit starts (or after the loop),
						// because its mhod children arrive after the mhit header.
						case "mhit": {	//track chunk
										if (startedSong)
										{
											ds.Tables["song"].Rows.Add(songRow); //if we finished reading one song chunk, then we need to
											startedSong = false; 				//add this songs data row to the song data table container
										}
										ReadMhit(); 
										break;
									 }

						case "mhod" : {	//sub chunk
										ReadMhod();
										//reads the text we want and stores it into the datarow
										break; 
									  }
						case "mhlp": ReadMhlp(); break; //playlist chunk
						
						// Same deferred add as songs: a playlist row is committed when the next
						// mhyp appears or at end of file.
						case "mhyp" : {	//new playlist
											if (startedPlaylist)
											{
												ds.Tables["playlist"].Rows.Add(playlistRow);
												startedPlaylist = false;
											}

											ReadMhyp();
											break;
									  }
						
						case "mhip" : ReadMhip(); break; //new song in a playlist
					}

					// At end of file ReadBytes returns an empty array, giving "" and ending the
					// loop.
					chunkID = Encoding.ASCII.GetString(br.ReadBytes(4));
				}
					
				while (chunkID.Length > 0);




				// Flush the last song and playlist, which have no following header to trigger
				// their add.
				if (startedSong)
				{
					ds.Tables["song"].Rows.Add(songRow);
					startedSong = false;
				}

				if (startedPlaylist)
				{
					ds.Tables["playlist"].Rows.Add(playlistRow);
					startedPlaylist = false;
				}
				
				br.Close();  //close our BinaryReader
				fs.Close();  //close our FileStream
			}
			catch (Exception ex)
			{
				// Any error leaves the tables partly filled; ds stays null only if the file could
				// not be opened. The file is closed either way.
				if (br != null) br.Close();
				MessageBox.Show(ex.Message);
			}
		}
		#endregion

		private void ReadMhbd() //method used to read a mhbd chunk
		{
			//mhbd:
			//char mhbd[4] : contains "mhbd"
			//uint32 length_of_mhbd_section
			//uint32 length_of_mhsd_section : not understood
			//byte unknown_junk[4]
			//uint32 __total_length_of_file__
			//remainder of section also junks

			int intlength_of_mhbd_section = br.ReadInt32();
			int iiunknown = br.ReadInt32();  //not understood

			junkBytes = br.ReadBytes(4);  //unknown junk
			junkBytes = br.ReadBytes(4);  //unknown junk

			int intTotlength_of_file = br.ReadInt32();  //total length of the iTunesDB file

			// The mhbd header length includes the 24 bytes already read (tag plus five 4-byte
			// fields).
			junkBytes = br.ReadBytes(intlength_of_mhbd_section - 24);
		}

		private void ReadMhsd() //method used to read a mhsd chunk
		{
			//mhsd:
			//char mhsd[4] : contains "mhsd"
			//uint32 length_of_mhsd_section
			//uint32 index ("0"=mhlt, "1" = mhlp)
			//remainders junk

			int intlength_of_mhsd_section = br.ReadInt32();
			int intindex = br.ReadInt32();
			int iiunknown = br.ReadInt32();
			// Skips the rest of the header; 16 covers tag plus three ints. Child chunks follow and
			// are read by the main loop.
			junkBytes = br.ReadBytes(intlength_of_mhsd_section - 16); //end of the description

		}

		private void ReadMhlt() //method used to read a mhlt chunk
		{
			//mhlt:
			//char mhlt[4] : contains "mhlt"
			//uint32 length_of_mhlt_section
			//uint32 num_songs : number of songs in the list
			//remainder junk

			int intlength_of_mhltsection = br.ReadInt32();
			int iinum_songs = br.ReadInt32();

			// 12 = tag, length and song count; everything after this until mhlp is song data.
			junkBytes = br.ReadBytes(intlength_of_mhltsection - 12);  //end of the chunk description

			readingSongs = true;			
		}

		private void ReadMhit() //method used to read a mhit chunk
		{
			//mhit:
			//char mhit[4] : contains "mhit"
			//uint32 length_of_mhit_section
			//uint32 num_mhodchild
			//uint32 number_of_track : track number for this song
			//byte unknown_junk[16] : random 4byte digits (last one is always 0x00) - probalby identifiers of some sort
			//  possibly: songid (same as in 'iPod'), length of song in milliseconds, genre, track number
			// ********Note: the rating of a song is the single byte read just before the song data values
			//   In our implementation, we'll rate by assigning any song with a rating in our itunesdb an x amount of stars based on that rating.
			//   iTunes uses the following: 0 - no stars, 20 - 1 star, 40 - 2 stars, 60 - 3 stars, 80 - 4 stars, 100 - 5 stars
			int intlength_of_mhit_section = br.ReadInt32();
			int iinum_mhodchild = br.ReadInt32();
			int iisongbyte = br.ReadInt32();
			int intsongID = br.ReadInt32();

			junkBytes = br.ReadBytes(4);
			junkBytes = br.ReadBytes(4);
			junkBytes = br.ReadBytes(3);
			junkBytes = br.ReadBytes(1);

			// The rating is the last of these 11+1 junk bytes, i.e. the byte at offset 31 of the
			// mhit header.
			int intRating = Convert.ToInt32(junkBytes[0]); // this is the song integer representing the number of stars

			int iimodified = br.ReadInt32();
			int iisize = br.ReadInt32();
			int iisongmsec = br.ReadInt32();
			int intTrack = br.ReadInt32();
			int intTotTracks = br.ReadInt32();
			int iiyear = br.ReadInt32();
			int intbitpersec = br.ReadInt32();
			int iisamplerate = br.ReadInt32();
			int iivol = br.ReadInt32();
			int iistarttime = br.ReadInt32();
			int iistoptime = br.ReadInt32();
			int iisoundcheck = br.ReadInt32();
			int iitimeplayed = br.ReadInt32();

			junkBytes = br.ReadBytes(4);
			int iilastplayed = br.ReadInt32();
			int intCDNumber = br.ReadInt32();
			int intTotalCDs = br.ReadInt32();

			junkBytes = br.ReadBytes(4);
			int iiTimeUnknown = br.ReadInt32();

			junkBytes = br.ReadBytes(4);
			junkBytes = br.ReadBytes(4);
			junkBytes = br.ReadBytes(4);
			junkBytes = br.ReadBytes(1); //remember

			junkBytes = br.ReadBytes(1);
			int intPriorRating = Convert.ToInt32(junkBytes[0]);
			int iiunknown = br.ReadInt16();

			junkBytes = br.ReadBytes(4);

			// Skips to the end of the header, which assumes the fields above total 128 bytes with
			// the tag.
			junkBytes = br.ReadBytes(intlength_of_mhit_section - 128);

			if (readingSongs)
			{
				// startedSong is false here because the caller just committed the previous row, so
				// each mhit gets a fresh row.
				if (!startedSong)
				    songRow = ds.Tables["song"].NewRow();

				songRow["track"] = intTrack;
				songRow["year"] = iiyear;
				songRow["bitrate"] = intbitpersec;
				songRow["size"] = iisize;
				songRow["index"] = intsongID;
				songRow["rating"] = intRating;
				songRow["totaltracks"] = intTotTracks;
				songRow["volumeadjustment"] = iivol;
				songRow["playcount"] = iitimeplayed;
				songRow["cd"] = intCDNumber;
				songRow["totalcds"] = intTotalCDs;
				songRow["priorrating"] = intPriorRating;

				//now add in stars
				int totStars = intRating/20;
				string strStars = "";

				for (int i = 0; i < totStars; i++)
					strStars = strStars +"* " ;

				songRow["ratingstars"] = strStars;

				
				
			}

		}

		private void ReadMhod() //method used to read a mhod chunk
		{
			//mhod:
			//char mhod[4] : contains "mhod"
			//uint32 length_of_mhod_section
			//uint32 type_of_mhod : 1=track title, 2=file path 3=album name, 4=artist name, 5=genre, 6=fdesc,
			//                      100=play list
			//remainder junk or text


			int intlength_of_mhod_section = br.ReadInt32();
			// The first int is the header length; the second is the full chunk length used to skip
			// non-text bodies.
			int iilength_of_mhod_section = br.ReadInt32();

			int inttypeOfmhod = br.ReadInt32();

			junkBytes = br.ReadBytes(8);

			int intUnknown = br.ReadInt32();

			int intLength_of_string = br.ReadInt32();

			junkBytes = br.ReadBytes(8);    //junk FF FF FF FF FF FF FF FF

			string strStringData = "";  //holds our string data

			switch (inttypeOfmhod)
			{
				// These types carry non-text bodies and are skipped using the total chunk length
				// (40 = header bytes read so far).
				case 100 :
				case 050 :
				case 051 :
				case 052 :	{
								junkBytes = br.ReadBytes(iilength_of_mhod_section - 40); //not text - unknown
								break;
							}
				default  : {
							   // Text is UTF-16 little-endian, so intLength_of_string is a byte
							   // count, e.g. 10 bytes give 5 characters.
							   strStringData = System.Text.Encoding.Unicode.GetString(br.ReadBytes(intLength_of_string)); //text data
							   break;
						   }
			}
			

			if (readingSongs) //parse song data
			{
				// A song only becomes "started" once a child mhod is seen, so an mhit without any
				// mhod is never added.
				if (!startedSong)
					startedSong = true;

				switch (inttypeOfmhod)
				{
					case 1	:	songRow["title"] = strStringData;break;
					case 2	:   {
									songRow["path"] = strStringData;
									break;
								}
					case 3	:	songRow["album"] = strStringData;break;
					case 4	:	songRow["artist"] = strStringData;break;
					case 5	:	songRow["genre"] = strStringData;break;
								//text //fdesc not sure what this is
				} 
			}
			else  //parse playlist data
			{
				if (!startedPlaylist)
					startedPlaylist = true;

				// playlistRow must already exist from ReadMhyp; an mhod before any mhyp in the
				// playlist section would throw here.
				if (inttypeOfmhod == 1)
						playlistRow["name"] = strStringData;
			}
		}

		private void ReadMhlp() //method used to read a mhlp chunk
		{
			//mhlp:
			//char mhlp[4] : contains "mhlp"
			//uint32 length_of_mhlp_section
			//uint32 __total_length_of_file__
			//remainder of section also junks

			int intlength_of_mhlp_section = br.ReadInt32();
			int iinum_play = br.ReadInt32();

			junkBytes = br.ReadBytes(intlength_of_mhlp_section - 12);

			// From here on, mhods are treated as playlist names rather than song fields.
			readingSongs = false;
		}

		private void ReadMhyp() //method used to read a mhyp chunk
		{
			//mhyp:
			//char mhyp[4] : contains "mhyp"
			//uint32 length_of_mhyp_section
			//uint32 length_of_mhod_section
			//uint32 num_mhodchild
			//uint32 num_mhipchild
			//uint32 playlist_flag?
			//int16 unknown
			//int16 index_position_of_sorting
			//uint32 unknown
			//uint32 unknown
			//uint32 unknown
			//4bytes unknown
			//4bytes unknown
			//Then comes the playlist text, then the position type data.
			int intlength_of_mhyp_section = br.ReadInt32();
			int iilength_of_mhod_section = br.ReadInt32();

			int intnummhodchild = br.ReadInt32();  //number of mhods
			int intnummhipchild = br.ReadInt32(); //this is the NumberOfSongs we read for our playlist
											   //basically, this shows how many songs are in the playlist SONGS (songs are represented next)
			int intplaylistflag = br.ReadInt32(); //auto flag - 1 equals auto playlist on the iPod, 0 equals a normal playlist on the iPod

			int iiunkn01 = br.ReadInt32();
			int iiindex = br.ReadInt32();

			int iiunkn02 = br.ReadInt32();

			// 36 = tag plus eight ints read above.
			junkBytes =  br.ReadBytes(intlength_of_mhyp_section - 36);

			if (!readingSongs)//read playlist data
			{
				if (!startedPlaylist)
					playlistRow = ds.Tables["playlist"].NewRow();

				// Playlists are numbered from 1 in file order; this number, not a file value, is
				// what mhip rows link to.
				playlistIndex = playlistIndex + 1 ;
				playlistRow["index"] = playlistIndex;
				playlistRow["type"] = intplaylistflag; // the playlist flag
				playlistRow["songcount"] = intnummhipchild;
				
			}
		}

		private void ReadMhip() //method used to read a mhip chunk
		{
			//mhip:
			//char mhip[4] : contains "mhip"
			//uint32 length_of_mhip_section
			//uint32 unknown - !! different one per playlist
			//uint32 unknown - same as in mhit section - index to track
			//uint32 unknown - seems to always be 1
			//uint32 unknown - length of next?
			//byte junk[8]
			//fixed length junk bytes to the end of section
			int intlength_of_mhip_section = br.ReadInt32();
			int iilength_of_mhod_section = br.ReadInt32();

			junkBytes = br.ReadBytes(4); //unknown -- different one per playlist
			junkBytes = br.ReadBytes(4); //unknown

			int iiunkn1 = br.ReadInt32();  //unknown
			int iisongID = br.ReadInt32();  //will be the same as found in the mhit section of the hex file
			int iiunkn2 = br.ReadInt32();  //unknown

			// 32 = tag plus seven 4-byte fields read above.
			junkBytes = br.ReadBytes(intlength_of_mhip_section - 32);

			playlistSongRow = ds.Tables["playlistsong"].NewRow();

			// Links the entry to the most recent playlist; an mhip before any mhyp would throw on
			// a null row.
			playlistSongRow["playlistindex"] = playlistRow["index"];
			// Matches the song table's "index" column, which holds the same id read from mhit.
			playlistSongRow["songindex"] = iisongID;

			ds.Tables["playlistsong"].Rows.Add(playlistSongRow);
		}
		
		/// <summary>
		/// All getters return null if the constructor failed before creating the DataSet.
		/// </summary>
		public DataTable GetSongDataTable()
		{
			return ds.Tables["song"]; //return the song table
		}
		
		public DataTable GetPlaylistTable()
		{
			return ds.Tables["playlist"]; //return the playlist table
		}

		public DataTable GetPlaylistSongTable()
		{
			return ds.Tables["playlistsong"]; //return the playlistsong table
		}

		public DataSet GetiTunesDBDataSet()
		{
			return ds; //return all of our parsed data
		}
	}
}
