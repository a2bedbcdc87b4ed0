/*
 * Builds the start screen as a list of five fixed modules, each tied to a menu id that
 * BaseActivity.StartItem turns into a screen. UpdateModules asks the base class for each module's
 * enabled state and badge count and writes them into the ModuleInfo objects that the adapter
 * draws. The refresh is repeated when the user comes back to this screen, so the favourites count
 * stays current.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;

namespace ValviVio.UI
{
    [Activity(Label = "@string/app_name",
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class HomeActivity : BaseActivity
    {
        private HomeAdapter adapter;
        private ListView listView;

        private List<ModuleInfo> modules;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.home);

            modules = new List<ModuleInfo>();
            modules.Add(new ModuleInfo("Lexikon", Resource.Drawable.module_lex, Resource.Id.home_items_glossary));
            modules.Add(new ModuleInfo("Visuelle Marker", Resource.Drawable.module_marker, Resource.Id.home_items_markers));
            modules.Add(new ModuleInfo("Checklisten", Resource.Drawable.module_checklists, Resource.Id.home_items_checklists));
            modules.Add(new ModuleInfo("Favoriten", Resource.Drawable.module_favorites, Resource.Id.favorites));
            modules.Add(new ModuleInfo("Info", Resource.Drawable.module_info, Resource.Id.home_items_app_info));
  
            // Runs before the adapter is created, so the first drawing already has the enabled
            // states and subtitles.
            this.UpdateModules();

            this.adapter = new HomeAdapter(this, modules);

            this.listView = FindViewById<ListView>(Resource.Id.list);
            this.listView.Adapter = this.adapter;
            this.listView.ItemClick += (sender, e) => StartItem(this.adapter[e.Position].MenuId);
        }

        private void UpdateModules()
        {
            foreach (ModuleInfo info in this.modules)
            {
                info.Enabled = this.IsMenuItemEnabled(info.MenuId);
                int badgeValue = GetBadgeIconValue(info.MenuId);
                // Turns the count into a German subtitle: 0 leaves none, 1 gives "1 Eintrag", and
                // 4 gives "4 Einträge". Only favorites has a nonzero badge in BaseActivity.
                switch (badgeValue)
                {
                    case 0:
                        info.Subtitle = null;
                        break;
                    case 1:
                        info.Subtitle = "1 Eintrag";
                        break;
                    default:
                        info.Subtitle = string.Format("{0} Einträge", badgeValue);
                        break;
                }
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();

            this.UpdateModules();
            // UpdateModules changes the ModuleInfo objects in place, so only the views need
            // redrawing.
            this.listView.InvalidateViews();
        }
    }

    /// <summary>
    /// Holds one home module. Subtitle and Enabled are refreshed by UpdateModules; the other values
    /// are set at construction.
    /// </summary>
    public class ModuleInfo
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public int ImageId { get; set; }
        public int MenuId { get; set; }
        public bool Enabled { get; set; }

        public ModuleInfo(string title, int imageId, int menuId, bool enabled = true)
        {
            this.Title = title;
            this.ImageId = imageId;
            this.MenuId = menuId;
            this.Enabled = enabled;
        }
    }
}
