// Stand-in for the phone: it starts the installed app as Android would (its manifest, providers
// and launcher activity), shows the screen as text and takes typed taps and keys. What it needs
// of the app it reads from the manifest, the attributes and the resource files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AngleSharp.Dom;

namespace Device
{
	public class Phone
	{
		static Assembly app;

		readonly string dataFolder;
		/// <summary>
		/// Defaults to 2, which Resources.DisplayMetrics hands the app as its density in place of a
		/// real display's.
		/// </summary>
		readonly float density;
		readonly Dictionary<string, ContentProvider> providers = new Dictionary<string, ContentProvider> ();
		MatrixCursor suggestions;
		Type searchable;

		public Phone (string dataFolder, float density = 2f)
		{
			this.dataFolder = dataFolder;
			this.density = density;
		}

		public Activity Top {
			get { return ActivityThread.Stack.LastOrDefault (); }
		}

		public bool Ended {
			get { return Top == null; }
		}

		/// <summary>
		/// The app is the assembly beside this program that carries an application's Resource class.
		/// </summary>
		static Assembly App {
			get {
				if (app == null) {
					foreach (var file in Directory.GetFiles (AppContext.BaseDirectory, "*.dll")) {
						try {
							var assembly = Assembly.LoadFrom (file);
							if (assembly.GetCustomAttribute<ResourceDesignerAttribute> ()?.IsApplication == true) {
								app = assembly;
							}
						} catch (BadImageFormatException) {
						}
					}
				}
				return app;
			}
		}

		public string Start ()
		{
			ActivityThread.Reset (App, dataFolder, density);
			var manifest = XDocument.Load (Path.Combine (ActivityThread.AppDir, "Properties", "AndroidManifest.xml")).Root;
			var application = manifest.Element ("application");
			ActivityThread.PackageName = (string)manifest.Attribute ("package");
			ActivityThread.VersionName = (string)manifest.Attribute (ActivityThread.Ns + "versionName");
			ActivityThread.VersionCode = (int)manifest.Attribute (ActivityThread.Ns + "versionCode");
			ActivityThread.Label = ActivityThread.Text ((string)application.Attribute (ActivityThread.Ns + "label"));
			Application.Context = new Application ();

			providers.Clear ();
			foreach (var provider in application.Elements ("provider")) {
				var instance = (ContentProvider)Activator.CreateInstance (ActivityThread.ClassFor ((string)provider.Attribute (ActivityThread.Ns + "name")));
				instance.OnCreate ();
				providers [(string)provider.Attribute (ActivityThread.Ns + "authorities")] = instance;
			}

			var launcher = App.GetTypes ().First (t => ActivityThread.Attribute (t)?.MainLauncher == true);
			Application.Context.StartActivity (new Intent (Application.Context, launcher));
			// Android's clock runs on its own, but here it moves only when told. So this runs just
			// the posts due at the present time, such as the launch posted above. Anything posted
			// with a delay waits for a wait command.
			ActivityThread.RunUntil (ActivityThread.Now);
			return Screen ();
		}

