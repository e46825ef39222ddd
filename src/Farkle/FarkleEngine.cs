using System;

using ObleVia;

namespace ObleVia.Farkle
{
	// Represents a Farkle player.
	public class FarklePlayer
	{
		public int score = 0;
		public int rolls = 0;
		public int turns = 0;
	}

	// Handles most game logic for a game of Farkle.
	public class FarkleEngine
	{
		private bool inGame = false;
		
		private byte numPlayers = 0;
		private byte currentPlayer = 0;
		private byte firstPlayerToHitGoal = 0xFF;

		private FarklePlayer[] players;
		private FarkleDice dice = new FarkleDice();

		private string playerHint = "";

		public FarkleEngine()
		{
		}

		public FarkleDice Dice
		{
			get
			{
				return dice;
			}
		}

		// Indicates whether dice can be rolled
		public bool CanRoll()
		{
			// Can't roll unless at least one die was held on this roll
			if(dice.DiceHeldOnRoll(dice.CurrentRollNumber) == 0)
			{
				// Every roll after the first needs at least one newly held die, so a player cannot
				// reroll without scoring something.
				return false;
			}

			// Can only roll if any held dice are valid
			// and no held dice are invalid (mixed valid/invalid)
			if(!dice.AllHeldDiceValid())
			{
				return false;
			}

			// OK, we can roll!
			return true;
		}

		// Rolls the dice
		public void Roll()
		{
			// Counted before the dice roll, so the DiceRolled handlers already see the new count.
			players[currentPlayer].rolls++;
			dice.Roll();
			FireEvent(FarkleGameEvents.DiceRolled);
		}

		// Returns the current roll number (how many times we've rolled this turn)
		public byte CurrentRollNum
		{
			get
			{
				return dice.CurrentRollNumber;
			}
		}

		// Indicates whether a die at a particular index can be held
		public bool CanHoldDie(byte index)
		{
			// Can't hold a die if it's not set to unheld
			if(!dice[index].CanHold)
			{
				return false;
			}

			// OK, we can hold 'em...
			return true;
		}

		// Holds die at index
		public void HoldDie(byte index)
		{
			if(CanHoldDie(index))
			{
				// Records which roll the die was held on; CanUnholdDie compares this to allow
				// undoing only the current roll's holds.
				dice[index].Hold(CurrentRollNum);
				FireEvent(FarkleGameEvents.DieHeldStatusChanged);
			}
			else
			{
				FireEvent(FarkleGameEvents.InvalidAction);
			}
		}

		// Indicates whether a die at a particular index can be un-held
		public bool CanUnholdDie(byte index)
		{
			// Can't unhold a die that was held on a previous roll (before this one)
			if(dice[index].RollHeld != CurrentRollNum)
			{
				return false;
			}

			// OK, we can unhold the die
			return true;
		}

		// Un-holds a die at a particular index
		public void UnholdDie(byte index)
		{
			if(CanUnholdDie(index))
			{
				dice[index].Unhold();
				FireEvent(FarkleGameEvents.DieHeldStatusChanged);
			}
			else
			{
				FireEvent(FarkleGameEvents.InvalidAction);
			}
		}

		// Indicates whether a particular die is held
		public bool DieHeld(byte index)
		{
			return dice[index].Held;
		}

		public bool Farkled()
		{
			return dice.Farkled();
		}
		
		public bool GoalScoreReached
		{
			get
			{	
				// 0xFF marks that nobody has reached the goal yet, so this only works while there
				// are fewer than 255 players.
				return !(firstPlayerToHitGoal == 0xFF);
			}
		}

		// Returns score of player with highest current score
		public int LeadingScore
		{
			get
			{
				int score = 0;
				for(byte i = 0; i < numPlayers; i++)
				{
					if(players[i].score > score)
					{
						score = players[i].score;
					}
				}
				return score;
			}
		}

		public byte CurrentPlayer
		{
			get
			{
				return currentPlayer;
			}
		}

		// Indicates whether the player can end a turn (pass the dice)
		public bool CanPass()
		{
			// Return false if there are no held dice for the current roll
			byte heldDice = dice.DiceHeldOnRoll(dice.CurrentRollNumber);
			// Passing requires a hold on the current roll, the same rule as for rolling again.
			if(heldDice == 0)
			{
				return false;
			}
			
			// Return false if the player hasn't made a valid break-in
			if(players[currentPlayer].score == 0 && dice.CurrentTurnScore < Configuration.Current.breakInScore)
			{
				return false;
			}

			// Return false if the players' turn is valid but less than the min score
			if(players[currentPlayer].score > 0 && dice.CurrentTurnScore < Configuration.Current.minTurnScore)
			{
				return false;
			}

			// Return false if the player is not allowed to pass on a six
			if(heldDice == 6 && Configuration.Current.mustRollOnSixHeld)
			{
				return false;
			}

			// Return false if we have mixed invalid and valid dice held
			if(!dice.AllHeldDiceValid())
			{
				return false;
			}

			// OK, we can pass it along...
			return true;
		}

