/*
 * Android launcher activity that sets up HTTPS handling, installs a crash logger and starts the
 * Xamarin.Forms application. OnCreate forces TLS 1.2 and a certificate check, routes unhandled
 * exceptions to a writer that keeps the last crash in fatal.log under the app data folder, then
 * initialises Forms, sets the toolbar and tab layouts and loads App. In DEBUG builds it then shows
 * any saved crash text in a dialog that offers to delete the file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AlleTia.Tasks.Droid
{
    [Activity(Label = "AlleTia.Tasks", Icon = "@drawable/icon", Theme = "@style/AlleTiaTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when validation reported no SSL
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

            // Hooked before Forms initialisation so exceptions thrown while loading the app are
            // logged too.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            Xamarin.Forms.Forms.Init(this, bundle);
            ToolbarResource = Resource.Layout.AlleTiaToolbar;
            TabLayoutResource = Resource.Layout.Tabs;
            LoadApplication(new App());
            DisplayCrashReport();
        }

        private static void LogUnhandledException(Exception exception)
        {
            try
            {
                var errorFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "fatal.log");
                var errorMessage = $"Time: {DateTime.Now}{System.Environment.NewLine}" + $"Error: Unhandled Exception{System.Environment.NewLine}{exception.ToString()}";
                // WriteAllText replaces any earlier log, so only the most recent crash is kept,
                // stamped with local time.
                File.WriteAllText(errorFilePath, errorMessage);
                Android.Util.Log.Error("Crash Report", errorMessage);
            }
            catch
            {
                // just suppress any error logging exceptions
            }
        }

        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // The as-cast yields null when ExceptionObject is not an Exception; the null then
            // throws inside LogUnhandledException's try, where it is swallowed and nothing is
            // written.
            LogUnhandledException(unhandledExceptionEventArgs.ExceptionObject as Exception);
        }

        /// <summary>
        /// The Conditional attribute drops the call in OnCreate from non-DEBUG builds, so release
        /// builds never show this dialog.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DisplayCrashReport()
        {
            // Must match the file name and folder that LogUnhandledException writes to.
            const string errorFileName = "fatal.log";
            var libraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var errorFilePath = Path.Combine(libraryPath, errorFileName);

            if (!File.Exists(errorFilePath))
            {
                return;
            }

            var errorText = File.ReadAllText(errorFilePath);
            new AlertDialog.Builder(this)
                .SetPositiveButton("Очистить", (sender, args) =>
                {
                    // The file is deleted only through this button, so the report reappears on
                    // each debug start until cleared.
                    File.Delete(errorFilePath);
                })
                .SetNegativeButton("Закрыть", (sender, args) =>
                {
                })
                .SetMessage(errorText)
                .SetTitle("Crash Report")
                .Show();
        }
    }

}
