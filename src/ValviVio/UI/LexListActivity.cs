/*
 * Holds the lexicon screens: an alphabetical list of all entries with a fast-scroll index, and a
 * page that shows one entry in a WebView with a favourite checkbox. The list passes the chosen
 * entry's Src to the page as an intent extra. The page also accepts a search intent whose data
 * string carries a suggestion's Src. Each time a page finishes loading, including pages reached
 * through links inside the WebView, the page resolves the shown entry again from the URL, so the
 * title and checkbox follow what is displayed.
 */
using System;
using System.Collections.Generic;
using Blendwerk;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Java.Lang;
using Android.Content.PM;

namespace ValviVio.UI
{
    /// <summary>
    /// The default_searchable meta-data sends search requests started from this list to the page
    /// activity, which declares itself searchable.
    /// </summary>
    [Activity(
         ConfigurationChanges = ConfigChanges.Orientation),
    MetaData("android.app.default_searchable", Value = "valvivio.ui.LexPageActivity")]
    public class LexListActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.list);
            base.Title = DataModel.DataSource.Name;

            LexListAdapter adapter = new LexListAdapter(this, DataModel.DataSource);

            var lv = FindViewById<ListView>(Resource.Id.list);
            lv.Adapter = adapter;
            lv.FastScrollEnabled = true;
            lv.ItemClick += (sender, e) => StartLexPageActivity(adapter[e.Position]);
        }

        public override int MenuItemId
        {
            get
            {
                return Resource.Id.home_items_glossary;
            }
        }

        /// <summary>
        /// Enables the search item, which BaseActivity.IsMenuItemEnabled checks.
        /// </summary>
        public override bool HasSearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Closes this screen instead of running the base home-button handling, returning to
        /// whatever started it.
        /// </summary>
        protected override void OnHomeButtonClicked()
        {
            Finish();
        }

        private void StartLexPageActivity(LexEntry entry)
        {
            var intent = new Intent(this, typeof(LexPageActivity));
            intent.PutExtra("src", entry.Src);

            this.StartActivity(intent);
        }
    }

    /// <summary>
    /// Shows DataSource.Items in order and implements ISectionIndexer so the fast-scroll thumb can
    /// show letter groups and jump to them. alphaIndex maps a group's index to the position in
    /// Items of that group's first entry. It is built once in the constructor, so later changes to
    /// the source's grouping are not reflected.
    /// </summary>
    public class LexListAdapter : BaseAdapter<LexEntry>, ISectionIndexer
    {
        private readonly Activity context;
        private readonly LexDataSource dataSource;
        private readonly Dictionary<int, int> alphaIndex;

        public LexListAdapter(Activity context, LexDataSource dataSource)
        {
            this.context = context;
            this.dataSource = dataSource;
            this.alphaIndex = new Dictionary<int, int>();

            // Groups and GroupKeys are read by the same index, so group i must belong to key i. An
            // empty group gets no entry; for a group A with five entries and a group B with seven,
            // the map is {0:0, 1:5}.
            for (var i = 0; i < dataSource.GroupKeys.Count; i++)
            {
                var group = dataSource.Groups[i];
                if (group.Count > 0)
                {
                    // IndexOf locates the group's first entry in the full item list, which relies
                    // on the groups holding the same entry objects as Items.
                    alphaIndex.Add(i, dataSource.Items.IndexOf(group[0]));
                }
            }
        }

        public override LexEntry this[int position]
        {
            get
            {
                // Positions index Items directly, the same positions that alphaIndex stores.
                return dataSource.Items[position];
            }
        }

        public override int Count
        {
            get
            {
                return dataSource.Items.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var item = this[position];
            if (convertView == null)
            {
                // A row is inflated only when no recycled view is passed in.
                convertView = context.LayoutInflater.Inflate(Resource.Layout.list_item, null);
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
                // Hiding the image matters for recycled rows, which may still carry the previous
                // entry's picture.
                imageView.Visibility = Android.Views.ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// Expects a section whose group had entries; the dictionary indexer throws for any index
        /// missing from alphaIndex.
        /// </summary>
        public int GetPositionForSection(int section)
        {
            return alphaIndex[section];
        }

        /// <summary>
        /// Picks the last section whose start lies at or before the position, which is the section
        /// that holds it.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            var prevSection = 0;
            // With section starts {0, 5, 12}, position 7 passes the check for sections 0 and 1 but
            // not for 2, so section 1 is returned. A position before every start leaves the result
            // at 0.
            for (var i = 0; i < dataSource.GroupKeys.Count; i++)
            {
                if (GetPositionForSection(i) <= position)
                {
                    prevSection = i;
                }
            }
            return prevSection;
        }

        /// <summary>
        /// The sections are Java strings built from the group keys, so the fast-scroll overlay
        /// shows each key as its label, in the same order as the indices above.
        /// </summary>
        public Java.Lang.Object[] GetSections()
        {
            var sections = new Java.Lang.Object[dataSource.GroupKeys.Count];
            for (var i = 0; i < sections.Length; i++)
            {
                sections[i] = new Java.Lang.String(dataSource.GroupKeys[i]);
            }
            return sections;
        }
    }

    /// <summary>
    /// Name fixes the Java class name that the list's default_searchable meta-data refers to. The
    /// searchable meta-data and the ActionSearch filter let the search framework start this page.
    /// </summary>
    [Activity(
        Name = "valvivio.ui.LexPageActivity",
        ConfigurationChanges = ConfigChanges.Orientation)]
    [Android.App.MetaData("android.app.searchable", Resource = "@xml/searchable")]
    [Android.App.IntentFilter(new string[] { Intent.ActionSearch })]
    public class LexPageActivity : BaseActivity
    {
        // entry is the entry whose page is shown. UpdateEntry replaces it after each finished page
        // load, so the checkbox handler acts on the current page.
        WebView webView;
        LexEntry entry;

        private void UpdateEntry(string src)
        {
            // URLs reported by the WebView carry DataModel.LexAssetPrefix, while an Src passed in
            // an intent does not. Removing the prefix turns "<prefix>a.html" into "a.html", the
            // form FindBySrc compares.
            if (src.StartsWith(DataModel.LexAssetPrefix))
            {
                src = src.Replace(DataModel.LexAssetPrefix, "");
            }
            entry = DataModel.DataSource.FindBySrc(src);
            if (entry != null)
            {
                // When no entry matches, the title keeps its previous text.
                base.Title = entry.Title.ToUpperFirst();
            }

            var checkBox = FindViewById<CheckBox>(Resource.Id.favorites);
            checkBox.Checked = DataModel.Favorites.IsFavorite(entry);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.lexpage);

            string src;
            // A search suggestion arrives with the entry's Src as its data string; the list and
            // favourites screens send the Src as the "src" extra instead.
            if (string.IsNullOrEmpty(Intent.DataString))
            {
                src = Intent.GetStringExtra("src");
            }
            else
            {
                src = Intent.DataString;
            }

            if (src == null)
            {
                // Without a source there is nothing to show, so the activity closes before any
                // view is set up.
                Finish();
                return;
            }
            UpdateEntry(src);

            this.webView = FindViewById<WebView>(Resource.Id.webView);
            this.webView.SetWebChromeClient(new BlendwerkWebChromeClient(this));
            this.webView.SetWebViewClient(new BlendwerkWebViewClient(this));
            this.webView.Settings.JavaScriptEnabled = true;
            this.webView.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
            // The resolved entry's Src has no prefix, so the prefix is added back to form the
            // asset URL.
            this.webView.LoadUrl(DataModel.LexAssetPrefix + entry.Src);

            var checkBox = FindViewById<CheckBox>(Resource.Id.favorites);
            // This handler is attached after the first UpdateEntry, so setting Checked during
            // setup does not add or remove a favourite. Later page loads set Checked with the
            // handler attached, to the state the entry already has, which changes nothing.
            checkBox.CheckedChange += (sender, e) =>
            {
                if (e.IsChecked == DataModel.Favorites.IsFavorite(entry))
                    return;
                if (e.IsChecked)
                    DataModel.Favorites.Add(entry);
                else
                    DataModel.Favorites.Remove(entry);
            };
        }

        protected override void OnHomeButtonClicked()
        {
            Finish();
        }

        // Back first steps through links followed inside the WebView and leaves the page only when
        // no history is left.
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && this.webView.CanGoBack())
            {
                this.webView.GoBack();
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }

        private class BlendwerkWebViewClient : WebViewClient
        {
            private LexPageActivity context;

            public BlendwerkWebViewClient(LexPageActivity context)
            {
                this.context = context;
            }

            /// <summary>
            /// Resolving the entry again here keeps the title and favourite state in step after
            /// in-page links.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                context.UpdateEntry(url);
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Links with these schemes are handed to whatever app handles ACTION_VIEW, and the
                // WebView does not load them. Other URLs, such as asset pages, load in place.
                if (url.StartsWith("http:") || url.StartsWith("https:") || url.StartsWith("ftp:") || url.StartsWith("mailto:"))
                {
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    this.context.StartActivity(intent);
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, url);
            }
        }

        private class BlendwerkWebChromeClient : WebChromeClient
        {
            public BlendwerkWebChromeClient(LexPageActivity context)
            {
            }
        }
    }
}
