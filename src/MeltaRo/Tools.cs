using System;
using Android.Views;
using Google.Android.Material.DatePicker;

namespace MeltaRo
{
	/// <summary>
	/// Adapts a .NET Action to an Android click listener so a lambda can be passed where a
	/// View.IOnClickListener is required.
	/// </summary>
	public class DefaultClickListener : Java.Lang.Object, View.IOnClickListener
    {
		Action callback;
		public DefaultClickListener(Action callback)
		{
			this.callback = callback;
		}
        public void OnClick(View v)
        {
			callback();
        }
    }
	public class DatePickerResultListener : Java.Lang.Object, IMaterialPickerOnPositiveButtonClickListener
	{
		Action<DateTime, DateTime> callback;
		public DatePickerResultListener(Action<DateTime, DateTime> callback)
		{
			this.callback = callback;
		}

		/// <summary>
		/// A range picker delivers a Pair of epoch milliseconds; a single-date picker delivers one
		/// value, and the second argument is then default(DateTime).
		/// </summary>
		public void OnPositiveButtonClick(Java.Lang.Object p0)
		{
			var result = p0 as AndroidX.Core.Util.Pair;
			if (result != null)
			{
				// Kind is set to Unspecified so the picked calendar date is not shifted by a local
				// time zone conversion later.
				callback(DateTime.SpecifyKind(Tools.UnixEpoch.AddMilliseconds((long)result.First), DateTimeKind.Unspecified), DateTime.SpecifyKind(Tools.UnixEpoch.AddMilliseconds((long)result.Second), DateTimeKind.Unspecified));
			}
			else
			{
				callback(DateTime.SpecifyKind(Tools.UnixEpoch.AddMilliseconds((long)p0), DateTimeKind.Unspecified), default(DateTime));
			}
		}
	}
}
