/*
 * Static helpers for the app: look up Android string resources by integer id or by field name,
 * send analytics events, and hold the pro-version product id and its SKU details.
 */
using Android.App;
using Android.BillingClient.Api;
using Android.OS;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Unsplashed
{
	public class App
    {
		public const string ProductId = "pro_version";
		public static SkuDetails ProVersionProduct { get; set; }

		public static string GetString(int stringId)
		{
			return Android.App.Application.Context.GetString(stringId);
		}

        public static void LogEvent(string ev)
        {
			Analytics.TrackEvent(ev);
        }

		internal static string GetString(string stringId)
		{
			// Uses reflection to read the int id from the field of Resource.String named stringId,
			// then defers to the int overload; a name with no such field makes GetField return
			// null and the call throws.
			return GetString((int)typeof(Resource.String).GetField(stringId).GetValue(null));
		}
    }
}
