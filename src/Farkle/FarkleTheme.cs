using System;
using System.Reflection;
using System.Collections.Specialized;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;

namespace ObleVia.Farkle
{
	/// <summary>
	/// The FarkleTheme class singleton processes the XML defining the graphic theme, plays the
	/// sounds, etc.
	/// </summary>
	public class FarkleTheme : IDisposable
	{
		// When this singleton is created, it will load the XML theme file and
		// the filenames/resources will be able to be retrieved and
		// referenced without having to worry about screen size (320x320,
		// 320x240, 240x240, or 240x320.)
		public static FarkleTheme Current
		{
			get
			{
				// The first access loads the built-in theme; the instance lasts the life of the
				// process.
				if ( instance == null )
					instance = new FarkleTheme( "Casino" );

				return instance;
			}
		}

		/// <summary>
		/// Set when the theme loads, so comparing it with FarkleScreenInfo.screenType shows whether
		/// HandleScreenChange is needed.
		/// </summary>
		protected FarkleScreenInfo.ScreenType _savedScreenType =
			FarkleScreenInfo.screenType;

		protected FarkleTheme( string name )
		{
			LoadTheme( name );
		}

		public FarkleScreenInfo.ScreenType SavedScreenType
		{
			get { return _savedScreenType; }
		}

		/// <summary>
		/// If the screen type changed, set it back in here and reload all the
		/// theme item references.
		/// </summary>
		public void HandleScreenChange()
		{
			// Reloads only images, rects and points; colors, fonts, brushes and sounds are kept
			// because they do not depend on screen shape.
			LoadTheme( themeName, true );
		}

		// Release all the theme resources.
		public virtual void Dispose()
		{
			ReleaseResources( false );
		}

		protected void ReleaseResources( bool screenChangeOnly )
		{
			// Images are disposed here, so any Image obtained earlier from GetImage is no longer
			// usable after a reload.
			DisposeHybridDictionary( images );
			rects.Clear();
			points.Clear();

			if ( !screenChangeOnly )
			{
				// Only dispose if we are completely done.
				DisposeHybridDictionary( fonts );
				DisposeHybridDictionary( brushes );
				DisposeHybridDictionary( sounds );
				colors.Clear();
			}
		}

		private void DisposeHybridDictionary( HybridDictionary d )
		{
			foreach ( Object o in d.Values )
			{
				IDisposable disp = o as IDisposable;

				if ( disp != null )
					disp.Dispose();
			}

			// Values are disposed before clearing so the same dictionary can be filled again by
			// LoadTheme.
			d.Clear();
		}

		protected void LoadTheme( string name )
		{
			LoadTheme( name, false );
		}

