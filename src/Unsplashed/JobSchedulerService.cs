/*
 * A periodic JobScheduler job that refreshes the wallpaper. ScheduleJob registers it to run every
 * 15 minutes on any network and to survive reboots. Each run stamps LastBackgroundTaskExecution.
 * When enough time has passed since LastUpdate and an update target is enabled, the run fetches
 * the next picture through Helper.GetNewImage, shows it in MainActivity if that is the current
 * activity, and sets it as the wallpaper. UpdatePicture applies the blur and darken settings only
 * to the home-screen bitmap.
 */
using Android.App.Job;
using Android.Content;
using System;
using Android.Graphics;
using Android.App;
using System.Threading.Tasks;
using Bumptech.Glide;
using Android.OS;
using Xamarin.Essentials;

namespace Unsplashed
{
    [Service(Name = "zenvafen.unsplashed.JobSchedulerService",
             Permission = "android.permission.BIND_JOB_SERVICE")]
    public class JobSchedulerService : JobService
    {
        /// <summary>
        /// Returning true tells the scheduler that work continues after this method returns; DoJob
        /// ends the job with JobFinished when it is done.
        /// </summary>
        public override bool OnStartJob(JobParameters param)
        {
            DoJob(param);
            return true;
        }

        private async void DoJob(JobParameters param)
        {
            Settings.LastBackgroundTaskExecution = DateTimeOffset.Now;

            // "∞" turns automatic updates off. The interval is in minutes, reduced by 100 seconds,
            // so a run up to 100 seconds before the full interval still updates. For example, "60"
            // gives 3,600,000 − 100,000 = 3,500,000 ms, so an update needs more than about 58
            // minutes 20 seconds since LastUpdate.
            if (Settings.UpdateInteval != "∞"
                && (Settings.UpdateDesktop || Settings.UpdateLockscreen)
                && (DateTimeOffset.Now.ToUnixTimeMilliseconds() - ((int.Parse(Settings.UpdateInteval) * 60000) - 100000) > Settings.LastUpdate)
                )
            {
                var newImage = await Helper.GetNewImage();
                if (newImage != null)
                {
                    (Platform.CurrentActivity as MainActivity)?.UpdatePicture(newImage); // try to update UI
                    await UpdatePicture(newImage);
                    // LastUpdate advances only when a new picture was obtained, so a failed fetch
                    // is tried again on the next run.
                    Settings.LastUpdate = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                }
            }
            // This is reached on every path. Passing false means this run is not rescheduled.
            JobFinished(param, false);
        }

        /// <summary>
        /// Returning false tells the scheduler not to retry the stopped run; the periodic schedule
        /// continues.
        /// </summary>
        public override bool OnStopJob(JobParameters param)
        {
            // Job has been told to stop
            return false;
        }

        public static void ScheduleJob(Context context)
        {
            // Job id 123 identifies this job, so scheduling again replaces the existing job
            // instead of adding a second one.
            var builder = new JobInfo.Builder(123, new ComponentName(context, Java.Lang.Class.FromType(typeof(JobSchedulerService))))
                                        .SetPeriodic(15 * 60 * 1000)
                                        .SetRequiredNetworkType(NetworkType.Any)
                                        .SetPersisted(true); // AndroidManifest.xml must have the RECEIVE_BOOT_COMPLETED permission.
            var jobInfo = builder.Build();
            (context.GetSystemService("jobscheduler") as JobScheduler).Schedule(jobInfo);
        }
        /// <summary>
        /// The blur with argument 20 runs first, then a black overlay with alpha 100 out of 255.
        /// Each step works on the previous step's output.
        /// </summary>
        private static Bitmap Transform(Bitmap bm)
        {
            if (Settings.BlurWallpaper)
            {
                bm = new MyBlurTransformation(20).MyTransform(Glide.Get(Android.App.Application.Context).BitmapPool, bm, bm.Width, bm.Height);
            }
            if (Settings.DarkenWallpaper)
            {
                bm = new MyColorFilterTransformation(Color.Argb(100, 0, 0, 0).ToArgb()).MyTransform(Glide.Get(Android.App.Application.Context).BitmapPool, bm, bm.Width, bm.Height);
            }
            return bm;
        }
        public static async Task UpdatePicture(CombinedPic pic)
        {
            if (pic?.StorageFile == null)
            {
                return;
            }

            var bm = await BitmapFactory.DecodeFileAsync(pic.StorageFile.Path);
            if (bm == null)
            {
                return;
            }

            // A null crop hint lets the whole bitmap be used.
            var rect = default(Rect);
            var wlpManager = WallpaperManager.GetInstance(Android.App.Application.Context);

            // From Android N on, the home and lock wallpapers are set separately and only the home
            // bitmap is transformed. Before N, only the home wallpaper is set.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                if (Settings.UpdateDesktop)
                {
                    wlpManager.SetBitmap(Transform(bm), rect, true, WallpaperManagerFlags.System);
                }
                if (Settings.UpdateLockscreen)
                {
                    wlpManager.SetBitmap(bm, rect, true, WallpaperManagerFlags.Lock);
                }
            }
            else if (Settings.UpdateDesktop)
            {
                wlpManager.SetBitmap(Transform(bm));
            }

            // The download is reported only after the wallpaper was applied, never when decoding
            // failed.
            Helper.TriggerDownloadApi(pic.UnsplashRootObject);
        }
    }
}
