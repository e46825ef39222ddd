/*
 * Animates a looping thinking indicator: eight 50 ms frames taken from a strip of square cells,
 * each cell as wide as the image is high.
 */
using System.Drawing;

namespace ObleVia.Farkle
{
	public class ThinkingSprite : ImageSprite
	{
		FrameRateManager frm = new FrameRateManager();

		public ThinkingSprite() : base()
		{
			this.Image = new EgImage(FarkleTheme.Current.GetImage("Thinking"));
			this.img.Width = img.Height;
			frm.SetIntervals(new int[]{50,50,50,50, 50,50,50,50}, true);
			frm.Reset();
		}

		public override void Update(int ticks)
		{
			frm.Update(ticks);
			img.SrcX = frm.CurrentFrameNumber * img.Height;
		}
	}
}
