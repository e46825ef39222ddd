/*
 * A push button drawn from the theme's "Button" image with a text label centred on it. IsPressed
 * switches which half of that image is shown, and Render draws the image and then the label,
 * nudged when pressed and coloured according to Enabled.
 */
using System.Drawing;

using ObleVia;

namespace ObleVia.Farkle
{
	public class ButtonSprite : ImageSprite
	{
		private bool isPressed;
		private string text = "";
		private Font  font;
		private Brush enabledBrush;
		private Brush disabledBrush;
		private bool enabled = true;

		public ButtonSprite(string text, Font font, Brush enabledBrush, Brush disabledBrush)
		{
			EgImage buttonImage = new EgImage(FarkleTheme.Current.GetImage("Button"));

			// Image holds the normal and pressed states stacked vertically
			buttonImage.Height /= 2;
			// Image is assigned after the halving, so the sprite's dimensions, and hit testing
			// through Contains, cover one state rather than both.
			this.Image = buttonImage;
			this.text = text;
			this.font = font;
			this.enabledBrush = enabledBrush;
			this.disabledBrush = disabledBrush;
		}

		public string Text
		{
			get
			{
				return text;
			}

			set
			{
				text = value;
			}
		}

		public Font Font
		{
			get
			{
				return font;
			}

			set
			{
				font = value;
			}
		}

		public Brush EnabledBrush
		{
			get
			{
				return enabledBrush;
			}

			set
			{
				enabledBrush = value;
			}
		}

		public Brush DisabledBrush
		{
			get
			{
				return disabledBrush;
			}

			set
			{
				disabledBrush = value;
			}
		}

		public bool IsPressed
		{
			get
			{
				return isPressed;
			}

			set
			{
				isPressed = value;
				if(isPressed)
				{
					// The pressed state lies directly below the normal one, one halved height
					// down.
					img.SrcY = img.Height;
				}
				else
				{
					img.SrcY = 0;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public override void Render(Graphics gx)
		{
			base.Render(gx);
			SizeF textSize = gx.MeasureString(text, font);
			// The text size is truncated to whole pixels before the integer division; e.g. an
			// 80-wide image and a 40.6-wide label give (80-40)/2 = 20, or 22 when pressed.
			float x = X + ( (img.Width - (int)textSize.Width) / 2) + (isPressed ? 2 : 0);
			float y = Y + ( (img.Height - (int)textSize.Height) / 2) + (isPressed ? 2 : 0);
			gx.DrawString(text, font, enabled ? enabledBrush : disabledBrush, x, y);
		}
	}
}
