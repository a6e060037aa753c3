// Stand-in for the app's resources (read from its own resource XML, ids from Resource.designer.cs), shared
// preferences (a plain text file in DATA) and the content resolver (content://AUTHORITY/PATH is the file
// DATA/content/AUTHORITY/PATH; the provider "virtual" serves virtual files, which have no descriptor).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
		internal static readonly Resources Instance = new Resources();
		static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Dictionary<int, string> names;
		Dictionary<string, XElement> values;

		public class Theme : Java.Lang.Object { }

		/// <summary>"string/name" for an id of Resource.String, and so on.</summary>
		string Name(int id)
		{
			names ??= Application.Context.GetType().Assembly.GetTypes().Single(t => t.Name == "Resource").GetNestedTypes()
				.SelectMany(kind => kind.GetFields().Select(f => (Id: (int)f.GetValue(null), Name: kind.Name.ToLowerInvariant() + "/" + f.Name)))
				.ToDictionary(r => r.Id, r => r.Name);
			return names[id];
		}

		XElement Value(string name)
		{
			values ??= Directory.GetFiles(Path.Combine(Folder, "values"), "*.xml").SelectMany(f => XElement.Load(f).Elements())
				.ToDictionary(e => e.Name.LocalName.Replace("string-array", "array") + "/" + e.Attribute("name").Value);
			return values[name];
		}

		/// <summary>A literal, or the value behind a reference such as @string/name.</summary>
		internal string Resolve(string text) => text != null && text.StartsWith("@") ? Value(text.Substring(1)).Value : text;

		/// <summary>
		/// A missing resource throws KeyNotFoundException from the dictionary here; Android throws
		/// Resources.NotFoundException.
		/// </summary>
		public string GetString(int id) => Value(Name(id)).Value;

		public string[] GetStringArray(int id) => Items(Name(id));

		string[] Items(string name) => Value(name).Elements("item").Select(i => Resolve(i.Value)).ToArray();

		/// <summary>
		/// The theme is ignored, and the drawable carries only its resource name.
		/// </summary>
		public Drawable GetDrawable(int id, Theme theme) => new Drawable { Name = Name(id).Split('/')[1] };

		/// <summary>Makes the views of a layout that have an id; a tag with a dot names a class by its [Register] name.</summary>
		internal IEnumerable<View> Inflate(Context context, int layoutId)
		{
			var app = Application.Context.GetType().Assembly;
			// Only elements with an android:id become views, in a flat list with no parent–child
			// tree; Android inflates the whole hierarchy.
			foreach (var e in XElement.Load(Path.Combine(Folder, Name(layoutId) + ".xml")).DescendantsAndSelf().Where(e => e.Attribute(Android + "id") != null))
			{
				var tag = e.Name.LocalName;
				var type = tag.Contains('.')
					? app.GetTypes().Single(t => t.GetCustomAttributes(typeof(RegisterAttribute), false).Cast<RegisterAttribute>().Any(r => r.Name == tag))
					: typeof(View).Assembly.GetType("Android.Widget." + tag);
				var view = (View)Activator.CreateInstance(type, context);
				view.Name = e.Attribute(Android + "id").Value.Split('/')[1];
				view.Id = names.Single(n => n.Value == "id/" + view.Name).Key;
				view.Inflated(Resolve(e.Attribute(Android + "text")?.Value), e.Attribute(Android + "entries") is XAttribute entries ? Items(entries.Value.Substring(1)) : null);
				yield return view;
			}
		}
	}
}

namespace Android.Content
{
	public interface ISharedPreferences
	{
		bool Contains(string key);
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		float GetFloat(string key, float defValue);
		string GetString(string key, string defValue);
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
		ISharedPreferencesEditor Remove(string key);
		void Apply();
	}

	/// <summary>One line a value, "type key=value", in DATA/preferences; Apply writes the file.</summary>
	internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file = Path.Combine(StandIn.DataDir, "preferences");
		readonly Dictionary<string, (string Type, string Value)> values = new Dictionary<string, (string, string)>();

		internal SharedPreferences()
		{
			if (File.Exists(file))
				foreach (var line in File.ReadAllLines(file))
				{
					int space = line.IndexOf(' '), equals = line.IndexOf('=');
					values[line.Substring(space + 1, equals - space - 1)] = (line.Substring(0, space), line.Substring(equals + 1));
				}
		}

