/*
 * Checks the rules that the app's data classes keep on its shipped lexicon, marker and favorites
 * data. It also checks the string helpers, the timer on the device's clock, and the asset and
 * density helpers. xUnit builds a new instance for each test, so Device.Start runs before every
 * test. Tests that need other data write it to a temporary file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using Blendwerk;
using ValviVio.UI;
using Xunit;

namespace ValviVio.Tests
{
	/// <summary>
	/// The rules that the jobs rest on, through the app's own classes on its shipped data.
	/// </summary>
	public class DataTests
	{
		public DataTests ()
		{
			Device.Start ();
		}

		/// <summary>
		/// Returns the path of a new temporary file holding the text, so a data source can read an
		/// index made for one test alone.
		/// </summary>
		static string TempFile (string text)
		{
			var file = Path.GetTempFileName ();
			File.WriteAllText (file, text);
			return file;
		}

		[Fact]
		public void LexDataSourceGroupsFiltersAndFindsBySrc ()
		{
			var lex = DataModel.DataSource;

			// The shipped index has three groups, keyed A, K and S in that order, so index 1 is
			// the K group.
			Assert.Equal (new [] { "A", "K", "S" }, lex.GroupKeys);
			Assert.Equal (new [] { "kadrierung", "kamerafahrt" }, lex.Groups [1].Select (e => e.Title));
			// Case is ignored ("KA", "cHs"). "ch" occurs inside achsensprung yet finds nothing,
			// while "cHs" finds it, so these filters do not follow one plain substring rule.
			lex.Filter ("KA");
			Assert.Equal (new [] { "kadrierung", "kamerafahrt" }, lex.FilteredItems.Select (e => e.Title));
			lex.Filter ("ch");
			Assert.Empty (lex.FilteredItems);
			lex.Filter ("cHs");
			Assert.Equal ("achsensprung", Assert.Single (lex.FilteredItems).Title);
			// Lookup goes by the entry's src file, not its title, and an unknown src gives null.
			Assert.Equal ("schuss-gegenschuss", lex.FindBySrc ("schuss.html").Title);
			Assert.Null (lex.FindBySrc ("nothing.html"));
		}

		[Fact]
		public void MarkerDataSourceFindsPathsBothWaysAndRefusesAMixedNode ()
		{
			var markers = DataModel.Markers;
			// Nodes are addressed by marker names joined with '/', and GetPath turns a node back
			// into that same string.
			var node = markers.GetNode ("Visuelle Marker/licht/helligkeit");

			Assert.Equal ("abblende", node.Entries.Single ().Title);
			Assert.Equal ("Visuelle Marker/licht/helligkeit", markers.GetPath (node));
			Assert.Equal (new [] { "abblende", "kadrierung", "kamerafahrt", "schuss-gegenschuss" }, markers.AllEntries.Select (e => e.Title));
			// Reading this index must fail with ArgumentException, because one marker holds both a
			// child marker and an entry.
			var mixed = TempFile ("<index><marker name='a'><marker name='b' /><entry name='c' lex='c.html' /></marker></index>");
			Assert.Throws<ArgumentException> (() => new MarkerDataSource (mixed));
		}

		[Fact]
		public void FavoritesAreReadFromTheirSlotsDroppingUnknownEntriesAndWrittenBackFromSlotZero ()
		{
			// Seeds three slots, the first naming a src that is not in the lexicon. Reading drops
			// that slot, which leaves schuss and abblende.
			var prefs = Application.Context.GetSharedPreferences ("Favorites", FileCreationMode.Private);
			using (var edit = prefs.Edit ()) {
				edit.PutInt ("Count", 3).PutString ("Slot0", "gone.html").PutString ("Slot1", "schuss.html").PutString ("Slot2", "abblende.html").Commit ();
			}
			var favorites = new FavoritesDataSource ();
			var lex = DataModel.DataSource;

			Assert.Equal (2, favorites.Count);
			Assert.True (favorites.IsFavorite (lex.FindBySrc ("schuss.html")));
			Assert.False (favorites.IsFavorite (lex.FindBySrc ("kadrierung.html")));
			Assert.Equal ("schuss-gegenschuss", favorites [0].Title);
			Assert.Equal (2, favorites.Count);

			// Traced with Add appending: [schuss, abblende] becomes [schuss, abblende,
			// kadrierung], then [abblende, kadrierung], and then [kadrierung]. That list is
			// written back as Count 1 and Slot0.
			favorites.Add (lex.FindBySrc ("kadrierung.html"));
			favorites.Remove (lex.FindBySrc ("schuss.html"));
			favorites.RemoveAt (0);
			Assert.True (favorites.IsFavorite (lex.FindBySrc ("kadrierung.html")));
			Assert.False (favorites.IsFavorite (lex.FindBySrc ("abblende.html")));
			Assert.Equal (1, prefs.GetInt ("Count", 0));
			Assert.Equal ("kadrierung.html", prefs.GetString ("Slot0", null));
			Assert.Equal (1, new FavoritesDataSource ().Count);
		}

		[Fact]
		public void LexDataSourceCollectionTakesTheFirstSourceThatHoldsTheSrc ()
		{
			var collection = new LexDataSourceCollection ();
			// The own index comes first and also maps kamerafahrt.html, so the lookup must return
			// its entry rather than the lexicon's.
			collection.Add ("Eigenes", TempFile ("<index><entry name='eigene fahrt' alpha='E' src='kamerafahrt.html'>x</entry></index>"));
			collection.Add ("Lexikon", "Data/Lex/index.xml");
			LexEntry entry;
			LexDataSource source;

			Assert.True (collection.FindBySrc ("kamerafahrt.html", out entry, out source));
			Assert.Equal ("eigene fahrt", entry.Title);
			Assert.Equal ("Eigenes", source.Name);
			Assert.Equal ("Lexikon", collection.GetDataSource (DataModel.DataSource.FindBySrc ("abblende.html")).Name);
			Assert.Null (collection.FindBySrc ("nothing.html"));
		}

		[Fact]
		public void StringExtensionsRaiseTheFirstLetterOnly ()
		{
			var culture = CultureInfo.CurrentCulture;
			// Under Turkish rules i becomes the dotted İ, so only ToUpperFirst follows the current
			// culture. The finally restores the culture for the other tests.
			CultureInfo.CurrentCulture = new CultureInfo ("tr-TR");
			try {
				Assert.Equal ("İris", "iris".ToUpperFirst ());
				Assert.Equal ("Iris", "iris".ToUpperFirstInvariant ());
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Equal ("Ä", "ä".ToUpperFirst ());
			Assert.Equal ("Schuss-gegenschuss", "schuss-gegenschuss".ToUpperFirstInvariant ());
			Assert.Equal ("", "".ToUpperFirst ());
			Assert.Null (((string)null).ToUpperFirstInvariant ());
		}

		[Fact]
		public void AndroidTimerRepeatsOnTheDeviceClockUntilStopped ()
		{
			var phone = Device.Start ();
			int ticks = 0, ownTicks = 0;
			// The 250 ms timer fires at 250, 500, 750 and 1000 within 1100 ms, giving 4 ticks, and
			// it fires none after Stop. The 100 ms timer stops itself on its second tick, at 200.
			var timer = new AndroidTimer (250, () => ticks++);
			// Declared before the lambda, so that the callback can stop its own timer.
			AndroidTimer own = null;
			own = new AndroidTimer (100, () => {
				if (++ownTicks == 2) {
					own.Stop ();
				}
			});
			timer.Start ();
			own.Start ();

			phone.Run ("wait 1100");
			timer.Stop ();
			phone.Run ("wait 1000");
			Assert.Equal (4, ticks);
			Assert.Equal (2, ownTicks);
			Assert.False (own.Enabled);
		}

		[Fact]
		public void AssetPathsAndDensityNames ()
		{
			Assert.Equal ("Data/Checklists/Audio/ton.mp3", BlendwerkWebView.GetPathFromAssetUrl ("file:///android_asset/Data/Checklists/Audio/ton.mp3"));
			Assert.Null (BlendwerkWebView.GetPathFromAssetUrl ("https://example.org/a.html"));
			// An asset URL carried inside another URL's query still gives null.
			Assert.Null (BlendwerkWebView.GetPathFromAssetUrl ("rpc:play?url=file:///android_asset/a.mp3"));
			// Select is lazy, so each density is set and its name read in turn only when ToArray
			// runs. Among these values, 2.625 still gives xhdpi and 3 is the first to give xxhdpi.
			var names = new [] { 0.75f, 1f, 1.5f, 2f, 2.625f, 3f }.Select (density => {
				ActivityThread.Density = density;
				return Application.Context.GetDensityName ();
			});
			Assert.Equal (new [] { "ldpi", "mdpi", "hdpi", "xhdpi", "xhdpi", "xxhdpi" }, names.ToArray ());
		}
	}
}
