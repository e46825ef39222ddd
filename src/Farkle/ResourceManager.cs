/*
 * A Hashtable of named resources that disposes every IDisposable value when it is disposed. The
 * font and brush managers add nothing to that. The sound manager stores whole sound files as byte
 * arrays read from manifest resources and plays them from memory through the native sndPlaySound
 * call, but only while the sound-effects setting is on.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ObleVia.Farkle
{
	#region Resource Manager

	/* Resource Manager
	 * Allocates and reclaims memory for game resources.
	 * This is a very general class.
	 */
	public class ResourceManager : Hashtable, IDisposable
	{
		#region IDisposable

		public virtual void Dispose()
		{
			// Dispose leaves the entries in the table, so a lookup after Dispose can still return
			// a disposed value.
			foreach (object obj in this.Values)
			{
				IDisposable i = obj as IDisposable;
				if (i != null)
				{
					i.Dispose();
				}
			}
		}

		#endregion // IDisposable

	} // ResourceManager

	#endregion // Resource Manager

	#region FontManager

	public class FontManager : ResourceManager
	{
		public FontManager()
		{
		}

		public override void Dispose()
		{
			base.Dispose();
		}

	} // FontManager

	#endregion // FontManager

	#region BrushManager

	public class BrushManager : ResourceManager
	{
		public BrushManager()
		{
		}

		public override void Dispose()
		{
			base.Dispose();
		}

	} // BrushManager

	#endregion // BrushManager

	#region SoundManager

	public class SoundManager : ResourceManager
	{
		public SoundManager()
		{
		}

		[DllImport("coredll.dll")]
		static extern bool sndPlaySound(byte[] soundData, int flags);

		public override void Dispose()
		{
			base.Dispose();
		}

		public void PlaySound(string name)
		{
			PlaySound(name, false);
		}

		public void PlaySound(string name, bool interrupt)
		{
			if (Configuration.Current.playSoundEffects == false)
			{
				return;
			}

			// An unknown name or a value that is not a byte array yields null from the cast, and
			// the call then returns without playing.
			byte[] soundData = this[name] as byte[];
			if (soundData == null)
			{
				return;
			}

			// 4 and 1 are sndPlaySound's memory and asynchronous flags; 16 (no-stop) is added when
			// interrupt is false, so such a call does not cut off a sound already playing.
			int sndFlags = 4 + 1 + (interrupt == false ? 16 : 0);
			sndPlaySound(soundData, sndFlags);
		}

		// loads the whole resource into memory so it can be played from a buffer
		public void AddFromResource(string name, Assembly a, string resourceName)
		{
			Stream s = a.GetManifestResourceStream(resourceName);
			byte[] buf = new byte[s.Length];
			s.Read(buf, 0, (int)s.Length);
			s.Close();
			// Hashtable.Add throws if the name is already present, so each sound name can be
			// loaded only once.
			this.Add(name, buf);
		}

	} // SoundManager

	#endregion // SoundManager
}
