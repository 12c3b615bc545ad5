/*
 * Shows a dialog that downloads an OPML directory, repairs common markup errors in the text, and
 * lists its outline elements in a checkbox tree. Outlines whose URL ends in .OPML become folders
 * holding a placeholder child. Expanding such a folder downloads that file and fills the folder in
 * place, and checking a node expands and checks everything under it, which can start those
 * downloads. The caller sets OPMLUrl, and optionally Title, StartPath and the progress delegates,
 * before showing the form, and Load starts the first download. On OK, each checked non-folder node
 * with a URL is copied into SelectedLinks and the dialog closes with DialogResult.OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Web; 

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Tree nodes carry their URL in Tag: a string ending in .OPML marks a folder to load on
	/// demand, an empty string marks a grouping outline, and any other string is a selectable link.
	/// </summary>
	public class OPMLBrowser : System.Windows.Forms.Form
	{
		/// <summary>
		/// LoadOPML calls MessageStart before each download and MessageStop when it ends, with no
		/// null check, so both must be assigned before the form loads with a non-empty OPMLUrl.
		/// </summary>
		public MessageStartDelegate		MessageStart;
		public MessageUpdateDelegate	MessageUpdate;
		public MessageStopDelegate		MessageStop;
		/// <summary>
		/// Optional; when set, Load attaches it to the InternetLibrary instance before the first
		/// download.
		/// </summary>
		public GetProgressCancelledDelegate	GetProgressCancelled;

		private System.Windows.Forms.ImageList imlImages;
		private System.Windows.Forms.TreeView tvwItems;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Null or empty means Load downloads nothing and the tree stays empty.
		/// </summary>
		private string opmlUrl;
		/// <summary>
		/// Rows of description, url and path for the links checked when OK was pressed.
		/// </summary>
		private System.Data.DataTable selectedLinks;

		private InternetLibrary iLib = new InternetLibrary();
		/// <summary>
		/// True while LoadOPML builds nodes, so BeforeExpand does not start a nested load;
		/// LoadOPML's finally block resets it.
		/// </summary>
		private bool loading = false;
		private string title = "OPML Directory";
		/// <summary>
		/// Backslash-separated outline texts naming the branch to show; empty shows the whole
		/// document.
		/// </summary>
		private string startPath = "";

		public OPMLBrowser()
		{
			InitializeComponent();

			// AddChildNodes writes rows using these column names, and callers read them from
			// SelectedLinks.
			selectedLinks					= new System.Data.DataTable("link");
			selectedLinks.Columns.Add("description", System.Type.GetType("System.String"));
			selectedLinks.Columns.Add("url",		 System.Type.GetType("System.String"));
			selectedLinks.Columns.Add("path",		 System.Type.GetType("System.String"));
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

		public string OPMLUrl
		{
			get { return opmlUrl;}
			set { opmlUrl = value;}
		}

		public string Title
		{
			get { return title;}
			set { title = value;}
		}

		public string StartPath
		{
			get { return startPath;}
			set { startPath = value;}
		}

		public System.Data.DataTable SelectedLinks
		{
			get { return selectedLinks;}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OPMLBrowser));
			this.imlImages = new System.Windows.Forms.ImageList(this.components);
			this.tvwItems = new System.Windows.Forms.TreeView();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// imlImages
			// 
			this.imlImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imlImages.ImageSize = new System.Drawing.Size(16, 16);
			this.imlImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlImages.ImageStream")));
			this.imlImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tvwItems
			// 
			this.tvwItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tvwItems.CheckBoxes = true;
			this.tvwItems.ImageList = this.imlImages;
			this.tvwItems.Location = new System.Drawing.Point(16, 16);
			this.tvwItems.Name = "tvwItems";
			this.tvwItems.Size = new System.Drawing.Size(416, 296);
			this.tvwItems.TabIndex = 1;
			this.tvwItems.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvwItems_AfterCheck);
			this.tvwItems.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwItems_BeforeExpand);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(352, 328);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(264, 328);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// OPMLBrowser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 366);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tvwItems);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.Name = "OPMLBrowser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "OPML Browser";
			this.Load += new System.EventHandler(this.OPMLBrowser_Load);
			this.ResumeLayout(false);

		}

		private void OPMLBrowser_Load(object sender, System.EventArgs e)
		{
			if ((opmlUrl != null) && (opmlUrl.Length > 0))
			{
				if (this.GetProgressCancelled != null) iLib.GetProgressCancelled += new GetProgressCancelledDelegate(this.GetProgressCancelled);
				InternetLibrary.SetupProxy();
				// A null target node means the outlines go into the tree view's root collection.
				LoadOPML(null, opmlUrl, title, startPath);
			}
		}

		/// <summary>
		/// NodeToLoad is null for the first load, when outlines are built under a detached root and
		/// then moved into the tree; otherwise it is the folder being expanded, which receives the
		/// outlines as children. pNode tracks the current parent: a non-empty outline makes its
		/// node the parent, and the matching end tag moves back to that node's Parent.
		/// </summary>
		private void LoadOPML(TreeNode NodeToLoad, string OPMLUrl, string OPMLName, string StartPath)
		{
			try
			{
				MessageStart("Downloading Directory...", OPMLName, true);
				string doc = iLib.WebDownloadToString(OPMLUrl);
				// A result beginning with "ERROR" is treated as a failed download, and the else
				// branch looks for "Forbidden" in it to pick the message.
				if (!doc.StartsWith("ERROR"))
				{
					int ptr;

					// handle non-well formed documents
					if (!doc.StartsWith("<?"))
					{
						ptr = doc.IndexOf("<?");
						// Any text before the first "<?" is dropped; if there is no "<?" at all,
						// the document is left unchanged.
						if (ptr > -1) doc = doc.Substring(ptr);
					}

					// fix an ECO problem.. least the best way to fix it!
					doc = doc.Replace("<?xml:stylesheet", "<?xml-stylesheet");

					// replace any handling of "&" in attributes that are not properly encoded.
					ptr = 0;
					do 
					{
						ptr = doc.IndexOf("=\"http://", ptr + 1);
						if (ptr > -1)
						{
							int end = doc.IndexOf("\"", ptr + 5);
							if (end > -1)
							{
								int andPtr = doc.IndexOf("&", ptr);
								if ((andPtr > -1) && (andPtr < end))
								{
									int semiPtr = doc.IndexOf(";", andPtr);
									// The ampersand counts as bare when no ';' follows it before
									// the closing quote; otherwise it is taken to begin an entity
									// such as &amp; and is left alone.
									if ((semiPtr == -1) || (semiPtr > end))
										doc = doc.Substring(0,andPtr) + "&amp;" + doc.Substring(andPtr+1);
								}
							}
						}
					} while (ptr > -1);

					// handle lazy/stupid directory creators who don't realise you must escape
					// any "&" character when inside an attribute
					ptr = 0;
					do 
					{
						// Example: text="Tom & Jerry" becomes text="Tom &amp; Jerry". The opening
						// quote is at ptr+6, so the closing quote is searched for from ptr+8.
						ptr = doc.IndexOf(" text=\"", ptr + 1);
						if (ptr > -1)
						{
							int end = doc.IndexOf("\"", ptr + 8);
							if (end > -1)
							{
								int andPtr = doc.IndexOf("&", ptr);
								if ((andPtr > -1) && (andPtr < end))
								{
									int semiPtr = doc.IndexOf(";", andPtr);
									if ((semiPtr == -1) || (semiPtr > end))
										doc = doc.Substring(0,andPtr) + "&amp;" + doc.Substring(andPtr+1);
								}
							}
						}
					} while (ptr > -1);

					// Rewrites an apostrophe in a text value as &apos;, which GetAttribute returns
					// decoded.
					ptr = 0;
					do 
					{
						ptr = doc.IndexOf(" text=\"", ptr + 1);
						if (ptr > -1)
						{
							int end = doc.IndexOf("\"", ptr + 8);
							if (end > -1)
							{
								int aposPtr = doc.IndexOf("'", ptr);
								// Example: text="Bob's Feeds" becomes text="Bob&apos;s Feeds".
								if ((aposPtr > -1) && (aposPtr < end))
									doc = doc.Substring(0,aposPtr) + "&apos;" + doc.Substring(aposPtr+1);
							}
						}
					} while (ptr > -1);

					doc = doc.Replace("http://http://", "http://");


					// if we got some data :-)
					if ((doc != null) && (doc.Length > 0))
					{
						TextReader tr = new StringReader(doc);
						XmlTextReader r = new XmlTextReader (tr);
						// With no resolver, the parser does not fetch external DTDs or entities
						// that the document references.
						r.XmlResolver = null;

						// Each segment moves the reader to the outline whose text matches it. A
						// non-matching outline's subtree is passed over, leaving the reader on its
						// end, so "News\Tech" finds Tech only inside News, and the next Read comes
						// to the following sibling whether or not whitespace stands between them.
						if (StartPath.Length > 0)
						{
							// When a segment matches no outline, the reader runs to the end of the
							// document and the loop below adds no nodes.
							string[] paths = StartPath.Split('\\');
							foreach (string s in paths)
							{
								while (r.Read())
								{
									if ((r.NodeType == XmlNodeType.Element) && (r.Name == "outline"))
									{
										string text		 = r.GetAttribute("text");
										if (text == s) break;
										r.ReadSubtree().Close();
									}
								}
							}
						}

						TreeNode pNode;
						// After a StartPath match, the reader sits on the matched outline's start
						// tag, so the loop reads its children and stops at its end tag, where
						// pNode has no Parent.
						if (NodeToLoad == null) pNode = new TreeNode(); else pNode = NodeToLoad;
						loading = true;

						while (r.Read())
						{
							try
							{
								if ((r.NodeType == XmlNodeType.Element) && (r.Name == "outline"))
								{
									try
									{
										string text		 = r.GetAttribute("text");
										string type 	 = r.GetAttribute("type");
										TreeNode node 	 = new TreeNode();
                    
										node.Text = text;

										bool isFolder = true;
										node.Tag = "";
										// Outlines with no type or type "link" take their URL from
										// the first present attribute of url, xmlUrl, Url and URL;
										// any other type keeps Tag "" and stays a folder.
										if ((type == null) || (type == "link"))
										{
											try
											{
												string url = r.GetAttribute("url");
												if (url == null) url = r.GetAttribute("xmlUrl");
												if (url == null) url = r.GetAttribute("Url");
												if (url == null) url = r.GetAttribute("URL");
												node.Tag = url;

												// check if the URL points to another OPML directory.. if so it is actually a folder
												isFolder = url.ToUpper().EndsWith(".OPML");
												// The placeholder gives the folder an expand box;
												// BeforeExpand removes it and loads the real
												// children.
												if (isFolder) node.Nodes.Add("DummyNode");
											}
											catch
											{
											}
										}


										// set the image type depending if it is a folder or not
										if (isFolder)
										{
											// Folders use images 0 and 1 and links use 2 and 3,
											// for the normal and selected states.
											node.ImageIndex = 0;
											node.SelectedImageIndex = 1;
										}
										else
										{
											node.ImageIndex = 2;
											node.SelectedImageIndex = 3;
										}

										try
										{
											pNode.Nodes.Add(node);
											// Self-closing outlines produce no EndElement, so only
											// an element with content becomes the new parent;
											// otherwise the later end tag would move up one level
											// too many.
											if (!r.IsEmptyElement) pNode = node;
										}
										catch(Exception exc)
										{
											MessageBox.Show(exc.Message);
										}
									}
									catch (Exception exc2)
									{
										MessageBox.Show(exc2.Message);
									}
								}


								if ((r.NodeType == XmlNodeType.EndElement) && (r.Name == "outline"))
								{
									try
									{
										// An outline end tag with no parent left means the branch
										// chosen by StartPath is finished, so reading stops.
										if (pNode.Parent != null) pNode = pNode.Parent; else break;
									}
									catch (Exception exc)
									{
										MessageBox.Show(exc.Message);
									}
								}
							}
							catch (Exception exc)
							{
								MessageBox.Show(exc.Message);
							}
						}

						if (NodeToLoad == null)
						{
							// Moves the top-level nodes from the detached root into the tree view.
							foreach (TreeNode node in pNode.Nodes)
								tvwItems.Nodes.Add(node);
						}
					}
				}
				else
				{
					if (doc.IndexOf("Forbidden") > -1)
						MessageBox.Show("Unable to access directory. The specified URL has " +
							"been forbidden. If you are behind a proxy server (most likely " +
							"at a place of business) this could be caused by the proxy " +
							"blocking access to this site.", "Forbidden Directory", 
							MessageBoxButtons.OK, MessageBoxIcon.Information);

					else
						MessageBox.Show("Unable to access directory. The website may be down or " +
							"your proxy settings are incorrect. Please verify your proxy settings " +
							"and try again.", "Cannot Access Directory", 
							MessageBoxButtons.OK, MessageBoxIcon.Information);

					// The full error text goes to debug output, which is compiled out of release
					// builds.
					Debug.WriteLine(doc);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show("Unable to process this directory branch.", Application.ProductName, 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				Debug.WriteLine(exc.Message);
			}
			finally
			{
				// Runs on every path, including failed downloads and parse errors, so the progress
				// display stops and BeforeExpand can load again.
				MessageStop();
				loading = false;
			}
		}

		// this is the DOC version for the XmlDocument.LoadXml method (this is experiemental and in testing)
		// also this is really buggy.

		private void LoadOPML_DOC(TreeNode NodeToLoad, string OPMLUrl, string OPMLName, string StartPath)
		{
			// Parses the whole download with XmlDocument instead of streaming it, then walks the
			// nodes selected by /Podcasts/Categories and builds tree nodes with the same image and
			// folder rules as LoadOPML.
			try
			{
				MessageStart("Downloading Directory...", OPMLName, true);
				string doc = iLib.WebDownloadToString(OPMLUrl);
				// HtmlDecode turns entities into plain characters, and the next line re-escapes a
				// spaced ampersand so LoadXml accepts it, e.g. "Tom & Jerry" becomes "Tom &amp;
				// Jerry".
				doc = HttpUtility.HtmlDecode(doc);
				doc = doc.Replace(" & ", " &amp; ");

				if ((doc != null) && (doc.Length > 0))
				{
					XmlDocument xDoc = new XmlDocument();
					xDoc.XmlResolver = null;
					xDoc.LoadXml(doc);
						
					TreeNode pNode;
					if (NodeToLoad == null) pNode = new TreeNode(); else pNode = NodeToLoad;
					loading = true;

					XmlNamespaceManager nsmgr = new XmlNamespaceManager(xDoc.NameTable);
					nsmgr.AddNamespace("pc", "urn:podcasts");

					XmlNodeList nodes;
					XmlElement root = xDoc.DocumentElement;
					nodes = root.SelectNodes("/Podcasts/Categories", nsmgr);

					foreach (XmlNode r in nodes)
					{
						if ((r.NodeType == XmlNodeType.Element) && (r.Name == "outline"))
						{
							string text		 = r.Attributes["text"].Value;
							string type 	 = r.Attributes["type"].Value;
							TreeNode node 	 = new TreeNode();
                    
							node.Text = text;

							bool isFolder = true;
							node.Tag = "";
							if (type == "link")
							{
								try
								{
									string url = r.Attributes["url"].Value;
									if (url == null) url = r.Attributes["xmlUrl"].Value;
									if (url == null) url = r.Attributes["Url"].Value;
									if (url == null) url = r.Attributes["URL"].Value;
									node.Tag = url;

									// check if the URL points to another OPML directory.. if so it is actually a folder
									isFolder = url.ToUpper().EndsWith(".OPML");
									if (isFolder) node.Nodes.Add("DummyNode");
								}
								catch(Exception exc)
								{
									// Failures while reading the URL go to the log file instead of
									// a message box.
									LogFile.WriteLog("PluginLibrary.OPMLBrowser.LoadOPML", 
										"No Url/xmlUrl attribute with a Link type:\r\n" + exc.Message, true, true);
								}
							}


							// set the image type depending if it is a folder or not
							if (isFolder)
							{
								node.ImageIndex = 0;
								node.SelectedImageIndex = 1;
							}
							else
							{
								node.ImageIndex = 2;
								node.SelectedImageIndex = 3;
							}

							try
							{
								pNode.Nodes.Add(node);
								if (r.HasChildNodes) pNode = node;
							}
							catch(Exception exc)
							{
								MessageBox.Show(exc.Message);
							}
						}


						// I know this isn't the end of an element but we are faking it
						if ((r.NodeType == XmlNodeType.EndElement) && (r.Name == "outline"))
						{
							try
							{
								if (pNode.Parent != null) pNode = pNode.Parent; else break;
							}
							catch (Exception exc)
							{
								MessageBox.Show(exc.Message);
							}
						}
					}

					if (NodeToLoad == null)
					{
						foreach (TreeNode node in pNode.Nodes)
							tvwItems.Nodes.Add(node);
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show("Error attempting to load OPML file.\r\n" + exc.Message, "OPML Load Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				MessageStop();
				loading = false;
			}
		}

		/// <summary>
		/// Loads a folder on its first expansion only: a sole DummyNode child shows it was never
		/// loaded, and removing it before loading means a later expansion finds no placeholder.
		/// Folders with an empty Tag have no URL, so they are skipped.
		/// </summary>
		private void tvwItems_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if (!loading)
			{
				if (e.Node.Tag != null)
				{
					bool isFolder = (e.Node.Tag.ToString() == "") || e.Node.Tag.ToString().ToUpper().EndsWith(".OPML");
					string url = e.Node.Tag.ToString();

					if (isFolder && (url.Length > 0) && (e.Node.Nodes.Count == 1) && (e.Node.Nodes[0].Text == "DummyNode"))
					{
						e.Node.Nodes[0].Remove();
						LoadOPML(e.Node, url, e.Node.Text, "");
					}
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Clearing first keeps a second OK press from adding the same links twice.
			selectedLinks.Rows.Clear();
			AddChildNodes(null);
			// With nothing selected, the dialog stays open.
			if (selectedLinks.Rows.Count > 0)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				MessageBox.Show("No link item has been selected.", "No Link Selected", 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Walks the tree depth-first from ParentNode, where null means the root, and adds each
		/// checked node whose Tag is a non-empty URL not ending in .OPML. It descends into every
		/// node, checked or not, and records FullPath joined by the tree's PathSeparator.
		/// </summary>
		private void AddChildNodes(TreeNode ParentNode)
		{
			TreeNodeCollection nodes;
			if (ParentNode == null) nodes = tvwItems.Nodes; else nodes = ParentNode.Nodes;

			foreach (TreeNode node in nodes)
			{
				if (node.Checked && (node.Tag != null) && (node.Tag.ToString().Length > 0) && !node.Tag.ToString().ToUpper().EndsWith(".OPML"))
				{
					DataRow dr			= selectedLinks.NewRow();
					dr["description"]	= node.Text;
					dr["url"]			= node.Tag.ToString();
					dr["path"]			= node.FullPath;
					selectedLinks.Rows.Add(dr);
				}
				AddChildNodes(node);
			}
		}

		private void tvwItems_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Expanding first makes BeforeExpand load any placeholder folders, so the real
			// children exist before they are checked; otherwise only DummyNode would get the check
			// mark.
			e.Node.ExpandAll();
			CheckAllChildren(e.Node, e.Node.Checked);
		}

		/// <summary>
		/// Sets every descendant of ParentNode to the given state, depth-first.
		/// </summary>
		private void CheckAllChildren(TreeNode ParentNode, bool Checked)
		{
			foreach (TreeNode node in ParentNode.Nodes)
			{
				node.Checked = Checked;
				CheckAllChildren(node, Checked);
			}
		}

	}
}
