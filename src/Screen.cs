using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObleVia
{
	/// <summary>
	/// This class encapsulates offscreen drawing so you can double-buffer the
	/// screen.  When you want to display the screen, call Flip instead of Invalidate.
	/// In your events handlers, call Flip instead of drawing to the hWnd's DC.
	/// </summary>
	public class Screen : IDisposable
	{
		public Screen( Control c )
		{
			if ( c != null )
			{
				// A null control leaves all three fields null; Flip then does nothing and Size
				// throws.
				this.onScreenGx = c.CreateGraphics();
				// The back buffer is sized to the client area when the Screen is built and is not
				// resized afterwards.
				offScreenBmp = new Bitmap( c.ClientSize.Width,
				                           c.ClientSize.Height );
				offScreenGx = Graphics.FromImage( offScreenBmp );
			}
		}

		public virtual void Dispose()
		{
			if ( onScreenGx != null )
				onScreenGx.Dispose();
			if ( offScreenGx != null )
				offScreenGx.Dispose();
			if ( offScreenBmp != null )
				offScreenBmp.Dispose();

			this.onScreenGx = null;
			this.offScreenGx = null;
			this.offScreenBmp = null;
		}

		public void Flip()
		{
			if ( ( offScreenBmp == null ) || ( onScreenGx == null ) )
				return;

			// Copies the whole back buffer to the control at its top-left corner in one draw.
			onScreenGx.DrawImage( offScreenBmp, 0, 0 );
		}

		public Graphics DrawingSurface
		{
			get { return offScreenGx; }
		}

		public Size Size
		{
			get { return offScreenBmp.Size; }
		}
		private Graphics onScreenGx;
		private Graphics offScreenGx;
		private Bitmap offScreenBmp;
	}
}
