#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

#endregion

// --
// Class Definition
// --

namespace ObleVia.Farkle
{
	/// <summary>
	/// The main form used by the Window's platform.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		// --
		// Private Variables
		// --

		private System.Windows.Forms.MenuItem MenuGame;
		private System.Windows.Forms.MenuItem MenuHelp;
		private System.Windows.Forms.MenuItem MenuHelpAbout;
		private System.Windows.Forms.MenuItem MenuGameNewGame;
		private System.Windows.Forms.MenuItem MenuGameExit;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem MenuGameOptions;
		private System.Windows.Forms.MenuItem MenuGameRegistration;
		private System.Windows.Forms.MenuItem MenuHelpContents;

		/// <summary>
		/// Used to track the current card games that are being played.
		/// </summary>
		private IGameCard gameCard;

		// --
		// Construction
		// --

		/// <summary>
		/// Initializes a MainForm instance, setting up all of the controls.
		/// </summary>
		public MainForm()
		{
			// Windows Forms Initialization
			InitializeComponent();
		}

		// --
		// Overrides
		// --

		/// <summary>
		/// Destroys controls which need destruction.
		/// </summary>
		/// <param name="disposing">true if Dispose was called by application code, false otherwise.</param>
		protected override void Dispose(bool disposing)
		{
			// gameCard is still null if the form is disposed before Load has run. A running card
			// is paused before it is disposed.
			if (gameCard != null)
			{
				gameCard.Pause();
				gameCard.Dispose();
			}
			// The theme is disposed after the card, since the card may still use theme resources
			// while it pauses and disposes.
			FarkleTheme.Current.Dispose();
			base.Dispose(disposing);
		}
				