		/// <summary>
		/// Runs one command and returns the screen after it, or one line saying why it did nothing.
		/// </summary>
		public string Run (string line)
		{
			if (Ended) {
				return "the app has ended";
			}
			var words = line.Trim ().Split (' ', 2);
			var argument = words.Length > 1 ? words [1].Trim () : string.Empty;
			int number;
			bool numeric = int.TryParse (argument, out number) && number >= 0;
			var list = Find<ListView> (Top.ContentView);
			var web = Find<WebView> (Top.ContentView);
			var items = MenuItems ();
			int id = ActivityThread.Id ("Id", argument);
			var view = id == 0 ? null : Top.FindViewById<View> (id);
			var controls = argument == "pause" && ActivityThread.Controls?.Anchor.Context == Top ? ActivityThread.Controls : null;

			switch (words [0]) {
			case "tap":
			case "hold":
				if (list == null || !numeric || number >= list.Adapter.Count) {
					return "no row " + argument;
				}
				break;
			case "link":
				if (web == null || !numeric || number >= web.Links.Count) {
					return "no link " + argument;
				}
				break;
			case "pick":
				if (!numeric || number >= items.Count) {
					return "no menu item " + argument;
				}
				break;
			case "wait":
				if (!numeric) {
					return "wait takes milliseconds";
				}
				break;
			case "search":
				if (ActivityThread.SearchFor != Top || searchable == null) {
					return "no search box is open";
				}
				break;
			case "click":
				if (controls == null && view == null) {
					return "no view " + argument;
				}
				break;
			case "menu":
			case "back":
				break;
			default:
				return "unknown command: " + line;
			}

			bool menuWasOpen = items.Count > 0 || ActivityThread.SearchFor != null;
			if (words [0] != "search") {
				ActivityThread.OpenMenu = null;
				ActivityThread.SearchFor = null;
				suggestions = null;
			}

			switch (words [0]) {
			case "tap":
				list.PerformItemClick (number);
				break;
			case "hold":
				list.PerformItemLongPress (number);
				break;
			case "link":
				web.PerformLinkClick (web.Links [number].Href);
				break;
			case "pick":
				items [number].Value ();
				break;
			case "wait":
				// wait 500 moves the clock 500 ms on and runs every post that falls due meanwhile,
				// each at its own time. It is the only command that lets delayed posts run.
				ActivityThread.RunUntil (ActivityThread.Now + number);
				break;
			case "search":
				Search (argument);
				break;
			case "click":
				if (controls != null) {
					controls.PerformPausePlay ();
				} else if (view is WebView) {
					// A WebView gets a touch down and up at the fixed point (100, 100) rather than
					// a click, whatever the page shows there.
					view.PerformTouch (MotionEventActions.Down, 100, 100);
					view.PerformTouch (MotionEventActions.Up, 100, 100);
				} else {
					view.PerformClick ();
				}
				break;
			case "menu":
				Top.OpenOptionsMenu ();
				break;
			case "back":
				if (!menuWasOpen) {
					Top.OnKeyDown (Keycode.Back, new KeyEvent (Keycode.Back));
				}
				break;
			}
			ActivityThread.RunUntil (ActivityThread.Now);
			if (ActivityThread.SearchFor != null) {
				searchable = Searchable (Top);
			}
			return Screen ();
		}

		/// <summary>
		/// The activity that searches from this one: itself if it is searchable, else the one its
		/// android.app.default_searchable metadata names.
		/// </summary>
		static Type Searchable (Activity activity)
		{
			var meta = activity.GetType ().GetCustomAttributes<MetaDataAttribute> ().ToList ();
			if (meta.Any (m => m.Name == "android.app.searchable")) {
				return activity.GetType ();
			}
			var name = meta.FirstOrDefault (m => m.Name == "android.app.default_searchable")?.Value;
			return name == null ? null : ActivityThread.ClassFor (name);
		}

		/// <summary>
		/// Asks the provider that the searchable activity's searchable.xml names for suggestions.
		/// </summary>
		void Search (string text)
		{
			var resource = searchable.GetCustomAttributes<MetaDataAttribute> ().First (m => m.Name == "android.app.searchable").Resource;
			var xml = XDocument.Load (Path.Combine (ActivityThread.AppDir, "Resources", resource.Substring (1) + ".xml")).Root;
			var authority = (string)xml.Attribute (ActivityThread.Ns + "searchSuggestAuthority");
			var uri = Android.Net.Uri.Parse ("content://" + authority + "/search_suggest_query/" + Uri.EscapeDataString (text));
			suggestions = (MatrixCursor)providers [authority].Query (uri, null, null, new [] { text }, null);
		}

