/*
 * Runs the on-screen Farkle table. It turns engine events into sprite animations, sounds and
 * button states, draws each frame, sends mouse and keyboard input back into the engine, and makes
 * computer players move on a timer. Initialize builds the sprites and sounds, caches the static
 * playfield in a bitmap and hooks HandleFarkleEvents to the engine. After that, engine events such
 * as rolls, holds, passes and game end drive the sprites, and the delayed callback resumes play
 * when a watched animation is done. Each frame, UpdateNextFrame advances sprites and the computer
 * player, then RenderNextFrame copies the cached background and draws the live sprites over it.
 */
namespace ObleVia.Farkle
{
   using System;
   using System.Windows.Forms;
   using System.Collections;
   using System.Drawing;
   using System.Reflection;

   public class FarkleCard : GameCardBase
   {
      #region Members and properties

      private MarqueeTextSprite                 hintSprite;
      private PointerSprite                     pointerSprite;
      /// <summary>
      /// One sprite per engine die; InitSprites binds each to engine.Dice[i], and its Slot gives
      /// the on-screen position 0–5, which changes whenever the dice are sorted.
      /// </summary>
      private DieSprite[]                       dieSprites                 = new DieSprite[6];
      private ButtonSprite                      rollSprite;
      private ButtonSprite                      passSprite;
      private FpsSprite                         fpsSprite;
      private TextSprite                        playerNameSprite;
      private ThinkingSprite                    thinkingSprite;
      private ImageSprite                       scoringHelpButton;
      private FarkleEngine                      engine                     = new FarkleEngine();
      /// <summary>
      /// Divider k sits between slot k and slot k+1; a null entry means no divider there.
      /// UpdateDividerSprites creates them and ResetDividerSprites disposes and clears them.
      /// </summary>
      private DividerSprite[]                   dividerSprites             = new DividerSprite[5];
      /// <summary>
      /// Non-null only while the farkle animation plays; UpdateNextFrame and RenderNextFrame check
      /// it for null.
      /// </summary>
      private FarkledSprite                     farkledSprite;
      /// <summary>
      /// Exists only from GameOver until the next StartGame, so every input handler checks it for
      /// null.
      /// </summary>
      private ButtonSprite                      newGameSprite;
      /// <summary>
      /// Letter dice spelling GAME and OVER, updated and drawn only while no game is running.
      /// </summary>
      private GameOverDieSprite[]               gameOverSprites1           = new GameOverDieSprite[4];
      private GameOverDieSprite[]               gameOverSprites2           = new GameOverDieSprite[4];
      /// <summary>
      /// Set in WinnerDetermined and cleared on StartGame; PostGameOverHandler uses its presence to
      /// decide whether to check records.
      /// </summary>
      private WinnerSprite                      winnerSprite;
      private SoundManager                      soundMgr;
      /// <summary>
      /// The sprite that got the current mouse press, or null; mouse move and mouse up act only on
      /// it, so a press and release must land on the same sprite to count.
      /// </summary>
      private ISprite                           lastSprite;
      /// <summary>
      /// -1 means the computer-turn timer is not running; HandleComputerPlayer stores the first
      /// waiting frame's ticks here and acts once computerSpeed ticks have passed.
      /// </summary>
      private int                               computerStartTicks         = -1;
      private System.Drawing.Bitmap             backgroundBmp;
      /// <summary>
      /// Reset hands it a sprite, a state name and a handler, and UpdateNextFrame advances it each
      /// frame; this is how PostRollHandler, PostFarkleHandler and PostGameOverHandler get called
      /// after their animations.
      /// </summary>
      private SpriteStateDelayedCallback        delayedCallback            = new SpriteStateDelayedCallback();
      /// <summary>
      /// True when the computer should make its next move; every engine event clears it, and only
      /// DieHeldStatusChanged and a roll that did not farkle set it again.
      /// </summary>
      private bool                              waitingOnComputerPlayer;
      /// <summary>
      /// True once a key has revealed the keyboard highlight; any mouse press hides it again.
      /// </summary>
      private bool                              showingInputHighlight;
      /// <summary>
      /// -1 means nothing is highlighted; 0–5 are die slots, 6 is the Roll button and 7 is the Pass
      /// button.
      /// </summary>
      private int                               inputHighlightIndex        = -1;
      /// <summary>
      /// True only while the mouse is held on the scoring help button; the legend image is then
      /// drawn in place of the pointer.
      /// </summary>
      private bool                              showScoringLegend;
      #endregion

      #region Instantiation
      public FarkleCard() : base()
      {
      }
      #endregion

      #region Public methods
      public override void Initialize(Control host)
      {
         // InitSprites and the bitmap size read this.timer and this.screen, so both come after
         // base.Initialize.
         base.Initialize( host );

         this.InitSprites();
         this.InitSound();

         // The bitmap matches the screen size and holds the static playfield layer;
         // RefreshBackground redraws it and RenderNextFrame copies it first on every frame.
         this.backgroundBmp = new System.Drawing.Bitmap(this.screen.Size.Width, this.screen.Size.Height);
         this.RefreshBackground();

         // Hooked up last, once every sprite the handler touches exists.
         this.engine.GameEvents = new FarkleGameDelegate(HandleFarkleEvents);
      }

