/*
 * WebView subclass that loads HTML from the app's assets and runs JavaScript through javascript:
 * URLs passed to LoadUrl. A URL counts as an asset URL when its path begins with /android_asset/,
 * and the rest of the path is the asset name.
 */
using System;
using System.IO;
using Android.Net;
using Android.Util;
using Android.Webkit;

namespace Blendwerk
{

	public class BlendwerkWebView : WebView
	{
		const string AssetPathPrefix = "/android_asset/";


		public BlendwerkWebView (Android.Content.Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public BlendwerkWebView (Android.Content.Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{

		}

		public void LoadAsset (string url)
		{
			var u = Android.Net.Uri.Parse (url);

			// A URL without fragment or query is handed to LoadUrl as it is.
			if (string.IsNullOrEmpty (u.Fragment) && string.IsNullOrEmpty (u.Query)) {
				LoadUrl (url);
			}

			string path = null;
			var p = u.Path;
			if (p != null && p.StartsWith (AssetPathPrefix)) {
				path = p.Substring (AssetPathPrefix.Length);
			} else {
				return;
			}

			using (var stream = Context.Assets.Open (path))
			using (var reader = new StreamReader (stream)) {
				var content = reader.ReadToEnd ();
				var b = u.BuildUpon ();
				// The stamp parameter, taken from Environment.TickCount, gives the base URL a
				// different query on each call. Any existing query and fragment stay in it.
				b.AppendQueryParameter ("stamp", Environment.TickCount.ToString());
				u = b.Build ();
				LoadDataWithBaseURL (u.ToString(), content, "text/html", "utf-8", null);
			}
		}

		public void SetInnerHtml(string id, string text)
		{
			if (string.IsNullOrWhiteSpace (id)) {
				return;
			}

			// The script changes nothing when no element has that id. The text is escaped for the
			// quoted script string.
			LoadUrl(string.Format ("javascript:(function(){{var elem = document.getElementById('{0}'); if (elem) elem.innerHTML = '{1}';}})();",
					id, text.Replace ("\\", "\\\\").Replace ("'", "\\'").Replace ("\n", "\\n").Replace ("\r", "\\r"))
			);
		}

		public void ExecuteJavascript (string text)
		{
			LoadUrl (string.Format ("javascript:{0};", text));
		}


		public static string GetPathFromAssetUrl (string url)
		{
			var u = Android.Net.Uri.Parse (url);
			string path = u.Path ?? string.Empty;
			return path.StartsWith (AssetPathPrefix) ? path.Substring (AssetPathPrefix.Length) : null;
		}
	}
}
