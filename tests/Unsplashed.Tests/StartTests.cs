/*
 * Checks the main screen of a fresh install and that settings changed there are read back on the
 * next start.
 */
using Xunit;

namespace Unsplashed.Tests
{
	public class StartTests
	{
		[Fact]
		public void FreshInstallShowsTheMainScreenWithDefaults()
		{
			// "quit" gives the launch screen without answering the welcome dialog.
			var screen = new Phone().Start("quit")[0];

			Assert.Contains("* job 123 scheduled: JobSchedulerService every 15 minutes", screen);
			Assert.Contains("[MainActivity]", screen);
			Assert.Contains("picture (ImageView): no picture", screen);
			Assert.Contains("updateDesktop (Switch): \"Update home screen\" off", screen);
			Assert.Contains("updateLockscreen (Switch): \"Update lock screen\" off", screen);
			Assert.Contains("interval (Spinner): \"Daily\"", screen);
			Assert.Contains("searchTerm (ClearableEditText): \"\"", screen);
			Assert.Contains("contentFilter (Switch): \"Safe content only\" off", screen);
			Assert.Contains("blurWallpaper (Switch): \"Blur home screen\" off", screen);
			Assert.Contains("darkenWallpaper (Switch): \"Darken home screen\" off", screen);
			Assert.Contains("dialog \"Welcome to Splash!\"", screen);
		}

		[Fact]
		public void SettingsChangedOnTheScreenStayAfterARestart()
		{
			var phone = new Phone();
			// The negative answer leaves updateDesktop off.
			phone.Start("dialog negative", "tap blurWallpaper", "select interval 1", "type searchTerm sea");

			var screen = phone.Start()[0];

			Assert.Contains("updateDesktop (Switch): \"Update home screen\" off", screen);
			Assert.Contains("blurWallpaper (Switch): \"Blur home screen\" on", screen);
			Assert.Contains("interval (Spinner): \"Every 3 hours\"", screen);
			Assert.Contains("searchTerm (ClearableEditText): \"sea\"", screen);
			Assert.DoesNotContain("dialog \"", screen);
			// Interval index 1 shows "Every 3 hours" and is stored as 180, three hours in minutes,
			// under the key updateInteval.
			Assert.Equal("180", phone.Preference("updateInteval"));
		}
	}
}
