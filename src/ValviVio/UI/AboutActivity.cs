/*
 * Shows a bundled HTML info page in a web view and, after each page load, writes the installed
 * package's version name and version code into it through SetInnerHtml under the key "version".
 */
using System;
using Android.App;
using Android.Content.PM;

namespace ValviVio.UI
{
	[Activity (ConfigurationChanges = ConfigChanges.Orientation)]
	public class AboutActivity : WebViewActivity
	{
		public override int LayoutId{ get { return Resource.Layout.ViewWeb; } }
		public override int MenuItemId{ get { return Resource.Id.home_items_app_info; } }

		public override bool ShowOptionsMenu {
			get { return true; }
		}

		public override string Url {
			get  { return "file:///android_asset/Data/Info/index.html"; }
		}

		protected override void OnPageFinished (string url)
		{
			base.OnPageFinished (url);

			// Any failure in the package lookup or the page update is swallowed, so the page keeps
			// its own text. For example, version name 1.2 and version code 7 give "Version 1.2.7".
			try {
				var info = PackageManager.GetPackageInfo (PackageName, PackageInfoFlags.MetaData);
				webView.SetInnerHtml ("version", string.Format ("Version {0}.{1}", info.VersionName, info.VersionCode));
			} catch {
				// ignore
			}
		}
	}
}
