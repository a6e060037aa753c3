// Stand-in for the libraries bound for Android that the app uses: AndroidX AppCompat and Core.Util, Google
// Material (alert dialogs, date-picker listener), Xamarin.Essentials' Platform, App Center (records nothing)
// and Play Billing (answers unpaid: it connects, and no purchase ever comes).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace AndroidX.AppCompat.App
{
	public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.Util
{
	public class Pair : Java.Lang.Object
	{
		public Pair(Java.Lang.Object first, Java.Lang.Object second) { First = first; Second = second; }
		public Java.Lang.Object First { get; }
		public Java.Lang.Object Second { get; }
	}
}

namespace Google.Android.Material.DatePicker
{
	public interface IMaterialPickerOnPositiveButtonClickListener
	{
		void OnPositiveButtonClick(Java.Lang.Object selection);
	}
}

namespace Google.Android.Material.Dialog
{
	/// <summary>Show() puts the dialog up; the device prints the top one and presses its buttons.</summary>
	public class MaterialAlertDialogBuilder : Java.Lang.Object
	{
		internal static readonly List<MaterialAlertDialogBuilder> Open = new List<MaterialAlertDialogBuilder>();
		internal static readonly string[] Which = { "positive", "negative", "neutral" };
		internal string Title, Message;
		internal readonly (string Text, EventHandler<DialogClickEventArgs> Handler)[] Buttons = new (string, EventHandler<DialogClickEventArgs>)[3];
		readonly Context context;

		public MaterialAlertDialogBuilder(Context context) { this.context = context; }

		public MaterialAlertDialogBuilder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
		public MaterialAlertDialogBuilder SetTitle(string title) { Title = title; return this; }
		public MaterialAlertDialogBuilder SetMessage(int messageId) => SetMessage(context.GetString(messageId));
		public MaterialAlertDialogBuilder SetMessage(string message) { Message = message; return this; }
		public MaterialAlertDialogBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(0, textId, handler);
		public MaterialAlertDialogBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(1, textId, handler);
		public MaterialAlertDialogBuilder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(2, textId, handler);
		public void Show() => Open.Add(this);

		MaterialAlertDialogBuilder SetButton(int which, int textId, EventHandler<DialogClickEventArgs> handler)
		{
			Buttons[which] = (context.GetString(textId), handler);
			return this;
		}

		/// <summary>Presses the button and closes the dialog; false when it has no such button.</summary>
		internal bool Press(string which)
		{
			var button = Buttons[Array.IndexOf(Which, which)];
			if (button.Text == null) return false;
			Open.Remove(this);
			button.Handler(this, new DialogClickEventArgs());
			return true;
		}
	}
}

namespace Xamarin.Essentials
{
	public static class Platform
	{
		static Application application;
		public static void Init(Application application) => Platform.application = application;
		public static Activity CurrentActivity => application == null ? null : Activity.Stack.LastOrDefault();
	}
}

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services) { }
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name) { }
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes { }
}

namespace Android.BillingClient.Api
{
	public class BillingResult : Java.Lang.Object { }
	public class Purchase : Java.Lang.Object { }
	public class SkuDetails : Java.Lang.Object { }

	public interface IPurchasesUpdatedListener
	{
		void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases);
	}

	public interface IBillingClientStateListener
	{
		void OnBillingSetupFinished(BillingResult billingResult);
		void OnBillingServiceDisconnected();
	}

	public class BillingClient : Java.Lang.Object
	{
		public static Builder NewBuilder(Context context) => new Builder();
		/// <summary>
		/// Calls the listener at once, before StartConnection returns; the real client answers
		/// later, once it has bound to the Play service.
		/// </summary>
		public void StartConnection(IBillingClientStateListener listener) => listener.OnBillingSetupFinished(new BillingResult());

		public class Builder
		{
			/// <summary>
			/// The listener is dropped, so OnPurchasesUpdated never runs; the real client calls it
			/// on every purchase update.
			/// </summary>
			public Builder SetListener(IPurchasesUpdatedListener listener) => this;
			public Builder EnablePendingPurchases() => this;
			public BillingClient Build() => new BillingClient();
		}
	}
}
