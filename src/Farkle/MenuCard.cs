using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using ObleVia;

namespace ObleVia.Farkle
{
	public class MenuCard : GameCardBase
	{
		private EgImage backgroundImage;

		private FarkleCard farkleCard;

		private MenuCardDieSprite[] dieSprites = new MenuCardDieSprite[6];

		private MenuNewGameButtonSprite newGameSprite;
		private MenuHelpButtonSprite	helpSprite;

		private ISprite lastSprite;

		private Delay delayBeforeNextRoll;

		private SoundManager	soundMgr;

		private FpsSprite fpsSprite;

		private string versionString = "";

		private bool showingInputHighlight = false;
		private bool highlightPlayButton = true;

		// Implementation for derived GameCardBase class
		public override void Initialize(Control host)
		{
			base.Initialize(host);

			// The first delay is set to 1000 in InitSprites; 3000 is replaced before it is ever
			// used.
			delayBeforeNextRoll = new Delay(3000);

			// Load and initialize resources
			backgroundImage = new EgImage(FarkleTheme.Current.GetImage("BackgroundMenu"));
			InitSprites();
			InitSoundManager();

			// The sound manager must exist before this, so InitSoundManager runs first.
			if(Configuration.Current.registered)
			{
				soundMgr.PlaySound("TAG02");
			}

			ComputeVersionString();
		}

		private void ComputeVersionString()
		{
			versionString = "Version " + Configuration.Current.versionString;
			if(Configuration.Current.registered)
			{
				versionString += " (Registered)";
			}
			else
			{
				versionString += " (Unregistered Trial)";
			}
		}

		// Implementation for derived GameCardBase class
		public override void Dispose()
		{
			if(farkleCard != null)
			{
				farkleCard.Dispose();
				farkleCard = null;
			}

			// Every die sprite is created in InitSprites, so Dispose assumes Initialize has
			// already run.
			foreach(DieSprite die in dieSprites)
			{
				die.Dispose();
			}

			newGameSprite.Dispose();
			helpSprite.Dispose();
			soundMgr.Dispose();
			backgroundImage.Dispose();
			fpsSprite.Dispose();
			base.Dispose();
		}

		public void Abort()
		{
			if(farkleCard != null)
			{
				// The game is ended before it is disposed, so GameOver handlers still run on a
				// live card.
				farkleCard.EndGame();
				farkleCard.Dispose();
				farkleCard = null;
			}
		}

