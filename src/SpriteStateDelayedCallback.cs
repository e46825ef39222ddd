/*
 * Fires a callback once, on the first Update in which the watched sprite's State equals the fire
 * state. Reset rearms it with a new sprite, state, callback and argument, and until then Update
 * does nothing.
 */
namespace ObleVia
{
	public class SpriteStateDelayedCallback
	{
		public delegate void DelayedCallbackDelegate(object arg);

		ISprite sprite = null;
		DelayedCallbackDelegate callback = null;
		object callbackArg = null;
		string fireState = "";
		bool firedCallback = false;
		
		public SpriteStateDelayedCallback()
		{
		}

		public void Reset(ISprite spriteToWatch, string fireState, DelayedCallbackDelegate callback, object arg)
		{
			firedCallback = false;
			this.sprite = spriteToWatch;
			this.fireState = fireState;
			this.callback = callback;
			this.callbackArg = arg;
		}

		public void Update(int ticks)
		{
			if (firedCallback == true || sprite == null)
			{
				return;
			}

			if (sprite.State == fireState)
			{
				// The flag is set before the call, so a callback that calls Reset leaves the
				// callback rearmed.
				firedCallback = true;
				callback(callbackArg);
			}
		}
	}
}
