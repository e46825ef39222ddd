using System;
using System.Windows.Forms;

namespace ObleVia
{
	/// <summary>
	/// Concrete Timer implementation.  Does work using the Form's main message loop.
	/// </summary>
	/// <remarks>
	/// This does the update for this frame when the time comes, via the Windows Forms timer's Tick event.
	/// There's a small problem with this timer - it won't adapt to processor load.
	/// </remarks>
	public class EventBasedTimer : TimerBase
	{
		Timer timer;

		public EventBasedTimer(byte fps)
		{
			// The timer must exist before Fps is set, because the setter writes its Interval.
			timer = new Timer();
			timer.Enabled = false;
			timer.Tick += new EventHandler(HandleTick);
			Fps = fps;
		}

		public override void Start()
		{
			timer.Enabled = true;
		}

		public override void Stop()
		{
			timer.Enabled = false;
		}

		// Inherit the base functionality, but calculate the interval on the windows timer when the fps is set
		public override byte Fps
		{
			get
			{
				return base.Fps;
			}
			set
			{
				base.Fps = value;
				// Integer division: 20 fps gives 50 ms and 30 gives 33. Fps must stay at or below
				// 1000, since Timer.Interval rejects 0.
				timer.Interval = (1000 / fps);
			}
		}

		// do update operations
		void HandleTick(object sender, EventArgs e)
		{
			// Runs on the UI thread, from the form's message loop.
			InvokeTimerNotification();
		}

		public override void Dispose()
		{
			if (timer != null)
			{
				timer.Dispose();
			}
			// Null after disposal, so a second Dispose skips it.
			timer = null;

			base.Dispose();
		}
	}
}
