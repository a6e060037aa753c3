/*
 * Maps generic setting reads and writes onto the typed calls of Android's default
 * SharedPreferences, using a caller-supplied dictionary as a read-through cache. GetSetting
 * returns a cached value, or loads and caches it. SetSetting writes both the store and the cache,
 * and CheckSetting writes only when the store lacks the key. Dictionary access is guarded by a
 * lock on the preferences object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using AndroidX.Preference;

namespace Unsplashed
{
    public static class SettingsHelper
    {
        static Android.Content.ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);

        public static T GetSetting<T>(string key, Dictionary<string, object> settingsCache)
        {
            bool cached;
            object result;
            // The lock covers only the dictionary lookup and store. Two threads missing at once
            // may both read preferences and cache the same value.
            lock (prefs)
                cached = settingsCache.TryGetValue(key, out result);
            if(!cached)
            {
                // An absent key yields the type's default: false, 0, null for string, an empty
                // array, or zero ticks for time values.
                if (typeof(T) == typeof(bool))
                    result = prefs.GetBoolean(key, default(bool));
                else if (typeof(T) == typeof(int))
                    result = prefs.GetInt(key, default(int));
                else if (typeof(T) == typeof(long))
                    result = prefs.GetLong(key, default(long));
                else if (typeof(T) == typeof(DateTimeOffset))
                    result = new DateTimeOffset(prefs.GetLong(key, default(DateTimeOffset).UtcTicks), TimeSpan.Zero);
                else if (typeof(T) == typeof(TimeSpan))
                    result = new TimeSpan(prefs.GetLong(key, default(TimeSpan).Ticks));
                else if (typeof(T) == typeof(double))
                    result = Convert.ToDouble(prefs.GetFloat(key, default(float)));
                else if (typeof(T) == typeof(string[]))
                    result = prefs.GetStringSet(key, new string[0]).ToArray();
                else if (typeof(T) == typeof(string))
                    result = prefs.GetString(key, default(string));
                else
                    throw new Exception();

                lock (prefs)
                    settingsCache[key] = result;
            }

            // Unboxes the stored object, so a cached value of a type other than T throws
            // InvalidCastException.
            return (T)result;
        }

        /// <summary>
        /// A double is saved as a float, so 0.1 reads back as about 0.10000000149 once the cache is
        /// rebuilt. A DateTimeOffset keeps only its UTC instant, so 10:00 at +02:00 returns as
        /// 08:00 at +00:00.
        /// </summary>
        public static void SetSetting<T>(string key, T value, Dictionary<string, object> settingsCache)
        {
            // Only a string or string[] can be null here. The key is removed and the cache then
            // returns null for it.
            if (value == null)
                prefs.Edit().Remove(key).Apply();
            else
            {
                if (value is bool)
                    prefs.Edit().PutBoolean(key, (bool)(object)value).Apply();
                else if (value is int)
                    prefs.Edit().PutInt(key, (int)(object)value).Apply();
                else if (value is long)
                    prefs.Edit().PutLong(key, (long)(object)value).Apply();
                else if (value is DateTimeOffset)
                    prefs.Edit().PutLong(key, ((DateTimeOffset)(object)value).UtcTicks).Apply();
                else if (value is TimeSpan)
                    prefs.Edit().PutLong(key, ((TimeSpan)(object)value).Ticks).Apply();
                else if (value is double)
                    prefs.Edit().PutFloat(key, Convert.ToSingle((double)(object)value)).Apply();
                else if (value is string[])
                    prefs.Edit().PutStringSet(key, (string[])(object)value).Apply();
                else if (value is string)
                    prefs.Edit().PutString(key, (string)(object)value).Apply();
                else
                    throw new Exception();
            }

            // Apply writes to disk asynchronously, but the cache is updated at once, so reads see
            // the new value immediately.
            lock (prefs)
                settingsCache[key] = value;
        }

        public static void CheckSetting<T>(string key, T value, Dictionary<string, object> settingsCache)
        {
            if (!prefs.Contains(key))
                SetSetting(key, value, settingsCache);
        }
    }
}
