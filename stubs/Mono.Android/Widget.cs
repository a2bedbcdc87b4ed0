// Stand-in for Android: Android.Widget, the widgets that the app's layouts and adapters use, and
// the media controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		public TextView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Text = ActivityThread.Text (AttributeSet.Get (attrs, "text"));
		}

		public string Text { get; set; }
	}

	public class ImageView : View
	{
		internal Drawable Drawable;

		public ImageView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public void SetImageDrawable (Drawable drawable)
		{
			Drawable = drawable;
		}

		/// <summary>
		/// Only a .png file is read here, and a file that is not a PNG gives a null drawable.
		/// Android also loads other image formats and XML drawables.
		/// </summary>
		public void SetImageResource (int resId)
		{
			using (var stream = File.OpenRead (ActivityThread.ResourceFile ("drawable", "Drawable", resId, ".png"))) {
				Drawable = Drawable.CreateFromStream (stream, null);
			}
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}
	}

	public class CheckBox : TextView
	{
		bool isChecked;

		public CheckBox (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked {
			get { return isChecked; }
			set {
				if (isChecked != value) {
					isChecked = value;
					CheckedChange?.Invoke (this, new CheckedChangeEventArgs (value));
				}
			}
		}

		internal override void PerformClick ()
		{
			if (Enabled) {
				Checked = !Checked;
			}
			base.PerformClick ();
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			internal CheckedChangeEventArgs (bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}

	public abstract class BaseAdapter
	{
		internal event Action DataSetChanged;

		public abstract int Count { get; }

		public void NotifyDataSetChanged ()
		{
			DataSetChanged?.Invoke ();
		}

		public abstract long GetItemId (int position);

		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public virtual bool AreAllItemsEnabled ()
		{
			return true;
		}

		public virtual bool IsEnabled (int position)
		{
			return true;
		}

		public virtual int GetItemViewType (int position)
		{
			return 0;
		}

		public virtual int ViewTypeCount {
			get { return 1; }
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this [int position] { get; }
	}

	public interface ISectionIndexer
	{
		int GetPositionForSection (int section);
		int GetSectionForPosition (int position);
		Java.Lang.Object [] GetSections ();
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public class ItemClickEventArgs : EventArgs
		{
			internal ItemClickEventArgs (int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

		public class AdapterContextMenuInfo
		{
			internal AdapterContextMenuInfo (int position)
			{
				Position = position;
			}

			public int Position { get; }
		}
	}

	public class ListView : AdapterView
	{
		BaseAdapter adapter;
		List<(int Type, View View)> rows;
		bool invalid;
		int count;

		public ListView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public bool FastScrollEnabled { get; set; }

		public BaseAdapter Adapter {
			get { return adapter; }
			// A null adapter throws here, whereas Android's ListView accepts null and shows no
			// rows.
			set {
				adapter = value;
				rows = null;
				count = value.Count;
				value.DataSetChanged += () => {
					count = value.Count;
					invalid = true;
				};
			}
		}

		public void InvalidateViews ()
		{
			invalid = true;
		}

		/// <summary>
		/// The row views as the adapter made them, as many as its count when the list was last told
		/// of it; a count that changed untold fails, as on Android. They are made again when the
		/// views were invalidated or the data changed, each from a recycled view of its own view type.
		/// </summary>
		internal List<View> Rows {
			get {
				if (adapter.Count != count) {
					throw new InvalidOperationException ("The content of the adapter has changed but ListView did not receive a notification.");
				}
				if (rows == null || invalid) {
					var scrap = rows ?? new List<(int Type, View View)> ();
					rows = new List<(int Type, View View)> ();
					for (int i = 0; i < count; i++) {
						int type = adapter.GetItemViewType (i);
						int k = scrap.FindIndex (r => r.Type == type);
						var convertView = k < 0 ? null : scrap [k].View;
						if (k >= 0) {
							scrap.RemoveAt (k);
						}
						rows.Add ((type, adapter.GetView (i, convertView, this)));
					}
					invalid = false;
				}
				return rows.Select (r => r.View).ToList ();
			}
		}

		internal bool IsRowEnabled (int position)
		{
			return adapter.AreAllItemsEnabled () || adapter.IsEnabled (position);
		}

		internal void PerformItemClick (int position)
		{
			if (IsRowEnabled (position)) {
				ItemClick?.Invoke (this, new ItemClickEventArgs (position));
			}
		}

		/// <summary>
		/// A long press on a row opens the list's context menu, if it makes one.
		/// </summary>
		internal void PerformItemLongPress (int position)
		{
			var menu = new Menu ((Activity)Context, true, new AdapterContextMenuInfo (position));
			CreateContextMenu (menu);
			if (menu.Items.Count > 0) {
				ActivityThread.OpenMenu = menu;
			}
		}
	}

	/// <summary>
	/// Media controls over an anchor view; Show() hides again after three seconds of the device's
	/// clock, Show(0) stays until Hide. Its play/pause button plays and pauses the player.
	/// </summary>
	public class MediaController : View
	{
		internal IMediaPlayerControl Player;
		internal View Anchor;

		public MediaController (Context context) : base (context)
		{
		}

		/// <summary>
		/// Here this is true only for the controller shown last, because one shared slot holds it.
		/// Android keeps a showing flag in each controller.
		/// </summary>
		public bool IsShowing {
			get { return ActivityThread.Controls == this; }
		}

		public void SetAnchorView (View view)
		{
			Anchor = view;
		}

		public void SetMediaPlayer (IMediaPlayerControl player)
		{
			Player = player;
		}

		public void Show ()
		{
			Show (3000);
		}

		public void Show (int timeout)
		{
			ActivityThread.Controls = this;
			ActivityThread.Remove (this, Hide);
			if (timeout > 0) {
				ActivityThread.Post (this, Hide, timeout);
			}
		}

		public void Hide ()
		{
			if (IsShowing) {
				ActivityThread.Controls = null;
			}
			ActivityThread.Remove (this, Hide);
		}

		internal void PerformPausePlay ()
		{
			if (Player.IsPlaying) {
				Player.Pause ();
			} else {
				Player.Start ();
			}
			Show ();
		}

		public interface IMediaPlayerControl
		{
			int AudioSessionId { get; }
			int BufferPercentage { get; }
			int CurrentPosition { get; }
			int Duration { get; }
			bool IsPlaying { get; }
			bool CanPause ();
			bool CanSeekBackward ();
			bool CanSeekForward ();
			void Pause ();
			void SeekTo (int pos);
			void Start ();
		}
	}
}
