#region Using Directives

using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

#endregion

namespace ObleVia
{
	/// <summary>
	///This class provides various helper methods intended to make utility tasks
	///easier to perform.
	///
	/// </summary>
	public class Utility
	{
		/// <summary>
		/// Created on first use by the Random property and shared by every caller, so all unseeded
		/// randomness in the game comes from one sequence.
		/// </summary>
		private static Random randomInst;

		/// <summary>
		/// Gets the default instance of the Random class.
		/// 
		///Use this instance of Random when you don't need a specific seed value.
		///If you need a seed value, create your own instance of Random and pass
		///in the seed.
		/// </summary>
		public static Random Random
		{
			get
			{
				// Lazy creation is not guarded by a lock; two threads reaching this at once could
				// each create an instance.
				if ( randomInst == null )
				{
					randomInst = new Random();
				}

				return randomInst;
			}
		}

		/// <summary>
		/// Gets a Point whose x and y values correspond to the upper-left corner
		///of where the specified text would be drawn.
		///
		/// </summary>
		/// <param name="gx"> Graphics object for measuring the space the text would consume.
		/// </param>
		/// <param name="text"> The string to measure.
		/// </param>
		/// <param name="font"> The font you intend to draw the text in.
		/// </param>
		/// <param name="dest"> The bounding rectangle for the area in which you intend to draw the
		///text.
		/// </param>
		/// <param name="hAlign"> Horizontal alignment.
		/// </param>
		/// <param name="vAlign"> Vertical alignment.
		/// </param>
		private static Point GetUpperLeftCorner( Graphics gx,
		                                         String text, Font font, Rectangle dest, DrawStringHAlign hAlign,
		                                         DrawStringVAlign vAlign )
		{
			// Left and Top alignment keep the destination's own X and Y, so no measuring is needed
			// for that case.
			Point p = new Point( dest.X, dest.Y );

			if ( ( hAlign == DrawStringHAlign.Left ) &&
			     ( vAlign == DrawStringVAlign.Top ) )
				return p;

			// MeasureString returns floats; the casts below truncate, so a 20.7-wide string is
			// treated as 20 pixels.
			SizeF sz = gx.MeasureString( text, font );

			switch (hAlign)
			{
				case DrawStringHAlign.Right:
					p.X = dest.Right - ( int ) sz.Width;
					break;

				case DrawStringHAlign.Center:
					// Centering splits the spare width evenly: a 100-wide rect and 40-wide text
					// give X = dest.X + 30. Text wider than the rect gives a negative offset and
					// starts left of dest.X.
					p.X = dest.X + ( dest.Width - ( int ) sz.Width ) / 2;
					break;
			}

			switch (vAlign)
			{
				case DrawStringVAlign.Bottom:
					// Bottom alignment puts the text's measured height flush with dest.Bottom, so
					// tall text can start above dest.Y.
					p.Y = dest.Bottom - ( int ) sz.Height;
					break;

				case DrawStringVAlign.Center:
					p.Y = dest.Y + ( dest.Height - ( int ) sz.Height ) / 2;
					break;
			}

			return p;
		}

		// Draws text using the specified horizontal and vertical alignment.
		// Optionally clips the text to the specified destination rectangle.

		/// <summary>
		/// Draws the specified string.
		/// </summary>
		/// <param name="gx"> Graphics context.
		/// </param>
		/// <param name="text"> String to draw
		/// </param>
		/// <param name="font"> Font to use
		/// </param>
		/// <param name="foreground"> Brush for drawing the text.
		/// </param>
		/// <param name="background"> Brush for drawing the background (optional).
		/// </param>
		/// <param name="dest"> Rectangle for drawing the text and (optionally) the background.
		/// </param>
		/// <param name="hAlign"> Horizontal alignment.
		/// </param>
		/// <param name="vAlign"> Vertical alignment.
		/// </param>
		/// <param name="clip"> If true, clip the text to the bounds of the destination rectangle.
		/// </param>
		public static void DrawString( Graphics gx, String text,
		                               Font font, Brush foreground, Brush background, Rectangle dest,
		                               DrawStringHAlign hAlign, DrawStringVAlign vAlign, Boolean clip )
		{
			// The position is computed before any background fill or clip change, so it depends
			// only on the text, font and rect.
			Point p = GetUpperLeftCorner( gx, text, font, dest, hAlign,
			                              vAlign );

			// A null background means the text is drawn over whatever is already on the surface.
			if ( background != null )
				gx.FillRectangle( background, dest );

			Region oldClip = null;

			if ( clip )
			{
				// The caller's clip is saved here so it can be put back after drawing; the new
				// region covers only dest.
				oldClip = gx.Clip;
				gx.SetClip( dest );
			}

			gx.DrawString( text, font, foreground, p.X, p.Y );

			if ( clip )
			{
				// An infinite saved clip means no clipping was in effect, so ResetClip restores
				// that state instead of assigning the saved region.
				if ( oldClip.IsInfinite( gx ) )
					gx.ResetClip();
				else
					gx.Clip = oldClip;
				oldClip.Dispose();
			}
		}

		// Draws text using Top+Left alignment. No clipping is performed.

		/// <summary> 
		/// Draws text that is surrounded by a shadow of a different color.
		///
		/// </summary>
		/// <param name="gx"> Graphics context
		/// </param>
		/// <param name="text"> String to draw
		/// </param>
		/// <param name="font"> Font
		/// </param>
		/// <param name="foreBrush">    Brush for drawing the text.
		/// </param>
		/// <param name="shadowBrush">  Brush for drawing the shadow.
		/// </param>
		/// <param name="p">    Top+Left coordinates for drawing the string.
		/// </param>
		public static void DrawShadowedText( Graphics gx, String text, Font font,
		                                     Brush foreBrush, Brush shadowBrush,
		                                     Point p )
		{
			// A 1x1 rectangle is enough because Left and Top alignment use only its X and Y, and
			// clipping is off.
			Rectangle r = new Rectangle( p.X, p.Y, 1, 1 );
			DrawShadowedText( gx, text, font, foreBrush, shadowBrush, r,
			                  DrawStringHAlign.Left, DrawStringVAlign.Top,
			                  false );
		}

