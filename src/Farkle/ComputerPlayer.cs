using System;

namespace ObleVia.Farkle
{
#region ComputerPlayer

	/// <summary>
	/// Decides one action per call, so a turn is driven by calling TakeTurn repeatedly. dieID only
	/// matters when the action is Hold.
	/// </summary>
	public class ComputerPlayer
	{
		// computer must do at least one of these actions before it must pass the turn
		public enum Actions
		{
			Roll,
			Pass,
			Hold
		}

		// "learning level:
		// pass when possible, roll when possible, otherwise hold a die (fives and ones first)
		public static void TakeTurnSimple(FarkleEngine engine, out Actions action, out byte dieID)
		{
			dieID = 0;
			action = Actions.Pass;

			// Pass is checked before Roll, so this level banks its points as soon as the engine
			// allows it.
			if (engine.CanPass() == true)
			{
				action = Actions.Pass;
				return;
			}

			if (engine.CanRoll() == true)
			{
				action = Actions.Roll;
				return;
			}

			// if there are ones and fives not yet selected, grab one
			byte[] order = {5, 1, 2, 3, 4, 6};
			// Only dice the engine says can be held are picked. If none match, the action stays
			// Pass with dieID 0.
			foreach (byte val in order)
			{
				// FindDieID returns the die's ID, not its array index, so sorting the dice does
				// not change which die is meant.
				byte result = FindDieID(engine, val);
				if (result != 255)
				{
					action = Actions.Hold;
					dieID = result;
					return;
				}
			}
		}

		// "hold-all" level:
		// holds all dice possible (this means do an extra roll if you have all the dice every turn)
		// keeps rolling while at least the chosen number of dice remain (a random number: 2 through 3)
		// always Pass if you hold the dice you want without Farkling
		//  unless you are losing and won't have enough points to win
		public static void TakeTurnHoldAll(FarkleEngine engine, out Actions action, out byte dieID)
		{
			// pick a random number of remaining dice below which the computer passes
			byte numDiceToHold = (byte)(2 + Utility.Random.Next(2));

			// numDiceToHold is drawn again on every call. Next(2) gives 0 or 1, so the threshold
			// is 2 or 3.
			dieID = 0;
			action = Actions.Pass;

			// while there are unheld scoring dice, hold'em 'til I drop.
			byte numDiceRemainingThisRoll = 0;
			// Holds one die per call and returns. Unheld dice that cannot be held are counted only
			// after every holdable die is already held.
			for (byte i = 0; i < 6; i++)
			{
				if (engine.Dice[i].CanHold == true)
				{
					if (engine.Dice[i].Held == false)
					{
						action = Actions.Hold;
						dieID = engine.Dice[i].ID;
						return;
					}
				}
				else if (engine.Dice[i].Held == false)
				{
					numDiceRemainingThisRoll++;
				}
			}

			// roll if there are zero unheld dice, you can't pass, enough dice remain,
			//	or the goal score is reached and you still aren't ahead
			if (numDiceRemainingThisRoll == 0
				|| engine.CanPass() == false
				|| numDiceRemainingThisRoll >= numDiceToHold
				|| (engine.GoalScoreReached == true && engine.PlayerScore(engine.CurrentPlayer) <= engine.LeadingScore))
			{
				// Zero remaining means all six dice are held, so rolling starts a fresh set.
				// Example: with threshold 3, three non-scoring dice left rolls and two left
				// passes, unless another condition applies.
				action = Actions.Roll;
				return;
			}

			// pass if only a few unheld dice are left
			action = Actions.Pass;
		}

		public static void TakeTurn(FarkleEngine engine, out Actions action, out byte dieID)
		{
			// for the learning level, the computer will only use the ones, fives, and rolls
			if (Configuration.Current.learningMode == true)
			{
				TakeTurnSimple(engine, out action, out dieID);
			}
			else
			{
				TakeTurnHoldAll(engine, out action, out dieID);
			}
		}

		// finds an unheld die with a face value, returns 255 if no match found
		static private byte FindDieID(FarkleEngine engine, byte faceValue)
		{
			// Scans by array index. The 255 result cannot clash with an ID, since the six dice get
			// IDs 0 to 5.
			for (byte i = 0; i < 6; i++)
			{
				if (engine.DieHeld(i) == false
					&& engine.Dice[i].Value == faceValue
					&& engine.CanHoldDie(i) == true)
				{
					return engine.Dice[i].ID;
				}
			}

			return 255;
		}
	}

#endregion // ComputerPlayer
}
