/*
 * Configures the Blendwerk base activity for this app's screens by supplying the resource ids of
 * the home button, overflow button, title and main menu, and by mapping menu item ids to the
 * screens they open. The base class calls back into IsMenuItemEnabled and GetBadgeIconValue for
 * the items listed in DynamicMenuIds, and into StartItem when one is picked. HomeActivity reuses
 * the same three methods to fill and drive its module list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Blendwerk;
using Java.Lang;

namespace ValviVio.UI
{
    public class BaseActivity : BlendwerkActivity
    {
        protected override void OnStartHomeActivity()
        {
            this.StartActivity(typeof(HomeActivity));
        }

        #region Settings
        public override int HomeButtonId
        {
            get { return Resource.Id.home; }
        }

        public override int OverflowButtonId
        {
            get { return Resource.Id.overflow; }
        }

        public override int MainMenuId
        {
            get { return Resource.Menu.menu; }
        }

        public override int TitleId
        {
            get { return Resource.Id.title; }
        }

        /// <summary>
        /// Lists the items whose enabled state or badge can change at run time. Both have a case in
        /// IsMenuItemEnabled, and favorites also has one in GetBadgeIconValue.
        /// </summary>
        public override int[] DynamicMenuIds
        {
            get
            {
                return new int[] { Resource.Id.home_items_search, Resource.Id.favorites };
            }
        }

        /// <summary>
        /// Search is enabled only where the current activity overrides HasSearch to return true.
        /// Favorites is enabled only while the list holds at least one entry, and every other id
        /// stays enabled.
        /// </summary>
        protected override bool IsMenuItemEnabled(int menuId)
        {
            switch (menuId)
            {
                case Resource.Id.home_items_search: return this.HasSearch;
                case Resource.Id.favorites: return DataModel.Favorites.Count > 0;
                default: return true;
            }
        }

        protected override int GetBadgeIconValue(int menuId)
        {
            switch (menuId)
            {
                // The badge is the favourites count, so 3 stored entries give 3. Every other id
                // gets 0, which HomeActivity turns into no subtitle.
                case Resource.Id.favorites: return DataModel.Favorites.Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns true when the id maps to an action here; an unknown id returns false without
        /// doing anything.
        /// </summary>
        protected override bool StartItem(int menuItemId)
        {
            switch (menuItemId)
            {
                case Resource.Id.home_items_search:
                    this.OnSearchRequested();
                    return true;
                case Resource.Id.home_items_glossary:
                    this.StartActivity(typeof(LexListActivity));
                    return true;
                case Resource.Id.home_items_markers:
                    this.StartActivity(typeof(MarkerListActivity));
                    return true;
                case Resource.Id.home_items_checklists:
                    this.StartActivity(typeof(ChecklistRootActivity));
                    return true;
                case Resource.Id.home_items_app_info:
                    this.StartActivity(typeof(AboutActivity));
                    return true;
                case Resource.Id.favorites:
                    this.StartActivity(typeof(FavoritesListActivity));
                    return true;
            }
            return false;
        }
        #endregion
    }
}
