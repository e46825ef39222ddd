using System;

namespace ObleVia.Farkle
{
	public class GameOverDieSprite : DieSprite
	{
		/// <summary>
		/// The distinct letters of GAME OVER, in the order of the frames in the GameOver image.
		/// </summary>
		static char[] faces = new char[] { 'G', 'A', 'M', 'E', 'O', 'V', 'R' };
		byte row;
		int faceIndex;

		/// <summary>
		/// die is null here, so every base member that reads die is overridden.
		/// </summary>
		public GameOverDieSprite(char character, byte slot, byte row) : base(null)
		{
			this.row = row;

			Slot = slot;
			Image = new EgImage(FarkleTheme.Current.GetImage("GameOver"));
			
			// make it a square, and keep the image that size
			Width = Image.Height;
			Image.Width = Image.Height;

			// calculate their image
			// validated elsewhere
			for (int i = 0; i < faces.Length; i++)
			{
				// A character not in faces leaves faceIndex at 0.
				if (character == faces[i])
				{
					faceIndex = i;
					break;
				}
			}
		}

		protected override int RandomFaceIndex
		{
			get
			{
				// Any of the seven letters.
				return Utility.Random.Next(0, faces.Length);
			}
		}

		protected override int FaceIndex
		{
			get
			{
				return faceIndex;
			}
		}

		protected override bool Held
		{
			get
			{
				// never tinted
				return false;
			}
		}

		protected override bool CanHold
		{
			get
			{
				// never needs to be tinted with the gray border
				return false;
			}
		}

		protected override int BaseY
		{
			get
			{
				// Row 1 sits 32 × resolutionMultiplier pixels below row 0.
				return base.BaseY +
					(row == 1 ? 32 * FarkleScreenInfo.resolutionMultiplier : 0);
			}
		}
	}
}