		/// <summary>
		/// The open menu's visible items, or the search suggestions, each with what picking it does.
		/// </summary>
		List<KeyValuePair<string, Action>> MenuItems ()
		{
			var items = new List<KeyValuePair<string, Action>> ();
			var menu = ActivityThread.OpenMenu;
			if (menu != null) {
				foreach (var item in menu.Items.Where (i => i.IsVisible)) {
					items.Add (new KeyValuePair<string, Action> (item.Title, () => {
						if (menu.IsContext) {
							menu.Owner.OnContextItemSelected (item);
						} else {
							menu.Owner.OnOptionsItemSelected (item);
						}
					}));
				}
			}
			for (int i = 0; suggestions != null && i < suggestions.Rows.Count; i++) {
				var data = suggestions.Get (i, "suggest_intent_data");
				items.Add (new KeyValuePair<string, Action> (suggestions.Get (i, "suggest_text_1") + " | " + suggestions.Get (i, "suggest_text_2"),
					() => Application.Context.StartActivity (new Intent (Intent.ActionSearch, Android.Net.Uri.Parse (data)) { Component = searchable })));
			}
			return items;
		}

		static T Find<T> (View view) where T : View
		{
			if (view is T) {
				return (T)view;
			}
			return (view as ViewGroup)?.Children.Select (Find<T>).FirstOrDefault (v => v != null);
		}

		string Screen ()
		{
			var screen = new StringBuilder ();
			if (Ended) {
				screen.AppendLine ("the app has ended");
			} else {
				screen.AppendLine (Top.GetType ().Name + ": " + Top.Title);
				foreach (var line in Lines (Top.ContentView)) {
					screen.AppendLine (line);
				}
				var items = MenuItems ();
				if (ActivityThread.SearchFor == Top) {
					screen.AppendLine ("search box:");
				}
				for (int i = 0; i < items.Count; i++) {
					screen.AppendLine (string.Format ("menu {0}: {1}", i, items [i].Key));
				}
				var controls = ActivityThread.Controls;
				if (controls?.Anchor.Context == Top) {
					screen.AppendLine (string.Format ("media controls: {0}/{1} ms, {2}", controls.Player.CurrentPosition, controls.Player.Duration, controls.Player.IsPlaying ? "playing" : "paused"));
				}
			}
			foreach (var line in ActivityThread.Outside) {
				screen.AppendLine (line);
			}
			ActivityThread.Outside.Clear ();
			return screen.ToString ();
		}

		static IEnumerable<string> Lines (View view)
		{
			if (view == null || view.Visibility == ViewStates.Gone) {
				yield break;
			}
			var id = ActivityThread.Name ("Id", view.Id);
			if (view is CheckBox) {
				yield return (((CheckBox)view).Checked ? "[x] " : "[ ] ") + id;
			} else if (view is TextView) {
				if (!string.IsNullOrEmpty (((TextView)view).Text)) {
					yield return ((TextView)view).Text;
				}
			} else if (view is ImageView) {
				var bitmap = (((ImageView)view).Drawable as BitmapDrawable)?.Bitmap;
				yield return id + (bitmap == null ? " (no image)" : string.Format (" {0}x{1}", bitmap.Width, bitmap.Height));
			} else if (view is ListView) {
				var list = (ListView)view;
				var rows = list.Rows;
				var indexer = list.FastScrollEnabled ? list.Adapter as ISectionIndexer : null;
				var sections = indexer?.GetSections ();
				for (int i = 0; i < rows.Count; i++) {
					yield return string.Format ("{0}{1}: {2}{3}", i, indexer == null ? string.Empty : " [" + sections [indexer.GetSectionForPosition (i)] + "]",
						string.Join (" | ", Lines (rows [i])), list.IsRowEnabled (i) ? string.Empty : " (disabled)");
				}
			} else if (view is WebView) {
				var web = (WebView)view;
				yield return "page " + web.Url;
				var text = web.Document?.Body?.Descendants<IText> ().Select (t => t.Data) ?? Enumerable.Empty<string> ();
				yield return Regex.Replace (string.Join (" ", text), @"\s+", " ").Trim ();
				var links = web.Links;
				for (int i = 0; i < links.Count; i++) {
					yield return string.Format ("link {0}: {1} -> {2}", i, links [i].TextContent.Trim (), links [i].Href);
				}
			} else if (view is ViewGroup) {
				foreach (var line in ((ViewGroup)view).Children.SelectMany (Lines)) {
					yield return line;
				}
			}
		}
	}
}
