/*
 * Sorts the primary screen into a shape and a pixel scale, held in two static fields that the
 * static constructor fills and any later Refresh call recomputes.
 */
using System.Windows.Forms;

namespace ObleVia.Farkle
{
	public class FarkleScreenInfo
	{
		public enum ScreenType { Portrait, Landscape, Square };

		public static ScreenType screenType = ScreenType.Portrait;
		public static int resolutionMultiplier = 1;

		static FarkleScreenInfo()
		{
			Refresh();
		}

		public static void Refresh()
		{
			System.Drawing.Rectangle rcScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

			// A 480-pixel-wide screen gets 2; a 320-pixel-wide one leaves the current value
			// unchanged.
			if ( rcScreen.Width > 320 )
				resolutionMultiplier = 2;

			if ( rcScreen.Width > rcScreen.Height )
			{
				screenType = ScreenType.Landscape;
			}
			else if ( rcScreen.Height == rcScreen.Width )
			{
				screenType = ScreenType.Square;
			}
			else
			{
				screenType = ScreenType.Portrait;
			}
		}
	}
}
