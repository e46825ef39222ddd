namespace ObleVia
{
	// An image sprite that "animates" a series of equally sized images (i.e., multiple frame sprite image)
	public class AnimatedImageSprite : ImageSprite
	{
		protected byte fps = 1;
		protected FrameRateManager frm = new FrameRateManager(1000);
		protected int imgIndex = 0;
		protected int numImages;
		protected bool loop = true;
		protected bool finishedLoop = false;

		// Gets and sets the frame rate (in number of frames per second) the image
		// should play at
		public byte Fps
		{
			get
			{
				return fps;
			}

			set
			{
				fps = value;
				SyncFrameManager();
			}
		}

		// Gets and sets the number of images within the array. The images should all be in a horizontal array
		// that is evenly sized by the EgImage instance presently assigned to this instance.
		public int NumImages
		{
			get
			{
				return numImages;
			}

			set
			{
				numImages = value;
				SyncFrameManager();
			}
		}

		public bool Loop
		{
			get
			{
				return loop;
			}

			set
			{
				loop = value;
				SyncFrameManager();
			}
		}

		private void SyncFrameManager()
		{
			// fps must not be 0; for example 16 fps gives 62 ms per frame.
			int interval = 1000 / fps;
			// Each setter rebuilds the intervals, so setting Fps before NumImages briefly builds
			// them with zero frames.
			int[] intervals = new int[numImages];
			for(int i = 0; i < numImages; i++)
			{
				intervals[i] = interval;
			}
			frm.SetIntervals(intervals, loop);
		}

		// Advances the animation and selects the current frame of the image.
		public override void Update(int ticks)
		{
			frm.Update(ticks);
			imgIndex = frm.CurrentFrameNumber;
			// Frames sit side by side, so frame 2 of a 20-pixel-wide image starts at SrcX 40.
			img.SrcX = imgIndex * img.Width;
		}
	}
}
