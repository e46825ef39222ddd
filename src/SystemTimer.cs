using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ObleVia
{
	/// <summary>
	/// Utility class for working with the system timer.
	/// </summary>
	public class SystemTimer
	{
		[DllImport("coredll.dll")]
		static extern Int32 GetTickCount();

		static public Int32 TickCount
		{
			get
			{
				// Milliseconds since system start. The int wraps to negative after about 24.9
				// days.
				return Environment.TickCount;
			}
		}
	}
}
