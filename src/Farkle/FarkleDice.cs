using System;
using System.Collections;

namespace ObleVia.Farkle
{
	/// <summary>
	/// Holds the six dice of one turn. A die's RollHeld records which roll of the turn it was held
	/// on, and each such group is scored on its own.
	/// </summary>
	public class FarkleDice
	{
		// "dice" are sorted by value when held for the current roll
		// the group of these dice scorable together is tracked in "currentScorable"
		// when more dice are held this ScorableGroup is merged with this group and more
		// points are calculated

		FarkleDie[] dice;

		int aggregatedHeldScore;
		byte rollNum;	// overall rolls in the turn


		public FarkleDice()
		{
			// Resetting first gives these six dice IDs 0 to 5, matching their starting indexes.
			FarkleDie.ResetIDGenerator();

			dice = new FarkleDie[6];
			for (int i = 0; i < dice.Length; i++)
			{
				dice[i] = new FarkleDie();
			}

			Reset();
		}

		public void Reset()
		{
			foreach (FarkleDie die in dice)
			{
				die.Reset();
			}

			aggregatedHeldScore = 0;
			rollNum = 0;
		}

		/// <summary>
		/// Indexed by array position, which stops matching ID once Sort has run. IDToIndex converts
		/// between them.
		/// </summary>
		public FarkleDie this[byte index]
		{
			get
			{
				return dice[index];
			}
		}

		public void Roll()
		{
			// Incremented first so that dice held after this roll are tagged with the new roll
			// number, never 0.
			rollNum++;

			bool allHeld = true;
			foreach (FarkleDie die in dice)
			{
				if (die.Held == false)
				{
					allHeld = false;
					break;
				}
			}

			// check if all dice were held - if so, whenever you roll again, aggregate the
			// currently held score and reset the "held" dice
			if (allHeld == true)
			{
				// add this value to the count
				aggregatedHeldScore += CurrentHeldScore;

				// The held score must be banked before this reset, because CurrentHeldScore is
				// read from the dice's RollHeld values.
				foreach (FarkleDie die in dice)
				{
					die.Reset();
				}
			}

			// reroll dice that aren't held.
			foreach (FarkleDie die in dice)
			{
				if (die.Held == false)
				{
					die.Roll();
				}
			}

			UpdateCanHoldFlags();
		}

		// updates the flag in the dice object that says
		// "you can hold that die now
		private void UpdateCanHoldFlags()
		{
			// get the roll values
			ArrayList diceValues = new ArrayList();
			foreach (FarkleDie die in dice)
			{
				if (die.Held == false)
				{
					diceValues.Add(die.Value);
				}
				else
				{
					die.CanHold = false;
				}
			}

			// evaluate the roll for scorable dice
			bool allDiceUsed;
			bool[] canHold;
			ScoreForDice((byte[])diceValues.ToArray(typeof(byte)), out allDiceUsed, out canHold);

			// Unheld dice just had CanHold cleared by FarkleDie.Roll, so only true needs setting.
			// canHold is indexed by face minus 1, and 1s and 5s always come back true.
			foreach (FarkleDie die in dice)
			{
				// update the scorable dice
				if (die.Held == false && canHold[die.Value - 1] == true)
				{
					die.CanHold = true;
				}
			}
		}

		public bool AllHeldDiceValid()
		{
			// get the held values
			ArrayList heldDiceValuesThisRoll = new ArrayList();
			// Only this roll's held group counts, and it must score with no leftover die. An empty
			// group counts as valid.
			foreach (FarkleDie die in dice)
			{
				if (die.Held == true && die.RollHeld == rollNum)
				{
					heldDiceValuesThisRoll.Add(die.Value);
				}
			}

			// evaluate the roll for scorable dice
			bool allDiceUsed;
			ScoreForDice((byte[])heldDiceValuesThisRoll.ToArray(typeof(byte)), out allDiceUsed);

			return allDiceUsed;
		}

		public bool Farkled()
		{
			// determine the values of all unheld dice
			// or dice that were held on the last roll
			ArrayList diceValues = new ArrayList();
			// Dice held on this roll are included so that holding some of them does not turn a
			// scoring roll into a farkle.
			foreach (FarkleDie die in dice)
			{
				if (die.Held == false || die.RollHeld == rollNum)
				{
					diceValues.Add(die.Value);
				}
			}

			// if there are no dice to evaluate, it's not a farkle
			if (diceValues.Count == 0)
			{
				// ScoreForDice scores an empty array as 0, which would otherwise read as a farkle.
				return false;
			}

			// evaluate the roll for scorable dice
			bool allDiceUsed;
			if (ScoreForDice((byte[])diceValues.ToArray(typeof(byte)), out allDiceUsed) == 0)
			{
				return true;
			}

			// if we got here, got stuff to keep
			return false;
		}

		// this is used to determine if the "Hold" button is should be enabled
		// in farkle V2.0 I did't want a player to be enabled to "hold" 0 dice, which would have been wrong per the rules, but would
		// have enabled that button
		public byte DiceHeldOnRoll(byte rollNum)
		{
			byte diceThisRoll = 0;
			foreach (FarkleDie die in dice)
			{
				if (die.RollHeld == rollNum)
				{
					diceThisRoll++;
				}
			}

			return diceThisRoll;
		}

