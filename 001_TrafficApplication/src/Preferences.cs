using System;
using System.IO;
using System.Collections;

using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// the application's preferences
	/// </summary>
	public class Preferences
	{
        #region member variables
        private bool useProxy_ = false;
        private bool startupRefresh_ = true;
        private bool regularRefresh_ = true;
        private int regularRefreshInterval_ = 15;
        private string proxyServer_ = "traffic.example";
        private string proxyHttpPort_ = "80";
        private string proxyHttpsPort_ = "443";
        private bool showDisclaimer_ = true;

		private const string PREFERENCES_KEY = "Settings";
		#endregion

		/// <summary>
		/// the only constructor
		/// </summary>
		public Preferences()
		{
		}

		/// <summary>
		/// whether the application should auto-download the incidents when starting up
		/// </summary>
        public bool StartupRefresh
        {
            get
            {
                return startupRefresh_;
            }
            set
            {
                startupRefresh_ = value;
            }
        }

		/// <summary>
		/// whether the application should re-download the incidents perodically
		/// </summary>
        public bool RegularRefresh
        {
            get
            {
                return regularRefresh_;
            }
            set
            {
                regularRefresh_ = value;
            }
        }

		/// <summary>
		/// the interval between downloads if RegularRefresh is true, [5 to 60] minutes
		/// </summary>
        public int RegularRefreshInterval
        {
            get
            {
                return regularRefreshInterval_;
            }
            set
            {
                regularRefreshInterval_ = value;
            }
        }

		/// <summary>
		/// whether the application should use a proxy server to access the map server for incidents
		/// </summary>
        public bool UseProxy
        {
            get
            {
                return useProxy_;
            }
            set
            {
                useProxy_ = value;
            }
        }

		/// <summary>
		/// the name of the proxy server
		/// </summary>
        public string ProxyServer
        {
            get
            {
                return proxyServer_;
            }
            set
            {
                proxyServer_ = value;
            }
        }

		/// <summary>
		/// the non secure port for the proxy server
		/// </summary>
        public string ProxyHTTPPort
        {
            get
            {
                return proxyHttpPort_;
            }
            set
            {
                proxyHttpPort_ = value;
            }
        }

        /// <summary>
        /// whether the application should display the disclamier
        /// </summary>
        public bool ShowDisclaimer
        {
            get
            {
                return showDisclaimer_;
            }
            set
            {
                showDisclaimer_ = value;
            }
        }

		#region persistence

		/// <summary>
		/// loads the settings from the platform's persistent store
		/// </summary>
		/// <returns>
		/// true if the operation succeeded
		/// </returns>
		public bool Load()
		{
			// Any failure, including no stored settings yet, leaves the defaults set in the field
			// initialisers, apart from fields already read before the failure.
			bool success = false;
			try
			{
				read( Utility.readRMS( PREFERENCES_KEY ) );
				success = true;
			}
			catch(Exception)
			{
			}
			return success;
		}

		/// <summary>
		/// saves the settings to the platform's persistent store
		/// </summary>
		/// <returns>
		/// true if the operation succeeded
		/// </returns>
		public bool Save()
		{
			bool success = false;
			try
			{
				success = Utility.writeRMS( write(), PREFERENCES_KEY );
			}
			catch(Exception)
			{
			}
			return success;
		}
		#endregion	

		/// <summary>
		/// writes the Preferences to a machine readable byte array
		/// </summary>
		/// <returns>
		/// a machine readable byte array of the Settings
		/// </returns>
		private byte[] write()
		{
			using ( MemoryStream theStream = new MemoryStream() )
			{
				BigEndianBinaryWriter dataStream = null;

				try
				{
					dataStream = new BigEndianBinaryWriter( theStream );

					// The field order here must match read exactly; adding or reordering fields
					// makes previously saved settings fail to load and fall back to defaults.
					dataStream.Write( startupRefresh_ );
					dataStream.Write( regularRefresh_ );
					// Stored in minutes; the supported range is 5 to 60 in steps of 5, as listed
					// by SupportedRefreshIntervals.
					dataStream.Write( regularRefreshInterval_ );
					dataStream.Write( useProxy_ );
					dataStream.Write( proxyServer_ );
					dataStream.Write( proxyHttpPort_ );
					dataStream.Write( proxyHttpsPort_ );
					dataStream.Write( showDisclaimer_ );
				}
				finally
				{
					if ( dataStream != null )
						dataStream.Close();
				}

				return theStream.ToArray();
			}
		}

		/// <summary>
		/// reads the Preferences from a machine readable byte array
		/// </summary>
		/// <param name="data">the machine readable byte array</param>
		private void read( byte[] data )
		{
			using( MemoryStream theStream = new MemoryStream( data ) )
			{
				BigEndianBinaryReader dataStream = null;

				try
				{
					dataStream = new BigEndianBinaryReader( theStream );
					startupRefresh_ = dataStream.ReadBoolean();
					regularRefresh_ = dataStream.ReadBoolean();
					regularRefreshInterval_ = dataStream.ReadInt32();
					useProxy_ = dataStream.ReadBoolean();
					proxyServer_ = dataStream.ReadUTF();
					proxyHttpPort_ = dataStream.ReadUTF();
					proxyHttpsPort_ = dataStream.ReadUTF();
					showDisclaimer_ = dataStream.ReadBoolean();
				}
				finally
				{
					if ( dataStream != null )
						dataStream.Close();
				}
			}
		}

		/// <summary>
		/// the supported auto download / refresh intervals
		/// </summary>
		/// <returns></returns>
		public static ArrayList SupportedRefreshIntervals()
		{

			ArrayList intervals = new ArrayList();
			
			// Value holds the minutes as text, which callers must parse before storing into
			// RegularRefreshInterval.
			intervals.Add( new Interval( "5 minutes", "5" ) );
			intervals.Add( new Interval( "10 minutes", "10" ) );
			intervals.Add( new Interval( "15 minutes", "15" ) );
			intervals.Add( new Interval( "20 minutes", "20" ) );
			intervals.Add( new Interval( "25 minutes", "25" ) );
			intervals.Add( new Interval( "30 minutes", "30" ) );
			intervals.Add( new Interval( "35 minutes", "35" ) );
			intervals.Add( new Interval( "40 minutes", "40" ) );
			intervals.Add( new Interval( "45 minutes", "45" ) );
			intervals.Add( new Interval( "50 minutes", "50" ) );
			intervals.Add( new Interval( "55 minutes", "55" ) );
			intervals.Add( new Interval( "60 minutes", "60" ) );

			return intervals;
		}

		/// <summary>
		/// simple class to represent the possible refresh intervals
		/// </summary>
		public class Interval
		{
			private string description;
			private string value;

			/// <summary>
			/// constructor
			/// </summary>
			/// <param name="description">string to use for UI purposes</param>
			/// <param name="value">value to be used underneath for time checking</param>
			public Interval( string description, string value )
			{
				this.description = description;
				this.value = value;
			}

			/// <summary>
			/// the description to use in the UI
			/// </summary>
			public string Description
			{
				get
				{
					return this.description;
				}
			}

			/// <summary>
			/// the value to use for calculations
			/// </summary>
			public string Value
			{
				get
				{
					return this.value;
				}
			}

		}
	}
}
