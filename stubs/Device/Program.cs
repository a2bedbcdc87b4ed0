// Stand-in for the phone: starts the app, prints the screen, then runs one command a line from
// standard input (see README.md) until `quit`, the end of input or the app's end.
// Its data folder is the one after --data, else "data" beside the program.
using System;
using System.IO;

namespace Device
{
	static class Program
	{
		static void Main (string [] args)
		{
			var data = args.Length == 2 && args [0] == "--data" ? args [1] : Path.Combine (AppContext.BaseDirectory, "data");
			var phone = new Phone (data);
			Console.WriteLine (phone.Start ().TrimEnd ());
			string line;
			while (!phone.Ended && (line = Console.ReadLine ()) != null && line.Trim () != "quit") {
				if (line.Trim ().Length > 0) {
					Console.WriteLine ("> " + line.Trim ());
					Console.WriteLine (phone.Run (line).TrimEnd ());
				}
			}
		}
	}
}
