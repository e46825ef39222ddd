using System;
using System.Drawing;

namespace ObleVia.Farkle
{
	/// <summary>
	/// The Dice image has two rows of square faces. The lower row is shown for a die that is held
	/// and cannot be held.
	/// </summary>
	public class DieSprite : ImageSprite
	{
		static EgImage highlightHint = null;
		static byte highlightHintFps = 6;
		static byte highlightHintNumFrames = 8;
		static FrameRateManager highlightHintFrm = null;
		byte slot;
		FrameRateManager rollFrm;
		Delay rollingWaitDelay = new Delay(100);
		static int rollingTimeMS = 500;
		/// <summary>
		/// Heights above the resting position for each rolling frame. A 0 is a touch-down, where a
		/// random face is shown.
		/// </summary>
		static int[] rollingYOffsets = {32,28,16,0, 16,10,0, 8};
		static EgImage dieShadow = null;
		FarkleDie die;

		static DieSprite()
		{
			// calculate the offset pixels in this type so that it's available to the derived type
			for (int i = 0; i < rollingYOffsets.Length; i++)
			{
				// The static constructor runs once per type, so the shared array is scaled only
				// once.
				rollingYOffsets[i] *= FarkleScreenInfo.resolutionMultiplier;
			}

			dieShadow = new EgImage(FarkleTheme.Current.GetImage("DieShadow"));
			dieShadow.TransparentColor = Color.FromArgb(255, 0, 255);

			highlightHint = new EgImage(FarkleTheme.Current.GetImage("HighlightHint"));
			highlightHint.Width = highlightHint.Height;
			highlightHintFrm = new FrameRateManager();
			// 1000 / 6 gives 166 ms per frame over 8 looping frames. One manager is shared by all
			// dice.
			highlightHintFrm.SetInterval((1000 / highlightHintFps), highlightHintNumFrames);
		}

		public DieSprite(FarkleDie die) : base()
		{
			this.die = die;
			Image = new EgImage(FarkleTheme.Current.GetImage("Dice"));
			Image.Height = Image.Height / 2; // two rows of full sprites
			Height = Image.Height;
			Width = Image.Height; // takes a full die to make the buttons cute
			Image.Width = Image.Height;
			// A null die is allowed only for subclasses that override every member reading die,
			// and those subclasses set Slot themselves.
			if (die != null)
			{
				Slot = die.ID;
			}

			rollFrm = new FrameRateManager();
			// 500 / 8 gives 62 ms per bounce frame, without looping, so Done comes once more than
			// 496 ms have passed.
			rollFrm.SetInterval(rollingTimeMS / rollingYOffsets.Length, rollingYOffsets.Length, false);
		}

		public FarkleDie Die
		{
			get
			{
				return die;
			}
		}

		public virtual byte Slot
		{
			get
			{
				return slot;
			}

			set
			{
				// X always comes from the unheld slot position, because "." + false appends
				// "False". BaseY picks the held or unheld Y.
				slot = value;
				
				// set the X position based on theme
				X = FarkleTheme.Current.GetPoint("DieSlotPos." + slot + "." + false).X;
			}
		}

		public void Roll(int delay)
		{
			rollingWaitDelay.Reset(delay);
			// The die is hidden until delay ms have passed.
			state = "ROLLINGWAIT";
		}

		protected virtual int RandomFaceIndex
		{
			get
			{
				return Utility.Random.Next(0, 6);
			}
		}

		protected virtual int FaceIndex
		{
			get
			{
				// Die values are 1 to 6, while face image indexes are 0 to 5.
				return die.Value - 1;
			}
		}

		protected virtual bool Held
		{
			get
			{
				return die.Held;
			}
		}

		protected virtual bool CanHold
		{
			get
			{
				return die.CanHold;
			}
		}

		protected virtual int BaseY
		{
			get
			{
				return FarkleTheme.Current.GetPoint("DieSlotPos." + slot + "." + Held).Y;
			}
		}

		public override void Update(int ticks)
		{
			if (state == "ROLLINGWAIT")
			{
				rollingWaitDelay.Update(ticks);
				if (rollingWaitDelay.Done == true)
				{
					// Switching state here and falling through lets the bounce start on the same
					// tick.
					state = "ROLLING";
					rollFrm.Reset();
					img.SrcX = RandomFaceIndex * img.Height;
				}
			}
			
			if (state == "ROLLING")
			{
				rollFrm.Update(ticks);
				if (rollFrm.Done == true)
				{
					// Cleared before the check below, so this last tick already draws the resting
					// face.
					state = "";
				}
			}

			// bounce the die while rolling, showing a random face when it touches down
			if (state == "ROLLING")
			{
				Y = BaseY - rollingYOffsets[rollFrm.CurrentFrameNumber];
				if (rollingYOffsets[rollFrm.CurrentFrameNumber] == 0)
				{
					img.SrcX = RandomFaceIndex * Image.Height;
				}
			}
			else
			{
				Y = BaseY;
				
				// set the die face image
				img.SrcX = FaceIndex * img.Height;
			}
			
			// show the right image
			// if it's held and not holdable
			if (Held == true && CanHold == false)
			{
				// use the remainder of the image
				img.SrcY = img.Height;
			}
			else
			{
				// use the top part of the image
				img.SrcY = 0;
			}

			// the shared highlight animation is advanced once, by the die in slot 0
			if (slot == 0)
			{
				// Only the slot-0 sprite advances the shared highlight, so it moves once per tick
				// however many dice exist. Without a sprite in slot 0 it stays still.
				highlightHintFrm.Update(ticks);
				highlightHint.SrcX = highlightHintFrm.CurrentFrameNumber * highlightHint.Width;
			}
		}

		public override void Render(Graphics gx)
		{
			// hide the dice while waiting to roll
			if (state == "ROLLINGWAIT")
			{
				// Nothing is drawn, including the shadow and the highlight.
				return;
			}

			if (state != "ROLLING")
			{
				// render an animated highlight sprite if the die can be held and nothing is happening to the die
				// these are optional, however - ugly with white backgrounds.
				if (Configuration.Current.showScoringHints == true && CanHold == true)
				{
					// Offset up and left by 2 × resolutionMultiplier so the highlight surrounds
					// the die.
					highlightHint.Render(gx, dimensions.X - (2 * FarkleScreenInfo.resolutionMultiplier), dimensions.Y - (2 * FarkleScreenInfo.resolutionMultiplier));
				}
				else
				{
					// no shadow behind the highlight sprite because of the nasty ghosts when they overlap
					dieShadow.Render(gx, dimensions.X, dimensions.Y);
				}
			}

			base.Render(gx);
		}
	}
}
