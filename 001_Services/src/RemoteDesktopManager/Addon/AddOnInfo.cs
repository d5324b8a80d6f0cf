using System;
using System.IO;
using System.Xml.Serialization;
using App;
using System.ComponentModel;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Data-bound add-on description that is persisted with XmlSerializer. Every persisted setter
	/// raises PropertyChanged, even when the value is unchanged.
	/// </summary>
	public class AddOnInfo: System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Status of addon compared to addons stored on RDM databases,
		/// depending on system version, RDM version, is datasource
		/// configured and user cloud account.
		/// </summary>
		public enum AddOnStatus
		{
			/// <summary>
			/// Undefined status
			/// </summary>
			Unknown,

			/// <summary>
			/// Addon is available for installation
			/// </summary>
			Available,

			/// <summary>
			/// Addon is installed and available
			/// </summary>
			Installed,

			/// <summary>
			/// Addon is installed but an update is available
			/// </summary>
			Outdated,

			/// <summary>
			/// Addon is uninstalled but exists in RDM database
			/// </summary>
			Uninstalled
		}

		/// <summary>
		/// Status of addon based on version comparison with local cached list (database) since the
		/// last sync.
		/// </summary>
		public enum AddOnVersionStatus
		{
			/// <summary>
			/// No status or not known as new or updated
			/// </summary>
			Default,

			/// <summary>
			/// Addon is new in the RDM system
			/// </summary>
			New,

			/// <summary>
			/// Addon is already available and an update is available
			/// </summary>
			Updated
		}

		/// <summary>
		/// Legacy enum of add-on type used to generate add-on manifest
		/// for current RDM version.  
		/// </summary>
		public enum AddOnType
		{
			/// <summary>
			/// Not specified
			/// </summary>
			Unknown,

			/// <summary>
			/// Executable and integrated session handling add-on
			/// </summary>
			SessionAddOn,

			/// <summary>
			/// Community VPN add-on
			/// </summary>
			VpnAddOn,

			/// <summary>
			/// Import session addon
			/// </summary>
			ImportAddOn,

			/// <summary>
			/// Obsolete, for first add-ons
			/// </summary>
			SessionToolAddOn,

			/// <summary>
			/// Obsolete, for first add-ons
			/// </summary>
			ApplicationToolAddOn,

			/// <summary>
			/// Create a partner datasource add-on
			/// </summary>
			DatasourceAddOn,

			/// <summary>
			/// Create a partner data entry source add-on
			/// </summary>
			DataEntryAddOn,

			/// <summary>
			/// Create a custom add-on
			/// </summary>
			CustomAddOn,

			/// <summary>
			/// Language pack add-on
			/// </summary>
			LanguageAddOn
		}

		private Guid			addOnID;
		private String			author;
		private String			applicationTag;
		private String			authorEmail;
        private bool autoInstall;
        private string			binairiesUrl;
		private String			changeHistory;
		private String			description;
		private String			languageID;
		private String			fileName;
		private ImageResource imageLarge;
        private byte[] imageLargeBytes;
		private String			imageLargeUrl;
		private ImageResource imageSmall;
        private byte[] imageSmallBytes;
        private String          imageSmallUrl;
		private bool			isEnterpriseOnly;
		private String			lastVersion;
		private DateTime		lastVersionDate;
		private String			lastVersionDescription;
		private String			name;
		private Guid			ownerID;
		private String			sourcesUrl;		
		private String			supportUrl;
		private AddOnType		type;
		private AddOnVersionStatus	versionStatus;
		private String			webSiteUrl;
		

		/// <summary>
		/// Initializes a new instance of the class <see cref="RemoteDesktopManager.AddOn.AddOnInfo" />.
		/// </summary>
		public AddOnInfo()
		{
			// Each start value here must equal the property's DefaultValue attribute.
			// XmlSerializer omits a member whose value equals its DefaultValue, and a missing
			// member keeps its constructor value on load. If the two differ, a saved value can
			// come back changed.
			this.binairiesUrl = String.Empty;
			this.author = String.Empty;
            autoInstall = true;
			this.isEnterpriseOnly = false;
			this.applicationTag = String.Empty;
			this.authorEmail = String.Empty;
			this.supportUrl = String.Empty;
			this.description = String.Empty;
		    this.fileName = String.Empty;
			this.lastVersion = String.Empty;
			this.lastVersionDescription = String.Empty;
		    this.changeHistory = String.Empty;
			this.languageID = "EN";
			// InstalledVersion is not serialized, so a loaded instance always starts with this
			// empty string.
			this.InstalledVersion = String.Empty;
			this.name = String.Empty;
			this.sourcesUrl = String.Empty;
			this.webSiteUrl = String.Empty;								
			this.imageLargeUrl = String.Empty;
            this.imageSmallUrl = String.Empty;
        }

		public Guid AddOnID 
		{
			get { return this.addOnID; }
			set { this.addOnID = value; NotifyPropertyChanged("AddOnID"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String ApplicationTag 
		{
			get { return this.applicationTag; }
			set { this.applicationTag = value; NotifyPropertyChanged("ApplicationTag"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String Author 
		{
			get { return this.author; }
			set { this.author = value; NotifyPropertyChanged("Author"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String AuthorEmail
		{
			get { return this.authorEmail; }
			set { this.authorEmail = value; NotifyPropertyChanged("AuthorEmail"); }
		}

        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool AutoInstall
        {
            get { return this.autoInstall; }
            set { this.autoInstall = value; NotifyPropertyChanged("AutoInstall"); }
        }

		[System.ComponentModel.DefaultValueAttribute("")]
		public String BinairiesUrl 
		{
			get { return this.binairiesUrl; }
			set { this.binairiesUrl = value; NotifyPropertyChanged("BinairiesUrl"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String Description 
		{
			get { return this.description; }
			set { this.description = value; NotifyPropertyChanged("Description"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String ChangeHistory 
		{
			get { return this.changeHistory; }
			set { this.changeHistory = value; NotifyPropertyChanged("ChangeHistory"); }
		}
		
		[System.ComponentModel.DefaultValueAttribute("")]
		public String FileName 
		{
			get { return this.fileName; }
			set { this.fileName = value; NotifyPropertyChanged("FileName"); }
		}

        /// <summary>
        /// Not serialized; the image is rebuilt from ImageLargeBytes, which XmlSerializer writes as
        /// base64.
        /// </summary>
        [XmlIgnore]
        public ImageResource ImageLarge
        {
            get
            {
                // Built once on first read and kept. Null bytes give null and nothing is cached,
                // so the next read tries again.
                if (imageLarge == null)
                {
                    imageLarge = GetImage(this.ImageLargeBytes);
                }
                return imageLarge;
            }
        }

	    public byte[] ImageLargeBytes
	    {
	        get { return imageLargeBytes; }
	        // Also raises ImageLarge so that bindings on the image re-read it.
	        set { imageLargeBytes = value; NotifyPropertyChanged("ImageLargeBytes"); NotifyPropertyChanged("ImageLarge"); }
	    }

	    [System.ComponentModel.DefaultValueAttribute("")]
        public String ImageLargeUrl 
        {
            get { return this.imageLargeUrl; }
            set { this.imageLargeUrl = value; NotifyPropertyChanged("ImageLargeUrl"); }
        }

        /// <summary>
        /// Not serialized; the image is rebuilt from ImageSmallBytes on first read.
        /// </summary>
        [XmlIgnore]
        public ImageResource ImageSmall
	    {
	        get
	        {
	            if (imageSmall == null)
	            {
	                imageSmall = GetImage(this.ImageSmallBytes);
	            }

	            return imageSmall;
	        }
	    }

	    public byte[] ImageSmallBytes
	    {
	        get { return imageSmallBytes; }
	        // Also raises ImageSmall so that bindings on the image re-read it.
	        set { imageSmallBytes = value; NotifyPropertyChanged("ImageSmallBytes"); NotifyPropertyChanged("ImageSmall"); }
	    }

	    [System.ComponentModel.DefaultValueAttribute("")]
        public String ImageSmallUrl 
        {
            get { return this.imageSmallUrl; }
            set { this.imageSmallUrl = value; NotifyPropertyChanged("ImageSmallUrl"); }
        }

        /// <summary>
        /// Local state only: not serialized and raises no change notification.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
		public string InstalledVersion 
		{
			get; set; 
		}

		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool IsEnterpriseOnly 
		{
			get { return this.isEnterpriseOnly; }
			set { this.isEnterpriseOnly = value; NotifyPropertyChanged("IsEnterpriseOnly"); }
		}

		[System.ComponentModel.DefaultValueAttribute("EN")]
		public String LanguageID 
		{
			get { return this.languageID; }
			set { this.languageID = value; NotifyPropertyChanged("LanguageID"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String LastVersion 
		{
			get { return this.lastVersion; }
			set { this.lastVersion = value;	NotifyPropertyChanged("LastVersion"); }
		}

		public DateTime LastVersionDate 
		{
			get { return this.lastVersionDate; }
			set { this.lastVersionDate = value; NotifyPropertyChanged("LastVersionDate"); }
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public String LastVersionDateStr 
		{
			// Formatted with the current culture. An unset date formats DateTime.MinValue.
			get { return this.lastVersionDate.ToShortDateString(); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String LastVersionDescription 
		{
			get { return this.lastVersionDescription; }
			set { this.lastVersionDescription = value; NotifyPropertyChanged("LastVersionDescription"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String Name 
		{
			get { return this.name; }
			set { this.name = value; NotifyPropertyChanged("Name"); }
		}

		/// <summary>
		/// Not written to the manifest, so it must be set again after each load.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public Guid OwnerID 
		{
			get { return this.ownerID; }
			set { this.ownerID = value;	NotifyPropertyChanged("OwnerID"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String SourcesUrl 
		{
			get { return this.sourcesUrl; }
			set { this.sourcesUrl = value; NotifyPropertyChanged("SourcesUrl"); }
		}

		/// <summary>
		/// Status is computed at run time. It is neither serialized nor announced through
		/// PropertyChanged.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public AddOnStatus Status 
		{
			get; set;
		}

        /// <summary>
        /// Always empty in this class.
        /// </summary>
        public string StatusDescription {
		    get { return String.Empty; } }

		[System.ComponentModel.DefaultValueAttribute("")]
		public String SupportUrl 
		{
			get { return this.supportUrl; }
			set { this.supportUrl = value; NotifyPropertyChanged("SupportUrl"); }
		}

		public string TrackPageView
		{
			get { return this.Name.Trim().Replace(" ", "_") + "/1.0.0.0"; }
		}

	    public AddOnType Type 
		{
			get { return this.type; }
			set { this.type = value; NotifyPropertyChanged("Type"); }
		}

		public string TypeDescription
		{
			get { return String.Empty; }
		}

		public AddOnVersionStatus VersionStatus 
		{
			get { return this.versionStatus; }
            set { this.versionStatus = value; NotifyPropertyChanged("VersionStatus"); }
		}

		[System.ComponentModel.DefaultValueAttribute("")]
		public String WebSiteUrl 
		{
			get { return this.webSiteUrl; }
			set { this.webSiteUrl = value; NotifyPropertyChanged("WebSiteUrl"); }
		}

		#region Notify to GUI on property change
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
		#endregion

        private static ImageResource GetImage(byte[] bytes)
        {
            // Null bytes give a null image instead of an exception.
            return bytes != null ? ImageLoader.FromStream(new MemoryStream(bytes)) : null;
        }
	}
}
