using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObleVia
{
	// Base implementation of a typical game card. Any card in a game program should use this class as its base.
	public abstract class GameCardBase : IGameCard, IDisposable
	{
		/// <summary>
		/// Set this before Initialize; the timer is created with the value it holds at that moment.
		/// </summary>
		protected byte fps = 30;
		protected string result = "";

		protected Control host = null;
		protected Screen screen = null;
		protected IGameTimer timer = null;

		protected bool done = false;

		public virtual void Initialize(Control host)
		{
			this.host = host;
			// The screen and timer exist only after Initialize, so Dispose, Run, Pause and setting
			// Fps all need it called first.
			screen = new Screen(host);
			timer = new EventBasedTimer(fps);
			timer.Notify += new TimerNotification(HandleTimer);
		}

		public virtual void Dispose()
		{
			// The timer is stopped before the screen it draws into is released.
			timer.Dispose();
			screen.Dispose();
		}

		public virtual void Run()
		{
			done = false;
			timer.Start();
		}

		public virtual void Pause()
		{
			timer.Stop();
		}

		public virtual bool Done
		{
			get
			{
				return done;
			}
		}

		public virtual string Result
		{
			get
			{
				return result;
			}
		}

		// This method is called for each frame of animation, and must be implemented by derived classes
		// the derived class must update all sprites.
		protected abstract void UpdateNextFrame(int ticks);

		// This method is called for each frame of animation, and must be implemented by derived classes
		// the derived class must render all sprites.
		protected abstract void RenderNextFrame(Graphics gx);

		public virtual byte Fps
		{
			get
			{
				return fps;
			}

			set
			{
				fps = value;
				// Throws before Initialize, because the timer is still null.
				timer.Fps = fps;
			}

		}

		// Event handler called when the timer notifies us it's time to update and the render the next frame
		protected virtual void HandleTimer(int ticks)
		{
			// Each frame is updated, then drawn into the back surface, then flipped; the flip must
			// come last or a half-drawn frame would show.
			UpdateNextFrame(ticks);
			RenderNextFrame(screen.DrawingSurface);
			screen.Flip();
		}
		
		// Event handler called when the mouse is clicked on the game form
		public virtual void HandleMouseDown(object sender, MouseEventArgs e)
		{
		}

		// Event handler called when the mouse is moved on the game form
		public virtual void HandleMouseMove(object sender, MouseEventArgs e)
		{
		}

		// Event handler called when the mouse button is released
		public virtual void HandleMouseUp(object sender, MouseEventArgs e)
		{
		}

		// Event handler called when a key is pressed down
		public virtual void HandleKeyDown(object sender, KeyEventArgs e)
		{
		}

		// Event handler called when a key stops being pressed
		public virtual void HandleKeyUp(object sender, KeyEventArgs e)
		{
		}

		// Event handler that allows derived classes to respond to menu items in the host application.
		// This method should be implemented by derived classes that wish to add/remove menu or toolbar items
		public virtual bool HandleMenuItem(string name, MenuItem menuItem)
		{
			// Returning false means the item was not handled.
			return false;
		}

		// Event handler that allows derived classes to respond to toolbar buttons in the host application.
		// This method should be implemented by derived classes that wish to add/remove menu or toolbar items
		public virtual bool HandleToolBarButton(string name, ToolBarButton toolBarButton)
		{
			return false;
		}

		// Event handler called by the host application when the screen resolution changes
		public virtual void HandleScreenChange()
		{
		}
	}
}
