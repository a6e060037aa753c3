/*
 * Builds one BillingClient with a listener that serves both for purchase updates and for
 * connection state, then starts the connection. Each purchase update goes to the caller's handler,
 * with the BillingResult as the sender. The client sits in a static field, so a second Init
 * replaces it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.BillingClient.Api;

namespace MeltaRo
{
    /// <summary>
    /// Connects to the billing service and hands its purchase updates to the app's handler.
    /// </summary>
    public static class GoogleBillingHelper
    {
        static BillingClient billingClient;

        public static void Init(string key1, string key2, string key3, EventHandler<IList<Purchase>> handler)
        {
            var listener = new BillingListener(handler);
            billingClient = BillingClient.NewBuilder(Application.Context).SetListener(listener).EnablePendingPurchases().Build();
            billingClient.StartConnection(listener);
        }

        /// <summary>
        /// Derives from Java.Lang.Object because Xamarin.Android needs that base class for a C#
        /// type that implements Java listener interfaces.
        /// </summary>
        class BillingListener : Java.Lang.Object, IPurchasesUpdatedListener, IBillingClientStateListener
        {
            readonly EventHandler<IList<Purchase>> handler;

            public BillingListener(EventHandler<IList<Purchase>> handler)
            {
                this.handler = handler;
            }

            public void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases)
            {
                handler(billingResult, purchases);
            }

            public void OnBillingSetupFinished(BillingResult billingResult)
            {
            }

            public void OnBillingServiceDisconnected()
            {
            }
        }
    }
}
