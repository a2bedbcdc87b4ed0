// Stand-in for Android: Android.Content and its PM and Res parts: contexts, intents, shared
// preferences (one file a name in the device's data folder), content providers, the package's
// version, assets (the app's Assets folder) and the display's density.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Util;

namespace Android.Content
{
	public class Context
	{
		public string PackageName {
			get { return ActivityThread.PackageName; }
		}

		public AssetManager Assets {
			get { return new AssetManager (); }
		}

		public Resources Resources {
			get { return new Resources (); }
		}

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			// The mode is ignored, and each call makes a new object that reads the file anew,
			// where Android shares one cached instance per name.
			return new SharedPreferences (Path.Combine (ActivityThread.DataDir, name + ".xml"));
		}

		public virtual void StartActivity (Intent intent)
		{
			ActivityThread.Post (this, () => ActivityThread.Launch (intent), 0);
		}

		public void StartActivity (Type type)
		{
			StartActivity (new Intent (this, type));
		}
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSearch = "android.intent.action.SEARCH";

		readonly Dictionary<string, object> extras = new Dictionary<string, object> ();
		internal Type Component;
		internal readonly string Action;
		readonly Android.Net.Uri data;

		public Intent (Context packageContext, Type type)
		{
			Component = type;
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			data = uri;
		}

		public string DataString {
			get { return data?.ToString (); }
		}

		public Intent PutExtra (string name, string value)
		{
			extras [name] = value;
			return this;
		}

		public Intent PutExtra (string name, int value)
		{
			extras [name] = value;
			return this;
		}

		public string GetStringExtra (string name)
		{
			object value;
			return extras.TryGetValue (name, out value) ? value as string : null;
		}