      public void NewGame(bool checkRegistration)
      {
         // An unregistered copy may only start a game when the caller passes checkRegistration
         // false; the Play! button and the Return key both pass true.
         if ( checkRegistration == true && Configuration.Current.registered == false )
         {
            MessageBox.Show("Because this copy of Farkle is unregistered, you must exit using the Game > Exit menu" +
               " and restart to begin a new game. Registering will allow you to play multiple games without" +
               " restarting.", "Unregistered Copy", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            return;
         }

         // InGame is tested first, so no dialog appears between games.
         if ( this.InGame == true && this.ValidateAbandonGame() == false )
         {
            // Game in progress, but user chose not to give up
            return;
         }

         // Clears any pending computer move or timer left from the game being replaced before the
         // engine restarts.
         this.computerStartTicks = -1;
         this.waitingOnComputerPlayer = false;
         this.engine.StartGame();
      }

      public void EndGame()
      {
         if ( this.engine.InGame == true )
         {
            this.engine.EndGame();
         }
         // Input and menus are re-enabled even when no game was running, which undoes a
         // DisablePlayerInput left over from a computer player's turn.
         this.EnablePlayerInput();
      }

      /// <summary>
      /// Reflects the engine's state; the card keeps no separate flag.
      /// </summary>
      public bool InGame
      {
         get
         {
            return this.engine.InGame;
         }
      }

      public bool ValidateAbandonGame()
      {
         // With no game in progress there is nothing to lose, so no dialog is shown.
         if ( this.engine.InGame == false )
         {
            return true;
         }

         DialogResult rval;
         rval = MessageBox.Show(
            "Are you sure you want to end this game?"
            , "Quit Game"
            , MessageBoxButtons.YesNo
            , MessageBoxIcon.Question
            , MessageBoxDefaultButton.Button1);

         // Only an explicit Yes abandons the game; No returns false and the caller keeps playing.
         if ( rval == DialogResult.Yes )
         {
            return true;
         }

         return false;
      }

      #endregion

      #region Destructor
      public override void Dispose()
      {
         this.hintSprite.Dispose();
         this.pointerSprite.Dispose();
         foreach (DieSprite dieSprite in this.dieSprites )
         {
            dieSprite.Dispose();
         }
         this.fpsSprite.Dispose();
         this.playerNameSprite.Dispose();
         this.thinkingSprite.Dispose();
         this.scoringHelpButton.Dispose();
         this.soundMgr.Dispose();
         this.backgroundBmp.Dispose();

         // Dividers, the farkle sprite, the winner and the Play! button exist only at some points
         // of play, so each is null-checked. The dice and game-over arrays are filled in
         // InitSprites.
         foreach ( DividerSprite sprite in this.dividerSprites )
         {
            if ( sprite != null )
            {
               sprite.Dispose();
            }
         }

         if ( this.farkledSprite != null )
         {
            this.farkledSprite.Dispose();
         }

         foreach ( GameOverDieSprite gameOverSprite in this.gameOverSprites1 )
         {
            gameOverSprite.Dispose();
         }

         foreach ( GameOverDieSprite gameOverSprite in this.gameOverSprites2 )
         {
            gameOverSprite.Dispose();
         }

         if ( this.winnerSprite != null )
         {
            this.winnerSprite.Dispose();
         }

         if ( this.newGameSprite != null )
         {
            this.newGameSprite.Dispose();
         }

         // The base class is disposed last, after everything this card created.
         base.Dispose();
      }
      #endregion

      #region Helpers

      /// <summary>
      /// Disposes each divider and nulls its entry, which is how the table shows no dividers; other
      /// code treats null as absent.
      /// </summary>
      private void ResetDividerSprites()
      {
         for ( int i = 0; i < this.dividerSprites.Length; i++ )
         {
            if ( this.dividerSprites[i] != null )
            {
               this.dividerSprites[i].Dispose();
               this.dividerSprites[i] = null;
            }
         }
      }

      /// <summary>
      /// Linear search for the sprite whose Slot equals slotNum, returning null when none matches.
      /// Callers dereference the result directly, so each of slots 0–5 must be held by exactly one
      /// sprite, as SortDieSprites and DicePassed assign.
      /// </summary>
      private DieSprite DieSpriteWithSlotNum(int slotNum)
      {
         for ( int i = 0; i < this.dieSprites.Length; i++ )
         {
            if ( this.dieSprites[i].Slot == slotNum )
            {
               return this.dieSprites[i];
            }
         }

         return null;
      }

      private void UpdateDividerSprites(byte maxRollNum)
      {
         // Walks the slots from left to right while dice are held. It places a divider before each
         // slot whose die was held on a different roll than the one before it, and one before the
         // first unheld slot, then stops. Example: slots 0–1 held on roll 1, slot 2 on roll 2 and
         // slot 3 unheld give dividers 1 and 2. If the walk never sets update, for example when
         // slot 0 is unheld, all dividers are cleared.
         bool update = false;
         // rollHeld starts at 0, so the first held die with a nonzero RollHeld counts as a change;
         // at slot 0 no divider is placed because nothing lies to its left.
         byte rollHeld = 0;

         for ( int i = 0; i < this.dieSprites.Length; i++ )
         {
            DieSprite sprite = this.DieSpriteWithSlotNum(i);

            if ( sprite.Die.Held == true )
            {
               if ( sprite.Die.RollHeld != rollHeld )
               {
                  update = true;
                  rollHeld = sprite.Die.RollHeld;

                  // Divider i-1 lies between slot i-1 and slot i; a divider that already exists is
                  // kept.
                  if ( i > 0 && this.dividerSprites[i-1] == null )
                  {
                     this.dividerSprites[i-1] = new DividerSprite((byte)(i-1));
                  }
               }
            }
            else
            {
               if ( i > 0 && this.dividerSprites[i-1] == null )
               {
                  update = true;
                  this.dividerSprites[i-1] = new DividerSprite((byte)(i-1));
               }

               // Only the first unheld die matters; later slots are not examined.
               break;
            }
         }

         if ( !update )
         {
            this.ResetDividerSprites();
         }
      }

      /// <summary>
      /// game event handler
      /// </summary>
      public void HandleFarkleEvents(FarkleGameEvents e)
      {
         // Any event stops the computer from acting on a stale wait; the cases that expect a
         // computer move set the flag again.
         this.waitingOnComputerPlayer = false;

         switch( e )
         {
            case FarkleGameEvents.StartGame:
               // remove the winner sprite
               if ( this.winnerSprite != null )
               {
                  this.winnerSprite.Dispose();
                  this.winnerSprite = null;
               }

               // delete new game button
               if ( this.newGameSprite != null )
               {
                  this.newGameSprite.Dispose();
                  this.newGameSprite = null;
               }

               // The pointer is put straight onto the current player's spot and given the same
               // destination, so it starts there rather than sliding from the last game's player.
               Point pointerPos;
               pointerPos = FarkleTheme.Current.GetPoint(
                  string.Format("PointerPos.{0}", this.engine.CurrentPlayer) );
               this.pointerSprite.X = pointerPos.X;
               this.pointerSprite.Y = pointerPos.Y;
               this.pointerSprite.SetDestPoint(pointerPos);
               break;

            case FarkleGameEvents.DiceRolled:
               this.soundMgr.PlaySound("ROLL-DICE");
               // A new roll makes the old keyboard highlight meaningless; PostRollHandler picks a
               // new one after the animation.
               this.inputHighlightIndex = -1;
               // Sorting first gives every die its new slot, so the dividers, button states and
               // the animation below all use the sorted order.
               this.SortDieSprites();
               this.UpdateDividerSprites((byte)(this.engine.CurrentRollNum - 1));
               this.UpdateButtonStates();

               // roll animation
               int lastRollingIndex = 0;
               // Each rollable die starts after 50 times a shuffled value from 0 to 5, so the dice
               // begin at staggered times. lastRollingIndex aims at the slot whose die starts last
               // and is pushed past held dice in slot order. Example with nothing held and delays
               // [3,0,5,1,4,2]: the pick moves from slot 0 to slot 2 (delay 5) and stays there.
               int[] rollDelays = new Int32[]{0,1,2,3,4,5};
               Utility.ShuffleArray(rollDelays);
               for ( int i = 0; i < this.dieSprites.Length; i++ )
               {
                  DieSprite sprite = this.DieSpriteWithSlotNum(i);
                  if ( sprite.Die.Held == false )
                  {
                     // this is a rollable die
                     sprite.Roll(50 * rollDelays[i]);
                     if ( rollDelays[i] > rollDelays[lastRollingIndex] )
                     {
                        lastRollingIndex = i;
                     }
                  }
                  else
                  {
                     lastRollingIndex++;
                  }
               }

               // delayedCallback watches this sprite and then calls PostRollHandler, so the farkle
               // check and the computer's next move follow the roll animation.
               DieSprite lastRollingSprite = this.DieSpriteWithSlotNum(lastRollingIndex);
               this.delayedCallback.Reset(lastRollingSprite, "", new SpriteStateDelayedCallback.DelayedCallbackDelegate(this.PostRollHandler), null);
               break;

            case FarkleGameEvents.DieHeldStatusChanged:
               this.soundMgr.PlaySound("CLICK");
               this.UpdateButtonStates();
               // Restarting the timer makes a computer player pause computerSpeed ticks before
               // each further hold or roll.
               this.computerStartTicks = -1;
               this.waitingOnComputerPlayer = true;
               break;

            case FarkleGameEvents.DicePassed:
               // A computer's turn locks the human out of mouse, keys, menus and buttons; a
               // human's turn unlocks them.
               if ( Configuration.Current.players[this.engine.CurrentPlayer].PlayerType == Configuration.PlayerTypes.Computer )
               {
                  this.DisablePlayerInput();
               }
               else
               {
                  this.EnablePlayerInput();
               }
               this.playerNameSprite.Text = Configuration.Current.players[this.engine.CurrentPlayer].PlayerName;
               this.playerNameSprite.Flash(3, 250);

               // The cached playfield is redrawn so the score column reflects the pass.
               this.RefreshBackground();

               // Last turn's dividers are cleared, and the pointer gets only a destination, so it
               // moves toward the new player instead of jumping.
               this.ResetDividerSprites();
               this.pointerSprite.SetDestPoint(
                  FarkleTheme.Current.GetPoint(
                     string.Format("PointerPos.{0}", this.engine.CurrentPlayer) ));
               this.UpdateButtonStates();
               // Slots go back to each die's ID, undoing the sort from the last roll.
               foreach (DieSprite sprite in this.dieSprites )
               {
                  sprite.Slot = sprite.Die.ID;
               }
               break;

            case FarkleGameEvents.InvalidAction:
               this.soundMgr.PlaySound("WRONG");
               break;

            case FarkleGameEvents.PlayerOut:
               this.soundMgr.PlaySound("GOAL-WARNING");
               break;

            case FarkleGameEvents.WinnerDetermined:
               this.RefreshBackground();

               // Highest score wins, and the strict comparison leaves ties with the lower player
               // index. Example: scores 5100, 5300, 5300 pick player 1.
               byte winnerIndex = 0;
               for ( byte i = 1; i < this.engine.NumPlayers; i++ )
               {
                  if ( engine.PlayerScore(i) > engine.PlayerScore(winnerIndex) )
                  {
                     winnerIndex = i;
                  }
               }

               string text = Configuration.Current.players[winnerIndex].PlayerName + " wins!";
               this.winnerSprite = new WinnerSprite(
                  text
                  , FarkleTheme.Current.GetFont("BOLD")
                  , FarkleTheme.Current.GetBrush("WHITE")
                  , FarkleTheme.Current.GetBrush("SHADOW")
                  , FarkleTheme.Current.GetRect("WinnerNameRect"));
               break;

            case FarkleGameEvents.GameOver:
               this.RefreshBackground();
               this.playerNameSprite.Text = "";

               // GAME letters start after 0–150 and OVER letters after 500–650, each row in
               // shuffled order.
               int[] delays = new Int32[]{0,1,2,3};
               Utility.ShuffleArray(delays);
               for ( int i = 0; i < delays.Length; i++ )
               {
                  this.gameOverSprites1[i].Roll(50 * delays[i]);
               }

               // Defaults to the first OVER die until the loop finds the one given the largest
               // value, 3; the callback waits on that last-starting letter.
               GameOverDieSprite awaitedSprite = this.gameOverSprites2[0];
               Utility.ShuffleArray(delays);
               for ( int i = 0; i < delays.Length; i++ )
               {
                  this.gameOverSprites2[i].Roll(500 + 50 * delays[i]);
                  if ( delays[i] == (delays.Length-1) )
                  {
                     awaitedSprite = this.gameOverSprites2[i];
                  }
               }

               // New game button
               this.newGameSprite = new ButtonSprite("Play!"
                  , FarkleTheme.Current.GetFont("BOLD")
                  , FarkleTheme.Current.GetBrush("BLACK")
                  , FarkleTheme.Current.GetBrush("SHADOW"));
               this.newGameSprite.X = FarkleTheme.Current.GetPoint("NewGameButtonPos").X;
               this.newGameSprite.Y = FarkleTheme.Current.GetPoint("NewGameButtonPos").Y;

               this.soundMgr.PlaySound("TAG01", true);
               // PostGameOverHandler runs through the callback once the awaited OVER die is done,
               // restoring input and checking records.
               this.delayedCallback.Reset(awaitedSprite, "",new SpriteStateDelayedCallback.DelayedCallbackDelegate(this.PostGameOverHandler),null);
               break;

            case FarkleGameEvents.HintChanged:
               // The marquee shows whatever hint the engine currently holds.
               this.hintSprite.Text = this.engine.PlayerHint;
               break;

            default:
               break;
         }
      }

      protected void CheckRecords()
      {
         // Don't check records in learning mode
         if ( Configuration.Current.learningMode == true )
         {
            return;
         }

         // Don't check highscores if the game is unregistered
         if ( Configuration.Current.registered == false )
         {
            return;
         }

         // find our winner
         byte winnerIndex = 0;
         // runnerUp ends as the highest score among the other players: a displaced leader becomes
         // the runner-up, and any other score replaces it only if higher. Example: 4000, 5200,
         // 4800 give winner 1, runnerUp 4800 and margin 400. A tie of 5000 and 5000 leaves player
         // 0 winning with margin 0, and with one player runnerUp stays 0.
         int runnerUp = 0;
         for ( byte i = 1; i < this.engine.NumPlayers; i++ )
         {
            if ( engine.PlayerScore(i) > engine.PlayerScore(winnerIndex) )
            {
               // The leader so far becomes the runner-up.
               runnerUp = engine.PlayerScore(winnerIndex);
               winnerIndex = i;
            }
            else if ( engine.PlayerScore(i) > runnerUp )
            {
               runnerUp = engine.PlayerScore(i);
            }
         }

         // don't count computer games
         if ( Configuration.Current.players[winnerIndex].PlayerType == Configuration.PlayerTypes.Computer )
         {
            return;
         }

         // wonRecord marks any record change, so the configuration is saved even when every change
         // was a first-ever record that produces no message.
         bool wonRecord = false;
         ArrayList messages = new ArrayList();
         string playerName = Configuration.Current.players[winnerIndex].PlayerName;
         int score = this.engine.PlayerScore(winnerIndex);
         int margin = score - runnerUp;
         int turns = this.engine.PlayerTurns(winnerIndex);
         int rolls = this.engine.PlayerRolls(winnerIndex);

         // Records for a 5000 target are kept on their own; every other playToScore value is filed
         // under the 10000 records.
         if ( Configuration.Current.playToScore == 5000 )
         {
            // For high score and margin a stored 0 is an empty record: it is replaced without a
            // message, while beating a nonzero record is also announced.
            if ( score > Configuration.Current.highScore5000Value )
            {
               if ( Configuration.Current.highScore5000Value != 0 )
               {
                  messages.Add(string.Format("High Score:\r\n{0} points ({1})", score, playerName));
               }

               Configuration.Current.highScore5000Value = score;
               Configuration.Current.highScore5000Player = playerName;
               wonRecord = true;
            }

            if ( margin > Configuration.Current.largestMargin5000Value )
            {
               if ( Configuration.Current.largestMargin5000Value != 0 )
               {
                  messages.Add(string.Format("Largest Margin:\r\n{0} points ({1})", margin, playerName));
               }

               Configuration.Current.largestMargin5000Value = margin;
               Configuration.Current.largestMargin5000Player = playerName;
               wonRecord = true;
            }

            // Fewer is better for turns and rolls, so 0 is tested explicitly as the empty record;
            // otherwise no count could pass the less-than test against it.
            if ( turns < Configuration.Current.leastTurns5000Value || Configuration.Current.leastTurns5000Value == 0 )
            {
               if ( Configuration.Current.leastTurns5000Value != 0 )
               {
                  messages.Add(string.Format("Fewest Turns:\r\n{0} turns ({1})", turns, playerName));
               }

               Configuration.Current.leastTurns5000Value = turns;
               Configuration.Current.leastTurns5000Player = playerName;
               wonRecord = true;
            }

            if ( rolls < Configuration.Current.leastRolls5000Value || Configuration.Current.leastRolls5000Value == 0 )
            {
               if ( Configuration.Current.leastRolls5000Value != 0 )
               {
                  messages.Add(string.Format("Fewest Rolls:\r\n{0} rolls ({1})", rolls, playerName));
               }

               Configuration.Current.leastRolls5000Value = rolls;
               Configuration.Current.leastRolls5000Player = playerName;
               wonRecord = true;
            }
         }
         else
         {
            // The same four checks as above, against the 10000 records.
            if ( score > Configuration.Current.highScore10000Value )
            {
               if ( Configuration.Current.highScore10000Value != 0 )
               {
                  messages.Add(string.Format("High Score:\r\n{0} points ({1})", score, playerName));
               }

               Configuration.Current.highScore10000Value = score;
               Configuration.Current.highScore10000Player = playerName;
               wonRecord = true;
            }

            if ( margin > Configuration.Current.largestMargin10000Value )
            {
               if ( Configuration.Current.largestMargin10000Value != 0 )
               {
                  messages.Add(string.Format("Largest Margin:\r\n{0} points ({1})", margin, playerName));
               }

               Configuration.Current.largestMargin10000Value = margin;
               Configuration.Current.largestMargin10000Player = playerName;
               wonRecord = true;
            }

            if ( turns < Configuration.Current.leastTurns10000Value || Configuration.Current.leastTurns10000Value == 0 )
            {
               if ( Configuration.Current.leastTurns10000Value != 0 )
               {
                  messages.Add(string.Format("Fewest Turns:\r\n{0} turns ({1})", turns, playerName));
               }

               Configuration.Current.leastTurns10000Value = turns;
               Configuration.Current.leastTurns10000Player = playerName;
               wonRecord = true;
            }

            if ( rolls < Configuration.Current.leastRolls10000Value || Configuration.Current.leastRolls10000Value == 0 )
            {
               if ( Configuration.Current.leastRolls10000Value != 0 )
               {
                  messages.Add(string.Format("Fewest Rolls:\r\n{0} rolls ({1})", rolls, playerName));
               }

               Configuration.Current.leastRolls10000Value = rolls;
               Configuration.Current.leastRolls10000Player = playerName;
               wonRecord = true;
            }
         }

         if ( wonRecord == true )
         {
            // Saved once for all records, then each announcement is shown in its own modal box, in
            // the order the records were checked.
            Configuration.Current.Save();

            for (int i = 0; i < messages.Count; i++ )
            {
               MessageBox.Show((string)messages[i], "New Record", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                  MessageBoxDefaultButton.Button1);
            }
         }
      }

      private void PostRollHandler( object arg )
      {
         // On a farkle only the input flag is cleared (menus are left as they are) and the farkle
         // sprite covers the host's client area; delayedCallback calls PostFarkleHandler when that
         // sprite reaches DONE.
         if ( this.engine.Farkled() )
         {
            PlayerInput.Current.Enabled = false;
            this.soundMgr.PlaySound("FARKLED", true);
            this.farkledSprite = new FarkledSprite(this.host.ClientRectangle.Width, this.host.ClientRectangle.Height);
            this.delayedCallback.Reset(this.farkledSprite, "DONE", new SpriteStateDelayedCallback.DelayedCallbackDelegate(this.PostFarkleHandler), null);
         }
         else
         {
            // With no farkle, the computer timer restarts so a computer player acts after its
            // delay, and the keyboard highlight jumps to the first die or button that can be used.
            this.computerStartTicks = -1;
            this.waitingOnComputerPlayer = true;

            // Highlight first choice in animation
            this.HighlightMoveFirst();
         }
      }

      /// <summary>
      /// The sprite must be cleared before Pass, because Pass raises DicePassed synchronously and
      /// rendering checks this field for null. Input is turned back on before Pass, so that
      /// DicePassed can turn it off again for a computer player.
      /// </summary>
      private void PostFarkleHandler(object arg)
      {
         this.farkledSprite.Dispose();
         this.farkledSprite = null;

         PlayerInput.Current.Enabled = true;
         this.engine.Pass();
      }

      private void PostGameOverHandler(object arg)
      {
         this.EnablePlayerInput();
         // winnerSprite is set only by WinnerDetermined and cleared on StartGame, so records are
         // checked only for a game that produced a winner.
         if ( this.winnerSprite != null )
         {
            this.CheckRecords();
         }
      }

      protected void EnablePlayerInput()
      {
         // Roll and Pass are left alone here; their enabled state comes from UpdateButtonStates.
         PlayerInput.Current.Enabled = true;

         // Menus are toggled only when the host is the MainForm; other hosts get just the input
         // flag.
         MainForm form = this.host as MainForm;
         if ( form != null )
         {
            foreach ( MenuItem menuItem in form.Menu.MenuItems )
            {
               menuItem.Enabled = true;
            }
         }
      }

      protected void DisablePlayerInput()
      {
         PlayerInput.Current.Enabled = false;

         MainForm form = this.host as MainForm;
         if ( form != null )
         {
            foreach ( MenuItem menuItem in form.Menu.MenuItems )
            {
               menuItem.Enabled = false;
            }
         }

         // Unlike EnablePlayerInput, this also disables the buttons, and UpdateButtonStates skips
         // computer turns, so they stay off until a human's turn.
         this.rollSprite.Enabled = false;
         this.passSprite.Enabled = false;
      }

      protected void InitSprites()
      {
         // The hint marquee has a fixed rectangle; every other position comes from the current
         // FarkleTheme.
         this.hintSprite           = new MarqueeTextSprite(
            FarkleTheme.Current.GetFont("NORMAL"),
            FarkleTheme.Current.GetBrush("BLACK"),
            new Rectangle(120, 10, 100, 20));
         this.hintSprite.Text      = this.engine.PlayerHint;
         this.hintSprite.ScrollFps = 16;

         this.pointerSprite        = new PointerSprite();
         this.pointerSprite.screenFps = this.timer.Fps;
         Point pointerPos;
         // The pointer starts on player 0's spot until StartGame moves it.
         pointerPos = FarkleTheme.Current.GetPoint(
            string.Format("PointerPos.{0}", 0) );
         this.pointerSprite.X = pointerPos.X;
         this.pointerSprite.Y = pointerPos.Y;
         this.pointerSprite.SetDestPoint(pointerPos);

         this.rollSprite = new ButtonSprite("Roll"
            , FarkleTheme.Current.GetFont("BOLD")
            , FarkleTheme.Current.GetBrush("BLACK")
            , FarkleTheme.Current.GetBrush("SHADOW"));
         this.rollSprite.X = FarkleTheme.Current.GetPoint("RollButtonPos").X;
         this.rollSprite.Y = FarkleTheme.Current.GetPoint("RollButtonPos").Y;
         this.passSprite = new ButtonSprite("Pass"
            , FarkleTheme.Current.GetFont("BOLD")
            , FarkleTheme.Current.GetBrush("BLACK")
            , FarkleTheme.Current.GetBrush("SHADOW"));
         this.passSprite.X       = FarkleTheme.Current.GetPoint("PassButtonPos").X;
         this.passSprite.Y       = FarkleTheme.Current.GetPoint("PassButtonPos").Y;

         this.thinkingSprite       = new ThinkingSprite();
         this.thinkingSprite.X     = FarkleTheme.Current.GetPoint("ThinkingSpritePos").X;
         this.thinkingSprite.Y     = FarkleTheme.Current.GetPoint("ThinkingSpritePos").Y;

         this.scoringHelpButton              = new ImageSprite();
         this.scoringHelpButton.Image        = new EgImage(FarkleTheme.Current.GetImage("ScoringLegendButton"));
         // The help button shares the thinking sprite's position; RenderNextFrame draws only one
         // of them, depending on whether the current player is a computer.
         this.scoringHelpButton.X            = FarkleTheme.Current.GetPoint("ThinkingSpritePos").X;
         this.scoringHelpButton.Y            = FarkleTheme.Current.GetPoint("ThinkingSpritePos").Y;

         // Sprite i is bound to engine.Dice[i], so the engine must expose at least six dice.
         for (byte i = 0; i < this.dieSprites.Length; i++ )
         {
            this.dieSprites[i] = new DieSprite(this.engine.Dice[i]);
         }

         // All dividers start absent.
         for ( byte i = 0; i < this.dividerSprites.Length; i++ )
         {
            this.dividerSprites[i] = null;
         }

         this.fpsSprite           = new FpsSprite(
            FarkleTheme.Current.GetFont("NORMAL"),
            FarkleTheme.Current.GetBrush("BLACK"));

         // The constructor's font and brush are replaced by bold white with a shadow, and the text
         // is clipped to the theme's name rectangle.
         this.playerNameSprite = new TextSprite(FarkleTheme.Current.GetFont("NORMAL"), FarkleTheme.Current.GetBrush("BLACK"));
         this.playerNameSprite.Brush = FarkleTheme.Current.GetBrush("WHITE");
         this.playerNameSprite.Font = FarkleTheme.Current.GetFont("BOLD");
         this.playerNameSprite.ShadowBrush = FarkleTheme.Current.GetBrush("SHADOW");
         this.playerNameSprite.X = FarkleTheme.Current.GetRect("CurrentPlayerNameRect").X;
         this.playerNameSprite.Y = FarkleTheme.Current.GetRect("CurrentPlayerNameRect").Y;
         this.playerNameSprite.Width = FarkleTheme.Current.GetRect("CurrentPlayerNameRect").Width;
         this.playerNameSprite.Height = FarkleTheme.Current.GetRect("CurrentPlayerNameRect").Height;
         this.playerNameSprite.Clip = true;

         // Letters spell GAME in the first array and OVER in the second; the last argument is 0
         // for the first array and 1 for the second.
         this.gameOverSprites1[0] = new GameOverDieSprite('G', 1, 0);
         this.gameOverSprites1[1] = new GameOverDieSprite('A', 2, 0);
         this.gameOverSprites1[2] = new GameOverDieSprite('M', 3, 0);
         this.gameOverSprites1[3] = new GameOverDieSprite('E', 4, 0);

         this.gameOverSprites2[0] = new GameOverDieSprite('O', 1, 1);
         this.gameOverSprites2[1] = new GameOverDieSprite('V', 2, 1);
         this.gameOverSprites2[2] = new GameOverDieSprite('E', 3, 1);
         this.gameOverSprites2[3] = new GameOverDieSprite('R', 4, 1);
      }
      protected void InitSound()
      {
         // Each sound is loaded from a resource embedded in the running assembly and registered
         // under the key that PlaySound calls use, so every key played elsewhere must be added
         // here.
         this.soundMgr = new SoundManager();
         this.soundMgr.AddFromResource("CLICK", Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.click.wav");
         this.soundMgr.AddFromResource("FARKLED", Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.farkled.wav");
         this.soundMgr.AddFromResource("GOAL-WARNING", Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.goal-warning.wav");
         this.soundMgr.AddFromResource("ROLL-DICE", Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.roll-dice.wav");
         this.soundMgr.AddFromResource("WRONG", Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.wrong.wav");
         this.soundMgr.AddFromResource("TAG01", Assembly.GetExecutingAssembly(), "ObleVia.Farkle.Resources.Sounds.tag01.wav");
      }

      private void RenderPlayfieldLayer(System.Drawing.Graphics gx)
      {
         // Draws the layer that changes only between turns (background, headers, player names,
         // icons and scores) into the Graphics that RefreshBackground passes in.
         Font    boldFont = FarkleTheme.Current.GetFont("BOLD");
         Font    scoreFont = FarkleTheme.Current.GetFont("SCORE");
         System.Drawing.Brush    blackBrush = FarkleTheme.Current.GetBrush("BLACK");
         System.Drawing.Brush    backgroundBrush = FarkleTheme.Current.GetBrush("BACKGROUND");

         // fill the background
         gx.FillRectangle(backgroundBrush, new Rectangle(0, 0, this.screen.Size.Width, this.screen.Size.Height));

         gx.DrawImage(FarkleTheme.Current.GetImage("Background"), 0, 0);

         // Player header                                       
         Utility.DrawString(gx
            , "Player"
            , scoreFont
            , blackBrush
            , null
            , FarkleTheme.Current.GetRect("PlayerNameHeaderRect")
            , Utility.DrawStringHAlign.Left
            , Utility.DrawStringVAlign.Center
            , true);

         // Score header
         Utility.DrawString(gx
            , "Score"
            , scoreFont
            , blackBrush
            , null
            , FarkleTheme.Current.GetRect("PlayerScoreHeaderRect")
            , Utility.DrawStringHAlign.Right
            , Utility.DrawStringVAlign.Center
            , true);

         // player icons
         EgImage humanIcon = new EgImage(FarkleTheme.Current.GetImage("Human"), Color.FromArgb(255, 0, 255));
         EgImage computerIcon = new EgImage(FarkleTheme.Current.GetImage("Computer"), Color.FromArgb(255, 0, 255));

         // player names
         Point drawPoint;
         for ( byte i = 0; i < this.engine.NumPlayers; i++ )
         {
            Utility.DrawString(gx
               , Configuration.Current.players[i].PlayerName
               , scoreFont
               , blackBrush
               , null
               , FarkleTheme.Current.GetRect(string.Format("PlayerNameRect.{0}", i))
               , Utility.DrawStringHAlign.Left
               , Utility.DrawStringVAlign.Center
               , true);

            drawPoint = FarkleTheme.Current.GetPoint(string.Format("PlayerIcon.{0}", i));
            // Any player type other than Human gets the computer icon.
            if ( Configuration.Current.players[i].PlayerType == Configuration.PlayerTypes.Human )
            {
               humanIcon.Render(gx, drawPoint.X, drawPoint.Y);
            }
            else
            {
               computerIcon.Render(gx, drawPoint.X, drawPoint.Y);
            }
         }

         for ( byte i = 0; i < this.engine.NumPlayers; i++ )
         {
            Utility.DrawString(gx
               , this.engine.PlayerScore(i).ToString()
               , scoreFont
               , blackBrush
               , null
               , FarkleTheme.Current.GetRect(string.Format("PlayerScoreRect.{0}", i))
               , Utility.DrawStringHAlign.Right
               , Utility.DrawStringVAlign.Center
               , true);
         }

         // Turn score label
         if ( this.engine.InGame == true )
         {
            // The Turn Score label belongs to the cached layer, so it appears or disappears only
            // when RefreshBackground runs after InGame changes.
            Utility.DrawString(gx
               , "Turn Score"
               , boldFont
               , blackBrush
               , null
               , FarkleTheme.Current.GetRect("TurnScoreLabelRect")
               , Utility.DrawStringHAlign.Center
               , Utility.DrawStringVAlign.Bottom
               , false);
         }
      }

      protected void RefreshBackground()
      {
         // The Graphics is disposed after drawing. Frames reuse the old bitmap until this runs
         // again, so call it whenever names, scores or the in-game state change.
         using ( System.Drawing.Graphics backgroundGraphics = System.Drawing.Graphics.FromImage(this.backgroundBmp) )
         {
            this.RenderPlayfieldLayer(backgroundGraphics);
         }
      }

      protected void SortDieSprites()
      {
         // After the engine sorts its dice, each sprite takes the index of its die in the new
         // order, matched by ID. Example: if the die with ID 4 sorts to index 0, the sprite bound
         // to it gets Slot 0.
         this.engine.Dice.Sort();
         for ( byte i = 0; i < this.dieSprites.Length; i++ )
         {
            for ( byte j = 0; j < this.dieSprites.Length; j++ )
            {
               if ( this.dieSprites[j].Die.ID == this.engine.Dice[i].ID )
               {
                  this.dieSprites[j].Slot = i;
                  break;
               }
            }
         }
      }

      protected void UpdateButtonStates()
      {
         // Computer turns leave the buttons as DisablePlayerInput set them, so the human is never
         // offered a click.
         if ( Configuration.Current.players[this.engine.CurrentPlayer].PlayerType
            == Configuration.PlayerTypes.Computer )
         {
            return;
         }

         this.rollSprite.Enabled = this.engine.CanRoll();
         this.passSprite.Enabled = this.engine.CanPass();
      }

      protected override void UpdateNextFrame( int ticks)
      {
         // The frame counter only advances while it is displayed.
         if ( Configuration.Current.showFrameRate == true )
         {
            this.fpsSprite.Update(ticks);
         }

         // Advanced before anything else and even between games, so the game-over callback still
         // fires after InGame turns false.
         this.delayedCallback.Update(ticks);

         // Game-over letters animate only between games, matching RenderNextFrame.
         if ( this.engine.InGame == false )
         {
            foreach ( GameOverDieSprite gameOverSprite in this.gameOverSprites2 )
            {
               gameOverSprite.Update(ticks);
            }

            foreach ( GameOverDieSprite gameOverSprite in this.gameOverSprites1 )
            {
               gameOverSprite.Update(ticks);
            }
         }

         if ( this.winnerSprite != null )
         {
            this.winnerSprite.Update(ticks);
         }

         if ( this.newGameSprite != null )
         {
            this.newGameSprite.Update(ticks);
         }

         if ( this.engine.InGame == false )
         {
            // not in game, so update final stuff as necessary

            return;
         }

         this.hintSprite.Update(ticks);

         this.pointerSprite.Update(ticks);
         this.rollSprite.Update(ticks);
         this.passSprite.Update(ticks);
         this.thinkingSprite.Update(ticks);

         this.playerNameSprite.Update(ticks);

         foreach (DieSprite sprite in this.dieSprites )
         {
            sprite.Update(ticks);
         }

         for ( int i = 0; i < this.dividerSprites.Length; i++ )
         {
            if ( this.dividerSprites[i] != null )
            {
               this.dividerSprites[i].Update(ticks);
            }
         }

         if ( this.farkledSprite != null )
         {
            this.farkledSprite.Update(ticks);
         }

         // The computer moves after the sprites update, using the same ticks value they just
         // advanced with.
         this.HandleComputerPlayer(ticks);
      }

      protected void HandleComputerPlayer(int ticks)
      {
         // see if we're waiting on a computer player
         if ( this.waitingOnComputerPlayer == true &&
            Configuration.Current.players[this.engine.CurrentPlayer].PlayerType == Configuration.PlayerTypes.Computer )
         {
            // this is a computer player, so let's deal with it
            if ( this.computerStartTicks == -1 )
            {
               // this is the first time, so let's remember the current ticks
               this.computerStartTicks = ticks;
            }

            // Acts once more than computerSpeed ticks have passed since the first waiting frame.
            // Example: a first waiting frame at 10000 with computerSpeed 500 stores 10000, and the
            // move happens on the first frame after 10500.
            if ( ticks - this.computerStartTicks > Configuration.Current.computerSpeed )
            {
               // Cleared before acting so one wait yields one move; the engine events raised by
               // the move set up the next wait.
               this.waitingOnComputerPlayer = false;
               ComputerPlayer.Actions action;
               byte dieID;

               // dieID is not a position: the loop maps it to the current index, because
               // sorting can reorder the dice.
               ComputerPlayer.TakeTurn(this.engine, out action, out dieID);
               // dieID is used only by the Hold case.
               switch( action )
               {
                  case ComputerPlayer.Actions.Roll:
                     this.engine.Roll();
                     break;
                  case ComputerPlayer.Actions.Pass:
                     this.engine.Pass();
                     break;
                  case ComputerPlayer.Actions.Hold:
                     // Searches the six current positions for the die with that ID and holds it by
                     // index; if none matches, nothing is held.
                     for ( byte i = 0; i < 6; i++ )
                     {
                        if ( this.engine.Dice[i].ID == dieID )
                        {
                           this.engine.HoldDie(i);
                           break;
                        }
                     }
                     break;
               }
            }
         }
      }

      protected override void RenderNextFrame(System.Drawing.Graphics gx)
      {
         Font    normalFont = FarkleTheme.Current.GetFont("NORMAL");
         System.Drawing.Brush    blackBrush = FarkleTheme.Current.GetBrush("BLACK");
         EgImage highlightSlotImage;
         EgImage highlightButtonImage;
         EgImage highlightNewGameImage;

         // The cached playfield covers the whole frame, so everything drawn after it lies on top.
         gx.DrawImage(this.backgroundBmp, 0, 0);

         if ( Configuration.Current.showFrameRate == true )
         {
            this.fpsSprite.Render(gx);
         }

         if (this.engine.InGame == false )
         {
            foreach ( GameOverDieSprite gameOverSprite in this.gameOverSprites2 )
            {
               gameOverSprite.Render(gx);
            }

            foreach ( GameOverDieSprite gameOverSprite in this.gameOverSprites1 )
            {
               gameOverSprite.Render(gx);
            }
         }

         if ( this.winnerSprite != null )
         {
            this.winnerSprite.Render(gx);
         }

         if ( this.newGameSprite != null )
         {
            this.newGameSprite.Render(gx);

            // The Play! button's highlight shows whenever the keyboard highlight is on, without
            // looking at inputHighlightIndex.
            if ( this.showingInputHighlight == true )
            {
               highlightNewGameImage = new EgImage(FarkleTheme.Current.GetImage("HighlightButton"), Color.FromArgb(255, 0, 255));
               highlightNewGameImage.Render(gx, FarkleTheme.Current.GetPoint("HighlightNewGameButtonPos").X, FarkleTheme.Current.GetPoint("HighlightNewGameButtonPos").Y);
               highlightNewGameImage.Dispose();
            }
         }

         // Everything after this is the live table, skipped between games.
         if ( this.engine.InGame == false )
         {
            return;
         }
         hintSprite.Render(gx);

         // On a computer's turn the thinking sprite takes the help button's place, and the
         // keyboard highlight is suppressed.
         bool computer = (Configuration.Current.players[this.engine.CurrentPlayer].PlayerType == Configuration.PlayerTypes.Computer);

         if ( computer == true )
         {
            this.thinkingSprite.Render(gx);
         }
         else
         {
            this.scoringHelpButton.Render(gx);
         }

         foreach (DieSprite sprite in this.dieSprites )
         {
            sprite.Render(gx);
         }

         // Dividers are drawn after the dice so they lie over them.
         for ( int i = 0; i < this.dividerSprites.Length; i++ )
         {
            if ( this.dividerSprites[i] != null )
            {
               this.dividerSprites[i].Render(gx);
            }
         }

         this.rollSprite.Render(gx);
         this.passSprite.Render(gx);

         // Input highlights
         if ( this.showingInputHighlight == true && computer == false && this.inputHighlightIndex != -1 )
         {
            // Indices 0–5 draw a slot highlight at the theme's HighlightSlotPos for that slot; 6
            // and 7 draw the button highlight over Roll and Pass.
            if ( this.inputHighlightIndex >= 0 && this.inputHighlightIndex <= 5 )
            {
               highlightSlotImage = new EgImage(FarkleTheme.Current.GetImage("HighlightSlot"), Color.FromArgb(255, 0, 255));
               highlightSlotImage.Render(gx, FarkleTheme.Current.GetPoint(string.Format("HighlightSlotPos.{0}", this.inputHighlightIndex)).X, FarkleTheme.Current.GetPoint(string.Format("HighlightSlotPos.{0}", this.inputHighlightIndex)).Y);
               highlightSlotImage.Dispose();
            }
            else if ( this.inputHighlightIndex == 6 )
            {
               highlightButtonImage = new EgImage(FarkleTheme.Current.GetImage("HighlightButton"), Color.FromArgb(255, 0, 255));
               highlightButtonImage.Render(gx, FarkleTheme.Current.GetPoint("HighlightRollButtonPos").X, FarkleTheme.Current.GetPoint("HighlightRollButtonPos").Y);
               highlightButtonImage.Dispose();
            }
            else if ( this.inputHighlightIndex == 7 )
            {
               highlightButtonImage = new EgImage(FarkleTheme.Current.GetImage("HighlightButton"), Color.FromArgb(255, 0, 255));
               highlightButtonImage.Render(gx, FarkleTheme.Current.GetPoint("HighlightPassButtonPos").X, FarkleTheme.Current.GetPoint("HighlightPassButtonPos").Y);
               highlightButtonImage.Dispose();
            }
         }

         this.playerNameSprite.Render(gx);

         // Turn score splat
         Utility.DrawString(gx
            , this.engine.TurnScore().ToString()
            , normalFont
            , blackBrush
            , null
            , FarkleTheme.Current.GetRect("TurnScoreRect")
            , Utility.DrawStringHAlign.Center
            , Utility.DrawStringVAlign.Top
            , false);

         Point drawPoint;
         // While the help button is held, the legend image takes the pointer's place.
         if ( this.showScoringLegend )
         {
            drawPoint = FarkleTheme.Current.GetPoint("ScoringLegend");
            gx.DrawImage(FarkleTheme.Current.GetImage("ScoringLegend"), drawPoint.X, drawPoint.Y);
         }
         else
         {
            this.pointerSprite.Render(gx);
         }

         // The farkle animation is drawn last, over everything else.
         if ( this.farkledSprite != null )
         {
            this.farkledSprite.Render(gx);
         }
      }
      #endregion

      #region Mouse/keyboard input
      public override void HandleMouseDown(object sender, MouseEventArgs e)
      {
         // Each press starts fresh: any earlier pressed sprite is forgotten and the keyboard
         // highlight is hidden.
         this.lastSprite = null;
         this.showingInputHighlight = false;

         // The tests run in a fixed order and the first hit wins; disabled Roll and Pass buttons
         // ignore the press.
         if ( this.InGame && this.rollSprite.Enabled && this.rollSprite.Contains(e.X, e.Y) )
         {
            this.lastSprite = rollSprite;
            this.rollSprite.IsPressed = true;
            return;
         }

         if ( this.InGame && this.passSprite.Enabled && this.passSprite.Contains(e.X, e.Y) )
         {
            this.lastSprite = this.passSprite;
            this.passSprite.IsPressed = true;
            return;
         }

         // The legend shows on press and hides on the next mouse up, wherever it happens.
         if ( this.InGame && this.scoringHelpButton.Contains(e.X, e.Y) )
         {
            this.lastSprite = this.scoringHelpButton;
            this.showScoringLegend = true;
            return;
         }

         if ( this.newGameSprite != null && this.newGameSprite.Contains(e.X, e.Y) && this.newGameSprite.Enabled )
         {
            this.lastSprite = this.newGameSprite;
            this.newGameSprite.IsPressed = true;
            return;
         }

         // A die press only records the sprite; the hold or release happens on mouse up over the
         // same die.
         if ( this.InGame )
         {
            foreach (DieSprite sprite in this.dieSprites )
            {
               if ( sprite.Contains(e.X, e.Y) )
               {
                  this.lastSprite = sprite;
                  return;
               }
            }
         }

         return;
      }

      public override void HandleMouseMove(object sender, MouseEventArgs e)
      {
         // While a button is pressed, its pressed look follows whether the pointer is still over
         // it, since releasing elsewhere cancels the click.
         if ( this.lastSprite == this.rollSprite )
         {
            if ( this.rollSprite.Contains(e.X, e.Y) )
            {
               this.rollSprite.IsPressed = true;
            }
            else
            {
               this.rollSprite.IsPressed = false;
            }
         }
         else if ( this.lastSprite == this.passSprite )
         {
            if ( this.passSprite.Contains(e.X, e.Y) )
            {
               this.passSprite.IsPressed = true;
            }
            else
            {
               this.passSprite.IsPressed = false;
            }
         }
         else if ( this.lastSprite != null && this.lastSprite == this.newGameSprite && this.newGameSprite != null )
         {
            if ( this.newGameSprite.Contains(e.X, e.Y) )
            {
               this.newGameSprite.IsPressed = true;
            }
            else
            {
               this.newGameSprite.IsPressed = false;
            }
         }
      }

      public override void HandleMouseUp(object sender, MouseEventArgs e)
      {
         // Checked first so the legend hides even when the mouse is released away from the help
         // button.
         if ( this.lastSprite == this.scoringHelpButton )
         {
            this.lastSprite = null;
            this.showScoringLegend = false;
            return;
         }

         if ( this.lastSprite == null )
         {
            this.lastSprite = null;
            return;
         }

         // Releasing outside the pressed sprite cancels the action.
         if ( this.lastSprite.Contains(e.X, e.Y) == false )
         {
            this.lastSprite = null;
            return;
         }

         if ( this.lastSprite == this.rollSprite )
         {
            this.lastSprite = null;
            this.rollSprite.IsPressed = false;
            // Roll and Pass go through the engine, whose events then update the sprites.
            this.engine.Roll();
         }
         else if ( this.lastSprite == this.passSprite )
         {
            this.lastSprite = null;
            this.passSprite.IsPressed = false;
            this.engine.Pass();
         }
         else if ( this.lastSprite != null && this.lastSprite == this.newGameSprite )
         {
            this.lastSprite = null;
            this.newGameSprite.IsPressed = false;
            // Starts a new game with the registration check.
            this.NewGame(true);
         }
         else if ( this.InGame )
         {
            foreach (DieSprite sprite in this.dieSprites )
            {
               if ( this.lastSprite == sprite )
               {
                  this.lastSprite = null;
                  if ( sprite.Die.Held == true )
                  {
                     // The engine indexes dice by position, which sorting changes, so the die's ID
                     // is turned into its current index first.
                     this.engine.UnholdDie(this.engine.Dice.IDToIndex(sprite.Die.ID));
                  }
                  else
                  {
                     this.engine.HoldDie(this.engine.Dice.IDToIndex(sprite.Die.ID));
                  }
                  break;
               }
            }
         }
         // Always clears the pressed sprite, including a die press when the game ended before the
         // release.
         this.lastSprite = null;
      }

      /// <summary>
      /// All keyboard handling happens on key up.
      /// </summary>
      public override void HandleKeyDown(object sender, KeyEventArgs e)
      {
      }

      public override void HandleKeyUp(object sender, KeyEventArgs e)
      {
         if ( this.InGame )
         {
            // The first arrow or Return only reveals the highlight; later presses move or act on
            // it. Left and Up step back, Right and Down step forward, and both wrap.
            if ( e.KeyCode == Keys.Left || e.KeyCode == Keys.Up )
            {
               if ( !this.showingInputHighlight )
               {
                  this.showingInputHighlight = true;
               }
               else
               {
                  this.HighlightMovePrev();
               }

               e.Handled = true;
            }
            else if ( e.KeyCode == Keys.Right || e.KeyCode == Keys.Down )
            {
               if ( !this.showingInputHighlight )
               {
                  this.showingInputHighlight = true;
               }
               else
               {
                  this.HighlightMoveNext();
               }

               e.Handled = true;
            }
            else if ( e.KeyCode == Keys.Return )
            {
               if ( !this.showingInputHighlight )
               {
                  this.showingInputHighlight = true;
               }
               else
               {
                  // Return on a die toggles it. After a hold the highlight moves on to the next
                  // usable item, while an unhold keeps it in place.
                  if ( this.inputHighlightIndex >= 0 && this.inputHighlightIndex <= 5 )
                  {
                     DieSprite sprite = this.DieSpriteWithSlotNum(this.inputHighlightIndex);

                     if ( sprite.Die.Held == true )
                     {
                        this.engine.UnholdDie(this.engine.Dice.IDToIndex(sprite.Die.ID));
                     }
                     else
                     {
                        this.engine.HoldDie(this.engine.Dice.IDToIndex(sprite.Die.ID));
                        this.HighlightMoveNext();
                     }
                  }
                  else if ( this.inputHighlightIndex == 6 )
                  {
                     this.engine.Roll();
                  }
                  else if ( this.inputHighlightIndex == 7 )
                  {
                     this.engine.Pass();
                  }
               }
            }
         }
         else
         {
            // not in a game
            if ( e.KeyCode == Keys.Left || e.KeyCode == Keys.Up || e.KeyCode == Keys.Right || e.KeyCode == Keys.Down )
            {
               // Between games the arrows only reveal the Play! highlight, and a second Return
               // starts a new game with the registration check.
               this.showingInputHighlight = true;
            }
            else if ( e.KeyCode == Keys.Return )
            {
               if ( !this.showingInputHighlight )
               {
                  this.showingInputHighlight = true;
               }
               else
               {
                  this.NewGame(true);
               }
            }
         }
      }

      private void HighlightMoveFirst()
      {
         // Picks the lowest usable index from die slots 0–5, then Roll (6), then Pass (7); if
         // nothing can be used, the highlight stays at -1.
         this.inputHighlightIndex = -1;

         if ( !this.InGame )
         {
            return;
         }

         for ( int i = 0; i <= 7; i++ )
         {
            if ( this.HighlightCanSetIndex(i) )
            {
               this.inputHighlightIndex = i;
               return;
            }
         }
      }

      private void HighlightMovePrev()
      {
         if ( !this.InGame )
         {
            this.inputHighlightIndex = -1;
            return;
         }

         // Searches downward from the current index, then wraps to search from Pass downward to
         // just above it; if nothing else is usable, the index is unchanged. Example: at 2 with
         // only slot 4 and Roll usable, the first search finds nothing and the wrap lands on 6.
         // From -1 only the wrap search runs, starting at 7.
         for ( int i = this.inputHighlightIndex - 1; i >= 0; i-- )
         {
            if ( this.HighlightCanSetIndex(i) == true )
            {
               this.inputHighlightIndex = i;
               return;
            }
         }

         for ( int i = 7; i > this.inputHighlightIndex; i-- )
         {
            if ( this.HighlightCanSetIndex(i) == true )
            {
               this.inputHighlightIndex = i;
               return;
            }
         }
      }

      private void HighlightMoveNext()
      {
         if ( !this.InGame )
         {
            this.inputHighlightIndex = -1;
            return;
         }

         // Mirror of HighlightMovePrev: upward from the current index, then wrapping from slot 0.
         // From -1 the first search already covers every index.
         for ( int i = this.inputHighlightIndex + 1; i <= 7; i++ )
         {
            if ( this.HighlightCanSetIndex(i) == true )
            {
               this.inputHighlightIndex = i;
               return;
            }
         }

         for ( int i = 0; i < this.inputHighlightIndex; i++ )
         {
            if ( this.HighlightCanSetIndex(i) == true )
            {
               this.inputHighlightIndex = i;
               return;
            }
         }
      }

      private bool HighlightCanSetIndex(int desiredIndex)
      {
         // A button is usable when it is enabled, and a die slot when its die can be held. Only
         // 0–7 are valid, since any other slot number finds no sprite.
         if ( desiredIndex == 7 )
         {
            return this.passSprite.Enabled;
         }

         if ( desiredIndex == 6 )
         {
            return this.rollSprite.Enabled;
         }

         return this.DieSpriteWithSlotNum(desiredIndex).Die.CanHold;
      }
      #endregion
   }
}
