/*
 * Checklist page that opens asset links containing /Lex/ in a separate LexPageActivity and lets
 * the home button step back through web history before leaving.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content;

namespace ValviVio.UI
{
	[Activity(ConfigurationChanges=ConfigChanges.Orientation)]
	public class ChecklistPageActivity : RootPageActivity
	{
		protected override bool OnAssetRequest(string fileName)
		{
			// A Lex link starts a new activity with the full asset URL as "src" and returns true;
			// any other file goes to the base handling.
			if (fileName.Contains("/Lex/"))
			{
				var intent = new Intent(this, typeof(LexPageActivity));
				intent.PutExtra("src", "file:///android_asset/" + fileName);
				this.StartActivity(intent);
				return true;
			}
			return base.OnAssetRequest(fileName);
		}

		protected override void OnHomeButtonClicked ()
		{
			// Home falls through to the base behavior only once the web view has no earlier page.
			if (this.webView.CanGoBack ()) {
				this.webView.GoBack ();
			} else {
				base.OnHomeButtonClicked ();
			}
		}
	}
}
