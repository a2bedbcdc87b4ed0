/*
 * Loads one lexicon index XML from the assets into LexEntry objects. They are kept in file order,
 * in a lookup by Src, and in alphabetical groups. Filter replaces FilteredItems with the results
 * of a title search, FindBySrc looks an entry up by Src, and GetRandomEntry picks any entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace ValviVio.UI
{
	public class LexEntry
	{
		public LexEntry(string title, string intro, string src, string image)
		{
			Title = title;
			Intro = intro;
			Src = src;
			Image = image;
		}

		public string Title { get; private set; }
		public string Intro { get; private set; }
		public string Src { get; private set; }
		public string Image { get; private set; }

		public bool HasImage {
			get { return !string.IsNullOrEmpty (Image); }
		}

		public string IndexName {
			get {
				// For a Src of Lex/a.html this is Lex.
				return Path.GetDirectoryName (Src);
			}
		}
	}

	public class LexDataSource
	{
		public List<LexEntry> Items { get; private set; }

		public List<LexEntry> FilteredItems { get; private set; }

		public List<string> GroupKeys { get; private set; }

		public Dictionary<int, List<LexEntry>> Groups { get; private set; }

		Dictionary<string, LexEntry> EntryBySrc { get; set; }

		public string Name { get; private set; }

		Random rng = new Random ();

		public LexDataSource (string name, string indexFile)
		{
			Name = name;
			Items = new List<LexEntry> ();
			FilteredItems = new List<LexEntry> ();
			GroupKeys = new List<string>();
			Groups = new Dictionary<int, List<LexEntry>> ();
			EntryBySrc = new Dictionary<string, LexEntry>();

			string currentAlpha = null;
			int groupCounter = 0;
			var indexStream = Android.App.Application.Context.Assets.Open(indexFile);
			var doc = XDocument.Load(indexStream);
			foreach (var el in doc.Descendants("entry")) {
				var entry = new LexEntry (
					            (string)el.Attribute ("name"),
					            ((string)el).Trim (),
					            (string)el.Attribute ("src"),
					            (string)el.Attribute ("img")
				            );
				Items.Add (entry);
				try {
					// With a repeated Src the lookup keeps the first entry, while every entry
					// still goes into Items.
					EntryBySrc.Add(entry.Src, entry);
				} catch (ArgumentException) {
					// Do nothing
				}

				// group
				string alpha = (string)el.Attribute ("alpha");
				// Groups follow runs of equal alpha values in file order. Alphas A, A, B, A give
				// GroupKeys A, B, A and Groups 0, 1, 2 holding 2, 1 and 1 entries; GroupKeys[n]
				// names Groups[n].
				if (alpha != currentAlpha) {
					currentAlpha = alpha;
					GroupKeys.Add (currentAlpha);
					Groups.Add (groupCounter++, new List<LexEntry> ());
				}
				Groups [groupCounter - 1].Add (entry);
			}

			indexStream.Close();
		}

		public void Filter (string keyword)
		{
			Func<LexEntry, bool> exp;
			// Keywords under 3 characters match only at the start of a title, longer ones
			// anywhere, ignoring case. So ab finds Abend but not Laben.
			if (keyword.Length < 3) {
				exp = e => e.Title.IndexOf (keyword, StringComparison.OrdinalIgnoreCase) == 0;
			} else {
				exp = e => e.Title.IndexOf (keyword, StringComparison.OrdinalIgnoreCase) >= 0;
			}

			FilteredItems = Items.Where (exp).ToList ();
		}

		public LexEntry FindBySrc (string src)
		{
			LexEntry result = null;
			EntryBySrc.TryGetValue (src, out result);
			return result;
		}

		public LexEntry GetRandomEntry ()
		{
			// Items must not be empty, or the indexing throws.
			return Items [rng.Next (Items.Count)];
		}
	}
}
