using System.Windows.Forms;

namespace ObleVia.Farkle
{
	// a global singleton input manager that doesn't rely on mouse
	// capture stuff in forms
	// each component will put a sink to this manager instead of recieveing control directly
	// from this form and de-multiplexing by checking which rectangle was hit
	public class PlayerInput
	{
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseMove;
		public event MouseEventHandler MouseUp;
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;

		/// <summary>
		/// Created lazily on first access to Current. The constructor is protected, so other code
		/// goes through Current.
		/// </summary>
		static PlayerInput instance;
		Panel inputSink;
		Control control;

		public static PlayerInput Current
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayerInput();
				}
				return instance;
			}
		}

		protected PlayerInput()
		{
		}

		// a control is passed in whose input events are forwarded by this manager
		public void Initialize(Control c)
		{
			// Handlers are added and never removed. Calling this again with the same control
			// forwards each event twice.
			control = c;

			control.MouseDown += new MouseEventHandler(HandleMouseDown);
			control.MouseMove += new MouseEventHandler(HandleMouseMove);
			control.MouseUp += new MouseEventHandler(HandleMouseUp);
			control.KeyDown += new KeyEventHandler(HandleKeyDown);
			control.KeyUp += new KeyEventHandler(HandleKeyUp);
		}

		void HandleMouseDown(object sender, MouseEventArgs e)
		{
			// Events are re-raised with the original sender and arguments.
			if (MouseDown != null)
			{
				MouseDown(sender, e);
			}
		}

		void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if (MouseMove != null)
			{
				MouseMove(sender, e);
			}
		}

		void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if (MouseUp != null)
			{
				MouseUp(sender, e);
			}
		}

		void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (KeyDown != null)
			{
				KeyDown(sender, e);
			}
		}

		void HandleKeyUp(object sender, KeyEventArgs e)
		{
			if (KeyUp != null)
			{
				KeyUp(sender, e);
			}
		}

		// when disabled, a hidden panel captures the mouse to disable all input
		public bool Enabled
		{
			get
			{
				// True exactly when no sink panel exists.
				return inputSink == null;
			}

			set
			{
				if (value == false)
				{
					// create the input sink
					if (inputSink == null)
					{
						// Only the mouse is captured, so key events from the control are still
						// forwarded. Disabling twice keeps the first panel.
						inputSink = new Panel();
						inputSink.Visible = false;
						inputSink.Capture = true;
					}
				}
				else
				{
					// kill the input sink
					if (inputSink != null)
					{
						inputSink.Capture = false;
						inputSink.Dispose();
						inputSink = null;
					}
				}
			}
		}
	}
}
