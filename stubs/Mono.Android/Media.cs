// Stand-in for Android: Android.Media. A speaker is not rebuilt here: the player reads the mp3's
// bit rate from its first frame header, so its duration follows from the length, and its position
// moves with the device's clock while it plays. ActivityThread.Players counts the players not yet
// released.
using System;
using System.IO;
using Android.App;

namespace Android.Media
{
	public class MediaPlayer
	{
		static readonly int [] kilobitsPerSecond = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
		static int sessions;

		string file;
		long offset, length;
		bool prepared, playing, released;
		int position, duration;
		long since;

		public MediaPlayer ()
		{
			AudioSessionId = ++sessions;
			ActivityThread.Players++;
		}

		public int AudioSessionId { get; }

		public void SetDataSource (Java.IO.FileDescriptor fd, long offset, long length)
		{
			file = fd.Path;
			this.offset = offset;
			this.length = length;
		}

		public void Prepare ()
		{
			var header = new byte [4];
			using (var stream = File.OpenRead (file)) {
				stream.Seek (offset, SeekOrigin.Begin);
				stream.ReadExactly (header);
			}
			if (header [0] != 0xFF || (header [1] & 0xE0) != 0xE0) {
				throw new IOException ("not an mp3: " + file);
			}
			duration = (int)(length * 8 / kilobitsPerSecond [header [2] >> 4]);
			position = 0;
			playing = false;
			prepared = true;
		}

		public int Duration {
			get { return duration; }
		}

		public int CurrentPosition {
			get {
				if (released) {
					throw new InvalidOperationException ("player released");
				}
				return playing ? (int)Math.Min (duration, position + ActivityThread.Now - since) : position;
			}
		}

		public bool IsPlaying {
			get { return playing && CurrentPosition < duration; }
		}

		public void Start ()
		{
			if (!prepared) {
				throw new InvalidOperationException ("start before prepare");
			}
			position = CurrentPosition < duration ? CurrentPosition : 0;
			since = ActivityThread.Now;
			playing = true;
		}

		public void Pause ()
		{
			position = CurrentPosition;
			playing = false;
		}

		public void Stop ()
		{
			Pause ();
			prepared = false;
		}

		public void Release ()
		{
			if (!released) {
				released = true;
				ActivityThread.Players--;
			}
		}

		public void SeekTo (int msec)
		{
			position = msec;
			since = ActivityThread.Now;
		}
	}
}
