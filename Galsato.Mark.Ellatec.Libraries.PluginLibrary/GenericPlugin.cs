using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Summary description for GenericPlugin.
	/// </summary>
	public class GenericPlugin : System.Windows.Forms.UserControl
	{
		#region "delegate variable declarations - void(void)"

		/// <summary>
		/// Delegate to invoke a function in main program to set up progress bar before synchronizing to iPod. 
		/// </summary>
		public ProgressStartDelegate ProgressStart;
		
		/// <summary>
		/// Delegate to invoke a function in the main program to update synchronization progress bar, as partial sync functions are performed. 
		/// </summary>
		public ProgressUpdateDelegate ProgressUpdate;

		/// <summary>
		/// Delegate to invoke a function in the main program to close the synchroniztion progress form when all synchronization is complete.
		/// </summary>
		public ProgressStopDelegate ProgressStop;

		/// <summary>
		/// Delegate to invoke a function in the main program to initialize a message display form that can be updated as things progress.
		/// </summary>
		public MessageStartDelegate MessageStart;

		/// <summary>
		/// Delegate to invoke a function in the main program to update the status of a form which displays a message (like what is going on with long-running tasks)
		/// </summary>
		public MessageUpdateDelegate MessageUpdate;

		/// <summary>
		/// Delegate to invoke a function in the main program to close the message display form that is currently displayed.
		/// </summary>
		public MessageStopDelegate MessageStop;

		/// <summary>
		/// Delegate to invoke a function in the main program to query the status of the progress display form's cancel button.  If this function returns true, 
		/// the current process should be halted and any partial sync stopped that is going on at the moment.
		/// </summary>
		public GetProgressCancelledDelegate  GetProgressCancelled;

		/// <summary>
		/// Delegate to invoke a function in the main program to set the status of the progress display form's cancel button to cancelled or not cancelled.
		/// If this is set to true, the current iPod Agent synchronization process will halt and set things back to where they were before the process started.
		/// </summary>
		public SetProgressCancelledDelegate SetProgressCancelled;

		#endregion "delegate variable declarations - void(void)"

		#region "variable declarations"

		/// <summary>
		/// Variable for SmallImage property 
		/// </summary>
		protected Image _SmallImage;

		/// <summary>
		/// Variable for LargeImage property 
		/// </summary>
		protected Image _LargeImage;

		/// <summary>
		/// Variable for RequiresIpod property 
		/// </summary>
		protected bool _RequiresiPod=false;

		/// <summary>
		/// variable for iPodDrive property
		/// </summary>
		protected string _iPodDrive;

		/// <summary>
		/// variable for iPodName property
		/// </summary>
		protected string _iPodName;

		/// <summary>
		/// variable for LoadByDefault property
		/// </summary>
		protected bool _LoadByDefault=false;

		/// <summary>
		/// variable for CanSync property
		/// </summary>
		protected bool _CanSync=false;

		/// <summary>
		/// variable for ApplicationVersionRequired property
		/// </summary>
		protected string _ApplicationVersionRequired;

		/// <summary>
		/// variable for WorksWithShuffle property
		/// </summary>
		protected bool _WorksWithShuffle=false;

		/// <summary>
		/// variable for Information property
		/// </summary>
		protected string _Information;

		/// <summary>
		/// variable for iPodType property
		/// </summary>
		protected iPod.iPodTypes _iPodType;

		/// <summary>
		/// variable for iPodMounted property
		/// </summary>
		protected bool _iPodMounted;

		/// <summary>
		/// variable for Caption property
		/// </summary>
		protected string _Caption="PlugIn";

		/// <summary>
		/// variable for ShortCaption property
		/// </summary>
		protected string _ShortCaption="PlugIn";

		/// <summary>
		/// variable for ShortDescription property
		/// </summary>
		protected string _ShortDescription;

		/// <summary>
		/// variable for RequiresiPodWithNotes property
		/// </summary>
		protected bool _RequiresiPodWithNotes=false;

		/// <summary>
		/// variable for MainForm property
		/// </summary>
		private System.Windows.Forms.Form _MainForm;

		#endregion "variable declarations"

		#region "static public functions"

		#endregion "static public functions"

		#region "non-static public functions"

		#endregion "non-static public functions"

		#region "private functions"

        /// <summary>
        /// This sets the control's Name to "GenericPlugin". That Name is the key IncludeInFullSync
        /// uses, so a derived plugin that keeps this Name shares its sync setting with every other
        /// plugin that does the same.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Name = "GenericPlugin";
        }

		#endregion "private functions"

		#region "Properties"
        /// <summary>
        /// 16x16 image used when showing this plugin in various lists
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("16x16 image used when showing this plugin in various lists"),
            Browsable(true)
        ]
        public Image SmallImage { get { return _SmallImage; } set { _SmallImage = value; } }

        /// <summary>
        /// 32x32 image used when showing this plugin in various lists
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("32x32 image used when showing this plugin in various lists"),
            Browsable(true)
        ]
        public Image LargeImage { get { return _LargeImage; } set { _LargeImage = value; } }

        /// <summary>
        /// Set to true if this plugin requires an iPod to be connected for it to be able to work
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Set to true if this plugin requires an iPod to be connected for it to be able to work"),
            Browsable(true)
        ]
        public bool RequiresiPod { get { return _RequiresiPod; } set { _RequiresiPod = value; } }

        /// <summary>
        /// Drive letter where iPod is mounted
        /// </summary>
        [
            Browsable(false)
        ]
        public string iPodDrive { get { return _iPodDrive;} set { _iPodDrive = value; } }

        /// <summary>
        /// Name of current iPod
        /// </summary>
        [
            Browsable(false)
        ]
        public string iPodName { get { return _iPodName;} set { _iPodName = value; } }

        /// <summary>
        /// Loads plugin by default - if no plugins have been unchecked use to establish which plugins are checked by default
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Set to true if this plugin should automatically be loaded if the user hasn't selected any plugins yet."),
            Browsable(true)
        ]
        public bool LoadByDefault { get { return _LoadByDefault; } set { _LoadByDefault = value; } }

        /// <summary>
        /// Set to true if this plugin has a synchronize method that can be called
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Set this to true if this plugin has a synchronize method that can be called"),
            Browsable(true)
        ]
        public bool CanSync { get { return _CanSync; } set { _CanSync = value; } }

        /// <summary>
        /// Set to true if this plugin works with an iPod shuffle
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Set this to true if this plugin can work ok with an iPod shuffle"),
            Browsable(true)
        ]
        public bool WorksWithShuffle { get { return _WorksWithShuffle; } set { _WorksWithShuffle = value; } }

        /// <summary>
        /// Set to indicate the minimum version number supported by this plugin.  An error will be thrown if the main application
        /// has a version number less than the version number required by this plugin.
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("The minimum version number of the main application that is required to use this plugin."),
            Browsable(true)
        ]
        public string ApplicationVersionRequired { get { return _ApplicationVersionRequired; } set { _ApplicationVersionRequired = value; } }

        /// <summary>
        /// Set to true of this plugin should be used when a full syncronization is run to sync all music to the iPod
        /// </summary>
        [
            Browsable(false)
        ]
        public bool IncludeInFullSync 
        {
            // The setting is stored per plugin under the control's Name, so plugins that share a
            // Name also share one sync flag. A new Plugin object is built and its table loaded on
            // every read, so each read reflects the stored value rather than anything cached on
            // this control.
            get 
            {
                    // The table must be loaded before GetPluginSyncStatus is asked about this
                    // plugin's Name.
                    Plugin p = new Plugin();
                    p.GetPluginTable();
                    return(p.GetPluginSyncStatus(base.Name));
            }
            set 
            {
                    // The table must be loaded before UpdatePluginSyncStatus runs, because that
                    // call works against the table this object holds. Like the getter, the setting
                    // is keyed by the control's Name.
                    Plugin p = new Plugin();
                    p.GetPluginTable();
                    p.UpdatePluginSyncStatus(base.Name, value);
            }
        }
                    
        /// <summary>
        /// Provide a Description of what this plugin does - this is displayed on the main window after the plugin is selected 
        /// and gives the user an idea of what the plugin does.
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Information about this plugin that will display below the toolbar to give the user an idea of what the plugin does and how to use it."),
            Browsable(true)
        ]
        public string Information { get { return _Information; } set { _Information = value; } }

        /// <summary>
        /// Type of iPod that is currently connected -set by main program - don't try to update from plugin
        /// </summary>
        [
            Browsable(false)
        ]
        public iPod.iPodTypes iPodType { get { return _iPodType;} set {_iPodType = value; } }

        /// <summary>
        /// Indicates if an iPod is currently mounted
        /// </summary>
        [
            Browsable(false)
        ]
        public bool iPodMounted { get { return _iPodMounted; } set { _iPodMounted = value; } }

        /// <summary>
        /// The working data path for the current user
        /// </summary>
        [
            Browsable(false)
        ]
        public string DataPath { get { return Application.UserAppDataPath; } }

        /// <summary>
        /// Returns a DataTable that contains a list of plugins installed on the machine, and some information
        /// about them - intended for use by a properties form that displays plugins that are installed,
        /// with information about each one, and allows the user to sort order the plugins, manage defaults, etc.
        /// </summary>
        /// <param name="GetGenericPlugins"></param>
        /// <param name="GetInternetPlugins"></param>
        /// <param name="GetOutlookPlugins"></param>
        /// <param name="GetiPodSongPlugins"></param>
        /// <returns></returns>
        public System.Data.DataTable GetPluginTable(bool GetGenericPlugins, bool GetInternetPlugins, bool GetOutlookPlugins, bool GetiPodSongPlugins)
        {
            // This builds a fresh Plugin and returns the table it loads. The four flags passed in
            // play no part in what is returned.
            Plugin p = new Plugin();
            return(p.GetPluginTable());
        }

        /// <summary>
        /// Text to display on the menu buttons when listing this plugin in a list
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Text to display when listing this plugin on various lists"),
            Browsable(true)
        ]
        public string Caption { get { return _Caption; } set { _Caption = value; } }

        /// <summary>
        /// Text to display on the toolbar under the large image - Recommended is 6 characters max - to show the whole caption
        /// on a 1024x768 with the standard toolbar style
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Text to display on toolbar button under the large image - try to keep as short as possible to keep toolbar size minimized - 6-8 characters max"),
            Browsable(true)
        ]
        public string ShortCaption { get { return _ShortCaption; } set { _ShortCaption = value; } }

        /// <summary>
        /// Description of this plugin - displayed in various lists as a single line to let the user know
        /// what this plugin does
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("A one-line description of what this plugin does - displayed in various lists to let the user know what it does"),
            Browsable(true)
        ]
        public string ShortDescription { get { return _ShortDescription; } set { _ShortDescription = value; } }

        /// <summary>
        /// Set to true of this plugin requires an iPod that has notes ability (i.e. not 1G, 2G, 3G, or shuffle
        /// </summary>
        [
            CategoryAttribute("iPod Agent Plugin"),
            DescriptionAttribute("Flag indicating if this plugin requires an iPod that has notes ability (i.e. not 1G, 2G or shuffle)"),
            Browsable(true)
        ]
        public bool RequiresiPodWithNotes { get { return _RequiresiPodWithNotes; } set { _RequiresiPodWithNotes = value; } }

        /// <summary>
        /// Gets or sets the Form that is used by the main application - used by some dialogs if they need to be centered over the
        /// main form
        /// </summary>
        public System.Windows.Forms.Form MainForm { get { return _MainForm; } set { _MainForm = value; } }


		#endregion "Properties"

		#region "Methods" 

		/// <summary>
		/// Passes an iPod changed or disconnected message to the plugin so it can do something about it.
		/// </summary>
		public virtual void iPodChanged()
		{
		}

		/// <summary>
		/// Overridable subroutine for iPod Agent plugins.  This routine will be called
		/// when iPod Agent's synchronize() subroutine is called to synchronize all
		/// music and data to the iPod.
		/// </summary>
		public virtual void Synchronize()
		{

        }

		/// <summary>
		/// Removes all data from the iPod inserted by this plugin
		/// </summary>
		public virtual void RemoveDataFromiPod()
		{
		}

        /// <summary>
        /// Writes an error log to the common application data log file
        /// </summary>
        /// <param name="Module">Module name to include in log file line</param>
        /// <param name="LogText">Text to include in log file</param>
        /// <param name="Error">True to indicate the log contains an error</param>
        /// <param name="DisplayMessageBox">Indicates if a message box should be displayed for the error automatically</param>
        protected void WriteLog(string Module, string LogText, bool Error, bool DisplayMessageBox)
        {
            // This hands the call straight to LogFile, so the log format and whether a message box
            // appears are decided there, not here.
            LogFile.WriteLog(Module, LogText, Error, DisplayMessageBox);
        }

		#endregion "Methods"

		#region "Get / Set functions"

		#endregion "Get / Set functions"
	}
}
