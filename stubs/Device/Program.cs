// Stand-in device: does the host's part for the app. It starts the app as Android would, passes a user's
// input to it, one command a line on standard input, and prints what happened outside the app and the screen.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Dialog;
using SkiaSharp;

namespace Device
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			StandIn.DataDir = Directory.CreateDirectory(args[0]).FullName;
			// The app's files folder: Environment.GetFolderPath(SpecialFolder.Personal) reads it.
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(StandIn.DataDir, "files")).FullName);
			MeltaRo.Tools.HttpClient = new HttpClient(new UnsplashStandIn());
			StandIn.Main.Thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(StandIn.Main);

			var types = typeof(Unsplashed.MainApplication).Assembly.GetTypes();
			var app = (Application)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
			app.OnCreate();
			app.StartActivity(new Intent(app, types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
			StandIn.Main.RunUntilIdle();
			Print();

			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				Console.WriteLine("> " + line);
				try
				{
					Run(line.Split(' ', 3));
				}
				catch (Exception e) when (e is IndexOutOfRangeException || e is InvalidOperationException || e is InvalidCastException || e is FormatException)
				{
					Console.WriteLine("usage: tap ID | type ID TEXT | touch ID X Y | select ID N | dialog positive|negative|neutral | job | quit");
				}
				StandIn.Main.RunUntilIdle();
				Print();
			}
		}

		static View ViewOf(string name) => Activity.Stack.Last().Views.Single(v => v.Name == name);

		static void Run(string[] words)
		{
			switch (words[0])
			{
				case "tap":
					ViewOf(words[1]).Tap();
					break;
				case "type":
					var view = (TextView)ViewOf(words[1]);
					view.RequestFocus();
					view.Text = words.Length > 2 ? words[2] : string.Empty;
					break;
				case "touch":
					var xy = words[2].Split(' ');
					ViewOf(words[1]).TouchAt(float.Parse(xy[0]), float.Parse(xy[1]));
					break;
				case "select":
					((Spinner)ViewOf(words[1])).Select(int.Parse(words[2]));
					break;
				case "dialog":
					if (!MaterialAlertDialogBuilder.Open.Last().Press(words[1]))
						Console.WriteLine("the dialog has no " + words[1] + " button");
					break;
				case "job":
					// Runs the scheduled job the moment it is asked for; the real JobScheduler
					// waits for the job's timing and constraints.
					var job = JobScheduler.Instance.Job ?? throw new InvalidOperationException();
					// Made without the OnCreate call that Android makes on a service before
					// OnStartJob.
					var service = (JobService)Activator.CreateInstance(job.Service);
					service.OnStartJob(new JobParameters());
					StandIn.Main.RunUntilIdle(() => service.Finished);
					break;
				default:
					throw new FormatException();
			}
		}

		static void Print()
		{
			foreach (var line in StandIn.TakeLog())
				Console.WriteLine("* " + line);
			var activity = Activity.Stack.Last();
			Console.WriteLine($"[{activity.GetType().Name}]");
			foreach (var view in activity.Views)
				Console.WriteLine($"{view.Name} ({view.GetType().Name}): {(view.Visibility == ViewStates.Visible ? Shows(view) : "hidden")}");
			if (MaterialAlertDialogBuilder.Open.LastOrDefault() is MaterialAlertDialogBuilder dialog)
			{
				Console.WriteLine($"dialog \"{dialog.Title}\": {dialog.Message.Replace("\r", "")}");
				for (int i = 0; i < 3; i++)
					if (dialog.Buttons[i].Text != null)
						Console.WriteLine($"  {MaterialAlertDialogBuilder.Which[i]}: {dialog.Buttons[i].Text}");
			}
			Console.WriteLine();
		}

		static string Shows(View view)
		{
			switch (view)
			{
				case ImageView image when image.Uri != null:
					var info = SKBitmap.DecodeBounds(image.Uri.Path);
					return $"{Path.GetFileName(image.Uri.Path)} {info.Width}x{info.Height}";
				case ImageView _:
					return "no picture";
				case CompoundButton button:
					return $"\"{button.Text}\" {(button.Checked ? "on" : "off")}";
				case Spinner spinner:
					return $"\"{spinner.Entries[spinner.SelectedItemPosition]}\"";
				case TextView text:
					return $"\"{text.Text}\"{(text.GetCompoundDrawables()[2] is Drawable icon ? $" [{icon.Name} at right]" : "")}{(text is EditText && text.IsFocused ? " (focused)" : "")}";
				default:
					return string.Empty;
			}
		}
	}
}
