/*
 * Android application entry point whose OnCreate sets up, in order, billing with three string
 * constants, the Xamarin.Essentials platform layer, App Center analytics and crash reporting, and
 * then awaits settings loading.
 */
using System;

using Android.App;
using Android.Runtime;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using MeltaRo;

namespace Unsplashed {
	[Application(Icon = "@mipmap/ic_launcher", Label = "Splash!", Theme = "@style/MyTheme")]
	public class MainApplication : Application {
		/// <summary>
		/// Passed with key2 and key3, in this order, to GoogleBillingHelper.Init.
		/// </summary>
		const string key1 = "LHHCHk@OCfjpijhF8v1C@PDG@@NB@P9@LHHCBfJB@PD@oOqEExP{kOR60YQPrl*`2WSY5QbtCg4sg78MmS69StMCbW3xxoiXyoD8Gq306lgBhPs[G0V`6tUlCLm6koJQ7Ko";
		const string key2 = "P)SDM)GXnCmLmS5`t4dHJXGPV3gNjNxsm:CrSk)w6:EHcnvN04daKGsIh-oLE1FT6HtDMNv@liCKR25D[FXsz2oVKxJ[cVsXpc4DLjISO@O;TAtLlUgOi3f@xejPZTMokSG";
		const string key3 = "Ru7IZ03Q`(r66sKig4hrqP:DtYIAl`ifOv,f1re4E;{hT2JA2:vUwvhWgk6augI6{ffby6tbdz;j;qp@qhwGRoiEfNK[6ej3rDL:{Zg{NZn7Il,TW{4Vampk2sDtJGBRBA";

		public MainApplication (IntPtr handle, JniHandleOwnership transer) : base(handle, transer) {
		}

        /// <summary>
        /// Being async void, OnCreate returns to Android at the first incomplete await, so
        /// Settings.Init may still be running afterward.
        /// </summary>
        public override async void OnCreate() {
            base.OnCreate();

            // The empty lambda discards whatever this callback reports.
            GoogleBillingHelper.Init(key1, key2, key3, (s, e) => { });
            
            Xamarin.Essentials.Platform.Init(this);

            // Registers both the Analytics and Crashes services in one Start call.
            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

            await Settings.Init();
        }
	}
}
