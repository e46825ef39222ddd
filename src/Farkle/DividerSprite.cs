using System.Drawing;

using ObleVia;

namespace ObleVia.Farkle
{
	//A sprite that renders one of the divider bars needed in a game of Farkle.
	public class DividerSprite : AnimatedImageSprite
	{
		public DividerSprite(byte dividerSlot)
		{
			// Set image to divider bars
			Image = new EgImage(FarkleTheme.Current.GetImage("BackgroundTableDivider"));
			// Image width is set to the resolution multiplier, which becomes the width of a single
			// frame.
			Image.Width = FarkleScreenInfo.resolutionMultiplier;
			this.Fps = 16;
			this.NumImages = 4;
			// Plays the four frames once at 16 fps and stays on the last one.
			this.Loop = false;

			Point dividerPoint = FarkleTheme.Current.GetPoint(string.Format("DividerSlotPos.{0}", dividerSlot));
			X = dividerPoint.X;
			Y = dividerPoint.Y;
		}
	}
}
