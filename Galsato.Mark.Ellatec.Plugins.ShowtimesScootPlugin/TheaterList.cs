using System;
using System.Data;
using System.Windows.Forms;
using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.Plugins.ShowtimesScootPlugin
{
	/// <summary>
	/// Lists the cinemas Scoot has for a location and lets the user pick the ones to add. The
	/// constructor downloads the list and returns when it is read.
	/// </summary>
	public class TheaterList : System.Windows.Forms.Form
	{
		#region Declarations

		// the cinemas found: code (cc= of the showtimes page) and name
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

		public TheaterList(string LocationCode)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			dtTheaters = new DataTable("theaters");
			dtTheaters.Columns.Add("code", System.Type.GetType("System.String"));
			dtTheaters.Columns.Add("name", System.Type.GetType("System.String"));

			try
			{
				// the cinema list of the area links each cinema to its showtimes page
				string strHTML = new InternetLibrary().WebDownloadToString("http://www.scoot.co.uk/cinemafinder/cinemas.asp?a=" + LocationCode);
				if(strHTML.StartsWith("ERROR:"))
					LogFile.WriteLog("ShowtimesScoot.TheaterList", "Web Download Error:\r\n" + strHTML, true, true);
				else
					ReadTheaters(strHTML);
			}
			catch(Exception e)
			{
				LogFile.WriteLog("ShowtimesScoot.TheaterList", e.Message, true, true);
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
			this.theater.Text = "Cinema";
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
			this.Text = "Select Cinemas";
			this.ResumeLayout(false);
		}
		#endregion

		#region Local Data Functions

		/// <summary>
		/// Reads every link to a showtimes page (cintimes.asp): the cinema code is its cc= value and
		/// the name is the link text.
		/// </summary>
		private void ReadTheaters(string strHTML)
		{
			int iFind = strHTML.IndexOf("cintimes.asp?");
			while(iFind > -1)
			{
				int iCode = strHTML.IndexOf("cc=", iFind) + 3;
				int li = strHTML.IndexOfAny(new char[] {'&', '"'}, iCode);
				string strCode = strHTML.Substring(iCode, li - iCode);

				iFind = strHTML.IndexOf(">", li) + 1;
				li = strHTML.IndexOf("</", iFind);
				dtTheaters.Rows.Add(new object[] {strCode, strHTML.Substring(iFind, li - iFind).Trim()});

				iFind = strHTML.IndexOf("cintimes.asp?", li);
			}
		}

		/// <summary>
		/// Returns the cinemas the user ticked, with their code and name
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
