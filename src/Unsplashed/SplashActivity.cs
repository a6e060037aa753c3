/*
 * Launcher activity with a splash theme that, each time it resumes, starts MainActivity without
 * animation and finishes itself. NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using System.Threading.Tasks;

namespace Unsplashed
{
    [Activity(
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        NoHistory = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard
        )]
    public class SplashActivity : Activity
    {
        protected override void OnResume()
        {
            base.OnResume();

            Task.Run(() =>
            {
                StartActivity(new Intent(this, typeof(MainActivity)).AddFlags(ActivityFlags.NoAnimation));
                Finish();
                // Passing zero for both animations removes the exit transition as well.
                OverridePendingTransition(0, 0);
            });
        }
    }
}
