/*
 * Plain classes that Newtonsoft.Json fills from an Unsplash photo response, with lower-case
 * property names matching the JSON keys. The JsonIgnore properties are computed for display and
 * left out of serialization. CombinedPic pairs one photo's metadata with its file on the device.
 */
using Android.Graphics;
using Newtonsoft.Json;

namespace Unsplashed
{
    public class Location
    {
        public string title { get; set; }
    }

    public class Urls
    {
        public string raw { get; set; }
    }

    public class Links
    {
        public string html { get; set; }
        public string download_location { get; set; }
    }

    public class UserLinks
    {
        public string html { get; set; }
    }

    public class User
    {
        public string name { get; set; }
        public UserLinks links { get; set; }
    }

    public class UnsplashRootObject
    {
        public string id { get; set; }
        public string description { get; set; }
        public Location location { get; set; }
        public Urls urls { get; set; }
        public Links links { get; set; }
        public User user { get; set; }

        /// <summary>
        /// A user named 'A' gives 'A / Unsplash'. A missing user or an empty name gives just
        /// 'Unsplash'.
        /// </summary>
        [JsonIgnore]
        public string Username => (!string.IsNullOrEmpty(user?.name) ? user.name + " / " : string.Empty) + "Unsplash";

        [JsonIgnore]
        public bool HasTitle => !string.IsNullOrEmpty(location?.title);

        [JsonIgnore]
        public bool HasDescription => !string.IsNullOrEmpty(description);

        /// <summary>
        /// With Resolution '1080x1920/', this appends
        /// '&amp;w=1080&amp;h=1920&amp;fit=crop&amp;crop=edges' to the raw URL. A value without 'x'
        /// throws IndexOutOfRangeException.
        /// </summary>
        [JsonIgnore]
        public string ImageUrl
        {
            get
            {
                var resolution = Settings.Resolution.TrimEnd('/').Split('x');
                return urls.raw + 
                    "&w=" + resolution[0] + 
                    "&h=" + resolution[1] + 
                    "&fit=crop&crop=edges";
            }
        }
    }

    public class CombinedPic
    {
        public UnsplashRootObject UnsplashRootObject;
        public Java.IO.File StorageFile;
    }
}
