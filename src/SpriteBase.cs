using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace ObleVia
{
	/// <summary>
	///  Base class for a sprite.
	/// </summary>
	/// <remarks>You only need to override the Update and Render methods to implement a simple sprite. If you want to have sprite
	/// types with complex behavior, override the Initialize and Dispose members.
	/// </remarks>
	public abstract class SpriteBase : ISprite, IDisposable
	{
		/// <summary>
		/// Member containing sprite's position and dimensions.
		/// </summary>
		protected Rectangle dimensions = new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// Member storing sprite's state information.
		/// </summary>
		protected string state = "";

		/// <summary>
		/// Method called to update the sprite before rendering.
		/// </summary>
		/// <param name="ticks">Current number of ticks.</param>
		public abstract void Update(int ticks);

		/// <summary>
		/// Method called to render the sprite (after updating).
		/// </summary>
		/// <param name="gx">Graphics instance (from other object) to render into.</param>
		public abstract void Render(Graphics gx);
		
		/// <summary>
		/// Use to initialize object.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Empty by default, so subclasses that hold images or fonts must override it to release
		/// them.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// The default implementation returns true if a point, specified by coordinates, lies within the member 
		/// dimensions. You can override it to provide fancier behavior
		/// </summary>
		/// <param name="x">x coordinate of the point to test.</param>
		/// <param name="y">y coordinate of the point to test.</param>
		/// <returns>True if the sprite was "hit", false otherwise.</returns>
		public virtual bool Contains(int x, int y)
		{
			// Uses the stored dimensions, so a subclass that overrides Width or Height without
			// updating them still hit-tests against the old size.
			return dimensions.Contains(x, y);
		}

		/// <summary>
		/// The x position of the top-left corner of the sprite.
		/// </summary>
		public int X
		{
			get
			{
				return dimensions.X;
			}
			set
			{
				dimensions.X = value;
			}
		}

		/// <summary>
		/// The y position of the top-left corner of the sprite.
		/// </summary>
		public int Y
		{
			get
			{
				return dimensions.Y;
			}
			set
			{
				dimensions.Y = value;
			}
		}

		/// <summary>
		/// Sets and returns the width of the sprite area. If not overridden, this member simply sets or returns the width
		/// stored in the sprite's dimensions.
		/// </summary>
		public virtual int Width
		{
			get
			{
				return dimensions.Width;
			}
			set
			{
				dimensions.Width = value;
			}
		}

		/// <summary>
		/// Sets and returns the height of the sprite area. If not overridden, this member simply sets or returns the height
		/// stored in the sprite's dimensions.
		/// </summary>
		public virtual int Height
		{
			get
			{
				return dimensions.Height;
			}
			set
			{
				dimensions.Height = value;
			}
		}

		/// <summary>
		/// Gets a string indicating the sprite's current state. The meaning of this string is sprite-dependent. You probably
		/// only need to override this member if you are writing a complex sprite class.
		/// </summary>
		public virtual string State
		{
			get
			{
				return state;
			}
			
		}

		/// <summary>
		/// Blocks until this object finishes (that is, reaches a desired state).
		/// </summary>
		/// <param name="desiredState">The desired state.</param>
		public virtual void WaitForState(string desiredState)
		{
			// Pumps the message loop while waiting, so timer ticks and input keep running and can
			// change state; if nothing ever sets the desired state, this never returns.
			while(state != desiredState)
			{
				Application.DoEvents();
				// Sleeping one millisecond per pass keeps the wait from spinning a core at full
				// speed.
				Thread.Sleep(1);
			}
		}
	}
}