		// Draws text using the specified horizontal and vertical alignment,
		// optionally clipping the text to the specified destination rect.

		/// <summary>
		/// Draws text that is surrounded by a shadow of a different color.
		///
		/// </summary>
		/// <param name="gx"> Graphics context
		/// </param>
		/// <param name="text"> String to draw
		/// </param>
		/// <param name="font"> Font
		/// </param>
		/// <param name="foreBrush">    Brush for drawing the text.
		/// </param>
		/// <param name="shadowBrush">  Brush for drawing the shadow.
		/// </param>
		/// <param name="dest"> Rectangle for drawing the text.
		/// </param>
		/// <param name="hAlign"> Horizontal alignment within the destination rect.
		/// </param>
		/// <param name="vAlign"> Vertical alignment within the destination rect.
		/// </param>
		/// <param name="clip"> 
		/// If <code>true</code>, clip the text to the bounds of the destination rectangle.
		///
		/// </param>
		public static void DrawShadowedText( Graphics gx, String text,
		                                     Font font, Brush foreBrush, Brush shadowBrush,
		                                     Rectangle dest, DrawStringHAlign hAlign,
		                                     DrawStringVAlign vAlign, Boolean clip )
		{
			// The shadow is offset to the bottom-right by the screen's
			// resolution multiplier.
			int resMult = Farkle.FarkleScreenInfo.resolutionMultiplier;
			// A copy is offset so the caller's dest is left as passed for the foreground pass.
			Rectangle shadowRect = new Rectangle( dest.X, dest.Y, dest.Width,
			                                      dest.Height );
			// At resolution multiplier 2 the shadow lands 2 pixels right and 2 down; at 1 it lands
			// 1 and 1.
			shadowRect.Offset( resMult, resMult );
			// The shadow is drawn first so the foreground text is painted over it.
			DrawString( gx, text, font, shadowBrush, null, shadowRect,
			            hAlign, vAlign, clip );
			DrawString( gx, text, font, foreBrush, null, dest, hAlign, vAlign,
			            clip );
		}


		/// <summary>
		/// Shuffles the specified array.  This can be used on an array of any type.
		///
		/// </summary>
		/// <param name="arrayToShuffle"> The array to shuffle.
		/// </param>
		public static void ShuffleArray( Array arrayToShuffle )
		{
			// Each pass swaps slot i with a randomly chosen slot from i to the end, so every order
			// is equally likely; the two indexes may be equal, making that pass a no-op. An empty
			// array is left unchanged.
			for ( int i = 0; i < arrayToShuffle.Length; i++ )
			{
				int swapIndex = Utility.Random.Next( i, arrayToShuffle.Length );
				Object tempObject = arrayToShuffle.GetValue( i );
				arrayToShuffle.SetValue( arrayToShuffle.GetValue( swapIndex ), i );
				arrayToShuffle.SetValue( tempObject, swapIndex );
			}
		}

		/// <summary>
		/// Gets the fully-qualified path to the specified assembly's folder.
		///
		/// </summary>
		/// <param name="a">The assembly whose path will be retrieved.
		/// </param>
		/// <returns> The path only, without the filename.
		/// </returns>
		public static String GetAssemblyPath( Assembly a )
		{
			// CodeBase is a URI-style string; its local path gives a plain file system folder.
			AssemblyName name = a.GetName();
			String codebase = new Uri( name.CodeBase ).LocalPath;
			return Path.GetDirectoryName( codebase );
		}

		/// <summary>
		/// Runs an exe
		/// </summary>
		/// <param name="exeName">Name of the exe to run.
		/// </param>
		/// <param name="cmdLine">Command line to pass to the exe
		/// </param>
		public static void CreateProcess( String exeName, String cmdLine )
		{
			// A zeroed 128-byte buffer is passed where the native call expects a startup-info
			// block.
			Byte[] startupInfo = new Byte[128];
			ProcessInfo pi = new ProcessInfo();
			// The native return value and the process information are not read, so a failed launch
			// raises nothing here.
			CreateProcess( exeName, cmdLine, IntPtr.Zero, IntPtr.Zero, 0, 0,
			               IntPtr.Zero, IntPtr.Zero, startupInfo, pi );
		}

		[DllImport( "CoreDll.dll" )]
		private static extern int CreateProcess( String imageName,
		                                         String cmdLine,
		                                         IntPtr lpProcessAttributes,
		                                         IntPtr lpThreadAttributes,
		                                         int boolInheritHandles,
		                                         int dwCreationFlags,
		                                         IntPtr lpEnvironment,
		                                         IntPtr lpszCurrentDir,
		                                         /*                LPSTARTUPINFO */
		                                         byte[] si, /*     LPPROCESS_INFORMATION*/
		                                         ProcessInfo pi );

		/// <summary>
		/// Field order and types follow the native process-information layout that CreateProcess
		/// fills in.
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		private class ProcessInfo
		{
				IntPtr hProcess;
				IntPtr hThread;
				Int32 ProcessId;
				Int32 ThreadId;
		}

		public enum DrawStringHAlign
		{
			Left,
			Center,
			Right
		}

		public enum DrawStringVAlign
		{
			Top,
			Center,
			Bottom
		}
	}
}
