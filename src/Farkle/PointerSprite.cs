using System;
using System.Drawing;

namespace ObleVia.Farkle
{
	public class PointerSprite : ImageSprite
	{
		public Point destPoint;
		public float velX;
		public float velY;
		public float screenFps;
		public int startTicks;
		public Point startPoint;

		public float timeToDest = 0.5f;	// 1/2 second

		public PointerSprite() : base()
		{
			this.Image = new EgImage(FarkleTheme.Current.GetImage("Pointer"), Color.FromArgb(255,0,255));
		}

		public override void Update(int ticks)
		{
			// if we arrived, there is nothing to do
			if (destPoint.X == this.X && destPoint.Y == this.Y)
			{
				return;
			}

			// if it's the first tick we're moving, set the start ticks
			if (startTicks == -1)
			{
				startTicks = ticks;
			}

			// velX is the move per frame, a tenth of the distance with screenFps 20 and timeToDest
			// 0.5; 500 ms of ticks are ten frames, which bring the pointer to destPoint.
			this.X = (int)(startPoint.X + velX * ((ticks - startTicks) * screenFps / 1000));
			this.Y = (int)(startPoint.Y + velY * ((ticks - startTicks) * screenFps / 1000));
			
			// check if the sign is the same, and snap to center if it is, we overshot
			if (Math.Sign(X - destPoint.X) == Math.Sign(velX))
			{
				// A zero velocity also snaps, which leaves an axis already at its target
				// unchanged.
				X = destPoint.X;
			}
			if (Math.Sign(Y - destPoint.Y) == Math.Sign(velY))
			{
				Y = destPoint.Y;
			}
		}

		// tell this sprite to move smoothly from wherever it is to a new point
		public void SetDestPoint(Point destPoint)
		{
			// screenFps must be set before this call, because the velocities are computed from it
			// here.
			this.destPoint = destPoint;
			this.startPoint.X = this.X;
			this.startPoint.Y = this.Y;
			this.velX = (destPoint.X - X) / (screenFps * timeToDest);
			this.velY = (destPoint.Y - Y) / (screenFps * timeToDest);

			// reset the start ticks so the movement starts from the next update
			startTicks = -1;
		}
	}
}
