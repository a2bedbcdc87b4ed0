/*
 * Web-view page base that uses the ViewWeb layout, shows the options menu and sets
 * FinishOnHomeButtonClicked to true.
 */
using Android.App;
using Android.Content.PM;

namespace ValviVio.UI
{
	public class RootPageActivity : WebViewActivity
	{
		public override int LayoutId{ get { return Resource.Layout.ViewWeb; } }

		public override bool ShowOptionsMenu {
			get { return true; }
		}

		public override bool FinishOnHomeButtonClicked {
			get { return true; }
		}
	}
}
