// Stand-in for Android: Android.App, the activities and the app's Context, with the activity
// lifecycle as ActivityThread runs it.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		string title;
		internal View ContentView;
		internal bool Finishing;

		public Intent Intent { get; internal set; }

		public string Title {
			get { return title; }
			set {
				title = value;
				OnTitleChanged (new Java.Lang.String (value), new Color ());
			}
		}

		public LayoutInflater LayoutInflater {
			// A new inflater on each read, where Android hands back the window's one inflater.
			get { return new LayoutInflater (this); }
		}

		public MenuInflater MenuInflater {
			get { return new MenuInflater (); }
		}

		public PackageManager PackageManager {
			get { return new PackageManager (); }
		}

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart ()
		{
		}

		protected virtual void OnRestart ()
		{
		}

		protected virtual void OnResume ()
		{
		}

		protected virtual void OnPause ()
		{
		}

		protected virtual void OnDestroy ()
		{
		}

		protected virtual void OnTitleChanged (Java.Lang.ICharSequence title, Color color)
		{
		}

		/// <summary>
		/// The first title is the activity's label, else the application's.
		/// </summary>
		internal void PerformCreate ()
		{
			title = ActivityThread.Text (ActivityThread.Attribute (GetType ())?.Label) ?? ActivityThread.Label;
			// savedInstanceState is always null here, as on a first creation in Android; no state
			// is ever saved or restored.
			OnCreate (null);
		}

		internal void PerformStart ()
		{
			OnStart ();
			OnTitleChanged (new Java.Lang.String (title), new Color ());
		}

		internal void PerformRestart ()
		{
			OnRestart ();
			OnStart ();
			OnResume ();
		}

		internal void PerformResume ()
		{
			OnResume ();
		}

		internal void PerformPause ()
		{
			OnPause ();
		}

		internal void PerformDestroy ()
		{
			OnDestroy ();
		}

		public void SetContentView (int layoutResID)
		{
			ContentView = LayoutInflater.Inflate (layoutResID, null);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return ContentView?.FindViewById<T> (id);
		}

		public void Finish ()
		{
			if (!Finishing) {
				Finishing = true;
				ActivityThread.Post (this, () => ActivityThread.Close (this), 0);
			}
		}

		public virtual bool OnCreateOptionsMenu (IMenu menu)
		{
			return true;
		}

		public virtual bool OnPrepareOptionsMenu (IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected (IMenuItem item)
		{
			return false;
		}

		public virtual bool OnContextItemSelected (IMenuItem item)
		{
			return false;
		}

		public virtual void OpenOptionsMenu ()
		{
			// Android builds the options menu once and calls OnPrepareOptionsMenu each time it
			// opens; here both run every time, on a new menu.
			var menu = new Menu (this, false, null);
			if (OnCreateOptionsMenu (menu) && OnPrepareOptionsMenu (menu)) {
				ActivityThread.OpenMenu = menu;
			}
		}

		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back) {
				return false;
			}
			Finish ();
			return true;
		}

		public virtual bool OnSearchRequested ()
		{
			ActivityThread.SearchFor = this;
			return true;
		}
	}

	public class Application : Context
	{
		public static Context Context { get; internal set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Name { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Theme { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute (string name)
		{
			Name = name;
		}

		internal string Name { get; }
		public string Value { get; set; }
		public string Resource { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute (string [] actions)
		{
			Actions = actions;
		}

		internal string [] Actions { get; }
	}
}