		protected void LoadTheme( string name, bool screenChangeOnly )
		{
			// Old resources must go first because the dictionaries reject duplicate names when
			// reloaded.
			ReleaseResources( screenChangeOnly );

			// Save the name so we can reload.
			themeName = name;

			// Save the screen type so we can reload.
			_savedScreenType = FarkleScreenInfo.screenType;
			// The screen-type name is matched against the XML screenType attributes, such as
			// Portrait.
			string screenTypeName = _savedScreenType.ToString();

			Assembly a = Assembly.GetExecutingAssembly();
			Stream themeStream = a.GetManifestResourceStream(
				themesPath + name + ".theme.xml" );
			XmlDocument doc = new XmlDocument();
			// With no resolver, the XML cannot pull in external entities or documents.
			doc.XmlResolver = null;
			doc.Load( themeStream );
			themeStream.Close();

			// Images
			XmlNodeList nl = doc.GetElementsByTagName( "image" );

			if ( nl != null )
			{
				foreach ( XmlNode n in nl )
				{
					XmlAttribute attr = n.Attributes[ "screenType" ];

					// If we're only loading some stuff, check for screen type.
					if ( ( attr == null ) || ( attr.Value == screenTypeName ) )
					{
						Bitmap bmp = new Bitmap( a.GetManifestResourceStream(
							n.Attributes[ "value" ].Value ) );

						// Resize the image if it isn't standard Standard
						// Devices-sized resution.
						if ( FarkleScreenInfo.resolutionMultiplier != 1 )
						{
							Bitmap bmpRes = new Bitmap(
								bmp.Width * FarkleScreenInfo.resolutionMultiplier,
								bmp.Height * FarkleScreenInfo.resolutionMultiplier );
							// Each image is scaled up by the multiplier: a 16x16 image at
							// multiplier 2 becomes 32x32.
							Graphics gx = Graphics.FromImage( bmpRes );

							// It doesn't seem to matter if I fill the background
							// because I set the colorkey to 255,0,255 at the end
							// anyway, but it can't hurt.
							Brush b = new SolidBrush(
								Color.FromArgb( 255, 0, 255 ) );
							// Magenta is the transparent key color used by sprites, so padding
							// stays invisible.
							gx.FillRectangle( b,
							                  new Rectangle( 0, 0, bmpRes.Width, bmpRes.Height ) );
							b.Dispose();

							ImageAttributes ia = new ImageAttributes();
							// Keying out magenta while scaling keeps transparent areas from
							// blending into edge pixels.
							ia.SetColorKey( Color.FromArgb( 255, 0, 255 ),
							                Color.FromArgb( 255, 0, 255 ) );

							gx.DrawImage( bmp,
							              new Rectangle( 0, 0, bmpRes.Width, bmpRes.Height ),
							              0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia );

							ia.Dispose();
							gx.Dispose();
							bmp.Dispose();

							// The scaled copy replaces the original, which has been disposed.
							bmp = bmpRes;
						}

						images.Add( n.Attributes[ "name" ].Value, bmp );
					}
				}
			}

			nl = doc.GetElementsByTagName( "rect" );

			if ( nl != null )
			{
				foreach ( XmlNode n in nl )
				{
					// This one has values specified as such:
					// x,y,width,height

					// Only rects for this screen size are allowed.
					XmlAttribute attr = n.ParentNode.Attributes[ "screenType" ];

					// The parent element must carry screenType; a rect under a parent without one
					// throws here.
					if ( attr.Value == screenTypeName )
					{
						string[] nums = n.Attributes[ "value" ].Value.Split( ',' );
						// All four numbers are scaled, so "10,20,30,40" at multiplier 2 gives
						// 20,40,60,80.
						Rectangle rc = new Rectangle(
							int.Parse( nums[ 0 ] ) *
								FarkleScreenInfo.resolutionMultiplier,
							int.Parse( nums[ 1 ] ) *
								FarkleScreenInfo.resolutionMultiplier,
							int.Parse( nums[ 2 ] ) *
								FarkleScreenInfo.resolutionMultiplier,
							int.Parse( nums[ 3 ] ) *
								FarkleScreenInfo.resolutionMultiplier );
						rects.Add( n.Attributes[ "name" ].Value, rc );
					}
				}
			}

			// Points
			nl = doc.GetElementsByTagName( "point" );

			if ( nl != null )
			{
				foreach ( XmlNode n in nl )
				{
					// This one has values specified as such:
					// x,y

					// Only points for this screen size are allowed.
					XmlAttribute attr = n.ParentNode.Attributes[ "screenType" ];

					// Same rule as rects: the parent must carry screenType or this throws.
					if ( attr.Value == screenTypeName )
					{
						string[] nums = n.Attributes[ "value" ].Value.Split( ',' );
						// "5,7" at multiplier 2 gives the point (10,14).
						Point p = new Point(
							int.Parse( nums[ 0 ] ) *
								FarkleScreenInfo.resolutionMultiplier,
							int.Parse( nums[ 1 ] ) *
								FarkleScreenInfo.resolutionMultiplier );
						points.Add( n.Attributes[ "name" ].Value, p );
					}
				}
			}

			if ( !screenChangeOnly )
			{
				// Colors
				nl = doc.GetElementsByTagName( "color" );

				if ( nl != null )
				{
					foreach ( XmlNode n in nl )
					{
						// This one has values specified as such:
						// r,g,b
						string[] nums = n.Attributes[ "value" ].Value.Split( ',' );
						// Colors are not scaled or filtered by screen shape, so they load only on
						// a full load.
						Color c = Color.FromArgb(
							int.Parse( nums[ 0 ] ),
							int.Parse( nums[ 1 ] ),
							int.Parse( nums[ 2 ] ) );
						colors.Add( n.Attributes[ "name" ].Value, c );
					}
				}

				// Fonts
				nl = doc.GetElementsByTagName( "font" );

				if ( nl != null )
				{
					foreach ( XmlNode n in nl )
					{
						// This one has values specified as such:
						// family,size,style
						string[] fields = n.Attributes[ "value" ].Value.Split( ',' );
						FontFamily ff;

						// Any unrecognised family name falls back to the generic sans-serif
						// family.
						switch ( fields[ 0 ] )
						{
							case "GenericMonospace":
								ff = FontFamily.GenericMonospace;
								break;

							case "GenericSerif":
								ff = FontFamily.GenericSerif;
								break;

							default:
								ff = FontFamily.GenericSansSerif;
								break;
						}

						FontStyle fs;

						// Only one style per font; unknown names give Regular.
						switch ( fields[ 2 ] )
						{
							case "Bold":
								fs = FontStyle.Bold;
								break;

							case "Italic":
								fs = FontStyle.Italic;
								break;

							case "Strikeout":
								fs = FontStyle.Strikeout;
								break;

							case "Underline":
								fs = FontStyle.Underline;
								break;

							default:
								fs = FontStyle.Regular;
								break;
						}

						// Font sizes are not multiplied by the resolution multiplier.
						Font font = new Font( ff, float.Parse( fields[ 1 ] ),
						                      fs );
						fonts.Add( n.Attributes[ "name" ].Value, font );
					}
				}

				// Brushes
				nl = doc.GetElementsByTagName( "brush" );

				if ( nl != null )
				{
					foreach ( XmlNode n in nl )
					{
						// This one has values specified as such:
						// r,g,b
						string[] nums = n.Attributes[ "value" ].Value.Split( ',' );
						Color c = Color.FromArgb(
							int.Parse( nums[ 0 ] ),
							int.Parse( nums[ 1 ] ),
							int.Parse( nums[ 2 ] ) );
						SolidBrush brush = new SolidBrush( c );
						brushes.Add( n.Attributes[ "name" ].Value, brush );
					}
				}

				// Sounds
				nl = doc.GetElementsByTagName( "sound" );

				if ( nl != null )
				{
					foreach ( XmlNode n in nl )
					{
						Sound s = new Sound( a.GetManifestResourceStream(
							n.Attributes[ "value" ].Value ) );
						// A duplicate name in any section makes Add throw and stops the load part
						// way.
						sounds.Add( n.Attributes[ "name" ].Value, s );
					}
				}
			}
		}

