using System;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
    /// <summary>
    /// Delegate to a static function that will download a webpage to a string
    /// </summary>
    internal class WebDownloadToStringArgs
    {
        /// <summary>
        /// Url to download
        /// </summary>
        public string WebURL;

        /// <summary>
        /// Page text to return to the caller
        /// </summary>
        public string PageText;

        /// <summary>
        /// Downloads the given Url and returns its contents
        /// </summary>
        /// <returns>Page text</returns>
        public delegate string StartDownloadDelegate(string WebURL);

        /// <summary>
        /// Delegate function for threading a webpage text download
        /// </summary>
        public StartDownloadDelegate StartDownload;

        /// <summary>
        /// Call to run the function
        /// </summary>
        public void StartDownloading()
        {
            // This runs on the worker thread. PageText keeps its default of null until the
            // delegate returns.
            PageText = StartDownload(WebURL);
        }
    }

    /// <summary>
    /// Delegate to a static function that will download a webpage to a local file
    /// </summary>
    internal class WebDownloadFileArgs
    {
        /// <summary>
        /// Url to download
        /// </summary>
        public string WebURL;

        /// <summary>
        /// Local filename to write to
        /// </summary>
        public string LocalFile;

        /// <summary>
        /// Contains "OK" if successful or "ERROR: + error text" if there is a problem
        /// </summary>
        public string Status;

        /// <summary>
        /// Downloads the given Url to the given local file
        /// </summary>
        /// <returns>Download status</returns>
        public delegate string StartDownloadDelegate(string WebURL, string LocalFile);

        /// <summary>
        /// Delegate function for threading a file download
        /// </summary>
        public StartDownloadDelegate StartDownload;

        /// <summary>
        /// Call to run the function
        /// </summary>
        public void StartDownloading()
        {
            // This runs on the worker thread. Status keeps its default of null until the delegate
            // returns.
            Status = StartDownload(WebURL, LocalFile);
        }
    }

	/// <summary>
	/// These download helpers block the calling thread until the download finishes or is cancelled.
	/// GetProgressCancelled must be set for the user to be able to cancel.
	/// </summary>
	public class InternetLibrary
	{
		#region "delegate variable declarations - event(bool)"

		/// <summary>
		/// Delegate to invoke a function in the main program to query the status of the progress display form's cancel button.  If this function returns true, 
		/// the current process should be halted and any partial sync stopped that is going on at the moment.
		/// </summary>
		public GetProgressCancelledDelegate  GetProgressCancelled;

		#endregion "delegate variable declarations"

		#region "static public functions"
        /// <summary>
        /// Establishes a proxy for downloading - used by the Web methods to download stuff from a URL.
        /// </summary>
		public static void SetupProxy()
		{
			// This runs before every download, so changes to the proxy settings take effect on the
			// next request without a restart.
			SettingsDB Settings=new SettingsDB();

			//Set up Proxy server for downloading, if the proxy is turned on
			if (bool.Parse(Settings.Get("Proxy", "ProxyUsed", "false"))==true)
			{
				// The bool.Parse of ProxyUsed above sits outside this try, so a value other than
				// true or false throws to the caller. In the workers, that becomes "ERROR:" text.
				try 
				{
					//create a proxy object
					string ProxyAddress=Settings.Get("Proxy","ProxyAddress","");
					// A port that is not a number throws here and is reported in the message box
					// below. No proxy is selected in that case.
					int ProxyPort=int.Parse(Settings.Get("Proxy", "ProxyPort","0"));
					string ProxyUserName=Settings.Get("Proxy", "ProxyUserName","");
					string ProxyPassword=Settings.Get("Proxy", "ProxyPassword","");
					NetworkCredential nc=new NetworkCredential(ProxyUserName, ProxyPassword);
					System.Net.WebProxy myProxy= new WebProxy(ProxyAddress, ProxyPort);
					myProxy.Credentials=nc;
					// This sets the process-wide default proxy, so it applies to every later web
					// request in the program, not just those made by this class.
					System.Net.GlobalProxySelection.Select=myProxy;
				} 
				catch (Exception e)
				{
					// A setup failure is shown to the user but not rethrown, so the download still
					// goes ahead.
					MessageBox.Show(e.Message,"Proxy Error",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
			}
			else
				// proxy turned off: back to the system's proxy, which downloads use without a setting
				System.Net.GlobalProxySelection.Select=WebRequest.GetSystemWebProxy();
		}

        /// <summary>
        /// Worker function for downloading a page to a string
        /// </summary>
        /// <param name="WebURL">Url to download</param>
        /// <returns>String containing Url contents</returns>
        private static string WebDownloadToStringWorker(string WebURL)
        {
            string sPageText;
            try
            {
                //Set up a proxy if there is one
                SetupProxy();

                //open a web client to download the URL
                System.Net.WebClient webClient = new System.Net.WebClient();

                // The page is fetched as raw bytes so it can be decoded a second time below if an
                // XML declaration names another encoding.
                byte[] bData = webClient.DownloadData(WebURL);
                // The first decode uses the system's default code page, and that is enough to read
                // the XML declaration.
                sPageText = System.Text.Encoding.Default.GetString(bData);

                //if it is XML, figure out what encoding to use to convert bData to string
                if (sPageText.Length > 20 && sPageText.StartsWith("<?xml"))
                {
                    // Take <?xml version="1.0" encoding="UTF-8"?> as an example. iEncoding points at
                    // "encoding=", iOpenQuote at the quote that follows it, iCloseQuote at the closing quote, and
                    // sEncoding becomes "UTF-8". The index can never be 0 here, because the text begins
                    // with "<?xml".
                    int iEncoding = sPageText.IndexOf("encoding=");
                    if (iEncoding > 0)
                    {
                        // Only double quotes are searched for. A single-quoted encoding name is
                        // not matched, and the text stays in the default decoding.
                        int iOpenQuote = sPageText.IndexOf("\"", iEncoding);
                        if (iOpenQuote > -1)
                        {
                            // This searches from iOpenQuote + 1 so that the closing quote is found rather
                            // than the opening quote at iOpenQuote.
                            int iCloseQuote = sPageText.IndexOf("\"", iOpenQuote + 1);
                            if (iCloseQuote > -1)
                            {
                                string sEncoding = sPageText.Substring(iOpenQuote + 1, iCloseQuote - iOpenQuote - 1);
                                // An encoding name that GetEncoding does not recognise throws, and
                                // that ends up in the catch below as "ERROR:" text.
                                sPageText = System.Text.Encoding.GetEncoding(sEncoding).GetString(bData);
                            }
                        }
                    }
                }

                return (sPageText);
            }
            catch (Exception ex)
            {
                // Failures come back as text instead of exceptions, because the worker runs on its
                // own thread and the caller only reads the returned string.
                return("ERROR:" + ex.Message);
            }
        }

        /// <summary>
        /// Worker function for downloading a page to a local file
        /// </summary>
        /// <param name="WebURL">Url to download</param>
        /// <param name="LocalFile">Filename to download to</param>
        /// <returns>String containing "OK" if successful, "ERROR:" + <error> if not successful</returns>
        private static string WebDownloadFileWorker(string WebURL, string LocalFile)
        {
            string sDirectory;
            try
            {
                //Set up a proxy if there is one
                SetupProxy();

                //open a web client to download the URL
                System.Net.WebClient webClient = new System.Net.WebClient();

                //create parent directory if it doesn't exist
                int iLastBackslash = LocalFile.LastIndexOf("\\");
                // Only a backslash is treated as a path separator. For example, "C:\data\a.mp3"
                // gives "C:\data". A name with no backslash, or with one only at position 0, skips
                // directory creation.
                if (iLastBackslash > 0)
                {
                    sDirectory = LocalFile.Substring(0, iLastBackslash);
                    if (System.IO.Directory.Exists(sDirectory) == false) System.IO.Directory.CreateDirectory(sDirectory);
                }
                //download file
                webClient.DownloadFile(WebURL, LocalFile);

                return ("OK");
            }
            catch (Exception ex)
            {
                // Any failure, whether from the proxy setup, creating the directory or the
                // download itself, is reported as "ERROR:" plus the exception message.
                return ("ERROR:" + ex.Message);
            }
        }
        
        /// <summary>
        /// Downloads a file from the Internet to a local filename.
        /// </summary>
        /// <param name="WebURL">Url to download</param>
        /// <param name="LocalFile">Local filename to overwrite</param>
        /// <returns>String containing error text or "OK" if everything worked</returns>
        public string WebDownloadFile(string WebURL, string LocalFile)
        {
            // The arguments object carries the inputs to the thread and the result back from it,
            // because ThreadStart takes no parameters and returns nothing.
            WebDownloadFileArgs Args = new WebDownloadFileArgs();
            Args.WebURL = WebURL;
            Args.LocalFile = LocalFile;
            Args.StartDownload = new WebDownloadFileArgs.StartDownloadDelegate(InternetLibrary.WebDownloadFileWorker);

            // The download runs on a separate thread so that the loop below can keep the user
            // interface alive and check for a cancel.
            System.Threading.Thread WThread = new System.Threading.Thread(new System.Threading.ThreadStart(Args.StartDownloading));
            WThread.Start();

            // The user interface thread spins here until the worker finishes. DoEvents keeps the
            // forms repainting and lets the cancel button be clicked while the download runs.
            do
            {
                System.Windows.Forms.Application.DoEvents();

                //Check the progress form to see if user has cancelled any partial synchronization
                bool  Cancelled = false;
                // If no host has set GetProgressCancelled, the download cannot be cancelled from
                // here, and the loop runs until the worker thread stops on its own.
                if (!(GetProgressCancelled == null)) Cancelled = GetProgressCancelled();
                // When the thread is aborted before the worker returns, Status is never assigned,
                // so the caller receives null instead of "OK" or "ERROR:" text.
                if (Cancelled) WThread.Abort();

            } while (!(WThread.ThreadState == ThreadState.Stopped | WThread.ThreadState == ThreadState.Aborted));

            // The result is "OK", a string starting with "ERROR:", or null when the download was
            // cancelled.
            return (Args.Status);
        }

        /// <summary>
        /// Downloads a Web URL's contents into a string, and returns that.
        /// </summary>
        /// <param name="WebURL">Url to download</param>
        /// <returns>String containing downloaded page</returns>
		public string WebDownloadToString(string WebURL)
		{
            WebDownloadToStringArgs Args = new WebDownloadToStringArgs();
            Args.WebURL = WebURL;
            Args.StartDownload = new WebDownloadToStringArgs.StartDownloadDelegate(InternetLibrary.WebDownloadToStringWorker);

            System.Threading.Thread WThread = new System.Threading.Thread(new System.Threading.ThreadStart(Args.StartDownloading));
            WThread.Start();

            // This wait loop works the same way as the one in WebDownloadFile: DoEvents keeps the
            // user interface responsive while the loop polls for a cancel.
            do
            {
                System.Windows.Forms.Application.DoEvents();

                //Check the progress form to see if user has cancelled any partial synchronization
                bool Cancelled = false;
                if (!(GetProgressCancelled == null)) Cancelled = GetProgressCancelled();
                // When the thread is aborted before the worker returns, PageText is never
                // assigned, so the caller receives null.
                if (Cancelled) WThread.Abort();

            } while (!(WThread.ThreadState == ThreadState.Stopped | WThread.ThreadState == ThreadState.Aborted));

			// The result is the page text, a string starting with "ERROR:", or null after a
			// cancel.
			return(Args.PageText);
		}

		#endregion "static public functions"

		#region "non-static public functions"

		#endregion "non-static public functions"
	}

	/// <summary>
	/// Base class for Internet plugins
	/// </summary>
	public class InternetPlugin : GenericPlugin
	{
		#region "variable declarations"

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.Container components = null;

		#endregion "variable declarations"

		#region "delegate variable declarations - event(bool)"

		#endregion

		#region "static public functions"

		#endregion "static public functions"

		#region "non-static public functions"

		#endregion "non-static public functions"

		#region "private functions"

        /// <summary>
        /// Constructor
        /// </summary>
        public InternetPlugin()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Contained components are released only on an explicit dispose. The base class is
            // disposed in either case.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// This sets the Name to "InternetPlugin", which is the key IncludeInFullSync uses unless a
        /// derived plugin renames the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Name = "InternetPlugin";
        }
		#endregion "private functions"

		#region "Properties"
		#endregion "Properties"

		#region "Methods" 
		#endregion "Methods"

		#region "Data Access" 
		#endregion "Data Access"


		#region "Get / Set functions"
		#endregion "Get / Set functions"
	}
}
