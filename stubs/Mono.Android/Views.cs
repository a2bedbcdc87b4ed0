// Stand-in for Android: Android.Views, the views made from the app's layout files and the menus
// made from its menu files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum ScrollbarStyles
	{
		InsideOverlay = 0
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1
	}

	public enum Keycode
	{
		Back = 4
	}

	public class KeyEvent
	{
		internal KeyEvent (Keycode keyCode)
		{
			KeyCode = keyCode;
		}

		internal Keycode KeyCode { get; }
	}

	public class MotionEvent
	{
		readonly float x, y;

		internal MotionEvent (MotionEventActions action, float x, float y)
		{
			Action = action;
			this.x = x;
			this.y = y;
		}

		public MotionEventActions Action { get; }

		public float GetX ()
		{
			return x;
		}

		public float GetY ()
		{
			return y;
		}
	}

	public class View
	{
		public View (Context context)
		{
			Context = context;
		}

		public View (Context context, IAttributeSet attrs) : this (context)
		{
			Id = ActivityThread.ParseId (AttributeSet.Get (attrs, "id"));
		}

		public int Id { get; set; }
		public Context Context { get; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool LongClickable { get; set; }
		public ScrollbarStyles ScrollBarStyle { get; set; }

		public event EventHandler Click;
#pragma warning disable 67 // nothing here presses a view long but a list's row, which has its own path
		public event EventHandler<LongClickEventArgs> LongClick;
#pragma warning restore 67
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<CreateContextMenuEventArgs> ContextMenuCreated;

		public T FindViewById<T> (int id) where T : View
		{
			return Find (id) as T;
		}

		internal virtual View Find (int id)
		{
			return Id == id ? this : null;
		}

		internal virtual void PerformClick ()
		{
			if (Enabled) {
				Click?.Invoke (this, EventArgs.Empty);
			}
		}

		internal void CreateContextMenu (Menu menu)
		{
			ContextMenuCreated?.Invoke (this, new CreateContextMenuEventArgs (menu));
		}

		internal void PerformTouch (MotionEventActions action, float x, float y)
		{
			Touch?.Invoke (this, new TouchEventArgs (new MotionEvent (action, x, y)));
		}

		public class LongClickEventArgs : EventArgs
		{
			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs
		{
			internal TouchEventArgs (MotionEvent e)
			{
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class CreateContextMenuEventArgs : EventArgs
		{
			internal CreateContextMenuEventArgs (Menu menu)
			{
				Menu = menu;
				MenuInfo = menu.Info;
			}

			public IContextMenu Menu { get; }
			public object MenuInfo { get; }
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View> ();

		public ViewGroup (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		internal override View Find (int id)
		{
			return base.Find (id) ?? Children.Select (c => c.Find (id)).FirstOrDefault (v => v != null);
		}
	}

	/// <summary>
	/// Makes one view an element of Resources/layout/NAME.axml: Android's names from its widget,
	/// web and view namespaces (a container it lacks is a ViewGroup), or a full .NET class name.
	/// </summary>
	public class LayoutInflater
	{
		static readonly string [] namespaces = { "Android.Widget.", "Android.Webkit.", "Android.Views." };

		readonly Context context;

		internal LayoutInflater (Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// No layout parameters are made from root here, unlike Android, which generates them from
		/// root for the inflated view.
		/// </summary>
		public View Inflate (int resource, ViewGroup root)
		{
			var view = Make (XDocument.Load (ActivityThread.ResourceFile ("layout", "Layout", resource, ".axml")).Root);
			if (root == null) {
				return view;
			}
			root.Children.Add (view);
			return root;
		}

		View Make (XElement element)
		{
			var name = element.Name.LocalName;
			var type = name.Contains ('.')
				? AppDomain.CurrentDomain.GetAssemblies ().Select (a => a.GetType (name)).First (t => t != null)
				: namespaces.Select (n => typeof (View).Assembly.GetType (n + name)).FirstOrDefault (t => t != null)
					?? (element.HasElements ? typeof (ViewGroup) : typeof (View));
			var view = (View)Activator.CreateInstance (type, context, new AttributeSet (element));
			foreach (var child in element.Elements ()) {
				((ViewGroup)view).Children.Add (Make (child));
			}
			return view;
		}
	}

	public class MenuInflater
	{
		public void Inflate (int menuRes, IMenu menu)
		{
			foreach (var item in XDocument.Load (ActivityThread.ResourceFile ("menu", "Menu", menuRes, ".xml")).Root.Elements ("item")) {
				((Menu)menu).Add (ActivityThread.ParseId ((string)item.Attribute (ActivityThread.Ns + "id")), ActivityThread.Text ((string)item.Attribute (ActivityThread.Ns + "title")));
			}
		}
	}

	/// <summary>
	/// Has only FindItem and this Add. Android's IMenu has many more members, such as Clear,
	/// RemoveItem and Size.
	/// </summary>
	public interface IMenu
	{
		IMenuItem FindItem (int id);
		IMenuItem Add (int groupId, int itemId, int order, int titleRes);
	}

	public interface IContextMenu : IMenu
	{
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string Title { get; }
		bool IsVisible { get; }
		object MenuInfo { get; }
		IMenuItem SetVisible (bool visible);
	}

	/// <summary>
	/// An activity's options menu, or a view's context menu with the MenuInfo of what was pressed.
	/// </summary>
	class Menu : IContextMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem> ();
		internal readonly Activity Owner;
		internal readonly bool IsContext;
		internal readonly object Info;

		internal Menu (Activity owner, bool isContext, object info)
		{
			Owner = owner;
			IsContext = isContext;
			Info = info;
		}

		public IMenuItem FindItem (int id)
		{
			return Items.Find (i => i.ItemId == id);
		}

		/// <summary>
		/// groupId and order are ignored here, so items keep the order they were added in. Android
		/// sorts a menu's items by their order value and keeps each item's group.
		/// </summary>
		public IMenuItem Add (int groupId, int itemId, int order, int titleRes)
		{
			return Add (itemId, ActivityThread.Text ("@string/" + ActivityThread.Name ("String", titleRes)));
		}

		internal IMenuItem Add (int itemId, string title)
		{
			var item = new MenuItem (itemId, title, Info);
			Items.Add (item);
			return item;
		}
	}

	class MenuItem : IMenuItem
	{
		internal MenuItem (int itemId, string title, object menuInfo)
		{
			ItemId = itemId;
			Title = title;
			MenuInfo = menuInfo;
			IsVisible = true;
		}

		public int ItemId { get; }
		public string Title { get; }
		public bool IsVisible { get; private set; }
		public object MenuInfo { get; }

		public IMenuItem SetVisible (bool visible)
		{
			IsVisible = visible;
			return this;
		}
	}
}