		protected void InitSoundManager()
		{
			soundMgr = new SoundManager();
			soundMgr.AddFromResource("TAG02", System.Reflection.Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.tag02.wav");
		}

		// Initializes dice sprites and button sprites
		protected void InitSprites()
		{
			newGameSprite = new MenuNewGameButtonSprite();
			helpSprite = new MenuHelpButtonSprite();

			// Reset die IDs so they will alway appear the same
			FarkleDie.ResetIDGenerator();

			// Create dice sprites
			for(byte i = 0; i < dieSprites.Length; i++)
			{
				dieSprites[i] = new MenuCardDieSprite(new FarkleDie());
				dieSprites[i].Die.Roll();
			}

			fpsSprite = new FpsSprite(FarkleTheme.Current.GetFont("NORMAL"), FarkleTheme.Current.GetBrush("BLACK"));

			// Wait one second before rolling dice the first time
			// The delay before rolling is really used to determine how often to roll the dice.
			delayBeforeNextRoll.Reset(1000);
		}

		// Implements implementation in GameCardBase
		protected override void UpdateNextFrame(int ticks)
		{
			if(farkleCard != null)
			{
				// If the game card has quit, just delete it: we're back...
				if(farkleCard.Done)
				{
					// Once the game card finishes, it is disposed and the menu takes over updating
					// again on the next frame.
					farkleCard.Dispose();
					farkleCard = null;
				}

				// While a game is running, the menu's own sprites and roll timer stay frozen.
				return;
			}
			else
			{
				if(Configuration.Current.showFrameRate)
				{
					fpsSprite.Update(ticks);
				}

				newGameSprite.Update(ticks);
				helpSprite.Update(ticks);
				foreach(DieSprite die in dieSprites)
				{
					die.Update(ticks);
				}

				delayBeforeNextRoll.Update(ticks);
				if(delayBeforeNextRoll.Done)
				{
					// Randomly assign the dice faces
					int[] faceValues = {0, 1, 2, 3, 4, 5};

					Utility.ShuffleArray(faceValues);
			
					// Create random roll sequence for each die
					for(int i = 0; i < dieSprites.Length; i++)
					{
						DieSprite ds = dieSprites[i];
						ds.Die.Roll();
						// Each die gets a distinct offset that is a multiple of 50, from 0 to 250,
						// so the dice settle one after another instead of all at once.
						ds.Roll(50 * faceValues[i]);
					}
					
					// Next roll happens four seconds later
					delayBeforeNextRoll.Reset(4000);
				}
			}
		}

		// Implements implementation in GameCardBase
		protected override void RenderNextFrame(Graphics gx)
		{
			// Don't update menu while running game card
			if(farkleCard != null)
			{
				return;
			}

			// Fill in background
			gx.FillRectangle(FarkleTheme.Current.GetBrush("BACKGROUND"), host.ClientRectangle);
			backgroundImage.Render(gx, FarkleTheme.Current.GetPoint("Menu.BitmapPos").X, FarkleTheme.Current.GetPoint("Menu.BitmapPos").Y);
			
			// Render frame rate, if necessary
			if(Configuration.Current.showFrameRate)
			{
				fpsSprite.Render(gx);
			}

			newGameSprite.Render(gx);
			helpSprite.Render(gx);

			// Render highlight around input item?
			if(showingInputHighlight)
			{
				// A new image is built, and released, on every frame the highlight shows; magenta
				// is the transparent key colour.
				EgImage highlight = new EgImage(FarkleTheme.Current.GetImage("HighlightButton"), Color.FromArgb(255, 0, 255));

				if(highlightPlayButton)
				{
					highlight.Render(gx, FarkleTheme.Current.GetPoint("Menu.HighlightNewGameButtonPos").X, FarkleTheme.Current.GetPoint("Menu.HighlightNewGameButtonPos").Y);
				}
				else
				{
					highlight.Render(gx, FarkleTheme.Current.GetPoint("Menu.HighlightHelpButtonPos").X, FarkleTheme.Current.GetPoint("Menu.HighlightHelpButtonPos").Y);
				}
				highlight.Dispose();
			}

			foreach(DieSprite die in dieSprites)
			{
				die.Render(gx);
			}

			// Draw version string at the bottom
			Utility.DrawString(gx, versionString, FarkleTheme.Current.GetFont("NORMAL"), FarkleTheme.Current.GetBrush("BLACK"), null, FarkleTheme.Current.GetRect("Menu.VersionStringRect"), Utility.DrawStringHAlign.Center, Utility.DrawStringVAlign.Bottom, true);
		}

		// Implements implementation in GameCardBase (pass along to new game card)
		public override void HandleMouseDown(object sender, MouseEventArgs e)
		{
			if(farkleCard != null)
			{
				farkleCard.HandleMouseDown(sender, e);
				return;
			}

			// A click that lands on neither button clears the press, and it also hides the
			// keyboard highlight.
			lastSprite = null;
			showingInputHighlight = false;
			if(newGameSprite.Contains(e.X, e.Y))
			{
				lastSprite = newGameSprite;
				newGameSprite.IsPressed = true;
			}
			else if(helpSprite.Contains(e.X, e.Y))
			{
				lastSprite = helpSprite;
				helpSprite.IsPressed = true;
			}
		}

		// Implements implementation in GameCardBase (pass along to new game card)
		public override void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if(farkleCard != null)
			{
				farkleCard.HandleMouseMove(sender, e);
				return;
			}

			// Only the button first pressed follows the pointer, so dragging off it releases it
			// visually and dragging back presses it again.
			if(lastSprite == newGameSprite)
			{
				if(newGameSprite.Contains(e.X, e.Y))
				{
					newGameSprite.IsPressed = true;
				}
				else
				{
					newGameSprite.IsPressed = false;
				}
			}
			else if(lastSprite == helpSprite)
			{
				if(helpSprite.Contains(e.X, e.Y))
				{
					helpSprite.IsPressed = true;
				}
				else
				{
					helpSprite.IsPressed = false;
				}
			}
		}

