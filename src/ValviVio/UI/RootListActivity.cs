/*
 * Base for list screens built from ResourceDescriptor lists. Subclasses supply the list, the page
 * activity type and the row view. This class wires them to a ListView and, on a click, starts the
 * page activity with the descriptor's URL, icon and title as extras.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using System.Collections.Generic;
using Android.Views;

namespace ValviVio.UI
{
	[Activity(ConfigurationChanges=ConfigChanges.Orientation)]
	public abstract class RootListActivity : BaseActivity
	{
		ListView listView;
		RootListAdapter adapter;

		/// <summary>
		/// List is read once in OnCreate and copied into the adapter, so later changes to the
		/// returned list do not reach the adapter.
		/// </summary>
		public abstract List<ResourceDescriptor> List { get; }
		protected abstract Type PageType { get; }
		protected abstract View GetCellView(ResourceDescriptor entry, View convertView);

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Create your application here
			SetContentView (Resource.Layout.ViewRootList);

			this.adapter = new RootListAdapter (this, List);

			this.listView = FindViewById<ListView> (Resource.Id.MarkerListView);
			this.listView.Adapter = this.adapter;

			// move to next activity if a cell is selected
			listView.ItemClick += (sender, e) => {
				this.StartPageActivity (this.adapter [e.Position]);
			};
		}

		void StartPageActivity(ResourceDescriptor descriptor)
		{
			var intent = new Intent(this, PageType);
			intent.PutExtra ("Url", "file:///android_asset/Data/" + descriptor.Src);
			intent.PutExtra ("Icon", "Data/" + descriptor.Icon);
			intent.PutExtra ("Title", descriptor.Title);
			this.StartActivity (intent);
		}

		class RootListAdapter : BaseAdapter<ResourceDescriptor>
		{
			RootListActivity context;
			List<ResourceDescriptor> items;

			public RootListAdapter (RootListActivity context, List<ResourceDescriptor> list)
			{
				this.context = context;
				// The adapter keeps its own copy of the descriptors.
				items = new List<ResourceDescriptor>();
				this.items.AddRange(list);
			}

			public override ResourceDescriptor this[int position] {
				get { return items [position]; }
			}

			public override int Count {
				get { return items.Count; }
			}

			public override long GetItemId(int position) {
				return position;
			}

			/// <summary>
			/// Row building is handed back to the owning activity's abstract GetCellView, so each
			/// subclass decides the layout and how recycled views are handled.
			/// </summary>
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				return this.context.GetCellView (this [position], convertView);
			}
		}
	}
}
