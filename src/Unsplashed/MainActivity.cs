/*
 * Builds the main screen from the stored photo (Helper.GetCurrentFile) and from Settings, and
 * writes each switch, spinner and search change back to Settings at once. The refresh button
 * fetches a new image, shows it, applies it through JobSchedulerService and stamps
 * Settings.LastUpdate. currentPhoto is shared between UpdatePicture and the link click handlers.
 * After wiring the views, OnCreate schedules the periodic job and runs the Helper checks.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using MeltaRo;

namespace Unsplashed
{
	/// <summary>
	/// The main screen: the current photo with its texts, a button for a new one, and the settings,
	/// each stored in Settings as soon as it changes.
	/// </summary>
	[Activity(Theme = "@style/MyTheme")]
	public class MainActivity : AppCompatActivity, TextWatcherAdapter.ITextWatcherListener
	{
		ImageView picture;
		TextView author;
		TextView title;
		TextView description;
		Switch updateDesktop;
		/// <summary>
		/// Null until a photo is shown; the click handlers below read it through null-conditionals,
		/// so a tap before then opens nothing.
		/// </summary>
		UnsplashRootObject currentPhoto;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.activity_main);

			picture = FindViewById<ImageView>(Resource.Id.picture);
			author = FindViewById<TextView>(Resource.Id.author);
			title = FindViewById<TextView>(Resource.Id.title);
			description = FindViewById<TextView>(Resource.Id.description);

			var current = Helper.GetCurrentFile();
			if (current.UnsplashRootObject != null)
			{
				UpdatePicture(current);
			}

			author.SetOnClickListener(new DefaultClickListener(() => OpenLink(currentPhoto?.user?.links?.html)));
			title.SetOnClickListener(new DefaultClickListener(() => OpenLink(currentPhoto?.links?.html)));
			description.SetOnClickListener(new DefaultClickListener(() => OpenLink(currentPhoto?.links?.html)));
			FindViewById<Button>(Resource.Id.refresh).SetOnClickListener(new DefaultClickListener(async () =>
			{
				// A null result leaves the shown picture, the wallpaper and LastUpdate unchanged.
				var newImage = await Helper.GetNewImage();
				if (newImage != null)
				{
					UpdatePicture(newImage);
					await JobSchedulerService.UpdatePicture(newImage);
					// Stored as Unix time in milliseconds.
					Settings.LastUpdate = DateTimeOffset.Now.ToUnixTimeMilliseconds();
				}
			}));

			// Only this switch is kept in a field, so SetUpdateDesktopSetting can later copy
			// Settings back into it.
			updateDesktop = BindSwitch(Resource.Id.updateDesktop, Settings.UpdateDesktop, value => Settings.UpdateDesktop = value);
			BindSwitch(Resource.Id.updateLockscreen, Settings.UpdateLockscreen, value => Settings.UpdateLockscreen = value);
			BindSwitch(Resource.Id.contentFilter, Settings.ContentFilter, value => Settings.ContentFilter = value);
			BindSwitch(Resource.Id.blurWallpaper, Settings.BlurWallpaper, value => Settings.BlurWallpaper = value);
			BindSwitch(Resource.Id.darkenWallpaper, Settings.DarkenWallpaper, value => Settings.DarkenWallpaper = value);

			// The spinner shows the intervals; Settings keeps the minutes that stand at the same position.
			var intervalValues = Resources.GetStringArray(Resource.Array.intervalValues);
			var interval = FindViewById<Spinner>(Resource.Id.interval);
			// IndexOf returns -1 when the stored value is not in intervalValues, and Math.Max
			// turns that into the first entry.
			interval.SetSelection(Math.Max(0, Array.IndexOf(intervalValues, Settings.UpdateInteval)));
			interval.ItemSelected += (s, e) => Settings.UpdateInteval = intervalValues[e.Position];

			var searchTerm = FindViewById<ClearableEditText>(Resource.Id.searchTerm);
			// The text is set before the watcher is attached, so restoring the stored term does
			// not write it back.
			searchTerm.Text = Settings.SearchTerm;
			searchTerm.AddTextChangedListener(new TextWatcherAdapter(searchTerm, this));

			JobSchedulerService.ScheduleJob(this);
			Helper.CheckNags(this);
			Helper.CheckBlockedBackgroundTask(this);
		}

		public void OnTextChanged(EditText view, string text)
		{
			Settings.SearchTerm = text;
		}

		public void SetUpdateDesktopSetting()
		{
			updateDesktop.Checked = Settings.UpdateDesktop;
		}

		public void UpdatePicture(CombinedPic pic)
		{
			// Runs on the UI thread, so callers may invoke it from a background continuation such
			// as the refresh handler after its await.
			RunOnUiThread(() =>
			{
				currentPhoto = pic.UnsplashRootObject;
				picture.SetImageURI(Android.Net.Uri.FromFile(pic.StorageFile));
				author.Text = currentPhoto.Username;
				title.Text = currentPhoto.location?.title;
				title.Visibility = currentPhoto.HasTitle ? ViewStates.Visible : ViewStates.Gone;
				description.Text = currentPhoto.description;
				description.Visibility = currentPhoto.HasDescription ? ViewStates.Visible : ViewStates.Gone;
			});
		}

		Switch BindSwitch(int id, bool value, Action<bool> store)
		{
			var view = FindViewById<Switch>(id);
			// Checked is set before CheckedChange is subscribed, so loading the stored value does
			// not call store.
			view.Checked = value;
			view.CheckedChange += (s, e) => store(e.IsChecked);
			return view;
		}

		void OpenLink(string url)
		{
			if (url != null)
			{
				StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
			}
		}
	}
}
