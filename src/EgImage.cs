using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ObleVia {

	/// <summary>
	/// Draws a sub-rectangle of an image at unscaled size, optionally with one colour keyed out as
	/// transparent.
	/// </summary>
	public class EgImage : IDisposable {

		private Image image;
		private ImageAttributes imgAttr;
		private Rectangle srcRect = Rectangle.Empty;

		public EgImage(Image img) {
			Image = img;
		}
		
		public EgImage(Image img, Color transparentColor) {
			Image = img;
			TransparentColor = transparentColor;
		}

		/// <summary>
		/// Releases the colour-key attributes; the image itself belongs to the caller.
		/// </summary>
		public void Dispose() {
			TransparentColor = Color.Empty;
		}

		public void Render(Graphics gx, int x, int y) {
			if (image == null) {
				return;
			}

			if (imgAttr == null) {
				gx.DrawImage(image, x, y, srcRect, GraphicsUnit.Pixel);
			} else {
				// The attribute overload needs an explicit destination rectangle. Making it the
				// source size keeps the draw unscaled, the same as the plain branch.
				gx.DrawImage(image,
					new Rectangle(x, y, srcRect.Width, srcRect.Height), // destination rect in x, y, width, height
					srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, // source rect in x, y, width, height
					GraphicsUnit.Pixel,
					imgAttr);
			}
		}

		public Color TransparentColor {
			set {
				// The attributes of an earlier key are released before they are replaced.
				if (imgAttr != null) {
					imgAttr.Dispose();
				}
				// Color.Empty switches the key off, so Render falls back to the plain DrawImage
				// overload.
				if (value == Color.Empty) {
					imgAttr = null;
				} else {
					imgAttr = new ImageAttributes();
					// Equal low and high bounds make exactly one colour transparent.
					imgAttr.SetColorKey(value, value);
				}
			}
		}

		public Image Image {
			set {
				image = value;
				// Assigning an image resets the source rectangle to the whole image. Set
				// SrcX/SrcY/Width/Height after this, not before.
				srcRect = new Rectangle(0, 0, value.Width, value.Height);
			}
		}

		public Rectangle SourceRect {
			get {
				return srcRect;
			}
			set {
				srcRect = value;
			}
		}

		public int Width {
			get {
				return srcRect.Width;
			}
			set {
				srcRect.Width = value;
			}
		}

		public int Height {
			get {
				return srcRect.Height;
			}
			set {
				srcRect.Height = value;
			}
		}

		public int SrcX {
			get {
				return srcRect.X;
			}
			set {
				srcRect.X = value;
			}
		}

		public int SrcY {
			get {
				return srcRect.Y;
			}
			set {
				srcRect.Y = value;
			}
		}

		public static implicit operator Image(EgImage t) {
			// Throws if the EgImage itself is null.
			return t.image;
		}
	}
}