		/// <summary>
		/// Gets a Color item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Color item.</returns>
		public Color GetColor( String name )
		{
			// A missing name makes the cast from null throw, unlike the reference-type getters
			// below, which return null.
			return ( Color ) colors[ name ];
		}

		/// <summary>
		/// Gets an Image item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Image item.</returns>
		public Image GetImage( String name )
		{
			return images[ name ] as Image;
		}
		/// <summary>
		/// Gets a Point item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Point item.</returns>
		public Point GetPoint( String name )
		{
			// Missing names throw on unboxing null, as with rects.
			return ( Point ) points[ name ];
		}

		/// <summary>
		/// Gets a Rectangle item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Rectangle item.</returns>
		public Rectangle GetRect( String name )
		{
			return ( Rectangle ) rects[ name ];
		}

		/// <summary>
		/// Gets a Font item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Font item.</returns>
		public Font GetFont( String name )
		{
			return fonts[ name ] as Font;
		}

		/// <summary>
		/// Gets a Brush item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Brush item.</returns>
		public Brush GetBrush( String name )
		{
			return brushes[ name ] as Brush;
		}

		/// <summary>
		/// Gets a Sound item defined in the theme XML file.
		/// </summary>
		/// <param name="name">Element name in the XML.</param>
		/// <returns>Sound item.</returns>
		public Sound GetSound( String name )
		{
			return sounds[ name ] as Sound;
		}

		protected String themeName;
		protected HybridDictionary colors = new HybridDictionary();
		protected HybridDictionary images = new HybridDictionary();
		protected HybridDictionary rects = new HybridDictionary();
		protected HybridDictionary points = new HybridDictionary();
		protected HybridDictionary fonts = new HybridDictionary();
		protected HybridDictionary brushes = new HybridDictionary();
		protected HybridDictionary sounds = new HybridDictionary();

		public const string themesPath = "ObleVia.Farkle.Resources.Themes.";

		private static FarkleTheme instance = null;
	}
}
