using Android.App;
using Android.OS;

namespace ValviVio.UI
{
    /// <summary>
    /// Launcher entry that only forwards to HomeActivity; NoHistory keeps it off the back stack.
    /// </summary>
    [Activity(MainLauncher = true, Theme = "@style/Barless.Splash", NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.StartActivity(typeof(HomeActivity));
        }
    }
}
