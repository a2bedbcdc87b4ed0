// Stand-in for Android: Android.Net's Uri, Android.OS (Handler on the device's clock),
// Android.Util, Android.Database's MatrixCursor, Android.Runtime, Android's own resource ids and
// the Java types that Xamarin hands through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android
{
	public class Resource
	{
		public class Id
		{
			public const int Text1 = 16908308;
		}
	}
}

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute (string fullName)
		{
			FullName = fullName;
		}

		internal string FullName { get; }
		public bool IsApplication { get; set; }
	}
}

namespace Android.Net
{
	/// <summary>
	/// scheme:[//authority]path[?query][#fragment]; a URI whose part after the scheme does not
	/// start with "/" is opaque and has no path or query. Path, Query and Fragment are decoded.
	/// </summary>
	public class Uri
	{
		readonly string text;
		readonly string path, query, fragment;
		internal readonly string Authority;

		Uri (string text)
		{
			this.text = text;
			int hash = text.IndexOf ('#');
			fragment = hash < 0 ? null : text.Substring (hash + 1);
			var rest = hash < 0 ? text : text.Substring (0, hash);
			int colon = rest.IndexOfAny (new [] { ':', '/', '?' });
			var part = colon >= 0 && rest [colon] == ':' ? rest.Substring (colon + 1) : rest;
			if (colon >= 0 && rest [colon] == ':' && !part.StartsWith ("/")) {
				return;
			}
			int question = part.IndexOf ('?');
			query = question < 0 ? null : part.Substring (question + 1);
			path = question < 0 ? part : part.Substring (0, question);
			if (path.StartsWith ("//")) {
				int slash = path.IndexOf ('/', 2);
				Authority = slash < 0 ? path.Substring (2) : path.Substring (2, slash - 2);
				path = slash < 0 ? string.Empty : path.Substring (slash);
			}
		}

		public static Uri Parse (string uriString)
		{
			return new Uri (uriString);
		}

		public string Path {
			get { return path == null ? null : System.Uri.UnescapeDataString (path); }
		}

		public string Query {
			get { return query == null ? null : System.Uri.UnescapeDataString (query); }
		}

		public string Fragment {
			get { return fragment == null ? null : System.Uri.UnescapeDataString (fragment); }
		}

		public IList<string> PathSegments {
			get { return (path ?? string.Empty).Split ('/', StringSplitOptions.RemoveEmptyEntries).Select (System.Uri.UnescapeDataString).ToList (); }
		}

		public string LastPathSegment {
			get { return PathSegments.LastOrDefault (); }
		}

		public Builder BuildUpon ()
		{
			return new Builder (text);
		}

		public override string ToString ()
		{
			return text;
		}

		public class Builder
		{
			string head;
			readonly string fragment;

			internal Builder (string text)
			{
				int hash = text.IndexOf ('#');
				head = hash < 0 ? text : text.Substring (0, hash);
				fragment = hash < 0 ? string.Empty : text.Substring (hash);
			}

			public Builder AppendQueryParameter (string key, string value)
			{
				head += (head.Contains ('?') ? "&" : "?") + System.Uri.EscapeDataString (key) + "=" + System.Uri.EscapeDataString (value);
				return this;
			}

			public Uri Build ()
			{
				return new Uri (head + fragment);
			}
		}
	}
}

namespace Android.OS
{
	/// <summary>
	/// Holds no values here, unlike Android's Bundle, which stores key-value pairs.
	/// </summary>
	public class Bundle
	{
	}

	/// <summary>
	/// Posts to the main thread, run when the device's clock reaches their time.
	/// </summary>
	public class Handler
	{
		/// <summary>
		/// Always returns true here. Android's PostDelayed returns false when the message cannot be
		/// queued, as when the looper is quitting.
		/// </summary>
		public bool PostDelayed (Action action, long delayMillis)
		{
			ActivityThread.Post (this, action, delayMillis);
			return true;
		}

		public void RemoveCallbacks (Action action)
		{
			ActivityThread.Remove (this, action);
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet
	{
	}

	/// <summary>
	/// The attributes of one layout element, as the inflater hands them to a view.
	/// </summary>
	class AttributeSet : IAttributeSet
	{
		readonly XElement element;

		internal AttributeSet (XElement element)
		{
			this.element = element;
		}

		internal static string Get (IAttributeSet attrs, string name)
		{
			return (string)(attrs as AttributeSet)?.element.Attribute (ActivityThread.Ns + name);
		}
	}

	public class DisplayMetrics
	{
		public float Density { get; internal set; }
	}
}

namespace Android.Database
{
	public interface ICursor
	{
	}

	public class MatrixCursor : ICursor
	{
		internal readonly string [] Columns;
		internal readonly List<List<object>> Rows = new List<List<object>> ();

		public MatrixCursor (string [] columnNames)
		{
			Columns = columnNames;
		}

		public RowBuilder NewRow ()
		{
			var row = new List<object> ();
			Rows.Add (row);
			return new RowBuilder (row);
		}

		internal string Get (int row, string column)
		{
			return Rows [row] [Array.IndexOf (Columns, column)]?.ToString ();
		}

		public class RowBuilder
		{
			readonly List<object> row;

			internal RowBuilder (List<object> row)
			{
				this.row = row;
			}

			public RowBuilder Add (object columnValue)
			{
				row.Add (columnValue);
				return this;
			}
		}
	}
}

namespace Java.Lang
{
	public class Object
	{
	}

	public interface ICharSequence
	{
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;

		public String (string value)
		{
			this.value = value;
		}

		public override string ToString ()
		{
			return value;
		}
	}
}

namespace Java.IO
{
	public class FileDescriptor
	{
		internal readonly string Path;

		internal FileDescriptor (string path)
		{
			Path = path;
		}
	}
}
