/*
 * A die sprite for the menu card that takes its position from the theme's Menu.DieSlotPos points
 * and never shows the held tint or the holdable highlight.
 */
namespace ObleVia.Farkle
{
	public class MenuCardDieSprite : DieSprite
	{
		public MenuCardDieSprite(FarkleDie die) : base (die)
		{
		}

		protected override bool Held
		{
			get
			{
				// never tinted
				return false;
			}
		}

		protected override bool CanHold
		{
			get
			{
				// never highlighted
				return false;
			}
		}

		public override byte Slot
		{
			get
			{
				return base.Slot;
			}
			set
			{
				// The base setter runs first and sets X from the game slot position, and the line
				// below then overwrites it.
				base.Slot = value;

				// set the X position based on theme
				X = FarkleTheme.Current.GetPoint("Menu.DieSlotPos." + value).X;
			}
		}

		protected override int BaseY
		{
			get
			{
				return FarkleTheme.Current.GetPoint("Menu.DieSlotPos." + Slot).Y;
			}
		}
	}
}
