/*
 * Draws a shadowed message centered at the top of the host rectangle, and sets its state to DONE
 * once more than 3000 ticks have passed since its first Update.
 */
using System.Drawing;

namespace ObleVia.Farkle
{
	public class WinnerSprite : TextSprite
	{
		string message;
		int startTick = -1;
		Rectangle dest;

		public WinnerSprite(string message, Font font, Brush foreBrush, Brush shadowBrush, Rectangle hostRect) : base(font, foreBrush)
		{
			this.message = message;
			this.shadowBrush = shadowBrush;
			this.dest = hostRect;
		}

		public override void Update(int ticks)
		{
			// The clock starts at the first Update, not at construction.
			if (startTick == -1)
			{
				startTick = ticks;
			}

			if (ticks - startTick > 3000)
			{
				state = "DONE";
			}
		}

		public override void Render(Graphics gx)
		{
			Utility.DrawShadowedText(gx, message, font, brush, shadowBrush, dest, Utility.DrawStringHAlign.Center, Utility.DrawStringVAlign.Top, false);
		}

	} // WinnerSprite
}
