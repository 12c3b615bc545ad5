using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Checkable tree of Outlook folders of one item type. Checked folders are kept as
	/// storeid/entryid rows in CheckedFolders_&lt;type&gt;.xml under UserAppDataPath.
	/// </summary>
	public class OutlookFolderControl : System.Windows.Forms.UserControl
	{
        private DataSet checkedFolderDataSet			= null;
        private string	dbFile							= null;
		private System.Windows.Forms.TreeView trvFolders;
		private System.Windows.Forms.ImageList imgOutlook;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// OutlookNS and OutlookItemType must be set before the control loads or RefreshFolders
		/// runs. With no namespace nothing is shown.
		/// </summary>
		private Outlook.Application		 outlookApp;
		private Outlook.NameSpace		 outlookNS;
		private Outlook.OlItemType		 outlookItemType;

		private SettingsDB settingsDB = new SettingsDB();

		/// <summary>
		/// Set while a node is given its saved check state, which AfterCheck then leaves as it is:
		/// the node is not expanded and its children keep their own saved states.
		/// </summary>
		private bool restoringChecks = false;

		public OutlookFolderControl()
		{
			InitializeComponent();
		}

		public Outlook.Application OutlookApp
		{
			set { outlookApp = value;}
			get { return outlookApp;}
		}

		public Outlook.NameSpace OutlookNS
		{
			set { outlookNS = value;}
			get { return outlookNS;}
		}

		public Outlook.OlItemType OutlookItemType
		{
			set { outlookItemType = value;}
			get { return outlookItemType;}
		}

		public System.Data.DataTable CheckedFolderTable
		{
			// Valid only after RefreshFolders has loaded the data set. Until then the field is
			// null.
			get	{ return checkedFolderDataSet.Tables[0];}
		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OutlookFolderControl));
			this.trvFolders = new System.Windows.Forms.TreeView();
			this.imgOutlook = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// trvFolders
			// 
			this.trvFolders.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.trvFolders.CheckBoxes = true;
			this.trvFolders.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trvFolders.ImageList = this.imgOutlook;
			this.trvFolders.Location = new System.Drawing.Point(0, 0);
			this.trvFolders.Name = "trvFolders";
			this.trvFolders.Size = new System.Drawing.Size(456, 392);
			this.trvFolders.TabIndex = 1;
			this.trvFolders.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.trvFolders_AfterCheck);
			this.trvFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.trvFolders_BeforeExpand);
			// 
			// imgOutlook
			// 
			this.imgOutlook.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgOutlook.ImageSize = new System.Drawing.Size(16, 16);
			this.imgOutlook.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgOutlook.ImageStream")));
			this.imgOutlook.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// OutlookFolderControl
			// 
			this.Controls.Add(this.trvFolders);
			this.Name = "OutlookFolderControl";
			this.Size = new System.Drawing.Size(456, 392);
			this.Load += new System.EventHandler(this.OutlookFolderControl_Load);
			this.Validated += new System.EventHandler(this.OutlookFolderControl_Validated);
			this.ResumeLayout(false);

		}
		#endregion

		private void OutlookFolderControl_Validated(object sender, System.EventArgs e)
		{
			Save();
		}

		private void Save()
		{
			// No folder list was read yet (the control was never shown), so there is nothing to save.
			if(checkedFolderDataSet == null) return;
			try
			{
				// The schema is written so the column types come back on ReadXml.
				checkedFolderDataSet.WriteXml(dbFile, XmlWriteMode.WriteSchema);
			}
			catch (Exception exc)
			{
				LogFile.WriteLog("OutlookFolderControl.Save", exc.Message, true, true);
			}
		}
		
		/// <summary>
		/// Also sets dbFile, which Save writes to. For olContactItem the file is
		/// CheckedFolders_olContactItem.xml.
		/// </summary>
		public DataSet GetCheckedFolderDataSet(Outlook.OlItemType OutlookItemType)
		{

			// get the name of the DB file
			string filename	 = "CheckedFolders_" + OutlookItemType.ToString() + ".xml";

			dbFile = Application.UserAppDataPath + @"\" + filename;

			DataSet ds	= new DataSet("checkedfolderds");

			// if we already have it, load it and upgrade as nessecary
			if (File.Exists(dbFile))
			{
				// loaf the DataSet from an Xml Schema file
				ds.ReadXml(dbFile);

				// upgrade the data structure
				UpgradeData(ds);
			}
			// otherwise start fresh
			else
			{
				// create the required columns with the table being the application version number
				// because we do not want to load any 'old' data structures
				DataTable dt = new DataTable("v" + this.ProductVersion.Replace(".","_"));
				dt.Columns.Add("storeid", System.Type.GetType("System.String"));
				dt.Columns.Add("entryid", System.Type.GetType("System.String"));
						
				// add in the datatable
				ds.Tables.Add(dt);
			}
			return ds;
		}

		/// <summary>
		/// Only renames the first table to the current version. Its rows and columns are kept.
		/// </summary>
		private void UpgradeData(DataSet ds)
		{
			// get the version of this table
			string tableVersion = "v" + this.ProductVersion.Replace(".","_");
			if (ds.Tables[0].TableName != tableVersion) ds.Tables[0].TableName = tableVersion;
		}

		private void OutlookFolderControl_Load(object sender, System.EventArgs e)
		{
			RefreshFolders();
		}

		public void RefreshFolders()
		{
			try
			{
				if (outlookNS != null)
				{
					checkedFolderDataSet = GetCheckedFolderDataSet(outlookItemType);
					GetParentFolders();
				}
			}
			catch (Exception exc)
			{
				LogFile.WriteLog("OutlookFolders.OutlookFolders", exc.Message, true, true);
			}
		}

		/// <summary>
		/// Only top-level folders with subfolders are listed. The dummy child makes each expandable
		/// without reading its subfolders yet.
		/// </summary>
		public void GetParentFolders()
		{
			Outlook.Folders folders = outlookNS.Folders;
			
			// first clear all the nodes
			trvFolders.Nodes.Clear();


			foreach (Outlook.MAPIFolder f in folders)
			{
				// only add folders with subfolders.. the subfolders will be checked and
				// added as nessecary
				if (f.Folders.Count > 0)
				{
					TreeNode node	= new TreeNode(f.Name);
					node.ImageIndex = 0;
					node.SelectedImageIndex = 0;
					node.Tag = f;
					node.Nodes.Add("dummy node");
					trvFolders.Nodes.Add(node);

					// and then set it to its saved state
					restoringChecks = true;
					node.Checked = (checkedFolderDataSet.Tables[0].Select("storeid = '" + f.StoreID.Replace("'", "''") + "' AND entryid = '" + f.EntryID.Replace("'", "''") + "'").GetLength(0) > 0);
					restoringChecks = false;
				}
			}
		}

		private void trvFolders_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (restoringChecks) return;
			try
			{
				// force expansion state
				e.Node.Expand();

				// Expanding first loads the subfolders, so the loop below has real nodes to check.
				Outlook.MAPIFolder folder = (Outlook.MAPIFolder) e.Node.Tag;

				string nodeId = folder.StoreID + "|" + folder.EntryID;
				// A folder is identified by StoreID plus EntryID. Single quotes are doubled for
				// the Select filter, e.g. O'Neil becomes O''Neil.
				DataRow[] dr = checkedFolderDataSet.Tables[0].Select("storeid = '" + folder.StoreID.Replace("'", "''") + "' AND entryid = '" + folder.EntryID.Replace("'", "''") + "'");
				
				// do we already have that id in the dataset
				bool found = (dr.GetLength(0) > 0);
				
				// node has been unchecked, remove it from the dataset
				if (found && (e.Node.Checked == false)) dr[0].Delete();

				// node is checked, add it to the dataset
				if (!found && (e.Node.Checked == true)) 
					checkedFolderDataSet.Tables[0].Rows.Add(new object[2]{folder.StoreID, folder.EntryID});

				// check/uncheck all the child nodes to match this node
				foreach (TreeNode descendant in e.Node.Nodes)
				{
					// Setting Checked raises AfterCheck for each child, so the change spreads down
					// the loaded subtree and each folder's row is updated.
					descendant.Checked = e.Node.Checked;
				}

				// The file is rewritten after every check change.
				Save();
			}
			catch (Exception exc)
			{
				LogFile.WriteLog("OutlookContact", exc.Message, true, true);
			}
		}

		private void trvFolders_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				Outlook.MAPIFolder f = (Outlook.MAPIFolder) e.Node.Tag;

				// Children are rebuilt on every expand, with check states re-read from the data
				// set.
				e.Node.Nodes.Clear();
				if (f.Folders.Count > 0)
				{
					foreach (Outlook.MAPIFolder subFolder in f.Folders)
					{
						bool skipIt = false;

						// only add valid items for this item type
						if (subFolder.DefaultItemType == outlookItemType)
						{
							// otherwise add the node
							TreeNode node = new TreeNode(subFolder.Name);
							switch (subFolder.DefaultItemType)
							{
								case Outlook.OlItemType.olMailItem	:
									node.ImageIndex = 1;
									node.SelectedImageIndex = 1;
									break;
								case Outlook.OlItemType.olAppointmentItem	:
									node.ImageIndex = 2;
									node.SelectedImageIndex = 2;
									break;
								case Outlook.OlItemType.olContactItem	:
									node.ImageIndex = 3;
									node.SelectedImageIndex = 3;
									break;
								case Outlook.OlItemType.olTaskItem	:
									node.ImageIndex = 4;
									node.SelectedImageIndex = 4;
									break;
								case Outlook.OlItemType.olNoteItem	:
									node.ImageIndex = 5;
									node.SelectedImageIndex = 5;
									break;
								default:
									// we will set the image here so we can skip a node
									// if it does not have any subfolders
									if (subFolder.Folders.Count > 0)
									{
										node.ImageIndex = 0;
										node.SelectedImageIndex = 0;
									}
									else skipIt = true;
									break;
							}

							if (!skipIt)
							{
								node.Tag = subFolder;
								if (subFolder.Folders.Count > 0) node.Nodes.Add("dummy node");
								e.Node.Nodes.Add(node);

								// ok, let's check the XmlFile to see if we have already checked this
								DataRow[] dr = checkedFolderDataSet.Tables[0].Select("storeid = '" + subFolder.StoreID.Replace("'", "''") + "' AND entryid = '" + subFolder.EntryID.Replace("'", "''") + "'");
								
								// and then set it to the correct state
								bool checkState = (dr.GetLength(0) > 0);
								// Setting Checked only when it differs keeps AfterCheck from
								// firing for folders that stay unchecked.
								restoringChecks = true;
								if (node.Checked != checkState) node.Checked = checkState;
								restoringChecks = false;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
	}
}
