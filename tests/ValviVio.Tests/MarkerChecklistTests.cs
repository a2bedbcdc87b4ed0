/*
 * Checks the marker tree level by level and the checklist pages with their links and home button.
 * Also builds a SectionListAdapter by hand and checks how it lays flat positions over headers and
 * section rows. The last test checks how asset images are sized for the screen density.
 */
using System;
using System.Linq;
using Android.App;
using Android.Graphics.Drawables;
using Android.Widget;
using Blendwerk;
using ValviVio.UI;
using Xunit;

namespace ValviVio.Tests
{
	public class MarkerChecklistTests
	{
		[Fact]
		public void TheMarkerTreeOpensLevelByLevelDownToEntries ()
		{
			var phone = Device.Start ();
			var root = phone.Run ("tap 1");

			Assert.StartsWith ("MarkerListActivity: Visuelle Marker\nhome (no image)\nVisuelle Marker\n", root);
			// Rows marked "(disabled)" are section headers. The rows with a CellIcon are glossary
			// entries at this level.
			Assert.Contains ("0: Licht (disabled)\n1: Helligkeit\n2: Bildausschnitt\n3: Bewegung (disabled)\n4: CellIcon 64x64 | Kamerafahrt\n5: CellIcon 64x64 | Schuss-gegenschuss\n", root);
			// Tapping a header does nothing, so the screen is identical to the root.
			Assert.Equal (root, phone.Run ("tap 0"));
			var marker = phone.Run ("tap 2");
			Assert.StartsWith ("MarkerListActivity: Bildausschnitt\nhome (no image)\nBildausschnitt\n", marker);
			Assert.Contains ("0: Bildausschnitt (disabled)\n1: CellIcon 64x64 | Kadrierung\n", marker);
			Assert.StartsWith ("LexPageActivity: Kadrierung", phone.Run ("tap 1"));
			// Going back restores each earlier level exactly as it was shown.
			Assert.Equal (marker, phone.Run ("back"));
			Assert.Equal (root, phone.Run ("back"));
			Assert.StartsWith ("LexPageActivity: Schuss-gegenschuss", phone.Run ("tap 5"));
		}

		[Fact]
		public void ChecklistsOpenTheirPagesAndHomeWalksBackThroughThem ()
		{
			var phone = Device.Start ();
			var list = phone.Run ("tap 2");

			Assert.StartsWith ("ChecklistRootActivity: Checklists", list);
			Assert.Contains ("0: CellIcon 72x72 | Vor dem Dreh\n1: CellIcon 48x48 | Im Schnitt\n", list);
			var page = phone.Run ("tap 0");
			Assert.StartsWith ("ChecklistPageActivity: Vor dem Dreh\nhome (no image)\nVor dem Dreh\n", page);
			Assert.Contains ("page file:///android_asset/Data/Checklists/dreh.html", page);
			Assert.StartsWith ("LexPageActivity: Achsensprung", phone.Run ("link 0"));
			Assert.Equal (page, phone.Run ("back"));
			Assert.StartsWith ("ChecklistPageActivity: Im Schnitt", phone.Run ("link 3"));
			Assert.StartsWith ("LexPageActivity: Kadrierung", phone.Run ("link 0"));
			// Here the home button walks back one screen at a time through pages reached by links,
			// ending at the checklist list.
			Assert.StartsWith ("ChecklistPageActivity: Im Schnitt", phone.Run ("click home"));
			Assert.Equal (page, phone.Run ("click home"));
			Assert.Equal (list, phone.Run ("click home"));
		}

		[Fact]
		public void SectionListAdapterRunsThroughHeadersAndEachSectionsRows ()
		{
			var phone = Device.Start ();
			var licht = DataModel.Markers.GetNode ("Visuelle Marker/licht");
			var bewegung = DataModel.Markers.GetNode ("Visuelle Marker/bewegung");
			var adapter = new SectionListAdapter<MarkerNodeBase> (phone.Top, ValviVio.Resource.Layout.ListSectionHeader);
			// Each section adds a header row followed by its own rows. Two headers plus two rows
			// for each section give the count of 6.
			adapter.AddSection ("Licht", new MarkerListAdapter (phone.Top, licht));
			adapter.AddSection ("Bewegung", new MarkerListAdapter (phone.Top, bewegung));

			Assert.Equal (6, adapter.Count);
			Assert.Equal (new [] { false, true, true, false, true, true }, Enumerable.Range (0, 6).Select (adapter.IsEnabled));
			// Type 0 is the header. Each section then gets its own type, 1 and 2, so three types
			// in all.
			Assert.Equal (new [] { 0, 1, 1, 0, 2, 2 }, Enumerable.Range (0, 6).Select (adapter.GetItemViewType));
			Assert.Equal (3, adapter.ViewTypeCount);
			// Position 2 is Licht's second row. Position 4, after the Bewegung header at 3, is
			// Bewegung's first entry.
			Assert.Same (licht.Nodes [1], adapter [2]);
			Assert.Same (bewegung.Entries [0], adapter [4]);
			Assert.Equal ("Bewegung", ((TextView)adapter.GetView (3, null, null)).Text);
			Assert.Equal ("Kamerafahrt", adapter.GetView (4, null, null).FindViewById<TextView> (ValviVio.Resource.Id.CellTitle).Text);
			// Position 6 is one past the end and throws.
			Assert.Throws<ArgumentOutOfRangeException> (() => adapter [6]);
		}

		[Fact]
		public void AssetImagesAreScaledToTheDensityOrTakenFromItsFolder ()
		{
			Device.Start ();
			var image = new ImageView (Application.Context, null);
			Func<string> size = () => ((BitmapDrawable)image.Drawable).Bitmap.Width + "x" + ((BitmapDrawable)image.Drawable).Bitmap.Height;

			image.SetImageFromAsset ("Data/Checklists/Images/dreh.png", 36);
			// The size given is multiplied by the density in force here: 36 gives 72x72, and 30 by
			// 20 gives 60x40.
			Assert.Equal ("72x72", size ());
			image.SetImageFromAsset ("Data/Checklists/Images/dreh.png", 30, 20);
			Assert.Equal ("60x40", size ());
			image.SetDeviceImageFromAsset ("Data/Lex/Images/schuss.png");
			Assert.Equal ("64x64", size ());
			// ActivityThread.Density is static. Device.Start only clears DataModel, so this value
			// is not reset by it.
			ActivityThread.Density = 1.5f;
			image.SetDeviceImageFromAsset ("Data/Lex/Images/abblende.png");
			Assert.Equal ("64x64", size ());
			image.SetImageFromAsset ("Data/Lex/Images/abblende.png");
			Assert.Equal ("32x32", size ());
			// A blank asset path throws ArgumentException.
			Assert.Throws<ArgumentException> (() => image.SetImageFromAsset (" "));
		}
	}
}