		string Get(string key) => values.TryGetValue(key, out var v) ? v.Value : null;
		ISharedPreferencesEditor Put(string type, string key, object value) { lock (values) values[key] = (type, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); return this; }

		public bool Contains(string key) => values.ContainsKey(key);
		/// <summary>
		/// The stored type is not checked here, so a mismatch gives a parse result or a
		/// FormatException; Android throws ClassCastException.
		/// </summary>
		public bool GetBoolean(string key, bool defValue) => Get(key) is string v ? bool.Parse(v) : defValue;
		public int GetInt(string key, int defValue) => Get(key) is string v ? int.Parse(v) : defValue;
		public long GetLong(string key, long defValue) => Get(key) is string v ? long.Parse(v) : defValue;
		public float GetFloat(string key, float defValue) => Get(key) is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defValue;
		/// <summary>
		/// Returns any stored value's text, even an int; Android throws ClassCastException for a
		/// value that is not a string.
		/// </summary>
		public string GetString(string key, string defValue) => Get(key) ?? defValue;
		public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key) is string v ? v.Split('\u001f') : defValues;
		/// <summary>
		/// Edit returns the same object, so puts are visible to readers before Apply; in Android,
		/// changes show only after apply or commit.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;

		public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put("boolean", key, value);
		public ISharedPreferencesEditor PutInt(string key, int value) => Put("int", key, value);
		public ISharedPreferencesEditor PutLong(string key, long value) => Put("long", key, value);
		public ISharedPreferencesEditor PutFloat(string key, float value) => Put("float", key, value);
		public ISharedPreferencesEditor PutString(string key, string value) => Put("string", key, value);
		public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put("set", key, string.Join('\u001f', values));
		public ISharedPreferencesEditor Remove(string key) { lock (values) values.Remove(key); return this; }

		public void Apply()
		{
			lock (values)
				File.WriteAllLines(file, values.Select(v => $"{v.Value.Type} {v.Key}={v.Value.Value}"));
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
		static string FileOf(Android.Net.Uri uri) => Path.Combine(StandIn.DataDir, "content", uri.Authority, uri.Path.TrimStart('/'));

		static Stream Create(Android.Net.Uri uri)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FileOf(uri)));
			return new FileStream(FileOf(uri), FileMode.Create);
		}

		/// <summary>
		/// Projection, selection and sort order are ignored; the cursor exposes only the
		/// display-name column.
		/// </summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			=> new Cursor(File.Exists(FileOf(uri)) ? Path.GetFileName(FileOf(uri)) : null);

		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(FileOf(uri));
		public Stream OpenOutputStream(Android.Net.Uri uri) => Create(uri);
		/// <summary>
		/// mode is ignored and the file is always truncated, so "wa" does not append as it does in
		/// Android.
		/// </summary>
		public Stream OpenOutputStream(Android.Net.Uri uri, string mode) => Create(uri);

		public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
		{
			if (uri.Authority == "virtual" || (mode == "r" && !File.Exists(FileOf(uri))))
				throw new Java.IO.FileNotFoundException(uri.ToString());
			// Any mode other than "r" empties the file here, including "rw" and "wa", which
			// Android opens without truncating.
			if (mode != "r")
				Create(uri).Dispose();
			return new ParcelFileDescriptor { FileDescriptor = new Java.IO.FileDescriptor { Path = FileOf(uri) } };
		}

		class Cursor : Java.Lang.Object, ICursor
		{
			readonly string displayName;
			internal Cursor(string displayName) { this.displayName = displayName; }
			public bool MoveToFirst() => displayName != null;
			public int GetColumnIndexOrThrow(string columnName) => columnName == Android.Provider.IOpenableColumns.DisplayName ? 0 : throw new ArgumentException(columnName);
			public string GetString(int columnIndex) => displayName;
			public void Close() { }
		}
	}
}

namespace Android.Database
{
	public interface ICursor
	{
		bool MoveToFirst();
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		void Close();
	}
}

namespace AndroidX.Preference
{
	public static class PreferenceManager
	{
		static Android.Content.ISharedPreferences prefs;
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) => prefs ??= new Android.Content.SharedPreferences();
	}
}