		// --
		// Windows Forms Code
		// --

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.MenuGame = new System.Windows.Forms.MenuItem();
			this.MenuGameNewGame = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.MenuGameOptions = new System.Windows.Forms.MenuItem();
			this.MenuGameRegistration = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.MenuGameExit = new System.Windows.Forms.MenuItem();
			this.MenuHelp = new System.Windows.Forms.MenuItem();
			this.MenuHelpContents = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.MenuHelpAbout = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.MenuGame);
			this.mainMenu1.MenuItems.Add(this.MenuHelp);
			// 
			// MenuGame
			// 
			this.MenuGame.MenuItems.Add(this.MenuGameNewGame);
			this.MenuGame.MenuItems.Add(this.menuItem3);
			this.MenuGame.MenuItems.Add(this.MenuGameOptions);
			this.MenuGame.MenuItems.Add(this.MenuGameRegistration);
			this.MenuGame.MenuItems.Add(this.menuItem4);
			this.MenuGame.MenuItems.Add(this.MenuGameExit);
			this.MenuGame.Text = "Game";
			// 
			// MenuGameNewGame
			// 
			this.MenuGameNewGame.Text = "New Game";
			this.MenuGameNewGame.Click += new System.EventHandler(this.MenuGameNewGame_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// MenuGameOptions
			// 
			this.MenuGameOptions.Text = "Options...";
			this.MenuGameOptions.Click += new System.EventHandler(this.MenuGameOptions_Click);
			// 
			// MenuGameRegistration
			// 
			this.MenuGameRegistration.Text = "Registration...";
			this.MenuGameRegistration.Click += new System.EventHandler(this.MenuGameRegistration_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "-";
			// 
			// MenuGameExit
			// 
			this.MenuGameExit.Text = "Exit";
			this.MenuGameExit.Click += new System.EventHandler(this.MenuGameExit_Click);
			// 
			// MenuHelp
			// 
			this.MenuHelp.MenuItems.Add(this.MenuHelpContents);
			this.MenuHelp.MenuItems.Add(this.menuItem5);
			this.MenuHelp.MenuItems.Add(this.MenuHelpAbout);
			this.MenuHelp.Text = "Help";
			// 
			// MenuHelpContents
			// 
			this.MenuHelpContents.Text = "Contents...";
			this.MenuHelpContents.Click += new System.EventHandler(this.MenuHelpContents_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// MenuHelpAbout
			// 
			this.MenuHelpAbout.Text = "About...";
			this.MenuHelpAbout.Click += new System.EventHandler(this.MenuHelpAbout_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "Farkle";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.ResumeLayout(false);
		}
		
		// --
		// Program Entry Point
		// --

		/// <summary>
		/// Program entry point.
		/// </summary>
		static void Main() 
		{
			System.Windows.Forms.Application.Run(new MainForm());
		}
		
		// --
		// Loading and Closing
		// --

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Initialize input routing
			PlayerInput input = PlayerInput.Current;
			// Input must be bound to this form before handlers are attached. The handlers below
			// forward to whichever card is current, so they survive card replacement on resize.
			input.Initialize(this);
			input.MouseDown += new MouseEventHandler(HandleMouseDown);
			input.MouseMove += new MouseEventHandler(HandleMouseMove);
			input.MouseUp += new MouseEventHandler(HandleMouseUp);
			input.KeyDown += new KeyEventHandler(HandleKeyDown);
			input.KeyUp += new KeyEventHandler(HandleKeyUp);

			// Start the game system
			gameCard = new MenuCard();

			// Initialize and start
			gameCard.Initialize(this);
			// The card is initialized and run before the trial notice appears, so the game screen
			// is live behind the message box.
			gameCard.Run();

			// Startup warning...
			if (!Configuration.Current.registered)
			{
				// This shows on every start while Configuration.Current.registered is false.
				MessageBox.Show("Welcome to the Farkle Trial! Registering will remove this startup message. The Game > Registration menu option contains more information on registering. Thanks for playing!", "Unregistered Copy", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
		}

		// --
		// Menu Callers etc.
		// --

		/// <summary>
		/// Enables menu items.
		/// </summary>
		private void EnableMenu()
		{
			foreach (System.Windows.Forms.MenuItem menuItem in this.mainMenu1.MenuItems)
			{
				menuItem.Enabled = true;
			}
		}
		
		/// <summary>
		/// Disables menu items.
		/// </summary>
		private void DisableMenu()
		{
			foreach (System.Windows.Forms.MenuItem menuItem in this.mainMenu1.MenuItems)
			{
				menuItem.Enabled = false;
			}
		}

		// --
		// Generic Menu Handling
		// --

		/// <summary>
		/// Handles a generic menu event.
		/// </summary>
		/// <param name="menuItem">MenuItem which was clicked.</param>
		private void GenericMenuHandler(MenuItem menuItem)
		{
			// Menu items are dispatched to the card by their display text, so renaming a menu
			// caption changes which action the card sees.
			if (gameCard != null)
			{
				gameCard.HandleMenuItem(menuItem.Text, menuItem);
			}
		}

		/// <summary>
		/// Handles a generic toolbar button click event.
		/// </summary>
		/// <param name="toolBarButton">The button clicked.</param>
		private void GenericToolBarHandler(ToolBarButton toolBarButton)
		{
			if (gameCard != null)
			{
				// Toolbar buttons are identified to the card by their image index as a string, for
				// example "3".
				gameCard.HandleToolBarButton(toolBarButton.ImageIndex.ToString(), toolBarButton);
			}
		}

		/// <summary>
		/// New Game, Options, Registration and Contents all go to the card. Only Exit and About are
		/// handled by the form itself.
		/// </summary>
		private void MenuGameNewGame_Click(object sender, System.EventArgs e)
		{
			GenericMenuHandler(sender as MenuItem);
		}

		private void MenuGameExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void MenuGameOptions_Click(object sender, System.EventArgs e)
		{
			GenericMenuHandler(sender as MenuItem);
		}

        private void MenuGameRegistration_Click(object sender, System.EventArgs e)
		{
			GenericMenuHandler(sender as MenuItem);
		}

		/// <summary>
		/// The About dialog is modal. The game's input keeps going to the card only once the dialog
		/// is closed.
		/// </summary>
		private void MenuHelpAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.ShowDialog();
			aboutForm.Dispose();
		}

		#region Screen Drawing
		
		/// <summary>
		/// Stops this control from drawing its background.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Stops this control by default from drawing.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
		}
		
		#endregion

		#region Input Routing
		
		/// <summary>
		/// Forwards a mouse down event.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">MouseEvent information.</param>
		private void HandleMouseDown(object sender, MouseEventArgs e)
		{
			// Input can arrive before Load creates the card, so each forwarder checks gameCard for
			// null.
			if (gameCard != null)
			{
				gameCard.HandleMouseDown(sender, e);
			}
		}

		/// <summary>
		/// Forwards a mouse move event.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">MouseEvent information.</param>
		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if (gameCard != null)
			{
				gameCard.HandleMouseMove(sender, e);
			}
		}

		/// <summary>
		/// Forwards a mouse up event.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">MouseEvent information.</param>
		private void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if (gameCard != null)
			{
				gameCard.HandleMouseUp(sender, e);
			}
		}

		/// <summary>
		/// Forwards a key down event.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">KeyEvent information.</param>
		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (gameCard != null)
			{
				gameCard.HandleKeyDown(sender, e);
			}
		}

		/// <summary>
		/// Forwards a key up event.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">KeyEvent information.</param>
		private void HandleKeyUp(object sender, KeyEventArgs e)
		{
			if (gameCard != null)
			{
				gameCard.HandleKeyUp(sender, e);
			}
		}	
				
		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			GenericToolBarHandler(e.Button);
		}
		
		#endregion

		private void MenuHelpContents_Click(object sender, System.EventArgs e)
		{
			GenericMenuHandler(sender as MenuItem);
		}

		private void MainForm_Resize(object sender, EventArgs e)
		{
			// Refresh the screen info
			FarkleScreenInfo.Refresh();

			// Make sure we actually need to do this...
			if (FarkleScreenInfo.screenType == FarkleTheme.Current.SavedScreenType)
			{
				this.Invalidate();
				return;
			}
			// Read InGame before the card is torn down, because the notice below should appear
			// only if a game was under way, not when the menu was showing.
			bool inGame = false;
			if (this.gameCard != null)
			{
				// Note whether a game is under way
				inGame = (gameCard as MenuCard).InGame;

				// Kill the lower subsystem
				gameCard.Pause();
				(gameCard as MenuCard).Abort();
				// The order is pause, abort, then dispose. The old card must be fully stopped
				// before the theme switches screens and a new card is built.
				gameCard.Dispose();
			}
					
			// Handle screen change
			FarkleTheme.Current.HandleScreenChange();
					
			// Start the game system
			gameCard = new MenuCard();

			// Initialize and start
			gameCard.Initialize(this);
			// The new card is always a fresh MenuCard, so any game in progress is lost. The
			// message below tells the player why.
			gameCard.Run();
			this.Invalidate();

			if (inGame)
			{
				MessageBox.Show("Your screen orientation has changed, which required a restart of the game.", "Orientation Change", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
		}
	}
}
