/*
 * Wraps native Windows CE system calls and small file helpers. It launches processes, reads a
 * salted device ID, queries platform strings, and keeps byte records as files beside the
 * executable. Record names go through GetFullPath, so reads and writes that use one name share one
 * file in the assembly's directory. readRMS reports failure with null and writeRMS with false, so
 * neither passes its exceptions on.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Reflection;

namespace TrafficApplication {
	public class Utility
	{
		private const uint DeviceIdVersion = 1;
		private const int MinAppDataLength = 8;
		private const int DeviceIdLength = 20;

		/// <summary>
		/// Passed as the application data to GetDeviceUniqueID, so the returned ID depends on these
		/// bytes as well as on the device.
		/// </summary>
		private static readonly byte[] sSalt = System.Text.Encoding.ASCII.GetBytes("APP_DEVICE_ID_SALT");
		private static int sMaxRecordStoreSize = 0;

		/// <summary>
		/// The sequential layout must match the native PROCESS_INFORMATION order of two handles and
		/// then two IDs, because native code fills this record in place.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class ProcessInfo
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public int ProcessId;
			public int ThreadId; 
		}


		// PInvoke signature for the CreateProcess function
		[DllImport("CoreDll.DLL", SetLastError=true)]
		private extern static int CreateProcess(
			string lpszImageName,           // name of executable module
			string lpszCmdLine,             // command line string
			IntPtr lpsaProcess,             // SD
			IntPtr lpsaThread,              // SD
			int fInheritHandles,            // handle inheritance option
			int fdwCreate,                  // creation flags
			IntPtr lpvEnvironment,          // new environment block
			IntPtr lpszCurDir,              // current directory name
			byte[] baStartInfo,             // STARTUPINFO
			ProcessInfo pi);      // PROCESS_INFORMATION


		[DllImport("CoreDll.DLL")]
		private extern static int GetLastError();

		[DllImport("CoreDll.DLL")]
		private extern static int CloseHandle(IntPtr hObject);

		/// <summary>
		/// A native return of 0 is taken as success. The whole 20-byte buffer is then
		/// Base64-encoded, which always gives 28 characters; any other return gives null.
		/// </summary>
		public static string GetGUID()
		{
			byte[] buffer = new byte[20];
			
			uint bufferIn = (uint)sSalt.Length;
			uint bufferOut = (uint)buffer.Length; 
			// Passing the first element by reference hands native code a pointer to the start of
			// each array.
			uint err = GetDeviceUniqueID( ref sSalt[0], bufferIn,1, ref buffer[0], ref bufferOut);
			if( err==0 ) 
				return Convert.ToBase64String( buffer, 0, buffer.Length );

			return null;
		}
				
		/// <summary>
		/// A missing file is routed into the catch like any I/O error, so the caller gets null. An
		/// existing empty file gives a zero-length array, not null.
		/// </summary>
		public static byte[] readRMS(string recordStoreName)
		{
			byte[] bytes = null;
			
			try
			{
				string filename = Utility.GetFullPath(recordStoreName);
				
				if (!File.Exists(filename))
				{
					throw new Exception("No File");
				}
				using (FileStream f = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					BinaryReader reader = new BinaryReader(f);
					bytes = new byte[f.Length];
					bytes = reader.ReadBytes((int)f.Length);
					reader.Close();
					f.Close();
				}
			} 
			catch (Exception)
			{
				// A read that failed leaves no half-read record behind.
				bytes = null;
			}

			return bytes;
		}

		public static bool deleteRMS(string recordStoreName)
		{
			bool pass = false;
			return pass;
		}
		
		/// <summary>
		/// The old file is removed before writing, so a failed write leaves no record at all. An
		/// offset or length outside the array throws into the catch, which deletes the partial file
		/// and returns false.
		/// </summary>
		public static bool writeRMS(byte[] bytes, int offset, int length, string recordStoreName)
		{
			bool pass = false;
			string filename = Utility.GetFullPath(recordStoreName);
			try 
			{
				File.Delete(filename);
				using (FileStream f = File.Create(filename))
				{
					f.Write(bytes, offset, length);
					f.Flush();
					f.Close();
				}
				pass = true;
			} 
			catch (Exception)
			{
				File.Delete(filename);
			}
			return pass;
		}
		
		/// <summary>
		/// Writes the whole array from offset 0.
		/// </summary>
		public static bool writeRMS(byte[] bytes, string recordStoreName)
		{
			return writeRMS(bytes, 0, bytes.Length, recordStoreName);
		}

		public static void setRecordLimit(int limit)
		{
			sMaxRecordStoreSize = limit;
		}

		/// <summary>
		/// CodeBase is a URI, so LocalPath turns it into a file path; the name is then combined
		/// with the assembly's directory.
		/// </summary>
		public static string GetFullPath(string fileName)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			string path = Path.GetDirectoryName(new Uri(asm.GetName().CodeBase).LocalPath);
			return Path.Combine(path, fileName);
		}

		public static bool CreateProcess(string ExeName, string CmdLine, ProcessInfo pi)
		{
			// Native code fills the handle and ID fields, so a record is needed even when the
			// caller wants none; the handles in a record made here are closed again.
			bool ownRecord = (pi == null);
			if (pi == null) pi = new ProcessInfo();
			// A zeroed 128-byte block is passed as the startup information.
			byte[] myArray = new byte[128];
			int x = CreateProcess(ExeName, CmdLine, IntPtr.Zero, IntPtr.Zero,
				0, 0, IntPtr.Zero, IntPtr.Zero, myArray, pi);
			// Handles in a record that the caller supplied stay open, and closing them is left to
			// the caller.
			if (x != 0 && ownRecord)
			{
				CloseHandle(pi.hProcess);
				CloseHandle(pi.hThread);
			}

			// A nonzero native result means the process started.
			bool returnBool = true;
			if(x == 0)
				returnBool = false;
			return returnBool;
		}

		/// <summary>
		/// Action codes for SystemParametersInfo; the properties below use the platform type and
		/// OEM info entries.
		/// </summary>
		public enum SystemParametersInfoAction
		{
			GetMouse = 3,
			SetMouse = 4,
			SetDeskWallpaper = 20,
			SetDeskPattern = 21,
			SetWorkArea = 47,
			GetWorkArea = 48,
			GetShowSounds = 56,
			SetShowSounds = 57,
			GetWheelScrollLines = 104,
			SetWheelScrollLines = 105,
			GetFontSmoothingContrast = 8204,
			SetFontSmoothingContrast = 8205,
			GetScreenSaveTimeout = 14,
			SetScreenSaveTimeout = 15,
			SetBatteryIdleTimeout = 251,
			GetBatteryIdleTimeout = 252,
			SetExternalIdleTimeout = 253,
			GetExternalIdleTimeout = 254,
			SetWakeupIdleTimeout = 255,
			GetWakeupIdleTimeout = 256,
			GetPlatformType = 257,
			GetOemInfo = 258
		}

		public enum SystemParametersInfoFlags
		{
			None = 0,
			UpdateIniFile = 1,
			SendChange = 2 
		}

		[DllImport("coredll.dll", SetLastError=true)]
		internal extern static bool SystemParametersInfo(SystemParametersInfoAction action, int cbSize, byte[] lpInfo, SystemParametersInfoFlags flags);


		/// <summary>
		/// Get the name of the platform
		/// </summary>
		public static string PlatformName 
		{
			// The 48-byte buffer holds up to 24 UTF-16 characters; the decoded text is cut at its
			// first NUL.
			get
			{
				byte[] pi = new byte[48];

				if (!SystemParametersInfo(Utility.SystemParametersInfoAction.GetPlatformType, pi.Length, pi, Utility.SystemParametersInfoFlags.None))
					throw new ApplicationException("Retrieving platform name failed");

				string ret = System.Text.Encoding.Unicode.GetString(pi, 0, pi.Length);
				return ret.Substring(0, ret.IndexOf("\0"));
			}
		}

		/// <summary>
		/// Get the extended platform description info
		/// </summary>
		public static string OemInfo
		{
			// Works like PlatformName, but with a 128-byte buffer that holds up to 64 UTF-16
			// characters.
			get
			{
				byte[] pi = new byte[128];

				if (!SystemParametersInfo(Utility.SystemParametersInfoAction.GetOemInfo, pi.Length, pi, Utility.SystemParametersInfoFlags.None))
					throw new ApplicationException("Retrieving OEM info failed");

				string ret = System.Text.Encoding.Unicode.GetString(pi, 0, pi.Length);
				return ret.Substring(0, ret.IndexOf("\0"));
			}
		}
	
		[DllImport("coredll.dll")]
		private extern static uint GetDeviceUniqueID(ref byte appdata,
			uint cbApplictionData,
			uint dwDeviceIDVersion,
			ref byte deviceIDOuput,
			ref uint pcbDeviceIDOutput);
	}
}
