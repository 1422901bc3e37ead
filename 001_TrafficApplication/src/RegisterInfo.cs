/*
 * Keeps the registration email, password, attempt count and state, persists them to the store
 * named Registration, and packs them into a login segment. LoadFromRMS and SaveToRMS must read and
 * write the four fields in the same order and with the same types. UpdateState changes the fields
 * in memory only, so SaveToRMS has to follow for the change to persist.
 */
using System;
using System.IO;
using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for RegisterInfo.
	/// </summary>
	internal class RegisterInfo
	{
		private const string rms_MI_file = "Registration";
		private string email_ = "";
		private string password_ = "";
		/// <summary>
		/// Both fields stay -1 until a load or UpdateState replaces them.
		/// </summary>
		private int attempts_ = -1;
		private int state_ = -1;

		public string Email{
			get{
				return email_;
			}
		}

		public string Password{
			get{
				return password_;
			}
		}

		public int Attempts{
			get{
				return attempts_;
			}
			set{
				attempts_ = value;
			}
		}

		public int State{
			get{
				return state_;
			}
		}

		public string MarkCode{
			get{
				return MARKCODE;
			}
		}

		private const int MI_LOGIN        = 101;
		private const int MI_KEY          = 3;
		private const int MI_KEY_ATTEMPTS = 4;
		private const string MARKCODE ="MARKCODE";
		private const string WM ="WM-";

		public void LoadFromRMS(){

			byte[] data = Utility.readRMS( rms_MI_file );
			// When no data is stored, every field keeps its current value.
			if( data != null ){

				MemoryStream dataStream = new MemoryStream( data );
				BinaryReader reader = new BinaryReader( dataStream );

				try{

					string password;
					string email;
					int    attempts;
					int    state;

					try{

						password   = reader.ReadString();
						email      = reader.ReadString();
						attempts   = reader.ReadInt32();
						state      = reader.ReadInt32();

					} catch( IOException e ){

						reader.Close();
						throw e;

					}

					reader.Close();

					// Fields are assigned only after all four values are read, so truncated data,
					// which raises an IOException, leaves the previous values untouched.
					password_   = password;
					email_      = email;
					attempts_   = attempts;
					state_      = state;

				} catch( IOException ){
				}
			}
		}		

		public bool LoadFromMI( MessageBuilder mbLogin ){
			bool result = false;
			try{

				MemoryStream ms = new MemoryStream();
				BigEndianBinaryWriter writer = new BigEndianBinaryWriter( ms );
				try{

					System.Text.Encoding encoding = System.Text.Encoding.UTF8;

					// The login segment, id 101, carries the password, the email with MARKCODE
					// appended, key 3 with WM- plus a fresh GUID, and key 4 with the attempt
					// count, all written big-endian.
					writer.Write( password_ );
					writer.Write( email_ + MARKCODE );
					writer.Write( MI_KEY );
					string validate = Utility.GetGUID();
					writer.Write( WM + validate );
					writer.Write( MI_KEY_ATTEMPTS );
					writer.Write( attempts_ );
					writer.Flush();

					mbLogin.WriteSegment(MI_LOGIN,ms.ToArray());
					result = true;

				}catch( Exception e ){}
				writer.Close();

			} catch( Exception e ){}
			// Returns false when any step throws, because every exception is swallowed.
			return result;
		}

		public bool SaveToRMS(){
			bool result = false;
			try{

				MemoryStream dataStream = new MemoryStream();
				BinaryWriter writer = new BinaryWriter( dataStream );

				try{

					writer.Write( password_ );
					writer.Write( email_ );
					writer.Write( attempts_ );
					writer.Write( state_ );
					writer.Flush();
				
				} catch( IOException e ){

					writer.Close();
					throw e;
				}

				Utility.writeRMS( dataStream.ToArray(),rms_MI_file );
				writer.Close();

				result = true;
			
			} catch( IOException e ){
			}
			return result;
		}

		public void UpdateState( string email, string password, int state, int attempts ){
			email_ = email;
			password_ = password;
			state_	  = state;
			attempts_ = attempts;
		}

	}
}
