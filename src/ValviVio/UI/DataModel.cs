/*
 * Lazily built application data. The first access to DataSource, Markers, Favorites or the private
 * Document runs Initialize, which creates all of them together and loads Data/app.xml from the
 * assets. Changed fires once after initialization and again whenever the favorites change, because
 * their event is forwarded here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ValviVio.UI
{
	public static class DataModel
	{
		public const string LexAssetPrefix = "file:///android_asset/Data/Lex/";

		static LexDataSource dataSource;
		static FavoritesDataSource favorites;
		static MarkerDataSource markers;
		static XDocument document;
		static List<ResourceDescriptor> checklistList;

		static string GetAbsoluteFileName (string fileName)
		{
			return fileName;
		}

		/// <summary>
		/// Called by any accessor whose field is still null. It replaces all four fields, not just
		/// the missing one.
		/// </summary>
		static void Initialize ()
		{
			dataSource = new LexDataSource("Lexikon", GetAbsoluteFileName ("Data/Lex/index.xml"));
			favorites = new FavoritesDataSource ();
			// The forwarded event keeps the favorites' own sender, so handlers see the
			// FavoritesDataSource rather than null.
			favorites.Changed += (sender, e) => {
				if (Changed != null)
					Changed (sender, e);
			};
			markers = new MarkerDataSource (GetAbsoluteFileName("Data/Marker/index.xml"));

			using (var stream = Android.App.Application.Context.Assets.Open ("Data/app.xml")) {
				document = XDocument.Load (stream);
			}

			if (Changed != null) {
				Changed (null, EventArgs.Empty);
			}
		}

		public static LexDataSource DataSource {
			get {
				if (dataSource == null) {
					Initialize ();
				}
				return dataSource;
			}
		}

		public static MarkerDataSource Markers {
			get {
				if (markers == null) {
					Initialize ();
				}
				return markers;
			}
		}

		public static FavoritesDataSource Favorites {
			get {
				if (favorites == null) {
					Initialize ();
				}
				return favorites;
			}
		}

		public static event EventHandler Changed;

		static XDocument Document {
			get {
				if (document == null)
					Initialize ();
				return document;
			}
		}

		static IEnumerable<ResourceDescriptor> AsResourceDescriptor (string element)
		{
			return from i in Document.Descendants (element)
				select new ResourceDescriptor {
					Title = (string)i.Attribute ("title"),
					Src = (string)i.Attribute ("src"),
					Icon = (string)i.Attribute("icon"),
					Id = (string)i.Attribute("id")
				};
		}

		public static List<ResourceDescriptor> ChecklistList {
			get {
				if (checklistList == null) {
					// Built once from every check element in app.xml, at any depth, and then
					// cached.
					checklistList = AsResourceDescriptor ("check").ToList ();
				}
				return checklistList;
			}
		}
	}

	public class ResourceDescriptor
	{
		public string Title { get; set; }

		public string Src { get; set; }

		public string Icon { get; set; }

		public string Id { get; set; }

		/// <summary>
		/// An icon name that is only whitespace counts as no icon.
		/// </summary>
		public bool HasIcon {
			get {
				return !string.IsNullOrWhiteSpace (Icon);
			}
		}
	}
}
