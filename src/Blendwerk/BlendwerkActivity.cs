/*
 * Base activity that subclasses configure by overriding virtual properties, where a resource id of
 * 0 turns a feature off. The navigation depth arrives in the launching intent, and StartActivity
 * passes it on plus one. The home button uses that depth either to finish or to call
 * OnStartHomeActivity. Header buttons are looked up and wired in OnStart, and the options menu is
 * inflated, filtered and dispatched through overridable hooks.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Blendwerk
{
	public class BlendwerkActivity : Activity
	{
		ImageButton homeButton;
		ImageButton overflowButton;
		/// <summary>
		/// Read from the intent in OnCreate; a missing extra gives 0, as for an activity not
		/// launched through this class.
		/// </summary>
		int navigationDepth;

		public virtual int [] DynamicMenuIds {
			get { 
				return new int[] { };
			}
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			navigationDepth = Intent.GetIntExtra ("navigationDepth", 0);
		}

		public override void StartActivity (Intent intent)
		{
			// This changes the caller's intent, and only launches through this overload carry the
			// incremented depth.
			intent.PutExtra ("navigationDepth", navigationDepth + 1);
			base.StartActivity (intent);
		}

		public virtual int HomeButtonId {
			get {
				return 0;
			}
		}

		public virtual int OverflowButtonId {
			get {
				return 0;
			}
		}

		protected override void OnStart ()
		{
			base.OnStart ();

			// The null check wires each button once, so repeated OnStart calls add no extra Click
			// handlers. If the view is not found, the lookup is tried again on the next OnStart.
			if (homeButton == null && HomeButtonId != 0) {
				homeButton = FindViewById<ImageButton> (HomeButtonId);
				if (homeButton != null) {
					homeButton.Click += (object sender, EventArgs e) => OnHomeButtonClicked ();
				}
			}

			if (overflowButton == null && OverflowButtonId != 0) {
				overflowButton = FindViewById<ImageButton> (OverflowButtonId);
				if (overflowButton != null) {
					overflowButton.Click += (object sender, EventArgs e) => OnOverflowButtonClicked ();
				}
			}
		}

		public virtual bool FinishOnHomeButtonClicked {
			get { 
				return false;
			}
		}

		protected virtual void OnHomeButtonClicked ()
		{
			// Depth 1 finishes this activity. At depth 2 or more OnStartHomeActivity decides what
			// happens. At depth 0 nothing happens unless FinishOnHomeButtonClicked is true.
			if (navigationDepth == 1 || FinishOnHomeButtonClicked) {
				Finish ();
			} else if (navigationDepth > 1) {
				OnStartHomeActivity ();
			}
		}

		protected virtual void OnOverflowButtonClicked ()
		{
			OpenOptionsMenu ();
		}

		protected virtual void OnStartHomeActivity ()
		{
		}

		public virtual int MainMenuId {
			get { return 0; }
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			if (MainMenuId != 0) {
				MenuInflater.Inflate (MainMenuId, menu);
				return true;
			}

			return base.OnCreateOptionsMenu (menu);
		}

		public virtual bool HasSearch {
			get { 
				return false;
			}
		}

		public virtual int MenuItemId {
			get {
				return 0;
			}
		}

		public virtual string HelpContext {
			get {
				return null;
			}
		}

		protected virtual bool IsMenuItemEnabled (int menuId)
		{
			return true;
		}

		protected virtual int GetBadgeIconValue (int menuId)
		{
			return 0;
		}

		public override bool OnPrepareOptionsMenu (IMenu menu)
		{
			foreach (var itemId in DynamicMenuIds) {
				var item = menu.FindItem (itemId);
				if (item != null) {
					item.SetVisible (IsMenuItemEnabled (itemId));
				}
			}

			if (MenuItemId != 0) {
				var item = menu.FindItem (MenuItemId);
				if (item != null) {
					item.SetVisible (false);
				}
			}

			return base.OnPrepareOptionsMenu (menu);
		}

		protected virtual bool StartItem (int menuItemId)
		{
			return false;
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (StartItem (item.ItemId)) {
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		public virtual int TitleId {
			get { return 0; }
		}

		protected override void OnTitleChanged (Java.Lang.ICharSequence title, Color color)
		{
			base.OnTitleChanged (title, color);

			if (TitleId != 0) {
				var t = FindViewById<TextView> (TitleId);
				if (t != null) {
					t.Text = title.ToString ();
				}
			}
		}
	}
}
