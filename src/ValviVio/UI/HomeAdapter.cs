/*
 * List adapter over a caller-supplied list of ModuleInfo items. Each row shows a title, an
 * optional subtitle and an icon. Items whose Enabled flag is false are drawn disabled and report
 * as not enabled, so the list does not treat them as clickable.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;

namespace ValviVio.UI
{
	public class HomeAdapter : BaseAdapter<ModuleInfo>
	{
		protected readonly Activity context;
		protected readonly IList<ModuleInfo> items;

		public HomeAdapter(Activity context, IList<ModuleInfo> items)
		{
			this.context = context;
			// The list is held by reference, not copied, so Count and the indexer always read its
			// current contents.
			this.items = items;
		}

		public override ModuleInfo this [int position]
		{
			get { return items [position]; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Returning false makes the ListView ask IsEnabled for each row instead of assuming every
		/// row is clickable.
		/// </summary>
		public override bool AreAllItemsEnabled()
		{
			// see http://stackoverflow.com/questions/3051528
			return false;
		}

		public override bool IsEnabled(int position)
		{
			return this [position].Enabled;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = this [position];

			// A recycled cell keeps whatever state it had before, which is why every field below
			// is set again on each call.
			if (convertView == null) {
				// HINT: Xamarin's Designer does not 
				// support inheritance !!!
				convertView = context.LayoutInflater.Inflate(Resource.Layout.CellForeignKey, null);
			}

			var titleView = convertView.FindViewById<TextView>(Resource.Id.CellForeignKeyTitle);
			var subtitleView = convertView.FindViewById<TextView>(Resource.Id.CellSubtitle);
			var iconView = convertView.FindViewById<ImageView>(Resource.Id.CellIcon);

			titleView.Text = item.Title;

			// A null or empty subtitle hides the view with Gone, so it takes no space. The Visible
			// branch has to be explicit because a recycled cell may have been hidden earlier.
			if (string.IsNullOrEmpty(item.Subtitle)) {
				subtitleView.Visibility = ViewStates.Gone;
			} else {
				subtitleView.Visibility = ViewStates.Visible;
				subtitleView.Text = item.Subtitle;
			}

			iconView.SetImageResource(item.ImageId);

			// The Enabled flag is copied to each child view so that a disabled row also looks
			// disabled.
			titleView.Enabled = item.Enabled;
			subtitleView.Enabled = item.Enabled;
			iconView.Enabled = item.Enabled;

			return convertView;
		}
	}
}
