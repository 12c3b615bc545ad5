using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Galsato.Mark.Ellatec.Libraries.PluginLibrary;

namespace Galsato.Mark.Ellatec.App
{
	/// <summary>
	/// Lists the installed plugins: the user ticks which are loaded and which are included in the
	/// full synchronization. The choices are saved in the plugin table.
	/// </summary>
	public class PluginSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblLoad;
		private System.Windows.Forms.CheckedListBox clbLoad;
		private System.Windows.Forms.Label lblSync;
		private System.Windows.Forms.CheckedListBox clbSync;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private Plugin plugin = new Plugin();
		private DataTable pluginTable;

		public PluginSettings()
		{
			InitializeComponent();

			// The same table is kept so that OK writes into the rows listed here.
			pluginTable = plugin.GetPluginTable();
			// Both lists are filled in row order, so item i in each list is row i of the table.
			// btnOK relies on this.
			foreach(DataRow dr in pluginTable.Rows)
			{
				string caption = dr["caption"].ToString() + " (" + ((Plugin.PluginType)dr["plugintype"]).ToString() + ")";
				clbLoad.Items.Add(caption, Convert.ToBoolean(dr["load"]));
				clbSync.Items.Add(caption, Convert.ToBoolean(dr["sync"]));
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblLoad = new System.Windows.Forms.Label();
			this.clbLoad = new System.Windows.Forms.CheckedListBox();
			this.lblSync = new System.Windows.Forms.Label();
			this.clbSync = new System.Windows.Forms.CheckedListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblLoad
			// 
			this.lblLoad.Location = new System.Drawing.Point(12, 8);
			this.lblLoad.Name = "lblLoad";
			this.lblLoad.Size = new System.Drawing.Size(232, 20);
			this.lblLoad.Text = "Load these plugins:";
			// 
			// clbLoad
			// 
			this.clbLoad.CheckOnClick = true;
			this.clbLoad.Location = new System.Drawing.Point(12, 32);
			this.clbLoad.Name = "clbLoad";
			this.clbLoad.Size = new System.Drawing.Size(232, 244);
			this.clbLoad.TabIndex = 0;
			// 
			// lblSync
			// 
			this.lblSync.Location = new System.Drawing.Point(256, 8);
			this.lblSync.Name = "lblSync";
			this.lblSync.Size = new System.Drawing.Size(232, 20);
			this.lblSync.Text = "Include in the full synchronization:";
			// 
			// clbSync
			// 
			this.clbSync.CheckOnClick = true;
			this.clbSync.Location = new System.Drawing.Point(256, 32);
			this.clbSync.Name = "clbSync";
			this.clbSync.Size = new System.Drawing.Size(232, 244);
			this.clbSync.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(320, 288);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(408, 288);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// PluginSettings
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(500, 324);
			this.Controls.Add(this.lblLoad);
			this.Controls.Add(this.clbLoad);
			this.Controls.Add(this.lblSync);
			this.Controls.Add(this.clbSync);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PluginSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Plugins";
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The list index is used as the row index, which holds because the lists are never
			// reordered.
			for(int i = 0; i < pluginTable.Rows.Count; i++)
			{
				pluginTable.Rows[i]["load"] = clbLoad.GetItemChecked(i);
				pluginTable.Rows[i]["sync"] = clbSync.GetItemChecked(i);
			}
			// This saves before returning OK, and the caller reloads plugins only on OK. Cancel
			// leaves the saved table as it was.
			plugin.SavePluginTable();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
