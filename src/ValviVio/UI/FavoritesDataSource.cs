/*
 * Keeps a list of lexicon entries in the shared preferences file Favorites, as a Count value plus
 * keys Slot0, Slot1 and so on, each holding an entry's Src. Entries are loaded lazily into Items
 * and resolved through DataModel.DataSource. Every change rewrites all slots through Flush and
 * then raises Changed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using System.Linq;

namespace ValviVio.UI
{
	public class FavoritesDataSource
	{
		static ISharedPreferences GetPrefs ()
		{
			return Android.App.Application.Context.GetSharedPreferences ("Favorites", FileCreationMode.Private);
		}

		List<LexEntry> items;
		HashSet<string> initialSrcMap;

		List<LexEntry> Items {
			get {
				if (items != null)
					return items;

				items = new List<LexEntry> ();

				var prefs = GetPrefs ();
				int len = prefs.GetInt ("Count", 0);
				for (int i = 0; i < len; ++i) {
					var src = prefs.GetString (string.Format ("Slot{0}", i), null);
					if (src != null) {
						// Slots whose Src no longer resolves are dropped, so Items can be shorter
						// than the stored Count.
						var entry = DataModel.DataSource.FindBySrc (src);
						if (entry != null) {
							items.Add (entry);
						}
					}
				}

				return items;
			}
		}

		HashSet<string> InitialSrcMap {
			get {
				if (initialSrcMap != null)
					return initialSrcMap;

				// Read straight from preferences without resolving entries, so IsFavorite can
				// answer before Items is loaded. A missing slot adds an empty string.
				initialSrcMap = new HashSet<string> ();

				var prefs = GetPrefs ();
				int len = prefs.GetInt ("Count", 0);
				for (int i = 0; i < len; ++i) {
					initialSrcMap.Add (prefs.GetString (string.Format ("Slot{0}", i), string.Empty));
				}

				return initialSrcMap;
			}
		}

		void Flush ()
		{
			var prefs = GetPrefs ();
			using (var edit = prefs.Edit ()) {
				int i = 0;
				foreach (var item in Items) {
					// Slots above the new Count stay in the file but are never read, because
					// loading stops at Count.
					edit.PutString (string.Format ("Slot{0}", i++), item.Src);
				}
				edit.PutInt ("Count", Items.Count);
				edit.Commit ();
			}
			RaiseChanged ();
		}

		public LexEntry this [int i] {
			get {
				return Items [i];
			}
		}

		/// <summary>
		/// Loads the entries first, so slots that loading drops are not counted.
		/// </summary>
		public int Count {
			get {
				return Items.Count;
			}
		}

		public bool IsFavorite(LexEntry entry)
		{
			if (items != null) {
				// Entries match by Src, not by reference.
				return Items.Find (e => e.Src == entry.Src) != null;
			} else {
				return InitialSrcMap.Contains (entry.Src);
			}
		}

		public void Add (LexEntry entry)
		{
			Items.Add (entry);
			Flush ();
		}

		public void Remove (LexEntry entry)
		{
			if (entry == null)
				return;

			Items.Remove (Items.Find (e => e.Src == entry.Src));
			Flush ();
		}

		public void RemoveAt (int index)
		{
			Items.RemoveAt (index);
			Flush ();
		}

		public event EventHandler Changed;

		void RaiseChanged ()
		{
			if (Changed != null) {
				Changed (this, EventArgs.Empty);
			}
		}
	}
}
