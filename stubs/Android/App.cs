// Stand-in for Android.App, Android.Content, Android.OS, Android.Net and Android.Provider: the application,
// activities on the main thread, intents (another app's activity is recorded, not run), the package
// manager reading the app's manifest, the job scheduler and the wallpaper manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute
	{
		public string Icon { get; set; }
		public string Label { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceAttribute : Attribute
	{
		public string Name { get; set; }
		public string Permission { get; set; }
	}

	public class Application : Context
	{
		public Application(IntPtr javaReference, JniHandleOwnership transfer) { Context = this; }
		public static Context Context { get; private set; }
		public virtual void OnCreate() { }
	}

	public class Activity : Context
	{
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal readonly List<View> Views = new List<View>();

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }

		internal void Launch()
		{
			Stack.Add(this);
			OnCreate(null);
			OnResume();
		}

		public void Finish() => StandIn.Main.Post(() => Stack.Remove(this));
		/// <summary>
		/// Empty here, so no transition plays; Android runs the given enter and exit animations.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }
		public void RunOnUiThread(Action action) => StandIn.Main.Run(action);
		public void SetContentView(int layoutResID) => Views.AddRange(Resources.Inflate(this, layoutResID));
		public T FindViewById<T>(int id) where T : View => (T)Views.FirstOrDefault(v => v.Id == id);
	}

	public class Service : Context { }

	public enum WallpaperManagerFlags { System = 1, Lock = 2 }

	/// <summary>Writes DATA/wallpaper/home.png or lock.png.</summary>
	public class WallpaperManager : Java.Lang.Object
	{
		public static WallpaperManager GetInstance(Context context) => new WallpaperManager();

		public void SetBitmap(Bitmap bitmap) => SetBitmap(bitmap, null, true, WallpaperManagerFlags.System);

		public void SetBitmap(Bitmap fullImage, Rect visibleCropHint, bool allowBackup, WallpaperManagerFlags which)
		{
			// This stub ignores visibleCropHint and allowBackup; Android shows only the crop-hint
			// area when one is given.
			var name = which == WallpaperManagerFlags.Lock ? "lock" : "home";
			var dir = Directory.CreateDirectory(System.IO.Path.Combine(StandIn.DataDir, "wallpaper")).FullName;
			using (var data = fullImage.SKBitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
				File.WriteAllBytes(System.IO.Path.Combine(dir, name + ".png"), data.ToArray());
			StandIn.Log($"wallpaper set: {name} {fullImage.Width}x{fullImage.Height}");
		}
	}
}

namespace Android.App.Job
{
	public enum NetworkType { Any = 1 }

	public class JobInfo : Java.Lang.Object
	{
		internal int Id;
		internal long Interval;
		internal Type Service;

		public class Builder
		{
			readonly JobInfo job = new JobInfo();
			public Builder(int jobId, ComponentName jobService) { job.Id = jobId; job.Service = jobService.Class.Type; }
			public Builder SetPeriodic(long intervalMillis) { job.Interval = intervalMillis; return this; }
			/// <summary>
			/// Ignored here; Android holds the job until the required network is available.
			/// </summary>
			public Builder SetRequiredNetworkType(NetworkType networkType) => this;
			/// <summary>
			/// Ignored here; Android keeps a persisted job across reboots.
			/// </summary>
			public Builder SetPersisted(bool isPersisted) => this;
			public JobInfo Build() => job;
		}
	}

	/// <summary>Keeps the job; the device's `job` command runs it.</summary>
	public class JobScheduler : Java.Lang.Object
	{
		internal static readonly JobScheduler Instance = new JobScheduler();
		internal JobInfo Job;

		public int Schedule(JobInfo job)
		{
			// Only the last job is held, whereas JobScheduler keeps one job for each id.
			Job = job;
			StandIn.Log($"job {job.Id} scheduled: {job.Service.Name} every {job.Interval / 60000} minutes");
			return 1;
		}
	}

	public class JobParameters : Java.Lang.Object { }

	public abstract class JobService : Service
	{
		internal bool Finished;
		public abstract bool OnStartJob(JobParameters @params);
		public abstract bool OnStopJob(JobParameters @params);

		public void JobFinished(JobParameters @params, bool wantsReschedule)
		{
			// wantsReschedule is ignored; Android reschedules the job with backoff when it is
			// true.
			Finished = true;
			StandIn.Log("job finished");
		}
	}
}

namespace Android.Content
{
	public enum ActivityFlags { NewTask = 0x10000000, NoAnimation = 0x10000 }

	public class DialogClickEventArgs : EventArgs { }

	public class ComponentName : Java.Lang.Object
	{
		internal Java.Lang.Class Class;
		public ComponentName(Context pkg, Java.Lang.Class cls) { Class = cls; }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		internal Type Component;

		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(string action, Android.Net.Uri uri = null) { Action = action; Data = uri; }

		public string Action { get; }
		public Android.Net.Uri Data { get; }
		public Intent AddFlags(ActivityFlags flags) => this;
	}

	public class Context : Java.Lang.Object
	{
		public Resources Resources => Resources.Instance;
		/// <summary>
		/// Always null here, unlike Android, which returns the context's theme.
		/// </summary>
		public Resources.Theme Theme => null;
		public ContentResolver ContentResolver { get; } = new ContentResolver();
		public PackageManager PackageManager { get; } = new PackageManager();
		public string PackageName => PackageManager.Manifest.Attribute("package").Value;

		public string GetString(int resId) => Resources.GetString(resId);

		/// <summary>
		/// Any name other than "jobscheduler" gives null here, where Android returns the named
		/// system service.
		/// </summary>
		public Java.Lang.Object GetSystemService(string name) => name == "jobscheduler" ? JobScheduler.Instance : null;

		/// <summary>Starts one of the app's activities on the main thread, or records another app's.</summary>
		public void StartActivity(Intent intent)
		{
			if (intent.Component == null)
				StandIn.Log($"activity started: {intent.Action} {intent.Data}");
			else
				StandIn.Main.Post(() => ((Android.App.Activity)Activator.CreateInstance(intent.Component)).Launch());
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Keyboard = 0x10, Orientation = 0x80, ScreenSize = 0x400 }

	public enum PackageInfoFlags { }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		static XElement manifest;
		internal static XElement Manifest => manifest ??= XElement.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
			=> new PackageInfo { VersionName = Manifest.Attribute(Resources.Android + "versionName").Value };
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public enum BuildVersionCodes { N = 24, UpsideDownCake = 34 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at 34 here.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
		}
	}

	public class ParcelFileDescriptor : Java.Lang.Object
	{
		public Java.IO.FileDescriptor FileDescriptor { get; internal set; }
		public long StatSize => new FileInfo(FileDescriptor.Path).Length;
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly System.Uri uri;
		Uri(string text) { uri = new System.Uri(text); }

		public static Uri Parse(string uriString) => new Uri(uriString);
		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

		public string Scheme => uri.Scheme;
		public string Authority => uri.Authority;
		public string Path => System.Uri.UnescapeDataString(uri.AbsolutePath);
		public string LastPathSegment => Path.Split('/').Last();
		public override string ToString() => uri.OriginalString;
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
	}

	public interface IOpenableColumns
	{
		const string DisplayName = "_display_name";
	}
}
