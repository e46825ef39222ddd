using System;
using System.Windows.Forms;

namespace ObleVia
{
	/// <summary>
	/// Concrete Timer implementation.  Does work using code after a message loop.
	/// </summary>
	/// <remarks>
	/// This implementation polls the system time in a loop and does stuff when the tick count
	/// has gone up.
	/// </remarks>
	public class TickBasedTimer : TimerBase
	{
		bool stopped = true;

		public TickBasedTimer(byte fps)
		{
			Fps = fps;
		}

		/// <summary>
		/// Blocks the calling thread until Stop runs, which can only happen from a handler reached
		/// through DoEvents or Notify.
		/// </summary>
		public override void Start()
		{
			stopped = false;

			// message loop
			while (stopped == false)
			{
				/* ------- BEGIN FRAME -------- */
				// record when the frame starts
				int frameStart = SystemTimer.TickCount;

				// process messages - can be a bit expensive, so this only gets done once per frame
				Application.DoEvents();

				// handle the timing notification
				InvokeTimerNotification();

				// determine elapsed time, and sleep the remaining time before the next frame.
				int remaining = Math.Max(0, frameStart + (1000 / fps) - SystemTimer.TickCount);
				// A frame that overran its budget sleeps not at all. At 20 fps the frame budget is
				// 1000 / 20 = 50 ms.
				System.Threading.Thread.Sleep(remaining);
			}
		}

		public override void Stop()
		{
			stopped = true;
		}
	}
}
