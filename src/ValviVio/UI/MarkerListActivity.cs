/*
 * Browses the marker tree one level per activity. OnCreate reads a node path from the intent and
 * uses the root when none is given. It then builds one section per child node, listing that
 * child's own children, plus a section for the node's entries. A click dispatches through
 * MarkerVisitor: a node reopens this activity for that node's path, and an entry opens
 * LexPageActivity with its Src. MarkerListAdapter renders the children of one node and picks the
 * cell layout by whether each child is a node or an entry.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Android.Content;
using Blendwerk;
using Android.Views;

namespace ValviVio.UI
{
	[Activity (ConfigurationChanges = ConfigChanges.Orientation)]
	public class MarkerListActivity : BaseActivity
	{
		MarkerNode rootNode;
		SectionListAdapter<MarkerNodeBase> adapter;
		ListView listView;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Create your application here
			SetContentView (Resource.Layout.ListView);

			// With no "path" extra the root's path is used. GetNode indexes a dictionary, so an
			// unknown path throws KeyNotFoundException here.
			var markerPath = this.Intent.GetStringExtra ("path") ?? DataModel.Markers.GetPath (DataModel.Markers.Root);

			this.rootNode = DataModel.Markers.GetNode (markerPath);
			Title = rootNode.Title.ToUpperFirst ();

			this.adapter = new SectionListAdapter<MarkerNodeBase> (this, Resource.Layout.ListSectionHeader);

			// A node holds either child nodes or entries, never both, because MarkerNode.Add
			// refuses mixing, so at most one of these two blocks adds sections. Each child node
			// becomes a header whose rows are its own children, so one screen shows two levels of
			// the tree.
			if (this.rootNode.Nodes.Count > 0) {
				foreach (var node in this.rootNode.Nodes) {
					adapter.AddSection (node.Title.ToUpperFirst(), new MarkerListAdapter (this, node));
				}
			}

			if (this.rootNode.Entries.Count > 0) {
				adapter.AddSection (this.rootNode.Title.ToUpperFirst(), new MarkerListAdapter (this, this.rootNode));
			}

			this.listView = FindViewById<ListView> (Resource.Id.MarkerListView);
			listView.Adapter = adapter;
			listView.FastScrollEnabled = true;

			// move to next activity if a title section is selected
			listView.ItemClick += (sender, e) => {
				// The item at the clicked position is dispatched by its runtime type: a node opens
				// this activity one level deeper, and an entry opens its Lex page.
				var node = adapter [e.Position];

				var visitor = new MarkerVisitor ();
				visitor.VisitMarkerNode += (obj) => {
					StartSelfActivity (obj);
				};

				visitor.VisitMarkerEntry += (obj) => {
					StartLexPageActivity (obj);
				};

				node.Accept(visitor);
			};
		}

		public override int MenuItemId { get { return Resource.Id.home_items_markers; } }

		/// <summary>
		/// Home finishes only this activity, so the tree levels are left one at a time.
		/// </summary>
		protected override void OnHomeButtonClicked ()
		{
			Finish ();
		}

		void StartSelfActivity (MarkerNode node)
		{
			// GetType() keeps the concrete class, so the same activity type is reopened, and the
			// "path" extra is exactly what OnCreate reads back.
			var intent = new Intent (this, GetType ());
			intent.PutExtra ("path", DataModel.Markers.GetPath (node));
			this.StartActivity (intent);
		}

		void StartLexPageActivity(MarkerEntry entry)
		{
			var intent = new Intent (this, typeof (LexPageActivity));
			// Src is passed on unchanged; no asset URL prefix is added here.
			intent.PutExtra ("src", entry.Src);
			this.StartActivity (intent);
		}
	}

	/// <summary>
	/// Rows for the direct children of one MarkerNode, relying on that node's Count and its
	/// indexer.
	/// </summary>
	public class MarkerListAdapter : BaseAdapter<MarkerNodeBase>
	{
		readonly Activity context;
		readonly MarkerNode rootNode;

		public MarkerListAdapter(Activity context, MarkerNode rootNode)
		{
			this.context = context;
			this.rootNode = rootNode;
		}

		public override MarkerNodeBase this [int position]
		{
			get { return this.rootNode [position]; }
		}

		public override int Count
		{
			get { return rootNode.Count; }
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// The visitor lambdas capture convertView and may reassign it, so a view inflated
			// inside them is the one returned below.
			var visitor = new MarkerVisitor ();

			visitor.VisitMarkerNode += (node) => {
				// Node rows inflate CellForward and write to the platform Text1 view; entry rows
				// below inflate CellBasic instead.
				if (convertView == null) {
					convertView = context.LayoutInflater.Inflate(Resource.Layout.CellForward, null);
				}
				var titleView = convertView.FindViewById<TextView>(Android.Resource.Id.Text1);
				titleView.Text = node.Title.ToUpperFirst();
			};

			visitor.VisitMarkerEntry += (entry) => {
				if (convertView == null) {
					convertView = context.LayoutInflater.Inflate(Resource.Layout.CellBasic, null);
				}
				var titleView = convertView.FindViewById<TextView>(Resource.Id.CellTitle);
				titleView.Text = entry.Title.ToUpperFirst();
				var imageView = convertView.FindViewById<ImageView>(Resource.Id.CellIcon);
				// The entry's Image is resolved relative to the Data/Lex/ asset folder.
				imageView.SetDeviceImageFromAsset("Data/Lex/" + entry.Image);
			};

			this[position].Accept (visitor);

			return convertView;
		}
	}
}
