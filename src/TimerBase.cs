/*
 * Shared base for game timers. Subclasses implement Start and Stop and call
 * InvokeTimerNotification once per frame, which passes the current system tick count to Notify
 * subscribers. Fps defaults to 20.
 */
using System;
using System.Windows.Forms;

namespace ObleVia
{
	/// <summary>
	/// Concrete implementation of the purpose specific sections of IGameTimer.
	/// </summary>
	public abstract class TimerBase : IGameTimer, IDisposable
	{
		protected byte fps = 20;

#region IDisposable Members

		public virtual void Dispose()
		{
		}

#endregion // IDisposable Members

#region IGameTimer Members

		public abstract void Start();

		public abstract void Stop();

		public event TimerNotification Notify;

		protected virtual void InvokeTimerNotification()
		{
			if (Notify != null)
			{
				Notify(SystemTimer.TickCount);
			}
		}

		/// <summary>
		/// Fps is virtual so that a subclass can recompute its own timing whenever the rate
		/// changes.
		/// </summary>
		public virtual byte Fps
		{
			get
			{
				return fps;
			}
			set
			{
				fps = value;
			}
		}

#endregion // IGameTimer Members
	}
}
