using System;
using System.Data;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesYahooPlugin
{
	/// <summary>
	/// Lists the theaters Yahoo has near a ZIP code and lets the user pick the ones to add. The
	/// constructor downloads the list and returns when it is read.
	/// </summary>
	public class TheaterList : System.Windows.Forms.Form
	{
		#region Declarations

		// the theaters found: code (id= of the showtimes page, a number), name and location
		private DataTable dtTheaters;

		private System.Windows.Forms.ListView lvwTheaters;
		private System.Windows.Forms.ColumnHeader theater;
		private System.Windows.Forms.ColumnHeader location;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Initialization

		public TheaterList(string ZipCode)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			dtTheaters = new DataTable("theaters");
			dtTheaters.Columns.Add("code", System.Type.GetType("System.String"));
			dtTheaters.Columns.Add("name", System.Type.GetType("System.String"));
			dtTheaters.Columns.Add("location", System.Type.GetType("System.String"));

			try
			{
				// the theater list for the ZIP code links each theater to its showtimes page
				string strHTML = new InternetLibrary().WebDownloadToString("http://movies.yahoo.com/showtimes/theaters?z=" + ZipCode);
				if(strHTML.StartsWith("ERROR:"))
					LogFile.WriteLog("ShowtimesYahoo.TheaterList", "Web Download Error:\r\n" + strHTML, true, true);
				else
					ReadTheaters(strHTML);
			}
			catch(Exception e)
			{
				LogFile.WriteLog("ShowtimesYahoo.TheaterList", e.Message, true, true);
			}

			foreach(DataRow dr in dtTheaters.Rows)
			{
				this.lvwTheaters.Items.Add(dr["name"].ToString()).SubItems.Add(dr["location"].ToString());
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lvwTheaters = new System.Windows.Forms.ListView();
			this.theater = new System.Windows.Forms.ColumnHeader();
			this.location = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvwTheaters
			// 
			this.lvwTheaters.CheckBoxes = true;
			this.lvwTheaters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.theater,
																						  this.location});
			this.lvwTheaters.FullRowSelect = true;
			this.lvwTheaters.Location = new System.Drawing.Point(8, 8);
			this.lvwTheaters.Name = "lvwTheaters";
			this.lvwTheaters.Size = new System.Drawing.Size(376, 224);
			this.lvwTheaters.TabIndex = 0;
			this.lvwTheaters.View = System.Windows.Forms.View.Details;
			// 
			// theater
			// 
			this.theater.Text = "Theater";
			this.theater.Width = 170;
			// 
			// location
			// 
			this.location.Text = "Location";
			this.location.Width = 180;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(232, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(312, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// TheaterList
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 272);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lvwTheaters);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TheaterList";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Theaters";
			this.ResumeLayout(false);
		}
		#endregion

		#region Local Data Functions

		/// <summary>
		/// Reads every link to a showtimes page (theater?id=): the code is its id, the name is the
		/// link text and the location is the line after the link, up to the next tag.
		/// </summary>
		private void ReadTheaters(string strHTML)
		{
			int iFind = strHTML.IndexOf("theater?id=");
			while(iFind > -1)
			{
				int iCode = iFind + 11;
				int li = strHTML.IndexOfAny(new char[] {'&', '"'}, iCode);
				string strCode = strHTML.Substring(iCode, li - iCode);

				iFind = strHTML.IndexOf(">", li) + 1;
				li = strHTML.IndexOf("</", iFind);
				string strName = strHTML.Substring(iFind, li - iFind).Trim();

				// The location follows a <br> after the link; a theater with none before the next one has no location.
				int iNext = strHTML.IndexOf("theater?id=", li);
				int iBreak = strHTML.IndexOf("<br>", li);
				string strLocation = "";
				if(iBreak > -1 && (iNext == -1 || iBreak < iNext))
				{
					iFind = iBreak + 4;
					strLocation = strHTML.Substring(iFind, strHTML.IndexOf("<", iFind) - iFind).Trim();
				}
				dtTheaters.Rows.Add(new object[] {strCode, strName, strLocation});

				iFind = iNext;
			}
		}

		/// <summary>
		/// Returns the theaters the user ticked, with their code, name and location
		/// </summary>
		public DataTable GetTheaterTable()
		{
			DataTable dt = dtTheaters.Clone();
			foreach(ListViewItem itmX in this.lvwTheaters.CheckedItems)
			{
				dt.ImportRow(dtTheaters.Rows[itmX.Index]);
			}
			return dt;
		}

		#endregion
	}
}
