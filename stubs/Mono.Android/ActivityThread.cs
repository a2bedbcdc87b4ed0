// Stand-in for Android: the app's main thread as Android runs it (the device's clock and the
// posts that fall due on it, the activity stack, the open menu and search box) and the lookup of
// the app's resources through its Resource class. stubs/Device drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	internal static class ActivityThread
	{
		internal static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";

		internal static Assembly App;
		internal static string AppDir, DataDir, PackageName, Label, VersionName;
		internal static int VersionCode;
		internal static float Density;

		internal static long Now;
		static long sequence;
		static readonly List<(long Due, long Sequence, object Owner, Action Action)> posts = new List<(long, long, object, Action)> ();

		internal static readonly List<Activity> Stack = new List<Activity> ();
		internal static readonly List<string> Outside = new List<string> ();
		internal static Menu OpenMenu;
		internal static Activity SearchFor;
		internal static MediaController Controls;
		internal static int Players;

		internal static void Reset (Assembly app, string dataDir, float density)
		{
			App = app;
			AppDir = Path.GetDirectoryName (app.Location);
			DataDir = dataDir;
			Density = density;
			Now = 0;
			posts.Clear ();
			Stack.Clear ();
			Outside.Clear ();
			OpenMenu = null;
			SearchFor = null;
			Controls = null;
			Players = 0;
		}

		internal static void Post (object owner, Action action, long delay)
		{
			posts.Add ((Now + Math.Max (0, delay), sequence++, owner, action));
		}

		internal static void Remove (object owner, Action action)
		{
			posts.RemoveAll (p => p.Owner == owner && p.Action.Equals (action));
		}

		/// <summary>
		/// Runs the posts that fall due until the clock reads <paramref name="until"/>, in the order
		/// they fall due, with the clock at each one's time; posts made meanwhile run too.
		/// </summary>
		internal static void RunUntil (long until)
		{
			while (true) {
				var due = posts.Where (p => p.Due <= until).OrderBy (p => p.Due).ThenBy (p => p.Sequence).ToList ();
				if (due.Count == 0) {
					break;
				}
				posts.Remove (due [0]);
				Now = Math.Max (Now, due [0].Due);
				due [0].Action ();
			}
			Now = until;
		}

		/// <summary>
		/// An intent without a class goes to another app; otherwise its activity is created on top
		/// and the one below pauses (and leaves the stack if it has no history).
		/// </summary>
		internal static void Launch (Intent intent)
		{
			if (intent.Component == null) {
				Outside.Add (string.Format ("opens in another app: {0} {1}", intent.Action, intent.DataString));
				return;
			}
			var below = Stack.LastOrDefault ();
			var activity = (Activity)Activator.CreateInstance (intent.Component);
			activity.Intent = intent;
			Stack.Add (activity);
			activity.PerformCreate ();
			if (activity.Finishing) {
				Stack.Remove (activity);
				return;
			}
			activity.PerformStart ();
			activity.PerformResume ();
			if (below != null) {
				below.PerformPause ();
				if (Attribute (below.GetType ())?.NoHistory == true) {
					Stack.Remove (below);
				}
			}
		}

		internal static void Close (Activity activity)
		{
			int i = Stack.IndexOf (activity);
			if (i < 0) {
				return;
			}
			Stack.RemoveAt (i);
			if (i == Stack.Count) {
				activity.PerformPause ();
				Stack.LastOrDefault ()?.PerformRestart ();
			}
			activity.PerformDestroy ();
		}

		internal static ActivityAttribute Attribute (Type type)
		{
			return type.GetCustomAttribute<ActivityAttribute> ();
		}

		/// <summary>
		/// A class named as Android names it ("valvivio.ui.LexPageActivity"): the app's class of that
		/// full name, ignoring case, or the activity that carries that Name.
		/// </summary>
		internal static Type ClassFor (string name)
		{
			return App.GetTypes ().FirstOrDefault (t => string.Equals (t.FullName, name, StringComparison.OrdinalIgnoreCase) || Attribute (t)?.Name == name);
		}

		static Type ResourceClass (string kind)
		{
			return App.GetType (App.GetCustomAttribute<ResourceDesignerAttribute> ().FullName + "+" + kind);
		}

		internal static string Name (string kind, int id)
		{
			return ResourceClass (kind)?.GetFields ().FirstOrDefault (f => (int)f.GetValue (null) == id)?.Name;
		}

		internal static int Id (string kind, string name)
		{
			return (int)(ResourceClass (kind)?.GetField (name)?.GetValue (null) ?? 0);
		}

		/// <summary>
		/// Resources/FOLDER/NAME.EXT, NAME being the resource's name in the app's Resource class.
		/// </summary>
		internal static string ResourceFile (string folder, string kind, int id, string extension)
		{
			return Path.Combine (AppDir, "Resources", folder, Name (kind, id) + extension);
		}

		/// <summary>
		/// "@+id/x" and "@id/x" are the app's id x, "@android:id/x" Android's own.
		/// </summary>
		internal static int ParseId (string value)
		{
			if (value == null) {
				return 0;
			}
			var name = value.Substring (value.IndexOf ('/') + 1);
			if (value.StartsWith ("@android:")) {
				return (int)typeof (Android.Resource.Id).GetFields ().First (f => string.Equals (f.Name, name, StringComparison.OrdinalIgnoreCase)).GetValue (null);
			}
			return Id ("Id", name);
		}

		/// <summary>
		/// "@string/x" is the string x of Resources/values; any other text stays as it is.
		/// </summary>
		internal static string Text (string text)
		{
			if (text == null || !text.StartsWith ("@string/")) {
				return text;
			}
			return Directory.GetFiles (Path.Combine (AppDir, "Resources", "values"), "*.xml")
				.SelectMany (f => XDocument.Load (f).Root.Elements ("string"))
				.First (e => (string)e.Attribute ("name") == text.Substring (8)).Value;
		}
	}
}