		// Implements implementation in GameCardBase
		// Sees if a particular control was hit, and takes appropriate action
		public override void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if(farkleCard != null)
			{
				farkleCard.HandleMouseUp(sender, e);
				return;
			}

			// The action fires only if the release lands on the same button that was pressed,
			// which lets a user cancel by dragging away.
			if((lastSprite == null) || !lastSprite.Contains(e.X, e.Y))
			{
				lastSprite = null;
				return;
			}
			else
			{
				if(lastSprite == newGameSprite)
				{
					lastSprite = null;
					newGameSprite.IsPressed = false;
					NewGame();
					return;
				}
				else if(lastSprite == helpSprite)
				{
					lastSprite = null;
					helpSprite.IsPressed = false;
					ShowHelp();
				}
			}
		}

		// Pass along to new game card
		public override void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if(farkleCard != null)
			{
				farkleCard.HandleKeyDown(sender, e);
			}
		}
		
		// Pass along to new game card
		public override void HandleKeyUp(object sender, KeyEventArgs e)
		{
			if(farkleCard != null)
			{
				farkleCard.HandleKeyUp(sender, e);
				return;
			}

			// We handle certain arrow and space keys (as user interaction)
			if((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Up) ||
				(e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Down) )
			{
				// The first arrow key only shows the highlight; later ones toggle between the two
				// buttons.
				if(!showingInputHighlight)
				{
					showingInputHighlight = true;
				}
				else
				{
					highlightPlayButton = !highlightPlayButton;
				}
				e.Handled = true;
			}
			else if(e.KeyCode == Keys.Return)
			{
				if(!showingInputHighlight)
				{
					showingInputHighlight = true;
					// The first Return only shows the highlight, so a stray key press does not
					// start a game.
					return;
				}
				
				if(highlightPlayButton)
				{
					NewGame();
				}
				else if(highlightPlayButton == false)
				{
					ShowHelp();
				}
			}
        }

		private void NewGame()
		{
			// The menu timer is paused because the game card runs its own timer and draws to the
			// same host.
			Pause();
			// If the game card hasn't been created yet, create it (otherwise we're returning
			// from a game, so just run it again)
			if(farkleCard == null)
			{
				farkleCard = new FarkleCard();
				farkleCard.Initialize(host);
				farkleCard.Run();
				// The card is run before NewGame is called; the flag tells it whether it is being
				// reused.
				farkleCard.NewGame(false);
			}
			else
			{
				farkleCard.NewGame(true);
			}
			return;
		}

		private void ShowHelp()
		{
			string exePath = Utility.GetAssemblyPath(Assembly.GetExecutingAssembly());
			// The help file is expected next to the executable.
			Utility.CreateProcess("\\windows\\iexplore.exe", Path.Combine(exePath, "FarkleHelp.htm"));
		}

		public bool InGame
		{
			get
			{
				if((farkleCard != null) && farkleCard.InGame)
				{
					return true;
				}

				return false;
			}
		}

		// Implements implementation in GameCardBase (pass along to new game card)
		public override bool HandleMenuItem(string text, MenuItem menuItem)
		{
			if(text.ToUpper() == "NEW GAME")
			{
				NewGame();
				return true;
			}
			else if(text.ToUpper() == "OPTIONS...")
			{
				OptionsForm optionsForm = new OptionsForm(farkleCard != null ? farkleCard.InGame : false);
				DialogResult result = optionsForm.ShowDialog();
			
				// "Abort" means that the new options would cause a current game to end prematurely: we need to end it...
				if(farkleCard != null)
				{
					// Abort from the options dialog means the new settings cannot apply to the
					// game in progress.
					if(result == DialogResult.Abort)
					{
						farkleCard.EndGame();
					}
				}

				return true;
			}
			else if(text.ToUpper() == "CONTENTS...")
			{
				ShowHelp();
				return true;
			}
			else if(text.ToUpper() == "REGISTRATION...")
			{
				RegisterForm registerForm = new RegisterForm();
				registerForm.ShowDialog();
				// Refreshed so the version line shows any change in registration state.
				ComputeVersionString();
			}
			// Registration falls through to return false even though the dialog was shown.
			return false;
		}
	} // Menu card
} // Namespace
