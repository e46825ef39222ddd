/*
 * One-shot wait timer: the first Update after a Reset records the start tick, and Done becomes
 * true once elapsed ticks reach the interval and stays true until Reset.
 */
namespace ObleVia
{
	public class Delay
	{
		int delayInterval = 1000;
		bool done;
		int startTicks = -1;

		public Delay(int interval)
		{
			delayInterval = interval;
			Reset();
		}

		public void Update(int ticks)
		{
			if (startTicks == -1)
			{
				startTicks = ticks;
			}

			// With interval 100 and a first Update at 5000 ticks, Done turns true at 5100.
			if (ticks - startTicks >= delayInterval)
			{
				done = true;
			}
		}

		public bool Done
		{
			get
			{
				return done;
			}
		}

		public void Reset()
		{
			startTicks = -1;
			done = false;
		}

		public void Reset(int newInterval)
		{
			Reset();
			delayInterval = newInterval;
		}
	}
}
