/*
 * Reads identifying details of an iPod mounted as a drive. The constructor parses the text file
 * iPod_Control\Device\SysInfo one "key: value" line at a time into read-only fields, and turns the
 * model number into an iPodTypes value by searching a table of model codes. Without SysInfo, it
 * only checks for a shuffle marker file. The static GetiPodName reads the device name from the
 * binary iTunes DeviceInfo file, or else falls back to the volume label through the Win32
 * GetVolumeInformation call. Both show exceptions in a message box instead of throwing them.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	public class iPod
	{
		#region Dll Import



		/// <summary>
		/// Win32 call that fills the two StringBuilder buffers with the volume label and the
		/// file-system name; each size argument is a buffer length in characters and matches that
		/// builder's capacity, as GetiPodName does with 50 and 25.
		/// </summary>
		[DllImport("kernel32.dll",CharSet=CharSet.Auto)]
		public static extern bool GetVolumeInformation(
			string  lpRootPathName,
			StringBuilder lpVolumeNameBuffer,
			int     nVolumeNameSize,
			out uint       lpVolumeSerialNumber,
			out int        lpMaximumComponentLength,
			out int        lpFileSystemFlags,
			StringBuilder lpFileSystemNameBuffer,
			int     nFileSystemNameSize
			);


		#endregion

		#region iPodTypes enum
		/// <summary>
		/// Device kinds the constructor can assign; iPod4G is both the starting value and the
		/// fallback when a model number matches no table row.
		/// </summary>
		public enum iPodTypes
		{
			iPod1G,
			iPod2G,
			iPod3G,
			iPod4G,
			iPodU2,
			iPodphoto,
			iPodshuffle,
			iPodminiBlue,
			iPodminiGold,
			iPodminiGreen,
			iPodminiPink,
			iPodminiSilver
		}
		#endregion

		#region Varables

		string boardHwName;
		string serialNumber;
		string modelNumber;
		string firewireGuid;
		string hddFirmwareRevision;
		string regionCode;
		string policyFlags;
		string buildId;
		string boardHwRev;
		string boardHwSwInterfaceRev;
		string bootLoaderImageRev;
		string diskModeImageRev;
		string diagImageRev;
		string osImageRev;
		/// <summary>
		/// Drive prefix such as "E:"; paths are built by appending "\\iPod_Control\\...", so the
		/// prefix is expected without a trailing backslash.
		/// </summary>
		string iPodDrive;
		iPodTypes ipodType;

		#endregion

		#region Properties
		/// <summary>
		/// Each property below only returns its field, and the fields are set only while the
		/// constructor reads SysInfo, so a key absent from that file leaves its property null.
		/// </summary>
		public string BoardHwName
		{
			get
			{
				return boardHwName;
			}
		}

		public string SerialNumber
		{
			get
			{
				return serialNumber;
			}
		}

		public string ModelNumber
		{
			get
			{
				return modelNumber;
			}
		}

		public string FirewireGuid
		{
			get
			{
				return firewireGuid;
			}
		}

		public string HddFirmwareRevision
		{
			get
			{
				return hddFirmwareRevision;
			}
		}

		public string RegionCode
		{
			get
			{
				return regionCode;
			}
		}

		public string PolicyFlags
		{
			get
			{
				return policyFlags;
			}
		}

		public string BuildId
		{
			get
			{
				return buildId;
			}
		}

		public string BoardHwRev
		{
			get
			{
				return boardHwRev;
			}
		}

		public string BoardHwSwInterfaceRev
		{
			get
			{
				return boardHwSwInterfaceRev;
			}
		}

		public string BootLoaderImageRev
		{
			get
			{
				return bootLoaderImageRev;
			}
		}

		public string DiskModeImageRev
		{
			get
			{
				return diskModeImageRev;
			}
		}

		public string DiagImageRev
		{
			get
			{
				return diagImageRev;
			}
		}

		public string OSImageRev
		{
			get
			{
				return osImageRev;
			}
		}

		public iPodTypes iPodType
		{
			get
			{
				return ipodType;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// A null argument throws NullReferenceException at the length check, which sits outside
		/// the try block; an empty one leaves every field at its default and the type at iPod4G.
		/// </summary>
		public iPod(string iPodDriveLetter)
		{
			//default iPodtype == 3
			ipodType = iPodTypes.iPod4G;

			//set iPod Drive
			iPodDrive = iPodDriveLetter;

			if (iPodDrive.Length > 0)
			{
				if (File.Exists(iPodDrive + "\\iPod_Control\\Device\\SysInfo"))
				{
					try
					{
						//read SysInfo File
						string sLine = "";
						int iPos;
						string iPodProperty; //BoardHwName, ModelNumStr, pszSerialNumber, FirewireGuid, etc..
						string iPodValue; //value of iPodProperty assigned in SysInfo

						// The reader is closed once every line is read.
						StreamReader myStreamReader = new StreamReader(iPodDrive + "\\iPod_Control\\Device\\SysInfo");
                
						//iterate thru each line of the SysInfo File
						while (myStreamReader.Peek() >= 0)
						{
							sLine = myStreamReader.ReadLine();
							// Blank lines are skipped. A non-blank line without a colon makes
							// IndexOf return -1 and Substring throw, which stops reading and goes
							// to the catch; fields set from earlier lines keep their values.
							if (sLine.Length > 0)
							{
								iPos = sLine.IndexOf(":");
								iPodProperty = sLine.Substring(0, iPos).Trim();
								// The key is everything before the first colon and the value
								// everything after it, both trimmed, so a value may itself contain
								// colons.
								iPodValue = sLine.Substring(iPos + 1).Trim();

								string iPodHexValue;

								//since we are reading a text file that does not include quotations(punctuation)
								//we will need to parse it into usable values using the SubString method
								//EX:iPod Values that review hex values
								//boardHwSwInterfaceRev: ['EC'] ['03'] ['00'] ['00'] ('00003EC')   ===> we will need '00003EC' from each iPod Hex Value
								//printMarkRev: 0x01
								if (iPodValue.IndexOf("(") > -1 && iPodValue.IndexOf(")") > 0)
								{
									//parse
									iPos = iPodValue.IndexOf("(");
									// Splits at the first "(": the text inside the parentheses
									// goes to iPodHexValue and the text before it stays in
									// iPodValue, untrimmed. For "['EC'] ['03'] ['00'] ['00']
									// ('00003EC')" this gives "'00003EC'", quotes kept, and
									// "['EC'] ['03'] ['00'] ['00'] ".
									iPodHexValue = iPodValue.Substring(iPos + 1);
									iPodValue = iPodValue.Substring(0,iPos);
									iPos = iPodHexValue.IndexOf(")");
									iPodHexValue = iPodHexValue.Substring(0,iPos);
								}
								else
								{
									iPodHexValue = iPodValue;
								}

								// The parenthesised part replaces the value only when the value
								// starts with "0x": "0x01 (1)" becomes "1", the bracketed example
								// above keeps its bracketed text, and a plain "0x01" stays "0x01".
								if (iPodValue.StartsWith("0x"))
									iPodValue = iPodHexValue;


								
								
								#region switch statement to assign our class property values
								
								// Keys match case-sensitively, any key not listed is ignored, and
								// a repeated key takes the value from its later line.
								switch  (iPodProperty)
				
								{
									case "BoardHwName"	:	boardHwName = iPodValue;							break;
									case "pszSerialNumber"	:	serialNumber = iPodValue;							break;
									case "ModelNumStr"	:	modelNumber = iPodValue;
															#region check for iPod type
															// The lookup table is rebuilt each time a
															// ModelNumStr line is read; its rows hold model
															// code, kind and capacity, and only the kind is
															// used.
															DataTable table = new DataTable();

															//define our columns
															table.Columns.Add("model",Type.GetType("System.String"));
															table.Columns.Add("ipodtype",Type.GetType("System.String"));
															table.Columns.Add("capacity",Type.GetType("System.String"));

															table.Rows.Add(new object[] { "9800", "mini-silver", "4GB"});
															table.Rows.Add(new object[] { "9802", "mini-blue", "4GB"});
															table.Rows.Add(new object[] { "9804", "mini-pink", "4GB"});
															table.Rows.Add(new object[] { "9806", "mini-green", "4GB"});

															table.Rows.Add(new object[] { "9801", "mini-silver", "6GB"});
															table.Rows.Add(new object[] { "9803", "mini-blue", "6GB"});
															table.Rows.Add(new object[] { "9805", "mini-pink", "6GB"});
															table.Rows.Add(new object[] { "9807", "mini-green", "6GB"});

															table.Rows.Add(new object[] { "9829", "photo", "30GB"});
															table.Rows.Add(new object[] { "9830", "photo", "60GB"});

															table.Rows.Add(new object[] { "9725", "shuffle", "1GB"});
															table.Rows.Add(new object[] { "9724", "shuffle", "512MB"});

															table.Rows.Add(new object[] { "9787", "U2", "20GB"});

															table.Rows.Add(new object[] { "9586", "photo", "60GB"});
															table.Rows.Add(new object[] { "9585", "photo", "40GB"});

															table.Rows.Add(new object[] { "9268", "4G", "40GB"});
															table.Rows.Add(new object[] { "9282", "4G", "20GB"});
	
															table.Rows.Add(new object[] { "9160", "mini-silver", "4GB"});
															table.Rows.Add(new object[] { "9437", "mini-gold", "4GB"});
															table.Rows.Add(new object[] { "9436", "mini-blue", "4GB"});
															table.Rows.Add(new object[] { "9435", "mini-pink", "4GB"});
															table.Rows.Add(new object[] { "9434", "mini-green", "4GB"});

															table.Rows.Add(new object[] { "PE435", "4G", "20GB"});
															table.Rows.Add(new object[] { "PE436", "4G", "40GB"});

															table.Rows.Add(new object[] { "9245", "3G", "40GB"});

															table.Rows.Add(new object[] { "8948", "3G", "30GB"});

															table.Rows.Add(new object[] { "9244", "3G", "20GB"});

															table.Rows.Add(new object[] { "9460", "3G", "15GB"});

															table.Rows.Add(new object[] { "8946", "3G", "15GB"});
															table.Rows.Add(new object[] { "1040", "3G", "15GB"});

															table.Rows.Add(new object[] { "8976", "3G", "10GB"});

															table.Rows.Add(new object[] { "8513", "1G", "5GB"});

															table.Rows.Add(new object[] { "8696", "1G", "5GB"});
															table.Rows.Add(new object[] { "8697", "1G", "5GB"});
															table.Rows.Add(new object[] { "8541", "1G", "5GB"});
    
															table.Rows.Add(new object[] { "8709", "1G", "10GB"});

															table.Rows.Add(new object[] { "8738", "2G", "20GB"});
															table.Rows.Add(new object[] { "8741", "2G", "20GB"});

															table.Rows.Add(new object[] { "8737", "2G", "10GB"});
															table.Rows.Add(new object[] { "8740", "2G", "10GB"});
															table.Rows.Add(new object[] { "1019", "2G", "10GB"});
															
															string typeResult =  "";

															// Rows are tested in the order they were added, and
															// the first code found anywhere inside the model
															// number wins, since IndexOf matches substrings. For
															// "M9830LL" the scan reaches "9830" and gives
															// "photo"; a model containing two listed codes takes
															// the earlier row.
															foreach(DataRow dr in table.Rows)
															{
																if (modelNumber.IndexOf(dr["model"].ToString()) > -1)
																{
																	typeResult = dr["ipodtype"].ToString();
																	break;
																}
															}


																// A model number matching no row leaves typeResult
																// empty, which falls to the default, iPod4G.
																switch (typeResult)
																{
																	// differing size shuffles
																	case "shuffle":				{ipodType = iPodTypes.iPodshuffle; break;}
																	// differing size updates
																	case "U2":					{ipodType = iPodTypes.iPodU2; break;}		

																	//differing size photo (color) models
																	case "photo":				{ipodType = iPodTypes.iPodphoto; break;}

																	case "4G":					{ipodType = iPodTypes.iPod4G; break;}

																	//differing size/color mini
																	case "mini-silver":			{ipodType = iPodTypes.iPodminiSilver; break;}

																	case "mini-gold":			{ipodType = iPodTypes.iPodminiGold; break;}

																	case "mini-green":			{ipodType = iPodTypes.iPodminiGreen; break;}

																	case "mini-pink":			{ipodType = iPodTypes.iPodminiPink; break;}

																	case "mini-blue":			{ipodType = iPodTypes.iPodminiBlue; break;}

																	//3rd gen
																	case "3G":					{ipodType = iPodTypes.iPod3G; break;}

																	//2nd gen
																	case "2G":					{ipodType = iPodTypes.iPod2G; break;}

																	//1st gen
																	case "1G":					{ipodType = iPodTypes.iPod1G; break;}

																	default:					{ipodType = iPodTypes.iPod4G; break;}

																}
															#endregion
															
															break;
									case "FirewireGuid"	:	firewireGuid = iPodValue;							break;
									case "HddFirmwareRev"	:	hddFirmwareRevision = iPodValue;					break;
									case "RegionCode"	:	regionCode = iPodValue;								break;
									case "PolicyFlags"	:	policyFlags = iPodValue;							break;
									case "buildID"	:	buildId = iPodValue;								break;
									case "boardHwRev"	:	boardHwRev = iPodValue;								break;
									case "boardHwSwInterfaceRev"	:	boardHwSwInterfaceRev = iPodValue;					break;
									case "bootLoaderImageRev"	:	bootLoaderImageRev = iPodValue;						break;
									case "diskModeImageRev"	:	diskModeImageRev = iPodValue;						break;
									case "diagImageRev"	:	diagImageRev = iPodValue;							break;
									case "osImageRev"	:	osImageRev = iPodValue;								break;
								}
								#endregion
							}
						}//while
						myStreamReader.Close();
					}//try
					catch (Exception ex)
					{
						// The object is still constructed after an error; MessageBox.Show blocks,
						// so the constructor waits until the user closes the box.
						MessageBox.Show(ex.Message,"Error in iPod class",MessageBoxButtons.OK , MessageBoxIcon.Warning);
					}
				}
				else //SysInfo doesn't exist, so test for iPodshuffle type
				{
					// Reached only when SysInfo is absent, so with SysInfo present the type comes
					// only from ModelNumStr; if neither file exists the type stays iPod4G.
					if (File.Exists(iPodDrive + "\\iPod_Control\\iTunes\\iTunesShuffle"))
						ipodType = iPodTypes.iPodshuffle;
				}
			}//if (iPodDrive.Length > 0)

		}
		#endregion

		#region Static Functions
		/// <summary>
		/// Returns an empty string when the prefix is empty or after any exception; a null prefix
		/// throws inside the try and so also ends in the message box.
		/// </summary>
		public static string GetiPodName(string iPodDriveLetter)
		{
			string deviceInfoFile;
			string iPodNameString = "";

			try
			{
				if (iPodDriveLetter.Length > 0)
				{
					deviceInfoFile = iPodDriveLetter + "\\iPod_Control\\iTunes\\DeviceInfo";




					// When DeviceInfo exists, its name is used and the volume label is not
					// consulted. The file starts with a little-endian 16-bit character count
					// followed by the name in UTF-16LE, so a count of 5 reads 5 characters, 10
					// bytes, after the prefix.
					if (File.Exists(deviceInfoFile))
					{
						//open the deviceinfo file
						FileStream fs = new FileStream(deviceInfoFile,FileMode.Open);

						//use BinaryReader to read the Unicode string
						BinaryReader br = new BinaryReader(fs,System.Text.Encoding.Unicode);

						//NOTE: that the first 2 bytes determine the length of the iPodsName string
						//      so I'm reading the length first
						ushort strLen = br.ReadUInt16();

						//now pull back just enough chars to fill iPodNameString
						string deviceName = new string(br.ReadChars(strLen));

						//close and resources
						br.Close();
						fs.Close();

						iPodNameString = deviceName;

					}
					else
					{
						//Call GetVolumeInformation to get the iPodsName for older iPods
						StringBuilder volumelabel =new StringBuilder(50);
						StringBuilder volumeType = new StringBuilder(25);

						uint serial = new uint();
						int length = new int();
						int sysflags = new int();

						// The volume is named by its root path, which ends in a backslash.
						iPod.GetVolumeInformation(
							iPodDriveLetter + "\\",
							volumelabel,
							50,
							out serial,
							out length,
							out sysflags,
							volumeType,
							25);

						// The name is whatever text the label buffer holds after the call; the
						// call's bool result plays no part in choosing it.
						iPodNameString = volumelabel.ToString();
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"Error Getting iPod Name",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			return iPodNameString;
		}
		#endregion
	}
}
