/*
 * Checks the glossary search box, its suggestions and the picking of one. LexContentProvider is
 * also queried directly for rows and MIME types.
 */
using System;
using Android.Database;
using ValviVio.UI;
using Xunit;
using Uri = Android.Net.Uri;

namespace ValviVio.Tests
{
	public class SearchTests
	{
		[Fact]
		public void TheGlossarySearchSuggestsEntriesAndOpensThePickedOne ()
		{
			var phone = Device.Start ();
			// Menu item 0 on the glossary list opens an empty search box.
			Assert.EndsWith ("search box:\n", phone.Steps ("tap 0", "menu", "pick 0"));

			// "ka" matches two entries and "AME" matches kamerafahrt. So matching ignores case and
			// is not tied to the start. Suggestions show the lower-case name.
			Assert.EndsWith ("search box:\nmenu 0: kadrierung | Die Wahl des Bildausschnitts.\nmenu 1: kamerafahrt | Die Kamera bewegt sich durch den Raum.\n", phone.Run ("search ka"));
			Assert.EndsWith ("search box:\nmenu 0: kamerafahrt | Die Kamera bewegt sich durch den Raum.\n", phone.Run ("search AME"));
			var page = phone.Run ("pick 0");
			Assert.StartsWith ("LexPageActivity: Kamerafahrt", page);
			Assert.Contains ("page file:///android_asset/Data/Lex/kamerafahrt.html", page);

			Assert.EndsWith ("search box:\n", phone.Steps ("back", "menu", "pick 0", "search xyz"));
			// A search with no match leaves no item to pick.
			Assert.Equal ("no menu item 0", phone.Run ("pick 0"));
		}

		[Fact]
		public void TheProviderAnswersForItsOwnPathsOnly ()
		{
			Device.Start ();
			var provider = new LexContentProvider ();
			// Id 3 in the path selects kamerafahrt. Its intent data is the entry's html file name.
			var cursor = (MatrixCursor)provider.Query (Uri.Parse ("content://valvivio.android.search/lex/3"), null, null, null, null);

			Assert.Equal ("kamerafahrt", cursor.Get (0, "suggest_text_1"));
			Assert.Equal ("kamerafahrt.html", cursor.Get (0, "suggest_intent_data"));
			// The base ContentUri, which has no id, returns no rows.
			Assert.Empty (((MatrixCursor)provider.Query (LexContentProvider.ContentUri, null, null, null, null)).Rows);
			Assert.Equal ("vnd.android.cursor.dir/lex/valvivio.android.search", provider.GetType (LexContentProvider.ContentUri));
			Assert.Equal ("vnd.android.cursor.item/lex/valvivio.android.search", provider.GetType (Uri.Parse ("content://valvivio.android.search/lex/12")));
			// A path whose id is not a number throws ArgumentException.
			Assert.Throws<ArgumentException> (() => provider.GetType (Uri.Parse ("content://valvivio.android.search/lex/a")));
		}
	}
}
