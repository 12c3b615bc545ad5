/*
 * A plugin control derived from GenericPlugin that holds a song DataTable set by its host, hidden
 * from the designer, plus a public Close delegate field.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;




namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	public class iPodSongsPlugin: Galsato.Mark.Ellatec.Libraries.PluginLibrary.GenericPlugin
	{
		public CloseDelegate Close;
		private DataTable songTable;

		private void InitializeComponent()
		{
			// 
			// iPodSongsPlugin
			// 
			this.Name = "iPodSongsPlugin";

		}
		public iPodSongsPlugin()
		{
		}
			
		[Browsable(false)]
		public DataTable SongTable
		{
			get
			{
				return songTable;
			}
			set
			{
				songTable = value;
			}
		}

	}
}
