using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Unsplashed.Tests
{
	/// <summary>Runs the stand-in device as a user would, on a folder of its own.</summary>
	class Phone
	{
		public readonly string Data = Directory.CreateTempSubdirectory("phone").FullName;

		/// <summary>Starts the app, types the commands, and gives the screen printed after the start and after each command.</summary>
		public string[] Start(params string[] commands)
		{
			var device = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Device.dll"), Data }) { RedirectStandardInput = true, RedirectStandardOutput = true });
			foreach (var command in commands)
				device.StandardInput.WriteLine(command);
			device.StandardInput.Close();
			var output = device.StandardOutput.ReadToEnd();
			device.WaitForExit();
			return ("\n" + output).Split("\n> ");
		}

		/// <summary>What the view with that id shows on a printed screen.</summary>
		public static string View(string screen, string id) => screen.Split('\n').Single(l => l.StartsWith(id + " (")).Split("): ", 2)[1];

		public string Preference(string key) => File.ReadAllLines(Path.Combine(Data, "preferences")).Single(l => l.Contains(" " + key + "=")).Split('=', 2)[1];

		/// <summary>Sets a value in the preferences file by hand, between starts.</summary>
		public void SetPreference(string key, object value)
		{
			var file = Path.Combine(Data, "preferences");
			File.WriteAllLines(file, File.ReadAllLines(file).Select(l => l.Contains(" " + key + "=") ? l.Split('=')[0] + "=" + value : l));
		}
	}
}
