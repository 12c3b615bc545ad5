// Stand-in for an iPod's disk: there is no iPod on this machine. This tool lays out the folders and
// files a docked iPod shows (iPod_Control/Device/SysInfo, iPod_Control/iTunes/DeviceInfo, Notes,
// Contacts, Calendars) in a folder, and points the application's "iPodDrive" setting at it so that
// the main window finds it. Usage: StandIniPod <folder> [name] [model number] [song list .csv]
// (the songs part is in Songs.cs)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace StandIniPod
{
	public partial class StandIniPod
	{
		static void Main(string[] args)
		{
			if(args.Length < 1)
			{
				Console.WriteLine("usage: StandIniPod <folder> [name] [model number] [song list .csv]");
				return;
			}
			string root = Create(args[0], args.Length > 1 ? args[1] : "Stand-in iPod", args.Length > 2 ? args[2] : "M9282");
			if(args.Length > 3) AddSongs(root, args.Length > 1 ? args[1] : "Stand-in iPod", ReadSongList(args[3]));
			new SettingsDB().Set(Application.ProductName, "iPodDrive", root);
			Console.WriteLine(root);
		}

		/// <summary>
		/// Lays out the iPod's disk under Folder and returns its root with a trailing separator.
		/// </summary>
		public static string Create(string Folder, string Name, string ModelNumber)
		{
			string root = Path.GetFullPath(Folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string control = Path.Combine(root, "iPod_Control");
			Directory.CreateDirectory(Path.Combine(control, "Device"));
			Directory.CreateDirectory(Path.Combine(control, "iTunes"));
			foreach(string dir in new string[] { "Notes", "Contacts", "Calendars" }) Directory.CreateDirectory(Path.Combine(root, dir));
			// A real iPod's FAT disk ignores letter case, and the code names the folder both iPod_Control
			// and Ipod_Control: on a case-sensitive disk the second spelling links to the first.
			if(!Directory.Exists(Path.Combine(root, "Ipod_Control"))) symlink("iPod_Control", Path.Combine(root, "Ipod_Control"));

			File.WriteAllText(Path.Combine(Path.Combine(control, "Device"), "SysInfo"),
				"BoardHwName: iPod Q21\npszSerialNumber: 4H5070ADSAZ\nModelNumStr: " + ModelNumber + "\nvisibleBuildID: 0x02308000 (2.3)\n");

			// DeviceInfo: the name's length in UTF-16 characters, then the name.
			using(BinaryWriter bw = new BinaryWriter(File.Create(Path.Combine(Path.Combine(control, "iTunes"), "DeviceInfo")), Encoding.Unicode))
			{
				bw.Write((ushort)Name.Length);
				bw.Write(Name.ToCharArray());
				bw.Write(new byte[1536 - 2 - Name.Length * 2]);
			}
			return root;
		}

		[DllImport("libc")]
		private static extern int symlink(string Target, string LinkPath);
	}
}
