/*
 * Shows the stored favourites as a list that opens an entry's page on click and offers a Delete
 * action in each row's context menu. The adapter reads DataModel.Favorites directly. After a
 * delete here, or after a change made on an entry page while this screen was stopped, the list is
 * refreshed, and the screen closes itself once no favourite is left.
 */
using System;

using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Java.Lang;
using Android.Views;
using Android.Content.PM;

namespace ValviVio.UI
{
    [Activity(
        Label = "Favorites",
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class FavoritesListActivity : BaseActivity
    {
        private FavoritesListAdapter adapter;
        private ListView listView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.list);

            this.adapter = new FavoritesListAdapter(this, DataModel.Favorites);

            this.listView = FindViewById<ListView>(Resource.Id.list);
            this.listView.Adapter = this.adapter;
            this.listView.FastScrollEnabled = true;
            // The row position indexes the adapter, which follows the order of
            // DataModel.Favorites.
            this.listView.ItemClick += (sender, e) => StartLexPageActivity(this.adapter[e.Position]);
            this.listView.ContextMenuCreated += (sender, e) =>
            {
                // The string resource id serves both as the item id checked in
                // OnContextItemSelected and as the item's title.
                e.Menu.Add(0, Resource.String.Delete, 0, Resource.String.Delete);
            };
        }

        public override int MenuItemId
        {
            get
            {
                return Resource.Id.favorites;
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // Menus not opened from a list row carry no adapter menu info and go to the base
            // handler.
            var menuInfo = item.MenuInfo as AdapterView.AdapterContextMenuInfo;
            if (menuInfo == null)
            {
                return base.OnContextItemSelected(item);
            }

            var itemId = item.ItemId;
            if (itemId == Resource.String.Delete)
            {
                // The adapter reads the favourites source directly, so the list is told that its
                // count changed and redraws the views.
                DataModel.Favorites.RemoveAt(menuInfo.Position);
                this.adapter.NotifyDataSetChanged();
                this.listView.InvalidateViews();
                if (this.adapter.Count == 0)
                {
                    this.Finish();
                }
                return true;
            }
            return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Runs when coming back from an entry page, where the favourite checkbox may have removed
        /// or added entries. An emptied list closes this screen, just as after a delete.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            this.adapter.NotifyDataSetChanged();
            this.listView.InvalidateViews();
            if (this.adapter.Count == 0)
            {
                this.Finish();
            }
        }

        /// <summary>
        /// The entry's Src travels as the "src" extra, which LexPageActivity reads when the intent
        /// has no data string.
        /// </summary>
        private void StartLexPageActivity(LexEntry entry)
        {
            var intent = new Intent(this, typeof(LexPageActivity));
            intent.PutExtra("src", entry.Src);

            this.StartActivity(intent);
        }
    }
}
