/*
 * Runs a callback repeatedly on the thread whose Looper backs the Handler made in the constructor.
 * Start posts one delayed call, and each call posts the next one while Enabled stays true.
 */
using System;
using Android.OS;

namespace Blendwerk
{
	public class AndroidTimer
	{
		public int Interval { get; private set; }

		public bool Enabled { get; private set; }

		Handler handler;
		Action callback;

		public AndroidTimer (int interval, Action callback)
		{
			if (interval < 0) {
				throw new ArgumentOutOfRangeException ("interval", "Interval must be greater than 0");
			}
			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}

			Interval = interval;
			handler = new Handler ();
			this.callback = callback;
		}

		public void Start ()
		{
			Enabled = true;
			handler.PostDelayed (HandlerAction, Interval);
		}

		public void Stop ()
		{
			Enabled = false;
			handler.RemoveCallbacks (HandlerAction);
		}

		void HandlerAction ()
		{
			// Pending posts are cleared before the callback runs. A Stop called from inside the
			// callback prevents the repost below.
			handler.RemoveCallbacks (HandlerAction);
			callback ();
			if (Enabled) {
				Start ();
			}
		}
	}
}