		// Ends a player's turn and passes the dice
		public void Pass()
		{
			// Update current player's info
			players[currentPlayer].turns++;

			// If the player did't farkle, add in the turn's score
			if(!Farkled())
			{
				// A farkled turn still counts as a turn but adds no points.
				players[currentPlayer].score += dice.CurrentTurnScore;
			}

			// If the player has reached or passed the target score and 
			// is the first player to do so, record it
			if(firstPlayerToHitGoal == 0xFF && players[currentPlayer].score >= Configuration.Current.playToScore)
			{
				// Only the first player to reach the goal is recorded; it marks where the final
				// round ends.
				firstPlayerToHitGoal = currentPlayer;
				FireEvent(FarkleGameEvents.PlayerOut);
			}

			// Reset the current turn's dice
			dice.Reset();

			// Set up for the next player's turn
			currentPlayer++;
			// Wraps around to player 0 after the last player.
			if(currentPlayer >= numPlayers)
			{
				currentPlayer = 0;
			}

			// Check to see if we've finished the round -- i.e., returned to the
			// first player to reach the target score. If so, announce the
			// winning player, and end the game

			if(firstPlayerToHitGoal != 0xFF && currentPlayer == firstPlayerToHitGoal)
			{
				// Everyone else has had one more turn once play comes back round to the first
				// player who reached the goal, so the game ends here before any further roll.
				FireEvent(FarkleGameEvents.WinnerDetermined);
				EndGame();
				return;
			}
			else
			{
				// Otherwise, pass dice to next player and roll
				FireEvent(FarkleGameEvents.DicePassed);
				// A new turn opens with an automatic roll, so the next player starts with fresh
				// dice.
				Roll();
			}
		}

		public int PlayerScore(byte playerNum)
		{
			if(players != null)
			{
				return players[playerNum].score;
			}
			else
			{
				return 0;
			}
		}

		public int PlayerRolls(byte playerNum)
		{
			if(players != null)
			{
				return players[playerNum].rolls;
			}
			else
			{
				return 0;
			}
		}
		
		public int PlayerTurns(byte playerNum)
		{
			if(players != null)
			{
				return players[playerNum].turns;
			}
			else
			{
				return 0;
			}
		}

		public int HeldScore()
		{
			return dice.CurrentHeldScore;
		}

		/// <summary>
		/// Ignores rollNum and returns the same value as HeldScore().
		/// </summary>
		public int HeldScore(byte rollNum)
		{
			return dice.CurrentHeldScore;
		}

		public int TurnScore()
		{
			return dice.CurrentTurnScore;
		}

		public byte NumPlayers
		{
			get
			{
				return numPlayers;
			}
		}

		public string PlayerHint
		{
			get
			{
				return playerHint;
			}
			
			set
			{
				// HintChanged fires only when the text actually changes.
				if(playerHint != value)
				{
					playerHint = value;
					FireEvent(FarkleGameEvents.HintChanged);
				}
			}
		}

		public void StartGame()
		{
			// Compute numPlayers
			numPlayers = 0;
			// Only enabled entries from the configuration become players; their order in the array
			// follows the configuration.
			for(int i = 0; i < Configuration.Current.players.Length; i++)
			{
				if(Configuration.Current.players[i].Enabled)
				{
					numPlayers++;
				}
			}

			// Reset players
			players = new FarklePlayer[numPlayers];
			for(byte i = 0; i < numPlayers; i++)
			{
				players[i] = new FarklePlayer();
			}

			firstPlayerToHitGoal = 0xFF;

			inGame = true;
			dice.Reset();
			if(Configuration.Current.randomStartingPlayer)
			{
				// Random.Next(n) returns a value from 0 to n-1; with no enabled players it returns
				// 0, and any later access to players[0] would throw.
				currentPlayer = (byte) Utility.Random.Next(numPlayers);
			}
			else
			{
				currentPlayer = 0;
			}
			FireEvent(FarkleGameEvents.StartGame);
			FireEvent(FarkleGameEvents.DicePassed);
			// Cleared first so the hint is reset even when no break-in score is set.
			PlayerHint = "";
			if(Configuration.Current.breakInScore > 0)
			{
				PlayerHint = string.Format("Roll {0} or better to pass...", Configuration.Current.breakInScore.ToString());
			}
			// The game begins with the first player's opening roll already made.
			Roll();
		}

		public void EndGame()
		{
			inGame = false;
			FireEvent(FarkleGameEvents.GameOver);
		}

		public bool InGame
		{
			get
			{
				return inGame;
			}
		}

		private void FireEvent(FarkleGameEvents e)
		{
			if(GameEvents != null)
			{
				GameEvents(e);
			}
		}
		/// <summary>
		/// A public delegate field that any code can replace; FireEvent checks it for null before
		/// each call.
		/// </summary>
		public FarkleGameDelegate GameEvents = null;
	}
}
