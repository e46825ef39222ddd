using System.Drawing;

namespace ObleVia
{
	// A TextSprite that displays a long line of text (generally on one line) scrolling to the left.
	// e.g., news ticker text.
	public class MarqueeTextSprite : TextSprite
	{
		int currentOffset = 0;
		byte scrollFps = 2;
		int startTicks = -1;
		int textSize = -1;
		
		// In addition to the font and brush, pass the area you want to scroll the text within
		public MarqueeTextSprite(Font font, Brush brush, Rectangle area) : base(font, brush)
		{
			this.dimensions = area;
		}

		public byte ScrollFps
		{
			get
			{
				return scrollFps;
			}
			set
			{
				scrollFps = value;
			}
		}

		// Update offset based on ticks
		public override void Update(int ticks)
		{
			if(startTicks == -1)
			{
				startTicks = ticks;
			}
			// Starts one area-width to the right of the area, then moves at scrollFps pixels per
			// second.
			currentOffset = (int) (-dimensions.Width + ((ticks - startTicks) / 1000.0 * scrollFps));
			// Until Render has measured the text, the area width stands in for the text width.
			if(currentOffset > (textSize == -1 ? dimensions.Width : textSize))
			{
				startTicks = ticks;
			}
		}

		// Based on the offset, etc., render the text, 
		public override void Render (Graphics gx)
		{
			if(textSize == -1)
			{
				// Measured only once, so a later change to Text keeps the old width.
				textSize = (int)gx.MeasureString(text, font).Width;
			}
			// Draw text
			// store clip
			Region oldClip = gx.Clip;
			gx.SetClip(dimensions);
			gx.DrawString(text, font, brush, dimensions.X - currentOffset, dimensions.Y);
			// restore clip
			if(oldClip.IsInfinite(gx))
			{
				gx.ResetClip();
			}
			else
			{
				gx.Clip = oldClip;
			}
			oldClip.Dispose();
		}
	}
}
