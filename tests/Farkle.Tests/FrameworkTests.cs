using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using ObleVia;
using ObleVia.Farkle;

/// <summary>
/// The sprite and timer framework under the cards: frame timing and the drawing objects it
/// releases.
/// </summary>
public class FrameworkTests
{
	[Fact]
	public void AFrameThatOverrunsItsBudgetIsNotFollowedBySleep()
	{
		// 10 fps gives 100 ms a frame; each frame's work takes 200 ms.
		TickBasedTimer timer = new TickBasedTimer(10);
		int frames = 0;
		timer.Notify += ticks =>
		{
			System.Threading.Thread.Sleep(200);
			if (++frames == 3)
			{
				timer.Stop();
			}
		};
		Stopwatch watch = Stopwatch.StartNew();
		timer.Start();

		// Three frames of work take 600 ms; a sleep of the overrun after each would make 900.
		Assert.InRange(watch.ElapsedMilliseconds, 600, 850);
	}

	[Fact]
	public void DisposingReleasesTheBackBufferAndTheManagedBrushes()
	{
		using (Control control = new Control())
		{
			control.ClientSize = new Size(16, 16);
			ObleVia.Screen screen = new ObleVia.Screen(control);
			Graphics backBuffer = screen.DrawingSurface;
			screen.Dispose();
			Assert.Throws<ArgumentException>(() => backBuffer.Clear(Color.Black));
		}

		BrushManager brushes = new BrushManager();
		SolidBrush brush = new SolidBrush(Color.White);
		brushes.Add("WHITE", brush);
		brushes.Dispose();
		using (Bitmap bmp = new Bitmap(4, 4))
		using (Graphics gx = Graphics.FromImage(bmp))
		{
			Assert.Throws<ArgumentException>(() => gx.FillRectangle(brush, 0, 0, 2, 2));
		}
	}
}
