using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Blendwerk
{
	/// <summary>
	/// List of titled sections. Each section is a header row, which is not enabled and shows the
	/// title, followed by the rows of the section's own adapter. Headers have view type 0 and the
	/// rows of section i view type i + 1, so a recycled row only goes back to the adapter that made
	/// it.
	/// </summary>
	public class SectionListAdapter<T> : BaseAdapter<T>
	{
		readonly Activity context;
		readonly int headerLayoutId;
		readonly List<string> titles = new List<string> ();
		readonly List<BaseAdapter<T>> sections = new List<BaseAdapter<T>> ();

		public SectionListAdapter (Activity context, int headerLayoutId)
		{
			this.context = context;
			this.headerLayoutId = headerLayoutId;
		}

		public void AddSection (string title, BaseAdapter<T> adapter)
		{
			titles.Add (title);
			sections.Add (adapter);
		}

		/// <summary>
		/// Returns the section that holds the position; index is -1 for its header, else the row in
		/// the section's adapter.
		/// </summary>
		int Locate (int position, out int index)
		{
			for (int s = 0; s < sections.Count; s++) {
				if (position <= sections [s].Count) {
					index = position - 1;
					return s;
				}
				position -= sections [s].Count + 1;
			}
			throw new ArgumentOutOfRangeException ("position");
		}

		public override T this [int position] {
			get {
				int index;
				int s = Locate (position, out index);
				return index < 0 ? default (T) : sections [s] [index];
			}
		}

		public override int Count {
			get {
				int count = 0;
				foreach (var section in sections) {
					count += section.Count + 1;
				}
				return count;
			}
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override bool AreAllItemsEnabled ()
		{
			return false;
		}

		public override bool IsEnabled (int position)
		{
			int index;
			int s = Locate (position, out index);
			return index >= 0 && sections [s].IsEnabled (index);
		}

		public override int ViewTypeCount {
			get { return sections.Count + 1; }
		}

		public override int GetItemViewType (int position)
		{
			int index;
			int s = Locate (position, out index);
			return index < 0 ? 0 : s + 1;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			int index;
			int s = Locate (position, out index);
			if (index >= 0) {
				return sections [s].GetView (index, convertView, parent);
			}

			if (convertView == null) {
				convertView = context.LayoutInflater.Inflate (headerLayoutId, null);
			}
			convertView.FindViewById<TextView> (Android.Resource.Id.Text1).Text = titles [s];
			return convertView;
		}
	}
}
