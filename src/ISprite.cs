/*
 * Contract for a sprite that updates by ticks, renders to Graphics, hit-tests points and exposes a
 * string state.
 */
using System;
using System.Drawing;

namespace ObleVia
{
	public interface ISprite : IDisposable
	{
		void Initialize();

		void Update(int ticks);
		void Render(Graphics gx);

		bool Contains(int x, int y);

    string State { get; }
    void WaitForState(string desiredState);
	}
}
