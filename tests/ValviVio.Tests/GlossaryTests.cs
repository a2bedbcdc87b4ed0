/*
 * Drives the glossary through the phone's text commands and checks the screens it prints: the
 * lettered list, entry pages with their links, and the favourites tick. Favourites are kept in the
 * "Favorites" shared preferences, so a second Device.Start on the same data folder reloads them.
 * The last test builds LexListAdapter directly and checks its section index.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using ValviVio.UI;
using Xunit;

namespace ValviVio.Tests
{
	public class GlossaryTests
	{
		[Fact]
		public void TheGlossaryListsEveryEntryWithItsLetterAndImage ()
		{
			// "tap 0" on home opens the glossary list. Each row prints as "index [letter]:
			// optional image | title | description".
			var screen = Device.Start ().Run ("tap 0");

			Assert.StartsWith ("LexListActivity: Lexikon\nhome (no image)\nLexikon\n", screen);
			Assert.Contains ("0 [A]: imageView 64x64 | Abblende | Das Bild wird langsam dunkel.\n1 [A]: Achsensprung | Die Kamera springt über die Handlungsachse.\n"
				+ "2 [K]: imageView 64x64 | Kadrierung | Die Wahl des Bildausschnitts.\n3 [K]: Kamerafahrt | Die Kamera bewegt sich durch den Raum.\n"
				+ "4 [S]: Schärfe | Der Bereich, der scharf abgebildet wird.\n5 [S]: imageView 64x64 | Schuss-gegenschuss | Zwei Blickrichtungen im Wechsel.\n", screen);
		}

		[Fact]
		public void AnEntryPageFollowsItsLinksAndKeepsItsFavourite ()
		{
			var phone = Device.Start ();
			// Row 3 of the list is Kamerafahrt, so this lands on its page with the favourites box
			// unticked.
			var page = phone.Steps ("tap 0", "tap 3");

			Assert.StartsWith ("LexPageActivity: Kamerafahrt\nhome (no image)\nKamerafahrt\n", page);
			Assert.Contains ("[ ] favorites\npage file:///android_asset/Data/Lex/kamerafahrt.html\nKamerafahrt Die Kamera bewegt sich", page);
			Assert.Contains ("[x] favorites", phone.Run ("click favorites"));
			// The linked page starts unticked, so the tick belongs to each entry and not to the
			// screen.
			var linked = phone.Run ("link 0");
			Assert.StartsWith ("LexPageActivity: Achsensprung\nhome (no image)\nAchsensprung\n", linked);
			Assert.Contains ("[ ] favorites\npage file:///android_asset/Data/Lex/achsensprung.html", linked);
			var back = phone.Run ("back");
			Assert.StartsWith ("LexPageActivity: Kamerafahrt", back);
			Assert.Contains ("[x] favorites", back);
			// An external link hands a VIEW intent to another app, and the page stays on screen
			// underneath, as the next assertion checks.
			var external = phone.Run ("link 1");
			Assert.EndsWith ("opens in another app: android.intent.action.VIEW https://example.org/kamerafahrt\n", external);
			Assert.Contains ("page file:///android_asset/Data/Lex/kamerafahrt.html", external);
			Assert.StartsWith ("LexListActivity", phone.Run ("back"));
			// With one favourite the home tile counts "1 Eintrag", in the singular.
			Assert.Contains ("3: CellIcon 48x48 | Favoriten | 1 Eintrag\n", phone.Run ("back"));
			// Clicking the box a second time unticks it. With no favourites left, the home tile
			// becomes disabled.
			Assert.Contains ("[ ] favorites", phone.Steps ("tap 0", "tap 3", "click favorites"));
			Assert.Contains ("Favoriten (disabled)", phone.Steps ("back", "back"));
		}

		[Fact]
		public void FavouritesOpenTheirPagesAreDeletedAndOutliveARestart ()
		{
			// A data folder of the test's own, so the restart further down reads the same stored
			// favourites.
			var data = Directory.CreateTempSubdirectory ().FullName;
			var phone = Device.Start (data);
			// Ticks Kamerafahrt, Schärfe (row 4) and Abblende (row 0) in that order, then goes
			// back to home.
			phone.Steps ("tap 0", "tap 3", "click favorites", "back", "tap 4", "click favorites", "back", "tap 0", "click favorites", "back", "back");
			Assert.Contains ("3: CellIcon 48x48 | Favoriten | 3 Einträge\n", phone.Run ("wait 0"));
			// A fourth slot whose entry has left the glossary.
			using (var edit = Application.Context.GetSharedPreferences ("Favorites", FileCreationMode.Private).Edit ()) {
				edit.PutInt ("Count", 4).PutString ("Slot3", "gone.html").Commit ();
			}

			// Start clears DataModel's static fields, so the favourites come back only from
			// storage. The slot naming a missing entry is left out, and the count stays at 3.
			phone = Device.Start (data);
			Assert.Contains ("Favoriten | 3 Einträge", phone.Run ("wait 0"));
			var list = phone.Run ("tap 3");
			Assert.StartsWith ("FavoritesListActivity: Favorites", list);
			// The favourites list keeps the order in which entries were ticked, not alphabetical
			// order.
			Assert.Contains ("0: Kamerafahrt | Die Kamera bewegt sich durch den Raum.\n1: Schärfe | Der Bereich, der scharf abgebildet wird.\n2: imageView 64x64 | Abblende", list);
			Assert.StartsWith ("LexPageActivity: Schärfe", phone.Run ("tap 1"));
			Assert.Contains ("0: Kamerafahrt | Die Kamera bewegt sich durch den Raum.\n1: imageView 64x64 | Abblende", phone.Steps ("click favorites", "back"));
			// Holding a row opens a context menu whose only item is Löschen.
			Assert.EndsWith ("menu 0: Löschen\n", phone.Run ("hold 0"));
			var left = phone.Run ("pick 0");
			Assert.Contains ("0: imageView 64x64 | Abblende | Das Bild", left);
			Assert.DoesNotContain ("Kamerafahrt", left);
			Assert.Contains ("Favoriten | 1 Eintrag", phone.Steps ("back"));
			// Deleting the last favourite returns straight to home, where the tile is disabled
			// again.
			var home = phone.Steps ("tap 3", "hold 0", "pick 0");
			Assert.StartsWith ("HomeActivity", home);
			Assert.Contains ("Favoriten (disabled)", home);
		}

		[Fact]
		public void LexListAdapterSectionsHoldTheirRows ()
		{
			var phone = Device.Start ();
			var adapter = new LexListAdapter (phone.Top, DataModel.DataSource);

			// Each letter holds two entries, so sections A, K and S start at positions 0, 2 and 4.
			Assert.Equal (new [] { 0, 2, 4 }, Enumerable.Range (0, 3).Select (adapter.GetPositionForSection));
			Assert.Equal (new [] { 0, 0, 1, 1, 2, 2 }, Enumerable.Range (0, 6).Select (adapter.GetSectionForPosition));
			Assert.Equal (new [] { "A", "K", "S" }, adapter.GetSections ().Select (s => s.ToString ()));
		}
	}
}
