#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

#endregion

namespace ObleVia
{
	/// <summary>
	///This class works like a sound effect to be played during game play.
	///
	/// </summary>
	[Obsolete]
	public class Sound
	{
		/// <summary>
		/// Initializes a new instance of the Sound class that is capable of
		///playing the sound data in the specified stream.
		///
		/// </summary>
		/// <param name="s"> The stream from which to load the sound data.
		///</param>
		public Sound( Stream s )
		{
			// The whole stream is read into memory once so Play can hand the bytes straight to
			// PlaySound.
			LoadRawData( s );
		}

		/// <summary>
		/// Initializes a new instance of the Sound class that is capable of
		///playing the specified resource.
		///
		/// </summary>
		/// <param name="resourceName"> The fully-qualified name of the resource to load.
		///</param>
		public Sound( String resourceName )
		{
			// GetCallingAssembly is used so the resource name is looked up in the caller's
			// assembly, not this one.
			Assembly a = Assembly.GetCallingAssembly();
			Stream s = a.GetManifestResourceStream( resourceName );
			LoadRawData( s );
			s.Close();
		}


		/// <summary>
		/// Loads the sound data from the specified stream.
		///
		/// </summary>
		/// <param name="s"> The stream from which to load the sound data.
		/// </param>
		private void LoadRawData( Stream s )
		{
			// The stream must support Length; a single Read is expected to fill the whole buffer.
			m_rawData = new byte[ s.Length ];
			s.Read( m_rawData, 0, ( int ) s.Length );
		}

		/// <summary>
		/// Plays the sound asynchronously from memory.
		///
		/// </summary>
		public void Play()
		{
			// SND_MEMORY makes PlaySound treat the byte array as sound data, ASYNC returns at
			// once, NODEFAULT stays silent on bad data, and NOSTOP leaves a sound already playing
			// alone.
			PlaySound( m_rawData, IntPtr.Zero, ( int ) ( PlaySoundFlags.SND_MEMORY | PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_NODEFAULT | PlaySoundFlags.SND_NOSTOP ) );
		}

		/// <summary>
		/// Stops any playing sounds.
		/// </summary>
		public static void StopAll()
		{
			// A null sound with ASYNC stops whatever is currently playing.
			PlaySound( null, IntPtr.Zero, ( int ) PlaySoundFlags.SND_ASYNC );
		}

		[DllImport( "coredll.dll", SetLastError=true )]
		private static extern int PlaySound( byte[] szSound, IntPtr hMod, int flags );

		/// <summary>
		/// m_rawData must stay alive while an asynchronous play is using it.
		/// </summary>
		private byte[] m_rawData;

		/// <summary>
		///This enum defines the styles of playback available for sounds in the .NET
		///CF.
		///
		/// </summary>
		private enum PlaySoundFlags
		{
			SND_SYNC = 0,
			SND_ASYNC = 0x0001,
			SND_NODEFAULT = 0x0002,
			SND_MEMORY = 0x0004,
			SND_LOOP = 0x0008,
			SND_NOSTOP = 0x0010,
			SND_NOWAIT = 0x00002000,
			SND_ALIAS = 0x00010000,
			SND_ALIAS_ID = 0x00110000,
			SND_FILENAME = 0x00020000,
			SND_RESOURCE = 0x00040004
		}
	}
}
