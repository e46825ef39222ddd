using System;
using System.Drawing;

namespace ObleVia
{
	// A TextSprite that displays the current frame rate as a string, "FPS: #.##"
	public class FpsSprite : TextSprite
	{
		byte frameNum = 0;
		int startTick = -1;
		
		public FpsSprite(Font font, Brush brush) : base (font, brush) 
		{
		}

		// Record number of times update is called
		public override void Update(int ticks)
		{
			// The first update sets the start of the measuring window.
			if(startTick == -1)
			{
				startTick = ticks;
				Text = "FPS: 00.00";
			}
			
			// frameNum is a byte, so more than 255 updates in one window would wrap it.
			frameNum++;
			if(ticks - startTick > 1000)
			{
				// For example, 31 frames over 1033 ms gives 30.01.
				Text = String.Format("FPS: {0:00.00}", frameNum * 1000.0 / (ticks - startTick));
				startTick = ticks;
				frameNum = 0;
			}
		}

		// Render with regular text rendering code
		public override void Render(Graphics gx)
		{
			gx.DrawString(text, font, brush, X, Y);
		}
	}
}
