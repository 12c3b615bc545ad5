/*
 * Saves text notes to a drive path passed in as iPodDriveLetter and later lists, reads and deletes
 * them. Notes go into one of two layouts, chosen by the "Notes Library" settings. One is text
 * under "Notes", either a single .txt file or a folder of linked "Page N.txt" files. The other is
 * a vCard under "Contacts\<ProductName>". Every reader and deleter rebuilds the folder path from
 * the same settings and string pieces as the writer, so a change to one path scheme must be copied
 * to all the others. Failures are mostly reported to the user, either with a message box or
 * through LogFile.WriteLog, and are not thrown.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Text;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// This class is used for storing large amounts of text for reading later on from the 
	/// iPod.
	/// </summary>
	public class NotesLibrary
	{
		public NotesLibrary()
		{
		}

		/// <summary>
		/// Convenience overload: never overwrites an existing note and uses the title as the file
		/// or folder name.
		/// </summary>
		public static string TransferNoteToiPod(string iPodDriveLetter, string Title, string Body, string NoteDir)
		{
			return TransferNoteToiPod(iPodDriveLetter, Title, Body, NoteDir, false, Title);
		}

		/// <summary>
		/// Returns the path written: the .txt file for a short note, the page folder (ending in a
		/// backslash) for a split note, the .vcf path in contact mode, or "" if saving fails before
		/// anything is written.
		/// </summary>
		public static string TransferNoteToiPod(string iPodDriveLetter, string Title, string Body, string NoteDir, bool OverwriteDuplicate, string FilePrefix)
		{
			SettingsDB settings = new SettingsDB();
			string NoteLocation;
			bool IncludeAppFolder;
			StreamWriter f = null;
			int i;
			string SaveFileName;
			int sPos;
			int sLen;
			string page;
			char[] ch;
			int pagenum;
			int nextpagenum;
			string nextpage;
			string FullSavePath;
			string BasePath;
			string NoteFile;
			string savedfile;

			// "C" selects vCard contacts and the default "N" selects text notes; IncludeAppFolder
			// inserts the product name folder under "Notes".
			NoteLocation = settings.Get("Notes Library", "NoteLocation", "N");
			IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));

			if (NoteLocation == "C")
			{
				// save as a VCF (vCard) file
				return SaveNoteAsContact(iPodDriveLetter, Title, Body, NoteDir, "_", FilePrefix);
			}
			else
			{
				// Sanitized only on the text path; the contact path sanitizes its own file name.
				FilePrefix = Utilities.MakeValidFileSystemName(FilePrefix.Trim(), false);

				savedfile = "";

				// Gives NoteDir a trailing backslash so the file or folder name can be appended
				// directly; an empty NoteDir stays empty and the note goes straight under the base
				// folder.
				if (NoteDir.Length > 0) NoteDir = NoteDir + "\\";
				
				try
				{
					// Replacement is exact and case-sensitive, so only the listed lower and upper
					// case spellings change. Paragraph tags become a blank line, breaks become one
					// line break, and h1 to h4 tags are dropped. A mixed-case tag such as "<Br>"
					// stays in the text.
					Body = Body.Replace("<p>", "\r\n\r\n");
					Body = Body.Replace("<P>", "\r\n\r\n");
					Body = Body.Replace("<p/>", "\r\n\r\n");
					Body = Body.Replace("<P/>", "\r\n\r\n");
					Body = Body.Replace("<p />", "\r\n\r\n");
					Body = Body.Replace("<P />", "\r\n\r\n");
					Body = Body.Replace("</p>", "");
					Body = Body.Replace("</P>", "");
					Body = Body.Replace("<br>", "\r\n");
					Body = Body.Replace("<BR>", "\r\n");
					Body = Body.Replace("<br/>", "\r\n");
					Body = Body.Replace("<BR/>", "\r\n");
					Body = Body.Replace("<br />", "\r\n");
					Body = Body.Replace("<BR />", "\r\n");
					Body = Body.Replace("<h1>", "");
					Body = Body.Replace("<H1>", "");
					Body = Body.Replace("<h2>", "");
					Body = Body.Replace("<H2>", "");
					Body = Body.Replace("<h3>", "");
					Body = Body.Replace("<H3>", "");
					Body = Body.Replace("<h4>", "");
					Body = Body.Replace("<H4>", "");
					Body = Body.Replace("</h1>", "");
					Body = Body.Replace("</H1>", "");
					Body = Body.Replace("</h2>", "");
					Body = Body.Replace("</H2>", "");
					Body = Body.Replace("</h3>", "");
					Body = Body.Replace("</H3>", "");
					Body = Body.Replace("</h4>", "");
					Body = Body.Replace("</H4>", "");


					if (IncludeAppFolder)
					{
						FullSavePath = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NoteDir;
					}
					else
					{
						FullSavePath = iPodDriveLetter + "Notes\\" + NoteDir;
					}

					// The length is measured after tag replacement, so a body that shrinks below
					// 1800 characters is kept in one file.
					if (Body.Length < 1800) 
					{
						// save to one file
						if (OverwriteDuplicate)
						{
							SaveFileName = FilePrefix;
							NoteFile = FullSavePath + SaveFileName + ".txt";
							// Removes the old note so the StreamWriter below starts from an empty
							// file under the same name.
							if (System.IO.File.Exists(NoteFile)) System.IO.File.Delete(NoteFile);
						}
						else
						{
							i = 0;
							do
							{
								if (i == 0) SaveFileName = FilePrefix; else SaveFileName = FilePrefix + i.ToString();
								NoteFile = FullSavePath + SaveFileName + ".txt";
									
								i++;
							} while (System.IO.File.Exists(NoteFile));
						}

						if (!System.IO.Directory.Exists(FullSavePath)) System.IO.Directory.CreateDirectory(FullSavePath);
						// Text notes are written as UTF-16 (Encoding.Unicode). GetNoteList and
						// GetEntireNoteText read them back with the same encoding.
						f = new StreamWriter(NoteFile, false, System.Text.Encoding.Unicode);
						// The first line carries the title. GetNoteList shows it with the tags
						// removed, and GetEntireNoteText skips it.
						f.WriteLine("<TITLE>" + Title.Trim() + "</TITLE>");
						f.Write(Body);
						f.Close();
						savedfile = NoteFile;
					}
					else
					{
						// save to multiple pages
						sPos = 0;
						// The split path picks a new folder name; with OverwriteDuplicate the
						// note's own folder is removed first, so its name is taken again.
						pagenum = 0;

						// The char array lets each page write a slice with Write(char[], index,
						// count).
						ch = Body.ToCharArray();

						if (IncludeAppFolder)
						{
							BasePath = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NoteDir;
						}
						else
						{
							BasePath = iPodDriveLetter + "Notes\\" + NoteDir;
						}

						// Deleting the folder first lets the name loop below pick FilePrefix
						// itself rather than a numbered name.
						if (OverwriteDuplicate && System.IO.Directory.Exists(BasePath + FilePrefix)) System.IO.Directory.Delete(BasePath + FilePrefix, true);
						i = 0;
						do
						{
							if (i == 0) SaveFileName = FilePrefix; else SaveFileName = FilePrefix + i.ToString();
							FullSavePath = BasePath + SaveFileName + "\\";
							i++;
						} while (System.IO.Directory.Exists(FullSavePath));

						do
						{
							// Lets the window process pending messages between pages while a long
							// note is written.
							System.Windows.Forms.Application.DoEvents();

							pagenum++;

							NoteFile = "Page " + pagenum.ToString() + ".txt";

							page = FullSavePath + NoteFile;

							if (!System.IO.Directory.Exists(FullSavePath)) System.IO.Directory.CreateDirectory(FullSavePath);
							f = new StreamWriter(page, false, System.Text.Encoding.Unicode);
							try
							{
								page = "Page " + pagenum.ToString();
								f.WriteLine("<TITLE>" + page + "</TITLE>");

								// Each page holds 1800 characters minus the length of its page
								// label. For a 4000-character body, "Page 1" (6 chars) takes 1794
								// characters and "Page 2" takes the next 1794. Page 3 writes the
								// last 412, and sPos moves past the end, which stops the loop.
								sLen = 1800 - page.Length;
								// The last page writes only the characters that remain, so the
								// count never runs past the array.
								if (sPos + sLen < Body.Length) f.Write(ch, sPos, sLen); else f.Write(ch, sPos, Body.Length - sPos);

								sPos = sPos + sLen;
									
								// A link to the next page is added only while text remains, so the
								// last page has none. GetEntireNoteText strips this link when it
								// joins the pages.
								if (sPos < Body.Length)
								{
									nextpagenum = pagenum + 1;
									nextpage = "Page " + nextpagenum.ToString() + ".txt";
									f.WriteLine("\r\n\r\n<a href=\"" + nextpage + "\">Page " + nextpagenum.ToString() + "</a>");
								}
							}
							catch(Exception err)
							{
								// Passes the error to the outer handler, which shows it in a
								// message box; the finally block has already closed this page.
								throw err;
							}
							finally
							{
								f.Close();
							}
						
							// Set after each finished page, so an error on a later page still
							// returns the folder holding the pages already written.
							savedfile = FullSavePath;

						} while (sPos < Body.Length);
					}
				}
				catch(Exception err)
				{
					if (f != null) f.Close();
					System.Windows.Forms.MessageBox.Show(err.Message);
				}
				return savedfile;

			}
		}

		/// <summary>
		/// Uses the title as the file name.
		/// </summary>
		private static string SaveNoteAsContact(string iPodDriveLetter, string Title, string Body, string NoteDir, string NamePrefix)
		{
			return SaveNoteAsContact(iPodDriveLetter, Title, Body, NoteDir, NamePrefix, Title);
		}

		private static string SaveNoteAsContact(string iPodDriveLetter, string Title, string Body, string NoteDir, string NamePrefix, string FilePrefix)
		{
			string ContactDir;
			string SaveFileName = "";
			StreamWriter s = null;
			try
			{
				// Contacts always go under the product name folder, whatever IncludeAppFolder
				// says.
				ContactDir = iPodDriveLetter + "Contacts\\" + Application.ProductName + "\\" + NoteDir;
				SaveFileName = ContactDir + "\\" + Utilities.MakeValidFileSystemName(FilePrefix, false) + ".vcf";

				if (!System.IO.Directory.Exists(ContactDir)) System.IO.Directory.CreateDirectory(ContactDir);
				s = new StreamWriter(SaveFileName, false, System.Text.Encoding.Unicode);
				s.WriteLine("BEGIN:VCARD");
				// The PRODID line must be second, because GetNoteList and GetEntireNoteText check
				// the second line against it to recognize their own cards.
				s.WriteLine("PRODID:" + Application.ProductName);
				// With the "_" prefix passed by TransferNoteToiPod, a note titled "Shopping" gets
				// "FN:_Shopping". GetNoteList reads from the fifth character, giving back
				// "Shopping".
				s.WriteLine("FN:" + NamePrefix + Title);
				// Drops one leading line break so the first ORG line is not empty.
				if (Body.StartsWith("\r\n")) Body = Body.Substring(2);
				StringReader sr = new StringReader(Body);

				string StringLine;
				StringLine = sr.ReadLine();
				while (StringLine != null)
				{
					// Each body line becomes one ORG line. Blank lines are written as "ORG: " with
					// a space, so the line still carries its prefix.
					if (StringLine.Trim().Length == 0) s.WriteLine("ORG: ");
					else s.WriteLine("ORG:" + StringLine);
					StringLine = sr.ReadLine();
				}
				sr.Close();

				s.WriteLine("END:VCARD");
				s.Close();
			}
			catch(Exception err)
			{
				// An empty return tells the caller the contact was not saved.
				SaveFileName = "";
				if (s != null) s.Close();
				MessageBox.Show(err.Message, "Error Saving as Contact");
			}
			return SaveFileName;
		}

		/// <summary>
		/// Removes a whole note folder with everything in it, under the layout chosen by the
		/// NoteLocation setting.
		/// </summary>
		public static void DeleteNoteDirectory(string iPodDriveLetter, string NoteDir)
		{
			SettingsDB settings = new SettingsDB();
			string NoteLocation;
			bool IncludeAppFolder;
			string FullSavePath;
			
			NoteLocation = settings.Get("Notes Library", "NoteLocation", "N");

			if (NoteLocation == "C")
			{
				// notes are stored as VCF (vCard) files
				DeleteNoteDirectoryAsContacts(iPodDriveLetter, NoteDir);
			}
			else
			{
				IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));

				if (IncludeAppFolder)
				{
					FullSavePath = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NoteDir;
				}
				else
				{
					FullSavePath = iPodDriveLetter + "Notes\\" + NoteDir;
				}

				if (System.IO.Directory.Exists(FullSavePath)) System.IO.Directory.Delete(FullSavePath, true);
			}
		}

		private static void DeleteNoteDirectoryAsContacts(string iPodDriveLetter, string NoteDir)
		{
			string FullSavePath;
			FullSavePath = iPodDriveLetter + "Contacts\\" + Application.ProductName + "\\" + NoteDir;
			if (System.IO.Directory.Exists(FullSavePath)) System.IO.Directory.Delete(FullSavePath, true);
		}

		/// <summary>
		/// Runs the text cleanup and the contact cleanup in turn. Both always run before the
		/// results are combined, and the result is true if either returns true.
		/// </summary>
		public static bool DeleteNotesByDate(string iPodDriveLetter, string NotePath, DateTime DeleteToDate)
		{
			bool ReturnValue = false;
			bool ReturnValue2 = false;

			ReturnValue = DeleteNotesByDate(iPodDriveLetter, NotePath, DeleteToDate, false);
			ReturnValue2 = DeleteNotesByDate(iPodDriveLetter, NotePath, DeleteToDate, true);

			return ReturnValue || ReturnValue2;
		}

		/// <summary>
		/// Deletes entries last written before DeleteToDate in the folder for the chosen layout,
		/// then removes that folder if it is left empty.
		/// </summary>
		public static bool DeleteNotesByDate(string iPodDriveLetter, string NotePath, DateTime DeleteToDate, bool AsContact)
		{
			bool ReturnValue = false;
			SettingsDB settings = new SettingsDB();
			StringBuilder NoteBody = new StringBuilder();
			string SaveDir;
			bool IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));
		
			try
			{
				if (!AsContact)
				{
                    if (IncludeAppFolder)
                    {
                        SaveDir = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NotePath;
                    }
                    else
                    {
                        SaveDir = iPodDriveLetter + "Notes\\" + NotePath;
                    }

					if (!SaveDir.EndsWith("\\")) SaveDir += "\\";

					if (System.IO.Directory.Exists(SaveDir))
					{
						// Subfolders are split notes. Each is judged by the folder's own last
						// write time, not by the times of its pages.
						foreach(string d in System.IO.Directory.GetDirectories(SaveDir))
						{
							if (System.IO.Directory.GetLastWriteTime(d) < DeleteToDate)
							{
								System.IO.Directory.Delete(d, true);
								ReturnValue = true;
							}
						}
						
						foreach(string f in System.IO.Directory.GetFiles(SaveDir))
						{
							if (System.IO.File.GetLastWriteTime(f) < DeleteToDate)
							{
								System.IO.File.Delete(f);
								ReturnValue = true;
							}
						}

						// Removes the note folder once nothing is left in it. Directory.Delete
						// without the recursive flag only succeeds on an empty folder.
						if (System.IO.Directory.GetFileSystemEntries(SaveDir).GetLength(0) == 0) System.IO.Directory.Delete(SaveDir);
					}
				}
				else
				{
					// notes stored as VCF (vCard) files
					SaveDir = iPodDriveLetter + "Contacts\\" + Application.ProductName + "\\" + NotePath;

					if (System.IO.Directory.Exists(SaveDir))
					{
						foreach(string f in System.IO.Directory.GetFiles(SaveDir))
						{
							if (System.IO.File.GetLastWriteTime(f) < DeleteToDate)
							{
								System.IO.File.Delete(f);
							}
						}

						if (System.IO.Directory.GetFileSystemEntries(SaveDir).GetLength(0) == 0) System.IO.Directory.Delete(SaveDir);
					}

				}
				
				// Reached whenever the cleanup finishes without an exception, so the result is
				// true even if nothing was old enough to delete.
				ReturnValue = true;
			}
			catch(Exception err)
			{
				LogFile.WriteLog("NoteLibrary.DeleteNotesByDatet", err.Message, true, true);
			}

			return ReturnValue;
		}

		/// <summary>
		/// NoteFileName is the "filename" value from GetNoteList. In text mode it may name a page
		/// folder or a single .txt file, and the folder is checked first. In contact mode a missing
		/// file just returns false, with no message.
		/// </summary>
		public static bool DeleteNoteFromiPod(string iPodDriveLetter, string NotePath, string NoteFileName, bool AsContact)
		{
			bool ReturnValue = false;
			SettingsDB settings = new SettingsDB();
			StringBuilder NoteBody = new StringBuilder();
			string SaveDir;
			bool IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));
		
			try
			{
				if (!AsContact)
				{
					if (IncludeAppFolder)
					{
						SaveDir = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NotePath;
					}
					else
					{
						SaveDir = iPodDriveLetter + "Notes\\" + NotePath;
					}

					if (!SaveDir.EndsWith("\\")) SaveDir += "\\";

					if (System.IO.Directory.Exists(SaveDir + NoteFileName))
					{
						// If it is a directory.
						System.IO.Directory.Delete(SaveDir + NoteFileName, true);
						ReturnValue = true;
					}
					else if (System.IO.File.Exists(SaveDir + NoteFileName))
					{
						// If it is a file
						System.IO.File.Delete(SaveDir + NoteFileName);
						ReturnValue = true;
					}
					else
					{
						MessageBox.Show("Unable to locate note named '" + NoteFileName + "'.", "Note Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				else
				{
					// notes stored as VCF (vCard) files
					SaveDir = iPodDriveLetter + "Contacts\\" + Application.ProductName + "\\" + NotePath;

					if (!SaveDir.EndsWith("\\")) SaveDir += "\\";

					if (System.IO.File.Exists(SaveDir + NoteFileName))
					{
						System.IO.File.Delete(SaveDir + NoteFileName);
						ReturnValue = true;
					}
				}
				
			}
			catch(Exception err)
			{
				LogFile.WriteLog("NoteLibrary.GetEntireNoteText", err.Message, true, true);
			}

			return ReturnValue;
		}

		/// <summary>
		/// Lists the subfolders directly under the note folder as rows of name and full path. If
		/// the folder does not exist, the table is returned with no rows.
		/// </summary>
		public static DataTable GetFolderList(string iPodDriveLetter, string NoteDir, bool NotesAsContacts)
		{
			DataTable ReturnValue = new DataTable("folders");
			ReturnValue.Columns.Add("foldername", System.Type.GetType("System.String"));
			ReturnValue.Columns.Add("folderpath", System.Type.GetType("System.String"));

			SettingsDB settings = new SettingsDB();
			bool IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));

			if (NoteDir.Length > 0) NoteDir = NoteDir + "\\";
			string subpath;
			string SearchPath;
			DataRow r;
			int i;
			string foldername;

			if (NotesAsContacts) subpath = "Contacts\\"; else subpath = "Notes\\";

			// Contacts are always saved under the product folder.
			if (IncludeAppFolder || NotesAsContacts)
			{
				SearchPath = iPodDriveLetter + subpath + Application.ProductName + "\\" + NoteDir;
			}
			else
			{
				SearchPath = iPodDriveLetter + subpath + NoteDir;
			}

			if (System.IO.Directory.Exists(SearchPath))
			{
				foreach (string f in System.IO.Directory.GetDirectories(SearchPath))
				{
					r = ReturnValue.NewRow();
					// The folder name is the text after the last backslash.
					i = f.LastIndexOf("\\");
					if (i > -1) foldername = f.Substring(i+1); else foldername = f;
					r["foldername"] = foldername;
					r["folderpath"] = f;
					ReturnValue.Rows.Add(r);
				}
			}
			return ReturnValue;
		}

		/// <summary>
		/// Builds one row per note. Text subfolders are split notes titled by folder name with
		/// multipart true. Text .txt files are titled from their first line. In contact mode only
		/// .vcf files whose second line matches this product's PRODID are listed.
		/// </summary>
		public static DataTable GetNoteList(string iPodDriveLetter, string NoteDir, bool NotesAsContacts)
		{
			DataTable ReturnValue = new DataTable("notes");
			ReturnValue.Columns.Add("title", System.Type.GetType("System.String"));
			ReturnValue.Columns.Add("path", System.Type.GetType("System.String"));
			ReturnValue.Columns.Add("filename", System.Type.GetType("System.String"));
			ReturnValue.Columns.Add("multipart", System.Type.GetType("System.Boolean"));

			SettingsDB settings = new SettingsDB();
			bool IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));

			string pathstring;
			string filename;
			StreamReader sr;
			string outline;
			string infoline;
			int i;
			string title;
			DataRow r;

			if (NotesAsContacts)
			{
				if (NoteDir.Length > 0) NoteDir = NoteDir + "\\";

				pathstring = iPodDriveLetter + "Contacts\\" + Application.ProductName + "\\" + NoteDir;
	
				if (System.IO.Directory.Exists(pathstring))
				{
					foreach (string fn in System.IO.Directory.GetFiles(pathstring, "*.vcf"))
					{
						sr = new StreamReader(fn, System.Text.Encoding.Unicode);
						// Skips the BEGIN:VCARD line so the next read gets the PRODID line written
						// by SaveNoteAsContact.
						sr.ReadLine();
						infoline = sr.ReadLine();
						try
						{
							if (infoline == "PRODID:" + Application.ProductName)
							{
								i = fn.LastIndexOf("\\");
								filename = fn.Substring(i + 1);
								infoline = sr.ReadLine();
								// Substring(4) skips "FN:" and one more character, which is the
								// "_" prefix SaveNoteAsContact adds. A file too short to have
								// these lines throws here; the error is logged and shown, and the
								// listing moves on to the next file.
								if (infoline.StartsWith("FN:")) title = infoline.Substring(4); else title = filename;
										
								r = ReturnValue.NewRow();
								r["title"] = title;
								r["path"] = fn;
								r["filename"] = filename;
								r["multipart"] = false;
								ReturnValue.Rows.Add(r);
							}
						}
						catch(Exception err)
						{
							LogFile.WriteLog("NoteLibrary.GetNoteList", err.Message, true, true);
						}
						finally
						{
							sr.Close();
						}
					}
				}
			}
			else
			{
				//Normal notes
			
				if (NoteDir.Length > 0) NoteDir = NoteDir + "\\";

				if (IncludeAppFolder)
				{
					pathstring = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NoteDir;
				}
				else
				{
					pathstring = iPodDriveLetter + "Notes\\" + NoteDir;
				}

				if (System.IO.Directory.Exists(pathstring))
				{
					foreach (string d in System.IO.Directory.GetDirectories(pathstring))
					{
						i = d.LastIndexOf("\\");
						if (i > -1) filename = d.Substring(i+1); else filename = d;
						
						r = ReturnValue.NewRow();
						r["title"] = filename;
						r["path"] = d;
						r["filename"] = filename;
						r["multipart"] = true;
						ReturnValue.Rows.Add(r);
					}

					foreach (string fn in System.IO.Directory.GetFiles(pathstring, "*.txt"))
					{
						sr = new StreamReader(fn, System.Text.Encoding.Unicode);
						// Only the first line is read, which is the <TITLE> line
						// TransferNoteToiPod writes.
						outline = sr.ReadLine();
						sr.Close();
							
						i = fn.LastIndexOf("\\");
						if (i > -1) filename = fn.Substring(i + 1); else filename = fn;
								
						if (outline != null)
						{
							outline = outline.Replace("<TITLE>", "");
							outline = outline.Replace("</TITLE>", "").Trim();
						}
						else
						{
							// An empty file is listed under its file name.
							outline = filename;
						}
								
						r = ReturnValue.NewRow();
						r["title"] = outline;
						r["path"] = fn;
						r["filename"] = filename;
						r["multipart"] = false;
						ReturnValue.Rows.Add(r);
					}
				}
			}

			return ReturnValue;
		}

		/// <summary>
		/// Returns the note's text, or "" if it is missing or cannot be read. A split note is
		/// joined page by page, each page without its title line and trailing next-page link. A
		/// contact note is rebuilt from its ORG lines, one line break after each.
		/// </summary>
		public static string GetEntireNoteText(string iPodDriveLetter, string NotePath, string NoteFileName, bool AsContact)
		{
			SettingsDB settings = new SettingsDB();
			StringBuilder NoteBody = new StringBuilder();
			string SaveDir;
			bool IncludeAppFolder = Convert.ToBoolean(settings.Get("Notes Library", "IncludeAppFolder", "False"));
		
			try
			{
				int i;
				string StringLine;
				int pagenum;
				bool SearchNextFile;
				string FullPath;
				string ShortPath;
				StreamReader sr;
				string LastLine;

				if (!AsContact)
				{
					if (IncludeAppFolder)
					{
						SaveDir = iPodDriveLetter + "Notes\\" + Application.ProductName + "\\" + NotePath;
					}
					else
					{
						SaveDir = iPodDriveLetter + "Notes\\" + NotePath;
					}
					
					if (!SaveDir.EndsWith("\\")) SaveDir += "\\";

					if (System.IO.Directory.Exists(SaveDir + NoteFileName))
					{

						pagenum= 0;
						SearchNextFile = true;

						// Reads Page 1, Page 2 and so on until a page file is missing. A gap in
						// the numbers ends the note there.
						do
						{
							pagenum++;
							FullPath = SaveDir + NoteFileName + "\\";
							ShortPath = "Page " + pagenum.ToString() + ".txt";
							if (System.IO.File.Exists(FullPath + ShortPath))
							{
								sr = new StreamReader(FullPath + ShortPath, System.Text.Encoding.Unicode);
								// Throws away the <TITLE> line so only the body is kept.
								StringLine = sr.ReadLine();
								StringLine = sr.ReadToEnd();
								sr.Close();
								i = StringLine.LastIndexOf("\">Page ");
								if (i > -1)
								{
									// Cuts at the last blank line before the link, which removes
									// exactly the "\r\n\r\n<a href=...>" suffix written after each
									// page but the last.
									i = StringLine.LastIndexOf("\r\n\r\n<a href=\"");
									if (i > -1) 
									{
										NoteBody.Append(StringLine.Substring(0, i));
									}
									else
									{
										NoteBody.Append(StringLine);
									}
								}
								else
								{
									NoteBody.Append(StringLine);
								}
							}
							else
							{
								SearchNextFile = false;
							}
						} while(SearchNextFile);
						
					}
					else if (System.IO.File.Exists(SaveDir + NoteFileName))
					{
						// A single-file note is handled like one page. It has no link, so the
						// whole body after the title is kept.
						sr = new StreamReader(SaveDir + NoteFileName, System.Text.Encoding.Unicode);
						StringLine = sr.ReadLine();
						StringLine = sr.ReadToEnd();
						sr.Close();
						i = StringLine.LastIndexOf("\">Page");
						if (i > -1)
						{
							i = StringLine.LastIndexOf("\r\n\r\n<a href=\"");
							if (i > -1) 
							{
								NoteBody.Append(StringLine.Substring(0, i));
							}
							else
							{
								NoteBody.Append(StringLine);
							}
						}
						else
						{
							NoteBody.Append(StringLine);
						}
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("Unable to locate note named '" + NoteFileName + "'.", "Note Not Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					}
				}
				else
				{
					// Unlike the text branch, the backslash is added only when NotePath is not
					// empty.
					if (NotePath.Length > 0) NotePath += "\\";
					SaveDir = iPodDriveLetter + "Contacts\\" + Application.ProductName + "\\" + NotePath;
					if (System.IO.File.Exists(SaveDir + NoteFileName))
					{
						sr = new StreamReader(SaveDir + NoteFileName, System.Text.Encoding.Unicode);
						sr.ReadLine();
						LastLine = sr.ReadLine();
						try
						{
							// Cards without this product's PRODID on line two give an empty
							// result.
							if (LastLine == "PRODID:" + Application.ProductName)
							{
								do
								{
									LastLine = sr.ReadLine();
									if (LastLine != null)
									{
										if (LastLine.StartsWith("ORG:"))
										{
											// Substring(4) removes "ORG:". A blank body line saved
											// as "ORG: " comes back as a single space.
											NoteBody.Append(LastLine.Substring(4));
											NoteBody.Append("\r\n");
										}
									}
								} while(LastLine != null);
							}
						}
						catch(Exception err)
						{
							LogFile.WriteLog("NoteLibrary.GetEntireNoteText", err.Message, true, true);
						}
						finally
						{
							sr.Close();
						}
					}
				}
				
			}
			catch(Exception err)
			{
				// Errors are logged with a message box, and whatever text was gathered before the
				// failure is still returned.
				LogFile.WriteLog("NoteLibrary.GetEntireNoteText", err.Message, true, true);
			}

			return NoteBody.ToString();
		}

	}

}
