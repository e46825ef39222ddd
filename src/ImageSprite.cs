using System.Drawing;

namespace ObleVia
{
	/// <summary>
	/// A sprite that uses an EgImage instance.
	/// If you are writing a sprite type that uses only one image, use this class as the base.
	/// </summary>
	public class ImageSprite : SpriteBase
	{
		/// <summary>
		/// Protected member storing the sprite's EgImage instance.
		/// </summary>
		protected EgImage img = null;

		public ImageSprite()
		{
		}

		/// <summary>
		/// Gets and sets EgImage instance.
		/// </summary>
		public virtual EgImage Image
		{
			set
			{
				img = value;
				// The sprite's size is taken from the image when it is assigned, so later changes
				// to the image's size need a fresh assignment to reach the dimensions.
				dimensions.Width = img.Width;
				dimensions.Height = img.Height;
			}
			get
			{
				return img;
			}

		}

		/// <summary>
		/// Gets and sets the height of the sprite.
		/// </summary>
		public override int Height 
		{ 
			get
			{
				// Reads the image, not the dimensions, so this throws while no image is assigned
				// and ignores any height set through the setter.
				return img.Height;
			}

			set
			{
				base.Height = value;
			}
		}

		/// <summary>
		/// Gets and sets the width of the sprite.
		/// </summary>
		public override int Width
		{
			get
			{
				return img.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		/// <summary>
		/// Empty implementation of the main sprite update method.
		/// </summary>
		/// <param name="ticks">Current number of ticks.</param>
		public override void Update(int ticks)
		{
		}

		/// <summary>
		/// Renders the sprite by rendering the EgImage instance.
		/// </summary>
		/// <param name="gx">Destination of rendered image.</param>
		public override void Render(Graphics gx)
		{
			// Needs an image assigned first; Render has no null check.
			img.Render(gx, dimensions.X, dimensions.Y);
		}
	}
}
