/*
 * Exposes each stored app setting as a typed static property whose getter and setter go through
 * SettingsHelper. All of them share one SettingsCache dictionary, so repeated reads skip the
 * preference store. Init must run before the properties are relied on. It sets the Unsplash
 * Client-ID authorization header on the shared HttpClient. When the stored settings version
 * differs from CurrentSettingsVersion, it also writes a default for every key that has no stored
 * value yet. Keys with no default, such as FolderPath and the two JSON keys, read as null until
 * first set. Each key must be read with the same type it was written with.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unsplashed
{
    public static class Settings
	{
		/// <summary>
		/// Raising this number makes the next Init pass add defaults for any keys still missing.
		/// Existing values are kept because CheckSetting writes only absent keys.
		/// </summary>
		const int CurrentSettingsVersion = 1;

		// Keys
		const string SettingsVersionKey = "settingsVersion";
        const string StartupCountKey = "startupCount";
        const string LastStartupPromptIdKey = "lastStartupPromptId";
        const string RatingGivenKey = "rating_given";
        const string NotificationsKey = "notifications";
        public const string IsProVersionKey = "proVersion";
        const string UpdateLiveTileKey = "updateLiveTile";
        const string UpdateDesktopKey = "updateDesktop";
        const string UpdateLockscreenKey = "updateLockscreen";
        const string UpdateIntevalKey = "updateInteval";
        const string CurrentFileNameKey = "currentFileName";
        const string PreviousFileNameKey = "previousFileName";
        const string SearchTermKey = "searchTerm";
        const string ResolutionKey = "resolution";
        const string FolderPathKey = "folderPath";
        const string LastUpdateKey = "lastUpdate";
        const string BlurWallpaperKey = "blurWallpaper";
        const string DarkenWallpaperKey = "darkenWallpaper";
        const string LastRequestKey = "lastRequest";
        const string LastResponseKey = "lastResponse";

        const string PreviousFileJsonKey = "previousFileJson";
        const string CurrentFileJsonKey = "currentFileJson";

        const string ContentFilterKey = "contentFilter";
        public const string ShowBlockedBackgroundTaskWarningKey = "showBlockedBackgroundTaskWarning";
        const string LastBackgroundTaskExecutionKey = "lastBackgroundTaskExecution";

        /// <summary>
        /// T must be bool, int, long, DateTimeOffset, TimeSpan, double, string or string[]. Any
        /// other type throws, and a cached value of another type fails the cast.
        /// </summary>
        public static T GetSetting<T>(string key, bool useCache = false) => SettingsHelper.GetSetting<T>(key, SettingsCache);

        /// <summary>
        /// Writes the preference and the cache together, so a following GetSetting returns the new
        /// value at once.
        /// </summary>
        public static void SetSetting<T>(string key, T value) => SettingsHelper.SetSetting<T>(key, value, SettingsCache);

		/// <summary>
		/// Writes the default only when the preference store has no entry for the key, leaving
		/// values already set untouched.
		/// </summary>
		static void CheckSetting<T>(string key, T value) => SettingsHelper.CheckSetting<T>(key, value, SettingsCache);

		//Setup everything
		public static async Task Init()
		{
            // Runs on every Init, before the version check, so the header on the shared HttpClient
            // is set even when defaults are skipped.
            MeltaRo.Tools.HttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Client-ID", "YOUR_UNSPLASH_ACCESS_KEY");

            // Stores 0 on a first run, so a fresh install never matches CurrentSettingsVersion and
            // falls through to write the defaults below.
            CheckSetting(SettingsVersionKey, 0);

            if (SettingsVersion == CurrentSettingsVersion)
                return;

            // The version is written before the defaults, so later launches return at the check
            // above without touching the other keys.
            SettingsVersion = CurrentSettingsVersion;

            CheckSetting(LastStartupPromptIdKey, Helper.StartupPromptId);
            CheckSetting(StartupCountKey, 0);
            CheckSetting(RatingGivenKey, false);
            CheckSetting(NotificationsKey, false);
            CheckSetting(IsProVersionKey, false);

            CheckSetting(UpdateLiveTileKey, true);
            // Kept as a string because UpdateInteval reads it with GetSetting<string>, and
            // CheckSetting's type is inferred from this argument.
            CheckSetting(UpdateIntevalKey, "1440"); //60*24
            // Milliseconds since the Unix epoch, stored as a long to match the LastUpdate getter.
            CheckSetting(LastUpdateKey, System.DateTimeOffset.Now.ToUnixTimeMilliseconds());
            CheckSetting(CurrentFileNameKey, string.Empty);
            CheckSetting(PreviousFileNameKey, string.Empty);
            CheckSetting(UpdateDesktopKey, false);
            CheckSetting(UpdateLockscreenKey, false);
            CheckSetting(SearchTermKey, string.Empty);
            CheckSetting(LastRequestKey, string.Empty);
            CheckSetting(ContentFilterKey, false);

            // Width, 'x', height and a trailing slash. ImageUrl trims the slash and splits on 'x',
            // giving width 1080 and height 1920.
            CheckSetting(ResolutionKey, "1080x1920/");
            CheckSetting(BlurWallpaperKey, false);
            CheckSetting(DarkenWallpaperKey, false);
            CheckSetting(LastResponseKey, string.Empty);
            // SettingsHelper stores this as UTC ticks, so the getter returns the same instant with
            // a zero offset.
            CheckSetting(LastBackgroundTaskExecutionKey, System.DateTimeOffset.Now);
            CheckSetting(ShowBlockedBackgroundTaskWarningKey, true);

			// Nothing here is awaited, so the returned task is already complete when Init returns.
			await Task.CompletedTask;
		}

		public static int SettingsVersion
        {
            get => GetSetting<int>(SettingsVersionKey);
            set => SetSetting(SettingsVersionKey, value);
        }

        public static int StartupCount
        {
            get => GetSetting<int>(StartupCountKey);
            set => SetSetting(StartupCountKey, value);
        }

		public static int LastStartupPromptId
		{
            get => GetSetting<int>(LastStartupPromptIdKey);
            set => SetSetting(LastStartupPromptIdKey, value);
        }

		public static bool RatingGiven
        {
            get => GetSetting<bool>(RatingGivenKey);
            set => SetSetting(RatingGivenKey, value);
        }

        public static bool Notifications
        {
            get => GetSetting<bool>(NotificationsKey);
            set => SetSetting(NotificationsKey, value);
        }

        public static bool IsProVersion
        {
            get => GetSetting<bool>(IsProVersionKey);
            set => SetSetting(IsProVersionKey, value);
        }

        public static bool UpdateLiveTile
        {
            get => GetSetting<bool>(UpdateLiveTileKey);
            set => SetSetting(UpdateLiveTileKey, value);
        }

        public static bool UpdateDesktop
        {
            get => GetSetting<bool>(UpdateDesktopKey);
            set => SetSetting(UpdateDesktopKey, value);
        }

        public static bool UpdateLockscreen
        {
            get => GetSetting<bool>(UpdateLockscreenKey);
            set => SetSetting(UpdateLockscreenKey, value);
        }

        public static string UpdateInteval
        {
            get => GetSetting<string>(UpdateIntevalKey);
            set => SetSetting(UpdateIntevalKey, value);
        }

        public static string CurrentFileName
        {
            get => GetSetting<string>(CurrentFileNameKey);
            set => SetSetting(CurrentFileNameKey, value);
        }

        public static string PreviousFileName
        {
            get => GetSetting<string>(PreviousFileNameKey);
            set => SetSetting(PreviousFileNameKey, value);
        }

        public static string SearchTerm
        {
            get => GetSetting<string>(SearchTermKey);
            set => SetSetting(SearchTermKey, value);
        }

        public static string Resolution
        {
            get => GetSetting<string>(ResolutionKey);
            set => SetSetting(ResolutionKey, value);
        }

        public static string FolderPath
        {
            get => GetSetting<string>(FolderPathKey);
            set => SetSetting(FolderPathKey, value);
        }

        public static long LastUpdate
        {
            get => GetSetting<long>(LastUpdateKey);
            set => SetSetting(LastUpdateKey, value);
        }

        public static bool BlurWallpaper
        {
            get => GetSetting<bool>(BlurWallpaperKey);
            set => SetSetting(BlurWallpaperKey, value);
        }

        public static bool DarkenWallpaper
        {
            get => GetSetting<bool>(DarkenWallpaperKey);
            set => SetSetting(DarkenWallpaperKey, value);
        }

        public static string LastRequest
        {
            get => GetSetting<string>(LastRequestKey);
            set => SetSetting(LastRequestKey, value);
        }
        
        public static string LastResponse
        {
            get => GetSetting<string>(LastResponseKey);
            set => SetSetting(LastResponseKey, value);
        }

        public static string PreviousFileJson
        {
            get => GetSetting<string>(PreviousFileJsonKey);
            set => SetSetting(PreviousFileJsonKey, value);
        }

        public static string CurrentFileJson
        {
            get => GetSetting<string>(CurrentFileJsonKey);
            set => SetSetting(CurrentFileJsonKey, value);
        }

        public static bool ContentFilter
        {
            get => GetSetting<bool>(ContentFilterKey);
            set => SetSetting(ContentFilterKey, value);
        }

        public static bool ShowBlockedBackgroundTaskWarning
        {
            get => GetSetting<bool>(ShowBlockedBackgroundTaskWarningKey);
            set => SetSetting(ShowBlockedBackgroundTaskWarningKey, value);
        }

        public static System.DateTimeOffset LastBackgroundTaskExecution
        {
            get => GetSetting<System.DateTimeOffset>(LastBackgroundTaskExecutionKey);
            set => SetSetting(LastBackgroundTaskExecutionKey, value);
        }

        /// <summary>
        /// Shared by every property. Keys are the preference key strings, and values are the boxed
        /// objects last read or written. SettingsHelper locks on its preferences object around each
        /// access to this dictionary.
        /// </summary>
        public static Dictionary<string, object> SettingsCache = new Dictionary<string, object>();
    }
}
