using System;
using System.IO;

using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// the key the server issued to this device, with the city, registration and market it
	/// belongs to
	/// </summary>
	public class SecuritySettings
	{
		#region member variables
		private string cityCode_ = "";
		private string privateKey_ = "";
		private string registration_ = "";
		private int market_ = USMapSupport.Map.EMPTY_MAP_ID;

		private const string SECURITY_KEY = "Security";

		/// <summary>
		/// the segment that carries the key, both from the server and back to it
		/// </summary>
		private const int KEY_SEGMENT_IDENTITY = 9;
		#endregion

		public string CityCode
		{
			get
			{
				return cityCode_;
			}
		}

		public string PrivateKey
		{
			get
			{
				return privateKey_;
			}
		}

		public string Registration
		{
			get
			{
				return registration_;
			}
			set
			{
				registration_ = value;
			}
		}

		/// <summary>
		/// the id of the map shown, which the server needs to answer a refresh
		/// </summary>
		public int Market
		{
			get
			{
				return market_;
			}
			set
			{
				market_ = value;
			}
		}

		public void setPrivateKey( string cityCode, string key, string registration, int market )
		{
			cityCode_ = cityCode;
			privateKey_ = key;
			registration_ = registration;
			market_ = market;
		}

		/// <summary>
		/// Writes the key segment: city code, key, registration (UTF each) and market (int32).
		/// A first run has no key yet and still sends the segment, so that it can ask the server
		/// for one; false only when the segment cannot be written.
		/// </summary>
		public bool getPrivateKey( MessageBuilder messageBuilder )
		{
			bool success = false;
			try
			{
				messageBuilder.WriteSegment( KEY_SEGMENT_IDENTITY, write() );
				success = true;
			}
			catch(Exception)
			{
			}
			return success;
		}

		#region persistence

		/// <summary>
		/// loads the settings from the platform's persistent store; with nothing stored yet the
		/// defaults stay
		/// </summary>
		public bool load()
		{
			bool success = false;
			try
			{
				read( Utility.readRMS( SECURITY_KEY ) );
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
		public bool save()
		{
			bool success = false;
			try
			{
				success = Utility.writeRMS( write(), SECURITY_KEY );
			}
			catch(Exception)
			{
			}
			return success;
		}
		#endregion

		private byte[] write()
		{
			using ( MemoryStream theStream = new MemoryStream() )
			{
				BigEndianBinaryWriter dataStream = null;

				try
				{
					dataStream = new BigEndianBinaryWriter( theStream );
					dataStream.Write( cityCode_ );
					dataStream.Write( privateKey_ );
					dataStream.Write( registration_ );
					dataStream.Write( market_ );
				}
				finally
				{
					if ( dataStream != null )
						dataStream.Close();
				}

				return theStream.ToArray();
			}
		}

		private void read( byte[] data )
		{
			using( MemoryStream theStream = new MemoryStream( data ) )
			{
				BigEndianBinaryReader dataStream = null;

				try
				{
					dataStream = new BigEndianBinaryReader( theStream );
					string cityCode = dataStream.ReadUTF();
					string key = dataStream.ReadUTF();
					string registration = dataStream.ReadUTF();
					int market = dataStream.ReadInt32();
					setPrivateKey( cityCode, key, registration, market );
				}
				finally
				{
					if ( dataStream != null )
						dataStream.Close();
				}
			}
		}
	}
}
