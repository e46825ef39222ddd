/*
 * A "Help" button placed at the theme's Menu.HelpButtonPos. HandleScreenChange reads that point
 * again to reposition it.
 */
namespace ObleVia.Farkle
{
	public class MenuHelpButtonSprite : ButtonSprite
	{
		public MenuHelpButtonSprite() : base("Help", FarkleTheme.Current.GetFont("BOLD"), FarkleTheme.Current.GetBrush("BLACK"), FarkleTheme.Current.GetBrush("BLACK"))
		{
			X = FarkleTheme.Current.GetPoint("Menu.HelpButtonPos").X;
			Y = FarkleTheme.Current.GetPoint("Menu.HelpButtonPos").Y;
		}

		public void HandleScreenChange()
		{
			X = FarkleTheme.Current.GetPoint("Menu.HelpButtonPos").X;
			Y = FarkleTheme.Current.GetPoint("Menu.HelpButtonPos").Y;
		}
	}
}
