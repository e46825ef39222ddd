/*
 * Maps elapsed caller ticks to an animation frame number. With several intervals, Update steps
 * through them and carries the leftover time into startTicks. At the end it either wraps to the
 * first frame when looping, or stops on the last frame and sets Done. With a single interval, the
 * frame is the elapsed time divided by that interval, with no upper bound, and Done never turns
 * true. Every SetInterval overload goes through SetIntervals, which also resets the clock.
 */
namespace ObleVia
{
	public class FrameRateManager
	{
		int[] intervalArray = new int[]{100};
		int currentFrameNumber = 0;
		bool loop = false;
		bool done = false;
		int startTicks = -1;

		public FrameRateManager()
		{
		}

		public FrameRateManager(int interval)
		{
			SetInterval(interval);
		}

		public FrameRateManager(int[] intervals, bool loop)
		{
			SetIntervals(intervals, loop);
		}

		public void Update(int ticks)
		{
			if (done)
			{
				return;
			}

			if (startTicks == -1)
			{
				startTicks = ticks;
			}

			int elapsedTicks = ticks - startTicks;
			// if there are multiple intervals, behave accordingly
			if (intervalArray.Length > 1)
			{
				// With intervals {50,50} and 120 ticks elapsed, the loop subtracts 50 twice and
				// reaches frame 2. A looping manager wraps that to frame 0 and keeps 20 ticks as
				// the remainder. Because the test is strict, exactly 50 ticks stays on the current
				// frame.
				while (elapsedTicks > intervalArray[currentFrameNumber])
				{
					elapsedTicks -= intervalArray[currentFrameNumber];
					currentFrameNumber++;
					if (currentFrameNumber >= intervalArray.Length)
					{
						if (loop)
						{
							currentFrameNumber = 0;
						}
						else
						{
							currentFrameNumber = intervalArray.Length - 1;
							done = true;
							break;
						}
					}
				}
			
				// adjust the remainder in the start ticks
				startTicks = ticks - elapsedTicks;
			}
			else // set the frame based on the interval
			{
				// For example, interval 100 with 350 ticks elapsed gives frame 3.
				currentFrameNumber = elapsedTicks / intervalArray[0];
			}
		}

		public void Reset()
		{
			startTicks = -1;
			currentFrameNumber = 0;
			done = false;
		}

		public int CurrentFrameNumber
		{
			get
			{
				return currentFrameNumber;
			}
		}

		public bool Loop
		{
			get
			{
				return loop;
			}
		}


		public bool Done
		{
			get
			{
				return done;
			}
		}

		public void SetInterval(int interval)
		{
			int[] array = new int[1];
			array[0] = interval;

			SetIntervals(array, false);
		}

		public void SetInterval(int interval, int numFrames)
		{
			SetInterval(interval, numFrames, true);
		}

		public void SetInterval(int interval, int numFrames, bool loop)
		{
			int[] array = new int[numFrames];
			for (int i = 0; i < numFrames; i++)
			{
				array[i] = interval;
			}

			SetIntervals(array, loop);
		}

		public void SetIntervals(int[] interval, bool loop)
		{
			intervalArray = interval;
			
			// only multiple intervals can loop
			if (intervalArray.Length > 1)
			{
				this.loop = loop;
			}
			else
			{
				this.loop = false;
			}

			Reset();
		}
	}
}
