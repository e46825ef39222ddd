using System;

namespace ObleVia.Farkle
{
	public class FarkleDie : IComparable
	{
		private byte id;
		/// <summary>
		/// Shared by all dice. FarkleDice resets it so that its six dice get IDs 0 to 5. As a byte,
		/// it wraps after 256 dice.
		/// </summary>
		static byte idGenerator;
		byte face;
		bool canHold;
		byte rollHeld;
		/// <summary>
		/// A rollHeld of 0 means unheld, so roll numbers passed to Hold must start at 1. Hold(0)
		/// acts like Unhold.
		/// </summary>
		const byte unheldValue = 0;


		public FarkleDie()
		{
			id = GetNextID();
			Reset();
		}

		public static void ResetIDGenerator()
		{
			idGenerator = 0;
		}

		private byte GetNextID()
		{
			return idGenerator++;
		}

		public void Reset()
		{
			canHold = false;
			rollHeld = unheldValue;
			// Face 0 means not yet rolled. Roll always sets a value from 1 to 6.
			face = 0;
		}

		public byte Value
		{
			get
			{
				return face;
			}
		}

		public byte ID
		{
			get
			{
				return id;
			}
		}

		public byte RollHeld
		{
			get
			{
				return rollHeld;
			}
		}

		public bool CanHold
		{
			get
			{
				return canHold;
			}
			set
			{
				this.canHold = value;
			}
		}

		public bool Held
		{
			get
			{
				return rollHeld != unheldValue;
			}
		}

		public void Hold(byte rollNum)
		{
			rollHeld = rollNum;
		}

		public void Unhold()
		{
			rollHeld = unheldValue;
		}

		public byte Roll()
		{
			// Because canHold is cleared here, the owner must recompute hold flags after every
			// roll.
			canHold = false;
			face = (byte)Utility.Random.Next(1, 7);
			return this.Value;
		}

#region IComparable Members

		/// <summary>
		/// Non-dice compare equal. Ties fall back to ID, so 0 is returned only for the same die,
		/// and the unstable Array.Sort gives the same order every time.
		/// </summary>
		public int CompareTo(object obj)
		{
			FarkleDie die = obj as FarkleDie;
			if (die == null)
			{
				return 0;
			}

			// the dice are organized like this in the array: he sorts in this order:
			//	held dice first
			//		earlier roll first
			//			lower number
			//	unheld dice second
			//		lower number

			// if this is held
			if (this.Held == true)
			{
				// then if OBJ isn't held, it's greater
				if (die.Held == false)
				{
					return -1;
				}
				
				// else it's earlier roll first
				if (this.RollHeld < die.RollHeld)
				{
					return -1;
				}
				if (this.RollHeld > die.RollHeld)
				{
					return 1;
				}
				// then it's lower faced first
				if (this.Value < die.Value)
				{
					return -1;
				}
				if (this.Value > die.Value)
				{
					return 1;
				}
			}
			else // this isn't held
			{
				// if OBJ is held, it's greater
				if (die.Held == true)
				{
					return 1;
				}
				// otherwise the numbers are in order (if being sorted to show the player)
				if (Configuration.Current.sortDice == true)
				{
					// When sortDice is off, unheld dice fall through to ID order.
					if (this.Value < die.Value)
					{
						return -1;
					}
					if (this.Value > die.Value)
					{
						return 1;
					}
				}
			}

			// deal with when values are compared but are equal
			// compare ID numbers so that I can guarantee when sorting by value, several dice won't be swapped because
			// this implementation of comparing and the way the sort works can't guarantee it
			if (this.ID < die.ID)
			{
				return -1;
			}
			if (this.ID > die.ID)
			{
				return 1;
			}

			// must be equal
			return 0;
		}

#endregion // IComparable Members
	}
}
