using System;
using System.Data;
using System.Windows.Forms;
using System.Web;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesTributePlugin
{
	/// <summary>
	/// Lists the theatres Tribute has for a province and city and lets the user pick the ones to
	/// add. The constructor downloads the list and returns when it is read.
	/// </summary>
	public class TheaterList : System.Windows.Forms.Form
	{
		#region Declarations

		// the theatres found: code (the site's theatre id) and name, which the showtimes search is
		// asked for
		private DataTable dtTheaters;

		private System.Windows.Forms.ListView lvwTheaters;
		private System.Windows.Forms.ColumnHeader theater;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Initialization

		public TheaterList(string Province, string City)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			dtTheaters = new DataTable("theaters");
			dtTheaters.Columns.Add("code", System.Type.GetType("System.String"));
			dtTheaters.Columns.Add("name", System.Type.GetType("System.String"));

			try
			{
				// the theatre list of the province (and city, if one is given) links each theatre to
				// its page
				string strHTML = new InternetLibrary().WebDownloadToString("http://tribute.ca/showtimes/theatres.asp?province=" +
					HttpUtility.UrlEncode(Province) + "&city=" + HttpUtility.UrlEncode(City));
				if(strHTML.StartsWith("ERROR:"))
					LogFile.WriteLog("ShowtimesTribute.TheaterList", "Web Download Error:\r\n" + strHTML, true, true);
				else
					ReadTheaters(strHTML);
			}
			catch(Exception e)
			{
				LogFile.WriteLog("ShowtimesTribute.TheaterList", e.Message, true, true);
			}

			foreach(DataRow dr in dtTheaters.Rows)
			{
				this.lvwTheaters.Items.Add(dr["name"].ToString());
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
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvwTheaters
			// 
			this.lvwTheaters.CheckBoxes = true;
			this.lvwTheaters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.theater});
			this.lvwTheaters.FullRowSelect = true;
			this.lvwTheaters.Location = new System.Drawing.Point(8, 8);
			this.lvwTheaters.Name = "lvwTheaters";
			this.lvwTheaters.Size = new System.Drawing.Size(376, 224);
			this.lvwTheaters.TabIndex = 0;
			this.lvwTheaters.View = System.Windows.Forms.View.Details;
			// 
			// theater
			// 
			this.theater.Text = "Theatre";
			this.theater.Width = 350;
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
			this.Text = "Select Theatres";
			this.ResumeLayout(false);
		}
		#endregion

		#region Local Data Functions

		/// <summary>
		/// Reads every link to a theatre's page (theatre_id=): the code is that id and the name is
		/// the link text.
		/// </summary>
		private void ReadTheaters(string strHTML)
		{
			int iFind = strHTML.IndexOf("theatre_id=");
			while(iFind > -1)
			{
				int iCode = iFind + 11;
				int li = strHTML.IndexOfAny(new char[] {'&', '"'}, iCode);
				string strCode = strHTML.Substring(iCode, li - iCode);

				iFind = strHTML.IndexOf(">", li) + 1;
				li = strHTML.IndexOf("</", iFind);
				dtTheaters.Rows.Add(new object[] {strCode, strHTML.Substring(iFind, li - iFind).Trim()});

				iFind = strHTML.IndexOf("theatre_id=", li);
			}
		}

		/// <summary>
		/// Returns the theatres the user ticked, with their code and name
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
