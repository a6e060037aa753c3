/*
 * Shared helpers for Android app code: a process-wide HTTP client, the installed version name,
 * JSON reading from a stream, launchers for the store page and battery settings, and two adapters
 * that turn Android listener callbacks into C# delegates. Each adapter keeps the delegate passed
 * at construction and calls it on every event. The date-picker adapter converts picker
 * milliseconds using UnixEpoch.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Views;
using Google.Android.Material.DatePicker;
using Newtonsoft.Json;

namespace MeltaRo
{
	public static class Tools
	{
		public static readonly DateTime UnixEpoch = DateTime.UnixEpoch;

		/// <summary>
		/// One client for the whole app; the host may replace it before the app starts.
		/// </summary>
		public static System.Net.Http.HttpClient HttpClient { get; set; } = new System.Net.Http.HttpClient();

		/// <summary>
		/// The manifest's versionName.
		/// </summary>
		public static string AppVersion => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

		/// <summary>
		/// Reads the whole stream as one JSON value of type T with default serializer settings.
		/// Disposing the reader at the end of the block also closes the passed stream.
		/// </summary>
		public static T DeserializeFromStream<T>(Stream stream)
		{
			using (var reader = new JsonTextReader(new StreamReader(stream)))
			{
				return new JsonSerializer().Deserialize<T>(reader);
			}
		}

		/// <summary>
		/// Opens this app's page in the store.
		/// </summary>
		public static void OpenReviewView()
		{
			var uri = Android.Net.Uri.Parse("market://details?id=" + Application.Context.PackageName);
			// NewTask is required because the activity is started from the application context,
			// not from an activity.
			Application.Context.StartActivity(new Intent(Intent.ActionView, uri).AddFlags(ActivityFlags.NewTask));
		}

		public static void LaunchBatteryOptimizationIntent(Activity activity)
		{
			activity.StartActivity(new Intent(Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings));
		}
	}

	public class DefaultClickListener : Java.Lang.Object, View.IOnClickListener
    {
		Action callback;
		public DefaultClickListener(Action callback)
		{
			this.callback = callback;
		}
        public void OnClick(View v)
        {
			callback();
        }
    }
	public class DatePickerResultListener : Java.Lang.Object, IMaterialPickerOnPositiveButtonClickListener
	{
		Action<DateTime, DateTime> callback;
		public DatePickerResultListener(Action<DateTime, DateTime> callback)
		{
			this.callback = callback;
		}

		/// <summary>
		/// A range selection arrives as a Pair of two millisecond timestamps, and a single-date
		/// selection arrives as one boxed millisecond value. Both are counted from UnixEpoch and
		/// marked Unspecified, so 86,400,000 becomes 1970-01-02 00:00 with no time-zone shift.
		/// </summary>
		public void OnPositiveButtonClick(Java.Lang.Object p0)
		{
			var result = p0 as AndroidX.Core.Util.Pair;
			if (result != null)
			{
				callback(DateTime.SpecifyKind(Tools.UnixEpoch.AddMilliseconds((long)result.First), DateTimeKind.Unspecified), DateTime.SpecifyKind(Tools.UnixEpoch.AddMilliseconds((long)result.Second), DateTimeKind.Unspecified));
			}
			else
			{
				// For a single date the second argument is default(DateTime), which lets callers
				// tell a single pick from a range by checking for DateTime.MinValue.
				callback(DateTime.SpecifyKind(Tools.UnixEpoch.AddMilliseconds((long)p0), DateTimeKind.Unspecified), default(DateTime));
			}
		}
	}
}
