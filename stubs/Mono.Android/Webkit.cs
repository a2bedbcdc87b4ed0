// Stand-in for Android: Android.Webkit. A renderer is not rebuilt here: the WebView hands each
// page to AngleSharp, which parses it, and AngleSharp.Js, which runs its scripts and the
// javascript: URLs; the device shows the page's text and links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Js;
using AngleSharp.Scripting;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebSettings
	{
		internal WebSettings ()
		{
		}

		public bool JavaScriptEnabled { get; set; }
	}

	public class WebViewClient
	{
		public virtual void OnPageFinished (WebView view, string url)
		{
		}

		public virtual bool ShouldOverrideUrlLoading (WebView view, string url)
		{
			return false;
		}
	}

	public class WebChromeClient
	{
		public virtual void OnReceivedTitle (WebView view, string title)
		{
		}
	}

	public class WebView : View
	{
		const string AssetPrefix = "/android_asset/";

		readonly List<(string Url, string Html)> history = new List<(string Url, string Html)> ();
		WebViewClient client;
		WebChromeClient chromeClient;
		IBrowsingContext browser;
		internal IDocument Document;

		public WebView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public WebView (Context context, IAttributeSet attrs, int defStyle) : this (context, attrs)
		{
		}

		public WebSettings Settings { get; } = new WebSettings ();

		internal string Url {
			get { return history.Count == 0 ? null : history [history.Count - 1].Url; }
		}

		public string Title {
			get { return string.IsNullOrEmpty (Document?.Title) ? Url : Document.Title; }
		}

		internal List<IHtmlAnchorElement> Links {
			get { return Document?.QuerySelectorAll ("a[href]").OfType<IHtmlAnchorElement> ().ToList () ?? new List<IHtmlAnchorElement> (); }
		}

		public void SetWebViewClient (WebViewClient client)
		{
			this.client = client;
		}

		public void SetWebChromeClient (WebChromeClient client)
		{
			chromeClient = client;
		}

		/// <summary>
		/// Loads a file:///android_asset/ page, or runs a javascript: URL in the page shown.
		/// </summary>
		public void LoadUrl (string url)
		{
			if (url.StartsWith ("javascript:")) {
				if (Settings.JavaScriptEnabled && Document != null) {
					try {
						browser.GetService<JsScriptingService> ().EvaluateScript (Document, url.Substring (11), "text/javascript", "");
					} catch (Exception) {
						// A failing script stops there, as in a browser; the page stays.
					}
				}
				return;
			}
			var path = Android.Net.Uri.Parse (url).Path;
			var file = path != null && path.StartsWith (AssetPrefix) ? AssetManager.PathOf (path.Substring (AssetPrefix.Length)) : null;
			LoadDataWithBaseURL (url, file != null && File.Exists (file) ? File.ReadAllText (file) : "<title>Webpage not available</title>", "text/html", "utf-8", null);
		}

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			history.Add ((baseUrl, data));
			Show ();
		}

		public bool CanGoBack ()
		{
			return history.Count > 1;
		}

		public void GoBack ()
		{
			if (CanGoBack ()) {
				history.RemoveAt (history.Count - 1);
				Show ();
			}
		}

		void Show ()
		{
			var page = history [history.Count - 1];
			browser = BrowsingContext.New (Settings.JavaScriptEnabled ? Configuration.Default.WithJs () : Configuration.Default);
			Document = browser.OpenAsync (r => r.Content (page.Html).Address (page.Url)).GetAwaiter ().GetResult ();
			chromeClient?.OnReceivedTitle (this, Title);
			client?.OnPageFinished (this, page.Url);
		}

		/// <summary>
		/// A tapped link goes to the client first and loads only when the client leaves it.
		/// </summary>
		internal void PerformLinkClick (string url)
		{
			if (client == null || !client.ShouldOverrideUrlLoading (this, url)) {
				LoadUrl (url);
			}
		}
	}
}
