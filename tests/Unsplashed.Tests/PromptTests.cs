/*
 * Checks which dialog a start shows by editing the preferences file between starts. The startup
 * count picks the welcome, rating or support prompt, lastStartupPromptId gives a one-time notice,
 * and an old background-task time brings a warning until it is turned off.
 */
using System;
using Xunit;

namespace Unsplashed.Tests
{
	public class PromptTests
	{
		[Fact]
		public void PromptsShowOnTheFirstFifthAndNinthStartAndWhatsNewOnce()
		{
			var phone = new Phone();
			var first = phone.Start("dialog positive");
			Assert.Contains("dialog \"Welcome to Splash!\"", first[0]);
			Assert.Equal("\"Update home screen\" on", Phone.View(first[1], "updateDesktop"));
			Assert.DoesNotContain("dialog \"", phone.Start()[0]);

			// Count 4 makes the next start the fifth, and a given rating suppresses its prompt.
			phone.SetPreference("startupCount", 4);
			phone.SetPreference("rating_given", true);
			Assert.DoesNotContain("dialog \"", phone.Start()[0]);
			// Reset to 4, since the start above counted too.
			phone.SetPreference("startupCount", 4);
			phone.SetPreference("rating_given", false);
			var fifth = phone.Start("dialog positive");
			Assert.Contains("dialog \"Do you like Splash!?\"", fifth[0]);
			Assert.Contains("* activity started: android.intent.action.VIEW market://details?id=zenvafen.unsplashed", fifth[1]);

			phone.SetPreference("startupCount", 8);
			var ninth = phone.Start("dialog positive");
			Assert.Contains("dialog \"Support Splash!\"", ninth[0]);
			Assert.Contains("* activity started: android.intent.action.VIEW https://www.microsoft.com/store/apps/YOUR_STORE_APP_ID", ninth[1]);

			phone.SetPreference("lastStartupPromptId", 3);
			Assert.Contains("dialog \"What's new in version 4.0?\"", phone.Start()[0]);
			Assert.DoesNotContain("dialog \"", phone.Start()[0]);
		}

		[Fact]
		public void TheBlockedBackgroundWarningShowsAfterSixHoursWithoutAJobUntilItIsTurnedOff()
		{
			var phone = new Phone();
			phone.Start("dialog negative");
			phone.SetPreference("rating_given", true);
			// This preference is in UTC ticks, unlike lastUpdate's Unix milliseconds.
			var sevenHoursAgo = DateTimeOffset.UtcNow.AddHours(-7).UtcTicks;
			phone.SetPreference("lastBackgroundTaskExecution", sevenHoursAgo);

			var warned = phone.Start("dialog positive");
			Assert.Contains("dialog \"Background updates seem blocked\"", warned[0]);
			Assert.Contains("* activity started: android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS", warned[1]);
			Assert.DoesNotContain("dialog \"", phone.Start()[0]);

			phone.SetPreference("lastBackgroundTaskExecution", sevenHoursAgo);
			// The neutral answer turns the warning off, so later old timestamps show nothing.
			Assert.DoesNotContain("dialog \"", phone.Start("dialog neutral")[1]);
			phone.SetPreference("lastBackgroundTaskExecution", sevenHoursAgo);
			Assert.DoesNotContain("dialog \"", phone.Start()[0]);
		}
	}
}
