using System.IO;
using System.Reflection;
using Device;
using ValviVio.UI;
using Xunit;

// The app and the stand-ins keep static state, as one Android process does: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace ValviVio.Tests
{
	static class Device
	{
		/// <summary>
		/// Starts the app on a new phone, as a new process: DataModel's static state goes first.
		/// </summary>
		public static Phone Start (string dataFolder = null)
		{
			foreach (var field in typeof (DataModel).GetFields (BindingFlags.Static | BindingFlags.NonPublic)) {
				field.SetValue (null, null);
			}
			var phone = new Phone (dataFolder ?? Directory.CreateTempSubdirectory ().FullName);
			phone.Start ();
			return phone;
		}

		/// <summary>
		/// Runs the commands in turn and returns the last screen.
		/// </summary>
		public static string Steps (this Phone phone, params string [] commands)
		{
			string screen = null;
			foreach (var command in commands) {
				screen = phone.Run (command);
			}
			return screen;
		}
	}
}
