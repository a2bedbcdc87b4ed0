/*
 * Adapts the favourites data source to a ListView without holding entries of its own: count and
 * items are read from the source on each call, so changes show once the list is told to redraw.
 * Each row shows the title with its first letter raised, the intro, and an optional image from the
 * lexicon asset folder.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Blendwerk;

namespace ValviVio.UI
{
    public class FavoritesListAdapter : BaseAdapter<LexEntry>
    {
        private readonly Activity context;
        private readonly FavoritesDataSource dataSource;

        public FavoritesListAdapter(Activity context, FavoritesDataSource dataSource)
        {
            this.context = context;
            this.dataSource = dataSource;
        }

        public override LexEntry this[int position]
        {
            get
            {
                return this.dataSource[position];
            }
        }

        public override int Count
        {
            get
            {
                return this.dataSource.Count;
            }
        }

        public override long GetItemId(int position)
        {
            // Ids are plain positions, so they shift when an earlier favourite is removed.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = this[position];
            if (convertView == null)
            {
                // A row is inflated only when the ListView has no recycled view to offer.
                convertView = this.context.LayoutInflater.Inflate(Resource.Layout.list_item, null);
            }

            var title = convertView.FindViewById<TextView>(Resource.Id.title);
            title.Text = item.Title.ToUpperFirst();

            var intro = convertView.FindViewById<TextView>(Resource.Id.intro);
            intro.Text = item.Intro;

            var imageView = convertView.FindViewById<ImageView>(Resource.Id.imageView);
            if (item.HasImage)
            {
                imageView.SetDeviceImageFromAsset("Data/Lex/" + item.Image);
                imageView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                // A recycled row may still show an earlier entry's image, so rows without one hide
                // it explicitly.
                imageView.Visibility = Android.Views.ViewStates.Gone;
            }
            return convertView;
        }
    }
}
