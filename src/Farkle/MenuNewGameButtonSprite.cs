/*
 * A "Play!" button placed at the theme's Menu.NewGameButtonPos. HandleScreenChange reads that
 * point again to reposition it.
 */
namespace ObleVia.Farkle
{
	public class MenuNewGameButtonSprite : ButtonSprite
	{
		public MenuNewGameButtonSprite() : base("Play!", FarkleTheme.Current.GetFont("BOLD"), FarkleTheme.Current.GetBrush("BLACK"), FarkleTheme.Current.GetBrush("BLACK"))
		{
			X = FarkleTheme.Current.GetPoint("Menu.NewGameButtonPos").X;
			Y = FarkleTheme.Current.GetPoint("Menu.NewGameButtonPos").Y;
		}

		public void HandleScreenChange()
		{
			X = FarkleTheme.Current.GetPoint("Menu.NewGameButtonPos").X;
			Y = FarkleTheme.Current.GetPoint("Menu.NewGameButtonPos").Y;
		}
	}
}
