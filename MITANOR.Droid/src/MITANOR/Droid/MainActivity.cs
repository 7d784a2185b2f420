/*
 * Starts the Xamarin.Forms app on Android by initializing Forms, Insights crash reporting and
 * OneSignal, then building the shared App and loading it. This activity is also the default
 * handler for uncaught Java thread exceptions, which it reports before ending the process. Taps on
 * the action bar's Home item are offered to App first.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Com.OneSignal;
using Java.Lang;
using System;

namespace MITANOR.Droid
{
	[Activity(Label = "MITANOR", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.Newtheme")]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity, Thread.IUncaughtExceptionHandler
	{
		public const string CHANNEL = "Cases_Beta";
		public static App App 
		{ 
			get; 
			set; 
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Xamarin.Forms.Forms.Init(this, bundle);
			Xamarin.Insights.Initialize ("YOUR_INSIGHTS_API_KEY", this, false);
			// Threads without their own handler now send uncaught exceptions to UncaughtException
			// below.
			Thread.DefaultUncaughtExceptionHandler = this;

			ActionBar.SetDisplayShowHomeEnabled (true);
			ActionBar.SetHomeButtonEnabled (true);
			ActionBar.SetDisplayHomeAsUpEnabled (false);

			OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID").EndInit();
			try 
			{
				// Passes the previous static App into the new one; on the first creation in a
				// process it is null.
				App = new App (App);
				LoadApplication(App);
			} 
			catch (System.Exception ex) 
			{
				Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Critical);
				// Rethrows after reporting, so a startup failure still crashes the activity.
				throw;
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home) 
			{
				// Returning true when App handles the tap consumes the event; otherwise default
				// handling runs.
				if (App.HomeButtonClicked ())
					return true;

				return base.OnOptionsItemSelected (item);
			}

			return base.OnOptionsItemSelected (item);
		}

		public void UncaughtException(Thread thread, Throwable ex)
		{
			Xamarin.Insights.Report (ex, Xamarin.Insights.Severity.Error);
			System.Console.WriteLine ("Crash: " + ex.Message);
			// Ends the process with status 1 once the crash is reported and logged.
			Java.Lang.JavaSystem.Exit (1);
		}
	}
}
