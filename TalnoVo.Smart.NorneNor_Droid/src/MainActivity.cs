/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets the default thread cultures from the
 * device language, initializes Forms, Essentials and the gesture library, loads the shared App,
 * and then fills the app's resource dictionary with colors and a font from
 * XamarinFormsStylesProvider. The style entries come after LoadApplication because
 * Application.Current exists only once the App has been created. Orientation and screen-size
 * changes are declared as handled, so rotating the device does not recreate the activity.
 */
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Java.Util;
using MR.Gestures.Android;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TalnoVo.Smart.FlavorCommon;
using Application = Xamarin.Forms.Application;

namespace TalnoVo.Smart.NorneNor_Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/AppTheme",
        MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // The tab bar and toolbar layouts are assigned before base.OnCreate so they are in
            // place when Forms builds that chrome.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Uses only the language code, so "de_CH" yields the neutral "de" culture for all new
            // threads; a code that .NET does not know leaves the cultures as they are.
            CultureInfo ci = null;
            try
            {
                ci = CultureInfo.GetCultureInfo(Locale.Default.Language);
            }
            catch (CultureNotFoundException)
            {
            }
            if (ci != null)
            {
                CultureInfo.DefaultThreadCurrentCulture = ci;
                CultureInfo.DefaultThreadCurrentUICulture = ci;
            }
      

            // Forms and Essentials are set up before the App is created; Essentials also depends
            // on the permission results forwarded further down.
            Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            // The gesture library licence is read from a string resource, and an empty value
            // leaves Settings.LicenseKey untouched.
            var androidLicenseKey = ContextProvider.CurrentContext.GetString(Resource.String.gesture_manager_license_key);
            if (!string.IsNullOrEmpty(androidLicenseKey))
            {
                Settings.LicenseKey = androidLicenseKey;
            }
            // Registers this activity with the current-activity plugin so that
            // ContextProvider.CurrentContext resolves to it.
            CrossCurrentActivity.Current.Activity = this;

			LoadApplication(new NorneNor.App());

			// The window background is given BckColor so that areas outside the Forms pages match
			// them.
			Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(XamarinFormsStylesProvider.BckColor.ToAndroid()));
			// Each assignment overwrites whatever the App stored under the same key; FrameBckColor
			// is given BckColor rather than a color of its own.
			Application.Current.Resources["BckColor"] = XamarinFormsStylesProvider.BckColor;
			Application.Current.Resources["FrameBckColor"] = XamarinFormsStylesProvider.BckColor;
			Application.Current.Resources["TxtColor"] = XamarinFormsStylesProvider.TxtColor;
			Application.Current.Resources["TxtPlaceHolderColor"] = XamarinFormsStylesProvider.TxtPlaceHolderColor;
			Application.Current.Resources["TxtDisabledColor"] = XamarinFormsStylesProvider.TxtDisabledColor;
			Application.Current.Resources["TxtErrorColor"] = XamarinFormsStylesProvider.TxtErrorColor;
			Application.Current.Resources["TxtErrorOnStoreyListViewColor"] = XamarinFormsStylesProvider.TxtErrorOnStoreyListViewColor;
			Application.Current.Resources["ButtonBckColor"] = XamarinFormsStylesProvider.ButtonBckColor;
			Application.Current.Resources["ButtonDisabledBckColor"] = XamarinFormsStylesProvider.ButtonDisabledBckColor;
			Application.Current.Resources["ButtonTxtColor"] = XamarinFormsStylesProvider.ButtonTxtColor;
			Application.Current.Resources["BarBckColor"] = XamarinFormsStylesProvider.BarBckColor;
			Application.Current.Resources["BarTextColor"] = XamarinFormsStylesProvider.BarTextColor;
			Application.Current.Resources["BuildingDrawingColor"] = XamarinFormsStylesProvider.BuildingDrawingColor;
			Application.Current.Resources["FontFamily"] = XamarinFormsStylesProvider.DroidFontFamily;
			Application.Current.Resources["SelectedMenuItemColor"] = XamarinFormsStylesProvider.SelectedMenuItemColor;
			Application.Current.Resources["HrLineColor"] = XamarinFormsStylesProvider.HrLineColor;
		}

        protected override void OnDestroy()
        {
            // The shared App is switched to a blank page before the activity is torn down, so its
            // real page is no longer attached to this activity.
            Application.Current.MainPage = new ContentPage();
            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Permission results go to Essentials first so that its pending permission requests
            // can complete, and then to the base handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
