using System;
using System.Collections;

namespace ExportListingSBPlugin
{
	/// <summary>
	/// Values kept for the life of the program and shared by every instance of the plugin, such as
	/// the map from the listing item texts to their numbers.
	/// </summary>
	public class SharedCache
	{
		#region "static public fields"

		/// <summary>
		/// The cached entries; null until the first export fills it.
		/// </summary>
		public static Hashtable Entries;

		#endregion "static public fields"
	}
}
