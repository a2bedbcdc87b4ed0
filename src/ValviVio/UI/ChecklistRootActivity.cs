/*
 * Checklist list screen. RootListActivity supplies the list view, click handling and adapter. This
 * class supplies the descriptors from DataModel.ChecklistList, names ChecklistPageActivity as the
 * page to open, and builds each cell.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using Blendwerk;

namespace ValviVio.UI
{
	[Android.App.Activity(Label="Checklists", ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation)]			
	public class ChecklistRootActivity : RootListActivity
	{
		public override List<ResourceDescriptor> List { get { return DataModel.ChecklistList; } }
		protected override Type PageType { get { return typeof (ChecklistPageActivity); } }

		public override int MenuItemId{ get { return Resource.Id.home_items_checklists; } }

		protected override View GetCellView(ResourceDescriptor entry, View convertView)
		{
			// Only a null convertView inflates a new CellBasic layout; a recycled cell is reused,
			// so both branches below must reset the title and the icon.
			if (convertView == null) {
				convertView = this.LayoutInflater.Inflate(Resource.Layout.CellBasic, null);
			}

			var titleView = convertView.FindViewById<TextView>(Resource.Id.CellTitle);
			var imageView = convertView.FindViewById<ImageView>(Resource.Id.CellIcon);

			titleView.Text = entry.Title;

			// An entry with an icon loads it from the Data asset folder, with 36 passed to the
			// helper; an entry without one gets the default checklist drawable.
			if (entry.HasIcon) {
				imageView.SetImageFromAsset ("Data/" + entry.Icon, 36);
			} else {
				imageView.SetImageResource (Resource.Drawable.icon_checklist);
			}

			return convertView;
		}
	}
}
