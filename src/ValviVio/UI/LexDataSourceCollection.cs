/*
 * Registry of named lexicon sources. Add records a name and an index path, and the LexDataSource
 * is built on first access by name or position, then cached.
 */
using System.Collections.Generic;

namespace ValviVio.UI
{
	public class LexDataSourceCollection
	{
		List<string> names = new List<string>();
		Dictionary<string, string> namePathMap = new Dictionary<string, string> ();
		Dictionary<string, LexDataSource> dataSources = new Dictionary<string, LexDataSource> ();

		public LexDataSource this [string name] {
			get {
				LexDataSource ds;
				if (dataSources.TryGetValue (name, out ds))
					return ds;

				// An unregistered name throws KeyNotFoundException here.
				var path = namePathMap [name];
				ds = new LexDataSource (name, path);

				dataSources.Add (name, ds);

				return ds;
			}
		}

		public LexDataSource this [int i] {
			get {
				return this [names [i]];
			}
		}

		public string[] Names {
			get { return names.ToArray (); }
		}

		public void Add (string name, string path)
		{
			names.Add (name);
			namePathMap.Add (name, path);
		}

		public bool FindBySrc (string src, out LexEntry entry, out LexDataSource dataSource)
		{
			entry = null;
			dataSource = null;

			// Searches the sources in Add order, loading each unloaded one in turn, and stops at
			// the first match.
			foreach (var name in names) {
				dataSource = this [name];
				entry = dataSource.FindBySrc (src);
				if (entry != null)
					return true;
			}

			return false;
		}

		public LexEntry FindBySrc (string src)
		{
			foreach (var name in names) {
				var entry = this [name].FindBySrc (src);
				if (entry != null)
					return entry;
			}

			return null;
		}

		public LexDataSource GetDataSource (LexEntry entry)
		{
			LexDataSource dataSource;
			// The search goes by Src, so when Src values repeat, the first source in Add order is
			// returned.
			if (FindBySrc (entry.Src, out entry, out dataSource))
				return dataSource;
			return null;
		}
	}
}