		public int GetIntExtra (string name, int defaultValue)
		{
			object value;
			return extras.TryGetValue (name, out value) && value is int ? (int)value : defaultValue;
		}
	}

	public interface ISharedPreferences
	{
		int GetInt (string key, int defValue);
		string GetString (string key, string defValue);
		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor : IDisposable
	{
		ISharedPreferencesEditor PutString (string key, string value);
		ISharedPreferencesEditor PutInt (string key, int value);
		bool Commit ();
	}

	/// <summary>
	/// Kept as Android keeps them: &lt;map&gt; with &lt;int name value/&gt; and &lt;string name&gt;text&lt;/string&gt;.
	/// An editor collects its changes and writes them at Commit.
	/// </summary>
	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file;
		readonly Dictionary<string, object> changes = new Dictionary<string, object> ();

		internal SharedPreferences (string file)
		{
			this.file = file;
		}

		Dictionary<string, object> Read ()
		{
			if (!File.Exists (file)) {
				return new Dictionary<string, object> ();
			}
			return XDocument.Load (file).Root.Elements ().ToDictionary (e => (string)e.Attribute ("name"), e => e.Name == "int" ? (object)(int)e.Attribute ("value") : e.Value);
		}

		public int GetInt (string key, int defValue)
		{
			object value;
			return Read ().TryGetValue (key, out value) && value is int ? (int)value : defValue;
		}

		public string GetString (string key, string defValue)
		{
			object value;
			return Read ().TryGetValue (key, out value) && value is string ? (string)value : defValue;
		}

		public ISharedPreferencesEditor Edit ()
		{
			return new SharedPreferences (file);
		}

		public ISharedPreferencesEditor PutString (string key, string value)
		{
			changes [key] = value;
			return this;
		}

		public ISharedPreferencesEditor PutInt (string key, int value)
		{
			changes [key] = value;
			return this;
		}

		public bool Commit ()
		{
			var map = Read ();
			foreach (var change in changes) {
				map [change.Key] = change.Value;
			}
			Directory.CreateDirectory (Path.GetDirectoryName (file));
			new XElement ("map", map.Select (p => p.Value is int
				? new XElement ("int", new XAttribute ("name", p.Key), new XAttribute ("value", p.Value))
				: new XElement ("string", new XAttribute ("name", p.Key), p.Value))).Save (file);
			// Always true; a failed write throws from Save, where Android's commit returns false.
			return true;
		}

		public void Dispose ()
		{
		}
	}

	public class ContentValues
	{
	}

	public abstract class ContentProvider
	{
		public abstract bool OnCreate ();
		public abstract ICursor Query (Android.Net.Uri uri, string [] projection, string selection, string [] selectionArgs, string sortOrder);
		public abstract string GetType (Android.Net.Uri uri);
		public abstract Android.Net.Uri Insert (Android.Net.Uri uri, ContentValues values);
		public abstract int Update (Android.Net.Uri uri, ContentValues values, string selection, string [] selectionArgs);
		public abstract int Delete (Android.Net.Uri uri, string selection, string [] selectionArgs);
	}

	/// <summary>
	/// Matches an authority and path: "#" stands for a segment of digits, "*" for any segment.
	/// </summary>
	public class UriMatcher
	{
		public const int NoMatch = -1;

		readonly int rootCode;
		readonly List<(string Authority, string [] Segments, int Code)> entries = new List<(string, string [], int)> ();

		public UriMatcher (int code)
		{
			rootCode = code;
		}

		public void AddURI (string authority, string path, int code)
		{
			entries.Add ((authority, path.Split ('/'), code));
		}

		public int Match (Android.Net.Uri uri)
		{
			var segments = uri.PathSegments;
			if (uri.Authority == null && segments.Count == 0) {
				return rootCode;
			}
			foreach (var entry in entries) {
				if (entry.Authority == uri.Authority && entry.Segments.Length == segments.Count
					&& entry.Segments.Zip (segments, (pattern, s) => pattern == "*" || pattern == s || (pattern == "#" && s.Length > 0 && s.All (char.IsDigit))).All (m => m)) {
					return entry.Code;
				}
			}
			return NoMatch;
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128
	}

	[Flags]
	public enum PackageInfoFlags
	{
		MetaData = 128
	}

	public class PackageInfo
	{
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	/// <summary>
	/// Knows the one package installed on the device: the app's, from its manifest.
	/// </summary>
	public class PackageManager
	{
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			if (packageName != ActivityThread.PackageName) {
				// Android throws PackageManager.NameNotFoundException here; this stub throws
				// ArgumentException and ignores flags.
				throw new ArgumentException ("package not found: " + packageName);
			}
			return new PackageInfo { VersionName = ActivityThread.VersionName, VersionCode = ActivityThread.VersionCode };
		}
	}
}

namespace Android.Content.Res
{
	public enum Access
	{
		Streaming = 3
	}

	public class AssetManager
	{
		internal static string PathOf (string fileName)
		{
			return Path.Combine (ActivityThread.AppDir, "Assets", fileName);
		}

		public Stream Open (string fileName)
		{
			return File.OpenRead (PathOf (fileName));
		}

		public Stream Open (string fileName, Access accessMode)
		{
			return Open (fileName);
		}

		public AssetFileDescriptor OpenFd (string fileName)
		{
			return new AssetFileDescriptor (new Java.IO.FileDescriptor (PathOf (fileName)));
		}
	}

	public class AssetFileDescriptor
	{
		internal AssetFileDescriptor (Java.IO.FileDescriptor fileDescriptor)
		{
			FileDescriptor = fileDescriptor;
			Length = new FileInfo (fileDescriptor.Path).Length;
		}

		public Java.IO.FileDescriptor FileDescriptor { get; }

		/// <summary>
		/// The descriptor only names the file and keeps nothing open, so there is nothing to close.
		/// </summary>
		public void Close ()
		{
		}

		public long StartOffset {
			// Android's asset descriptor points into the package file, so StartOffset and Length
			// mark the asset within it. Here it names the asset's own file, so the offset is 0 and
			// Length is the whole file.
			get { return 0; }
		}

		public long Length { get; }
	}

	public class Resources
	{
		public DisplayMetrics DisplayMetrics {
			// Only Density is set; the other metrics keep their defaults, where Android fills them
			// from the display.
			get { return new DisplayMetrics { Density = ActivityThread.Density }; }
		}
	}
}
