using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ObleVia
{
	/// <summary>
	/// This class has some static methods for reading and writing values to/from
	/// the registry.
	/// </summary>
	public class Registry
	{
		// No instances needed.
		private Registry()
		{
		}

		/// <summary>
		/// Returns the string associated with the specified value.
		/// </summary>
		/// <param name="rootKey">Root key for the value to retrieve.</param>
		/// <param name="keyName">Subkey under the root key.</param>
		/// <param name="valueName">Value name within the subkey.</param>
		/// <returns></returns>
		public static string GetString( RootKey rootKey, string keyName, 
			string valueName )
		{
			// Any failure, or a missing value, yields an empty string, not null.
			string value = "";

			try
			{
				byte[] buff = GetValue( rootKey, keyName, valueName );

				if ( buff != null )
				{
					// Bytes are decoded as UTF-16, matching how WriteString stores them; a stored
					// terminating null stays in the result.
					value = System.Text.Encoding.Unicode.GetString( buff, 0,
						buff.Length );
				}
			}
			catch
			{
				// Do nothing, return empty string.
			}

			return value;
		}

		/// <summary>
		/// Stores a string into the registry.
		/// </summary>
		/// <param name="rootKey">Root key for the value to store.</param>
		/// <param name="keyName">Subkey under the root key.</param>
		/// <param name="valueName">Value name within the subkey.</param>
		/// <param name="aValue">The string value to store.</param>
		public static void WriteString( RootKey rootKey, string keyName, string valueName,
			string aValue )
		{
			try
			{
				// Exceptions are swallowed, so callers cannot tell whether the value was written.
				RegSetValueData rgData =
					RegSetValueData.CreateRegSetValueData( aValue );
				SetValue( rootKey, keyName, valueName, rgData );
			}
			catch
			{
				// Do nothing if the write fails.
			}
		}

		/// <summary>
		/// Stores an integer into the registry.
		/// </summary>
		/// <param name="rootKey">Root key for the value to store.</param>
		/// <param name="keyName">Subkey under the root key.</param>
		/// <param name="valueName">Value name within the subkey.</param>
		/// <param name="aValue">The DWORD value to store.</param>
		public static void WriteInt( RootKey rootKey, string keyName, string valueName,
			int aValue )
		{
			try
			{
				RegSetValueData rgData =
					RegSetValueData.CreateRegSetValueData( aValue );
				SetValue( rootKey, keyName, valueName, rgData );
			}
			catch
			{
				// Do nothing if the write fails.
			}
		}

		/// <summary>
		/// Returns the integer associated with the specified value.
		/// </summary>
		/// <param name="rootKey">Root key for the value to retrieve.</param>
		/// <param name="keyName">Subkey under the root key.</param>
		/// <param name="valueName">Value name within the subkey.</param>
		/// <returns></returns>
		public static int GetInt( RootKey rootKey, string keyName, string valueName )
		{
			// A missing or unreadable value yields 0, which cannot be told apart from a stored 0.
			int value = 0;

			try
			{
				byte[] buff = GetValue( rootKey, keyName, valueName );

				if ( buff != null )
				{
					// Reads the first four bytes; a buffer shorter than four throws and is caught,
					// returning 0.
					value = System.BitConverter.ToInt32( buff, 0 );
				}
			}
			catch
			{
				// Do nothing, return 0.
			}

			return value;
		}

		// Store a value into the registry.
		private static void SetValue( RootKey rootKey, string keyName, string valueName,
			RegSetValueData data )
		{
			// hKey stays 0 unless the key is opened, so the finally block closes only a real
			// handle.
			UInt32 hKey = 0;
			int dwDisposition = 0;

			try
			{
				// RegCreateKeyEx opens the key, creating it if missing, so writes work on a first
				// run.
				int ret = WinApi.RegCreateKeyEx( ( uint ) rootKey, keyName, 0,
					null, 0, 0, IntPtr.Zero, ref hKey,
					ref dwDisposition );

				if ( ret == 0 )
				{
					// The result of RegSetValueEx is not checked.
					WinApi.RegSetValueEx( hKey, valueName, 0, ( int ) data.type,
						data.data, data.cbData );
				}
			}
			finally
			{
				if ( hKey != 0 )
					WinApi.RegCloseKey( hKey );
			}
		}

		// Retrieve a value from the registry.
		private static byte[] GetValue( RootKey rootKey, string keyName, string valueName )
		{
			byte[] value = null;
			UInt32 hKey = 0;

			try
			{
				// The key is opened, never created, so a missing key returns null.
				int ret = WinApi.RegOpenKeyEx( ( uint ) rootKey, keyName, 0, 0, ref hKey );

				if ( ret == 0 )
				{
					int kt;

					// Get the size of the data in the registry.
					int len = 0;
					// The first query passes a null buffer to learn the data size in len.
					WinApi.RegQueryValueEx( hKey, valueName, 0, out kt, null, 
						ref len );

					// A zero length means the value is absent or empty, and null is returned.
					if ( len != 0 )
					{
						value = new byte[ len ];
						WinApi.RegQueryValueEx( hKey, valueName, 0, out kt, value, 
							ref len );
					}
				}
			}
			finally
			{
				if ( hKey != 0 )
					WinApi.RegCloseKey( hKey );
			}

			return value;
		}

		/// <summary>
		/// Designates which root we will query/set against.  RootKeys are aliases
		/// for well-known hive of the system registry. All RootKeys in this enum 
		/// are valid for Windows CE.
		/// </summary>
		public enum RootKey : uint
		{
			/// <summary>
			/// These are the fixed predefined handle values for the registry hives.
			/// </summary>
			ClassesRoot = 0x80000000,
			CurrentUser = 0x80000001,
			LocalMachine = 0x80000002,
			Users = 0x80000003
		}

		private class RegSetValueData
		{
			// Two straightforward ways of storing a value, either as a
			// byte[] or as an int

			public enum RegDataType { RegSz = 1, RegDword = 4 };

			public RegDataType type;
			public byte[] data;
			public int cbData;

			private RegSetValueData()
			{
			}

			/// <summary>
			/// Integers are stored as REG_DWORD: four bytes in machine byte order.
			/// </summary>
			public static RegSetValueData CreateRegSetValueData( int aValue )
			{
				RegSetValueData data = new RegSetValueData();
				data.type = RegDataType.RegDword;
				data.data = System.BitConverter.GetBytes( aValue );
				data.cbData = data.data.Length;

				return data;
			}

			public static RegSetValueData CreateRegSetValueData( string aValue )
			{
				RegSetValueData data = new RegSetValueData();
				data.type = RegDataType.RegSz;
				// Strings are stored UTF-16 without an appended terminator, so cbData is exactly
				// twice the character count.
				data.data = System.Text.Encoding.Unicode.GetBytes( aValue );
				data.cbData = data.data.Length;

				return data;
			}
		}

		private class WinApi
		{
			[DllImport( "coredll.dll" )]
			extern public static int RegOpenKeyEx( UInt32 hKey, string lpSubKey, 
				int ulOptions, int samDesired, ref UInt32 phkResult );

			[DllImport( "coredll.dll" )]
			extern public static int RegCloseKey( UInt32 hKey );

			[DllImport( "coredll.dll" )]
			extern public static int RegQueryValueEx( UInt32 hKey, 
				string lpValueName, int lpReserved, out int lpType,
				byte[] lpData, ref int lpcbData );

			[DllImport( "coredll.dll" )]
			extern public static int RegCreateKeyEx( UInt32 hKey, string lpSubKey, int reserved,
				string lpClass, int dwOptions, int samDesired, IntPtr lpSecurityAttributes,
				ref UInt32 phkResult, ref int lpdwDisposition );

			[DllImport( "coredll.dll" )]
			extern public static int RegSetValueEx( UInt32 hKey, 
				string lpValueName, int reserved, int dwType, byte[] lpData,
				int cbData );
		}
	}
}
