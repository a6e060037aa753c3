/*
 * Drives the wallpaper picture cycle and the app's startup dialogs. GetNewImage asks
 * GetNewImageAsync for the next picture record, which comes from a stored batch of Unsplash
 * random-photo results; a new batch is fetched only when the stored one is empty or the request
 * changed. It then downloads the image into the personal folder, removes older .jpg files, and
 * records the current and previous file names and JSON in Settings. GetCurrentFile rebuilds the
 * current picture from those settings, and TriggerDownloadApi sends a GET to the record's
 * download-location link. CheckNags and CheckBlockedBackgroundTask each show at most one dialog
 * per call, based on counters and timestamps kept in Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using AndroidX.AppCompat.App;
using Bumptech.Glide;
using Google.Android.Material.Dialog;
using Java.IO;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using MeltaRo;
using Xamarin.Essentials;
using Environment = System.Environment;
using File = Java.IO.File;

namespace Unsplashed
{
    public static class Helper
    {
		/// <summary>
		/// Raising this value makes the what's-new dialog show once more to every user whose stored
		/// LastStartupPromptId is lower.
		/// </summary>
		public const int StartupPromptId = 4;
		public static bool IsLoadingPhoto;

		/// <summary>
		/// Counts each call as a startup and shows at most one dialog: the new-version prompt on
		/// the first call, the rating prompt on the fifth unless a rating was given, the donation
		/// prompt on the ninth, and otherwise the what's-new message once per StartupPromptId.
		/// Because the branches are exclusive, a count of 1, 5 or 9 postpones a pending what's-new
		/// message to a later call.
		/// </summary>
		public static void CheckNags(Activity activity)
		{
			Settings.StartupCount++;
			if (Settings.StartupCount == 1)
			{
				new MaterialAlertDialogBuilder(activity)
					.SetTitle(Resource.String.nagNewVersionTitle)
					.SetMessage(Resource.String.nagNewVersionText)
					.SetPositiveButton(Resource.String.nagNewVersionOk, (s, ev) =>
					{
						// Accepting turns on desktop updates and, when the activity is a
						// MainActivity, calls its SetUpdateDesktopSetting.
						Settings.UpdateDesktop = true;
						(activity as MainActivity)?.SetUpdateDesktopSetting();
					})
					.SetNegativeButton(Resource.String.nagNewVersionNoThanks, (s, ev) =>
					{
					}).Show();
			}
			else if (Settings.StartupCount == 5 && !Settings.RatingGiven)
			{
				new MaterialAlertDialogBuilder(activity)
					.SetTitle(Resource.String.rateNagTitle)
					.SetMessage(Resource.String.rateNagText)
					.SetPositiveButton(Resource.String.rateNagRateNow, (s, ev) =>
					{
						Tools.OpenReviewView();
					})
					.SetNegativeButton(Resource.String.nagNewVersionNoThanks, (s, ev) =>
					{
					}).Show();
			}
			else if (Settings.StartupCount == 9)
			{
				new MaterialAlertDialogBuilder(activity)
					.SetTitle(Resource.String.donateNagTitle)
					.SetMessage(Resource.String.donateNagText)
					.SetPositiveButton(Resource.String.donateNagOk, (s, ev) =>
					{
						activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://www.microsoft.com/store/apps/YOUR_STORE_APP_ID")));
					})
					.SetNegativeButton(Resource.String.nagNewVersionNoThanks, (s, ev) =>
					{

					}).Show();
			}
			else if (Settings.LastStartupPromptId < StartupPromptId)
			{
				// The id is stored before the dialog is shown, so the message appears only once
				// even if the user dismisses it without pressing OK.
				Settings.LastStartupPromptId = StartupPromptId;
				var message = "Adjusted to the changes in the Unsplash API:\r\n" +
					"• removed \"featured only\" option(no longer supported by Unsplash)\r\n" +
					"• added \"safe content only\" option to exclude pictures containing nudity or violence\r\n" +
					"\r\n" +
					"Enjoy the pictures!\r\n" +
					"Alex";
				new MaterialAlertDialogBuilder(activity)
						.SetTitle("What's new in version " + Tools.AppVersion + "?")
						.SetMessage(message)
						.SetPositiveButton(Resource.String.nagNewVersionOk, (s, ev) =>
						{

						}).Show();
			}
		}
		/// <summary>
		/// Returns null when a load is already running, when no picture record is available, or on
		/// any exception. The IsLoadingPhoto flag is reset in finally, so a failure does not block
		/// later calls.
		/// </summary>
		public static async Task<CombinedPic> GetNewImage()
		{
            if (IsLoadingPhoto)
            {
				return null;
            }
			IsLoadingPhoto = true;
			try
			{
                var newImg = await GetNewImageAsync();
                if (newImg != null)
                {
                    string currentFilePath = Settings.CurrentFileName;
                    string newFileName = newImg.id + ".jpg";

                    File dir = new(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    File file = new(dir, newFileName);

					// delete old images
                    var oldFiles = (await dir.ListAsync()).Where(x => x.ToLower().EndsWith(".jpg") && !x.StartsWith(".") && x != currentFilePath);
                    foreach (var f in oldFiles)
                    {
                        new File(dir, f).Delete();
					}

					// download new image
					var imgBytes = await Tools.HttpClient.GetByteArrayAsync(newImg.ImageUrl);
					// and save it
					System.IO.File.WriteAllBytes(file.Path, imgBytes);

                    // update file info in settings
                    Settings.PreviousFileJson = Settings.CurrentFileJson ?? string.Empty;
					Settings.CurrentFileJson = JsonConvert.SerializeObject(newImg);
                    Settings.PreviousFileName = currentFilePath;
					Settings.CurrentFileName = newFileName;

					return new CombinedPic() { StorageFile = file, UnsplashRootObject = newImg };
				}

			}
			catch
			{

			}
			finally
			{
				IsLoadingPhoto = false;
            }

			return null;
		}
		public static CombinedPic GetCurrentFile()
		{
            File dir = new(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            return new CombinedPic() { StorageFile = new File(dir, Settings.CurrentFileName), UnsplashRootObject = JsonConvert.DeserializeObject<UnsplashRootObject>(Settings.CurrentFileJson ?? string.Empty) };
        }
		/// <summary>
		/// Shows the warning at most once per six hours, and only while it is enabled. The
		/// background job stamps LastBackgroundTaskExecution on each run, so a stamp seven hours
		/// old triggers the dialog. Resetting the stamp here holds the dialog back for another six
		/// hours.
		/// </summary>
		public static void CheckBlockedBackgroundTask(Activity activity)
		{
			if (!Settings.ShowBlockedBackgroundTaskWarning || DateTimeOffset.Now - Settings.LastBackgroundTaskExecution < TimeSpan.FromHours(6))
			{
				return;
			}

            Settings.LastBackgroundTaskExecution = DateTimeOffset.Now;

			new MaterialAlertDialogBuilder(activity)
					.SetTitle(Resource.String.tokenBlocked)
					.SetMessage(Resource.String.youMayProceedToSettings)
					.SetPositiveButton(Resource.String.always, (d, e) =>
					{
						Tools.LaunchBatteryOptimizationIntent(activity);
					})
					.SetNegativeButton(Resource.String.no, (d, e) =>
					{
					})
					.SetNeutralButton(Resource.String.doNotShowThisAgain, (d, e) =>
					{
						Settings.ShowBlockedBackgroundTaskWarning = false;

					}).Show();
		}
		/// <summary>
		/// This is async void, so callers cannot await it. Network errors are swallowed, and
		/// records without a download_location link are skipped.
		/// </summary>
		public static async void TriggerDownloadApi(UnsplashRootObject obj)
        {
            if (obj?.links?.download_location != null)
            {
                // trigger download stats
                try
                {
                    await Tools.HttpClient.GetAsync(obj.links.download_location);
                }
                catch { }
            }
        }

		/// <summary>
		/// Builds the random-photo request, reuses the remaining list stored for an identical
		/// request, and hands out its first entry. A SearchTerm of "12345" adds collections=12345,
		/// while "red cars" adds query=red%20cars.
		/// </summary>
		private static async Task<UnsplashRootObject> GetNewImageAsync()
		{
            var request = $"https://api.unsplash.com/photos/random?count=30&content_filter={(Settings.ContentFilter ? "high" : "low")}";

            if (int.TryParse(Settings.SearchTerm, out var searchId))
            {
                request += $"&collections={searchId}";
            }
            else
            {
				request += $"&query={System.Uri.EscapeDataString(Settings.SearchTerm)}";
            }

            List<UnsplashRootObject> res = null;
			// Any change to the search term or the content filter changes the request text, so the
			// stored batch is ignored and a new one is fetched.
			if (request == Settings.LastRequest)
			{
				res = JsonConvert.DeserializeObject<List<UnsplashRootObject>>(Settings.LastResponse);
            }

			if (res == null || res.Count == 0)
			{
                try
                {
                    // this request usually gets rate limited by Unsplash API
                    var stream = await Tools.HttpClient.GetStreamAsync(request).ConfigureAwait(false);
                    res = Tools.DeserializeFromStream<List<UnsplashRootObject>>(stream);
                }
                catch
                {
                    // A failed fetch leaves an empty list, so this call returns null and an empty
                    // batch is stored.
                    res = new List<UnsplashRootObject>();
                }
            }

			var imageToDownload = res.FirstOrDefault();
			// The handed-out entry is removed before the list is stored, so each of the up to 30
			// records in a batch is used once. A new fetch happens only after the batch runs out.
			res.Remove(imageToDownload);

			// remember list so that Unsplash doesn't get requested too often if the oldest pic fails
			Settings.LastResponse = JsonConvert.SerializeObject(res);
			Settings.LastRequest = request;

            return imageToDownload;
		}
	}
}
