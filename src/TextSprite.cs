/*
 * Draws a string at the sprite's position, optionally with a shadow and clipped to the sprite's
 * area, and can make it flash. Flash loads equal frame intervals into a FrameRateManager and sets
 * the state to "FLASHING". Update advances the frames and clears the state on the last one, and
 * Render hides the text on odd frames while that state lasts.
 */
using System.Drawing;

namespace ObleVia
{
	/// <summary>
	/// Use a sprite to represent a string of text.
	/// </summary>
	public class TextSprite : SpriteBase
	{
		protected Font  font;
		protected Brush brush;
		protected Brush shadowBrush = null;
		protected string text = "";

		// Support for flashing text
		private FrameRateManager flashMgr = new FrameRateManager();
		protected bool clip = false;
		private byte numFlashFrames = 0;

		public TextSprite(Font font, Brush brush)
		{
			this.font = font;
			this.brush = brush;
		}

		// Flash the text numTimes at interval milliseconds between each frame of animation
		public void Flash(byte numTimes, int interval)
		{
			// This gives numTimes visible frames with a hidden frame between each pair; e.g. 3
			// gives 5 frames, shown on 0, 2 and 4 and hidden on 1 and 3.
			numFlashFrames = (byte) ((numTimes * 2) - 1);
			int[] intervals = new int[numFlashFrames];
			for(int i = 0; i < numFlashFrames; i++)
			{
				intervals[i] = interval;
			}
			flashMgr.SetIntervals(intervals, false);
			state = "FLASHING";
		}

		// Update flash sequence
		public override void Update(int ticks)
		{
			if(state == "FLASHING")
			{
				flashMgr.Update(ticks);
				if(flashMgr.CurrentFrameNumber == numFlashFrames - 1)
				{
					// The last frame is even, so the text stays visible once flashing ends;
					// WaitForState("") can block until this point.
					state = "";
				}
			}
		}

		// Render text
		public override void Render(Graphics gx)
		{
			// If flashing, don't draw when flashMgr's odd frames come around...
			bool draw = true;
			if(state == "FLASHING" && flashMgr.CurrentFrameNumber % 2 != 0)
			{
				draw = false;
			}

			if(draw)
			{
				if(shadowBrush != null)
				{
					if(clip)
					{
						Rectangle rect = new Rectangle(X, Y, Width, Height);
						Utility.DrawShadowedText(gx, text, font, brush, shadowBrush, rect, Utility.DrawStringHAlign.Left, Utility.DrawStringVAlign.Top, true);
					}
					else
					{
						// Without clipping, shadowed text is drawn from a point, ignoring Width
						// and Height.
						Utility.DrawShadowedText(gx, text, font, brush, shadowBrush, new Point(X, Y));
					}
				}
				else
				{
					// Unshadowed text always goes through a rectangle, and clip is passed on as
					// the last argument.
					Rectangle rect = new Rectangle(X, Y, Width, Height);
					Utility.DrawString(gx, text, font, brush, null, rect, Utility.DrawStringHAlign.Left, Utility.DrawStringVAlign.Top, clip);
				}
			}
		}

		public virtual Font Font
		{
			get
			{
				return font;
			}

			set
			{
				font = value;
			}
		}

		public virtual Brush Brush
		{
			get
			{
				return brush;
			}

			set
			{
				brush = value;
			}
		}

		public virtual Brush ShadowBrush
		{
			get
			{
				return shadowBrush;
			}

			set
			{
				shadowBrush = value;
			}
		}
		
		public virtual string Text
		{
			set
			{
				text = value;
			}

			get
			{
				return text;
			}
		}

		public virtual bool Clip
		{
			get
			{
				return clip;
			}

			set
			{
				clip = value;
			}
		}
	}
}
