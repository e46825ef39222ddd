using System.Drawing;

namespace ObleVia.Farkle
{
	public class FarkledSprite : ImageSprite
	{
		/// <summary>
		/// -1 marks that Update has not yet run.
		/// </summary>
		private int startTick = -1;

		public FarkledSprite( int hostWidth, int hostHeight )
		{
			Image = new EgImage( FarkleTheme.Current.GetImage( "Farkled" ) );
			Image.TransparentColor = System.Drawing.Color.FromArgb( 255, 0, 255 );
			// Centers the banner on the host area: a 240-wide host and 200-wide image give X = 20.
			X = ( hostWidth - img.Width ) / 2;
			Y = ( hostHeight - img.Height ) / 2;
		}

		#region ISprite Members

		public override void Update( int ticks )
		{
			// On the first call to Update, record a starting time stamp.
			if ( startTick == -1 )
				startTick = ticks;

			// How long do we display the FARKLED image for?
			if ( ( ticks - startTick ) > ( Configuration.Current.computerSpeed +
				1900 ) )
			{
				// The banner lasts computerSpeed + 1900 ticks after its first Update, so a slower
				// computer setting keeps it up longer.
				state = "DONE";
			}
		}

		#endregion
	}
}