		public int CurrentHeldScore
		{
			get
			{
				// add up the score from each individual rolls' held dice
				int heldScore = 0;
				// Each roll's group is scored separately. A 5 held on roll 1 and two 5s held on
				// roll 2 give 50 + 100 = 150, not 500 for three 5s.
				for (byte i = 1; i <= rollNum; i++)
				{
					ArrayList diceScoresOnThisRoll = new ArrayList();

					foreach (FarkleDie die in dice)
					{
						if (die.RollHeld == i)
						{
							diceScoresOnThisRoll.Add(die.Value);
						}
					}

					// add up the values
					bool isDummy;
					heldScore += ScoreForDice((byte[])diceScoresOnThisRoll.ToArray(typeof(byte)), out isDummy);
				}

				return heldScore;
			}
		}

		public int CurrentTurnScore
		{
			get
			{
				return CurrentHeldScore + aggregatedHeldScore;
			}
		}

		public byte CurrentRollNumber
		{
			get
			{
				return rollNum;
			}
		}

		public void Sort()
		{
			// The order follows FarkleDie.CompareTo, so it depends on Configuration.sortDice.
			Array.Sort(dice);
		}

		public byte IndexToID(byte index)
		{
			return dice[index].ID;
		}

		public byte IDToIndex(byte ID)
		{
			for (byte i = 0; i < dice.Length; i++)
			{
				if (dice[i].ID == ID)
				{
					return i;
				}
			}
			// 255 means no die has this ID.
			return 255;
		}

		public static int ScoreForDice(byte[] diceValues, out bool allDiceUsed)
		{
			bool[] dummy;
			return ScoreForDice(diceValues, out allDiceUsed, out dummy);
		}

		/// <summary>
		/// Every value must be 1 to 6, since a 0 from an unrolled die would index buckets at -1. An
		/// empty array scores 0 with allDiceUsed true.
		/// </summary>
		public static int ScoreForDice(byte[] diceValues, out bool allDiceUsed, out bool[] canHold)
		{
			allDiceUsed = true;
			
			// 1s and 5s can always be kept, plus every other combination that scores above 0
			canHold = new bool[6];
			canHold[0] = true;
			canHold[4] = true;

			// counts 1s through 6s
			byte[] buckets = new byte[6];
			foreach (int die in diceValues)
			{
				buckets[die-1]++;
			}

			// straight
			if (buckets[0] == 1 && buckets[1] == 1 && buckets[2] == 1 && buckets[3] == 1 && buckets[4] == 1 && buckets[5] == 1)
			{
				// A straight needs exactly one of each face, so only a six-die array scores 1500.
				canHold[0] = true;
				canHold[1] = true;
				canHold[2] = true;
				canHold[3] = true;
				canHold[4] = true;
				canHold[5] = true;
				return 1500;
			}
			// 6 alike
			foreach (int bucket in buckets)
			{
				if (bucket == 6)
				{
					canHold[0] = true;
					canHold[1] = true;
					canHold[2] = true;
					canHold[3] = true;
					canHold[4] = true;
					canHold[5] = true;

					// All six values are equal here, so diceValues[0] is the face. Six 2s give
					// 1600, six 3s 2400 and six 6s 4800, while six 1s are a special 8000.
					if (diceValues[0] == 1)
					{
						return 8000;
					}
					else
					{
						return 1600 + 800 * (diceValues[0] - 2);
					}
				}
			}
			// 3 pairs
			int pairs = 0;
			foreach (int bucket in buckets)
			{
				if (bucket == 2)
				{
					pairs++;
				}
			}
			// Exactly two of three faces. A four-and-two split is not three pairs and is scored
			// below.
			if (pairs == 3)
			{
				canHold[0] = true;
				canHold[1] = true;
				canHold[2] = true;
				canHold[3] = true;
				canHold[4] = true;
				canHold[5] = true;
				return 500;
			}

			// score n-of-a-kind (3-5)
			int score = 0;
			// Largest groups are scored first. Ones score 1000, 2000 or 4000 for three, four or
			// five. Other faces score 100 × face, doubled per extra die, e.g. three 4s give 400
			// and four 4s give 800.
			for (byte i = 5; i >= 3; i--)
			{
				for (byte j = 0; j < buckets.Length; j++)
				{
					if (buckets[j] == i)
					{
						canHold[j] = true;
						if (j == 0) // one
						{
							score += 1000 * (int)Math.Pow(2, i-3);
						}
						else
						{
							score += 100 * (j+1) * (int)Math.Pow(2, i-3);
						}
						// The bucket becomes 0, so the leftover check below ignores these dice.
						buckets[j] -= i; // removes dice from "buckets" count
					}
				}
			}

			// counts 1s and 5s, then marks all as used
			score += buckets[0] * 100;
			// Leftover 1s and 5s score singly. Example: 1,1,1,5,2,2 gives 1000 + 50 = 1050, with
			// allDiceUsed false because of the 2s.
			score += buckets[4] * 50;
			buckets[0] = 0;
			buckets[4] = 0;

			// determine if all dice scored, if so, don't allow them to pick more
			foreach (byte i in buckets)
			{
				if (i > 0)
				{
					allDiceUsed = false;
					break;
				}
			}

			return score;
		}
	}
}
