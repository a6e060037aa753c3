/*
 * Drives the app through a Phone, which keeps preferences and files in its own folder between
 * starts, and checks how photos are fetched from the Unsplash API, cached, saved and set as
 * wallpaper. Start returns the screen after launch at index 0 and the screen after the i-th
 * command at index i.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Xunit;

namespace Unsplashed.Tests
{
	public class PictureTests
	{
		[Fact]
		public void RefreshSetsANewPhotoOnHomeAndLockThenTakesTheNextFromTheCachedBatch()
		{
			var phone = new Phone();
			// The positive answer to the welcome dialog turns the home switch on and the tap adds
			// the lock screen, so the refresh at index 3 sets both.
			var screens = phone.Start("dialog positive", "tap updateLockscreen", "tap refresh");

			// A fresh install asks for 30 photos, with the low filter and an empty query.
			Assert.Contains("* unsplash: GET api.unsplash.com/photos/random?count=30&content_filter=low&query= 200", screens[3]);
			Assert.Contains("* wallpaper set: home 1080x1920", screens[3]);
			Assert.Contains("* wallpaper set: lock 1080x1920", screens[3]);
			// The chosen photo is kept as JSON in the currentFileJson preference, and the views
			// must match it, with title and description hidden when it has none.
			var photo = JsonConvert.DeserializeObject<UnsplashRootObject>(phone.Preference("currentFileJson"));
			Assert.Contains($"* unsplash: download of {photo.id} reported", screens[3]);
			Assert.Equal($"{photo.id}.jpg 1080x1920", Phone.View(screens[3], "picture"));
			Assert.Equal($"\"{photo.Username}\"", Phone.View(screens[3], "author"));
			Assert.Equal(photo.HasTitle ? $"\"{photo.location.title}\"" : "hidden", Phone.View(screens[3], "title"));
			Assert.Equal(photo.HasDescription ? $"\"{photo.description}\"" : "hidden", Phone.View(screens[3], "description"));
			Assert.Equal(new[] { photo.id + ".jpg" }, Directory.GetFiles(Path.Combine(phone.Data, "files"), "*.jpg").Select(Path.GetFileName));
			Assert.True(File.Exists(Path.Combine(phone.Data, "wallpaper", "lock.png")));

			// A new start refreshes with no request, so the next photo comes from the batch cached
			// on disk.
			var next = phone.Start("tap refresh")[1];

			Assert.DoesNotContain("photos/random", next);
			Assert.Contains("* wallpaper set: home 1080x1920", next);
			Assert.NotEqual(Phone.View(screens[3], "picture"), Phone.View(next, "picture"));
		}

		[Fact]
		public void JobSetsANewPhotoOnlyWhenItIsDue()
		{
			var phone = new Phone();
			var notDue = phone.Start("dialog positive", "job", "select interval 5")[2];
			// lastUpdate is in Unix milliseconds; two days back is not due at interval index 5 but
			// is due at index 4, as screens 1 and 3 require.
			phone.SetPreference("lastUpdate", DateTimeOffset.Now.AddDays(-2).ToUnixTimeMilliseconds());

			var screens = phone.Start("job", "select interval 4", "job");

			Assert.Contains("* job finished", notDue);
			Assert.DoesNotContain("unsplash", notDue);
			Assert.Contains("* job finished", screens[1]);
			Assert.DoesNotContain("unsplash", screens[1]);
			Assert.Contains("* wallpaper set: home 1080x1920", screens[3]);
			Assert.Contains("* job finished", screens[3]);
			Assert.Equal(phone.Preference("currentFileName") + " 1080x1920", Phone.View(screens[3], "picture"));
		}

		[Fact]
		public void SearchWordsGoOutAsQueryACollectionIdAsCollectionsAndSafeContentAsHigh()
		{
			// A new search term makes the next refresh ask again although a batch is cached; a
			// numeric term goes out as collections, and the tapped filter sends high.
			var screens = new Phone().Start("dialog positive", "type searchTerm sea", "tap contentFilter", "tap refresh", "type searchTerm 1065976", "tap refresh");

			Assert.Contains("photos/random?count=30&content_filter=high&query=sea 200", screens[4]);
			Assert.Contains("photos/random?count=30&content_filter=high&collections=1065976 200", screens[6]);
			Assert.StartsWith("sea-", Phone.View(screens[6], "picture"));
		}

		[Fact]
		public void AFailedAnswerLeavesThePhotoAndTheWallpaperAsTheyWere()
		{
			var phone = new Phone();
			var screens = phone.Start("dialog positive", "tap refresh", "type searchTerm nothing-matches", "tap refresh");

			// The 404 keeps the earlier picture and saves no second jpg.
			Assert.Contains("query=nothing-matches 404", screens[4]);
			Assert.DoesNotContain("wallpaper set", screens[4]);
			Assert.Equal(Phone.View(screens[2], "picture"), Phone.View(screens[4], "picture"));
			Assert.Single(Directory.GetFiles(Path.Combine(phone.Data, "files"), "*.jpg"));
		}

		[Fact]
		public void BlurAndDarkenApplyToTheHomeScreenOnly()
		{
			var phone = new Phone();
			phone.Start("dialog positive", "tap updateLockscreen", "tap blurWallpaper", "tap darkenWallpaper", "tap refresh");

			using var home = SKBitmap.Decode(Path.Combine(phone.Data, "wallpaper", "home.png"));
			using var lockScreen = SKBitmap.Decode(Path.Combine(phone.Data, "wallpaper", "lock.png"));
			// Both read pixel row 100: darkening must cut the average R+G+B by over a fifth, and
			// blurring must halve the largest red step between neighbouring pixels.
			Assert.True(Brightness(home) < Brightness(lockScreen) * 0.8);
			Assert.True(Edges(home) < Edges(lockScreen) / 2);
		}

		[Fact]
		public void OnlyTheScreensThatAreOnGetTheWallpaper()
		{
			var screen = new Phone().Start("dialog negative", "tap updateLockscreen", "tap refresh")[3];

			Assert.Contains("* wallpaper set: lock 1080x1920", screen);
			Assert.DoesNotContain("wallpaper set: home", screen);
		}

		static double Brightness(SKBitmap bitmap) => Enumerable.Range(0, bitmap.Width).Select(x => bitmap.GetPixel(x, 100)).Average(c => c.Red + c.Green + c.Blue);

		static double Edges(SKBitmap bitmap) => Enumerable.Range(1, bitmap.Width - 1).Max(x => Math.Abs(bitmap.GetPixel(x, 100).Red - bitmap.GetPixel(x - 1, 100).Red));
	}
}
