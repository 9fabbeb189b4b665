/*
 * Checks how the app keeps its server session. The cookie held in Settings.Cookie is read through
 * AndroidDevice.Run and given to the server's api/auth/isauth through AppHarness.Ask as a separate
 * client. Pausing, resuming, restarting the server or stopping it drives the app through its
 * sign-out and sign-in paths. A raised unhandled exception exercises the fatal log and the crash
 * report shown at later launches.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using AlleTia.Tasks.Helpers;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Pages.Login;
using AlleTia.Tasks.Pages.Tasks;
using Android.StandIn;
using Xunit;

namespace AlleTia.Tasks.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Reads the app's stored session cookie through AndroidDevice.Run, not straight from the
        /// test thread.
        /// </summary>
        private static string Cookie() => AndroidDevice.Run(() => Settings.Cookie);

        [Fact]
        public void SleepSignsOutAndResumeSignsInAgainOnTheSamePageOrShowsLogin()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Idle, "З-001");
                var before = Cookie();
                AndroidDevice.Pause();
                // Pausing must end the session on the server, so isauth is polled with the old
                // cookie until it answers false.
                Assert.True(AndroidDevice.WaitFor(() => app.Ask("api/auth/isauth", cookie: before).Contains("false")));
                AndroidDevice.Resume();
                // Resuming signs in again, goes back to the same idle-tasks page and stores a new
                // cookie that the server accepts.
                app.WaitFor<IdleTasksPage>();
                Assert.True(AndroidDevice.WaitFor(() => !Cookie().IsEmpty()));
                Assert.Contains("true", app.Ask("api/auth/isauth", cookie: Cookie()));

                // With the server stopped the sign-in on resume cannot succeed, so the app must
                // fall back to the login page.
                AndroidDevice.Pause();
                app.Server.StopAsync().Wait();
                AndroidDevice.Resume();
                app.WaitFor<LoginPage>();
            }
        }

        [Fact]
        public void SessionEndedOnTheServerIsRenewedByTheBackgroundLoop()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                var before = Cookie();
                // The restarted server keeps the same address but none of the old sessions, while
                // the app still holds its old cookie.
                app.RestartServer();
                Assert.Contains("false", app.Ask("api/auth/isauth", cookie: before));
                // The app's background loop must notice the lost session and sign in again with a
                // new cookie; the 45 passed here gives it a longer wait than the default.
                Assert.True(AndroidDevice.WaitFor(() => !Cookie().IsEmpty() && Cookie() != before, 45));
                Assert.Contains("true", app.Ask("api/auth/isauth", cookie: Cookie()));
            }
        }

        [Fact]
        public void UnhandledExceptionIsWrittenToFatalLogAndShownAtTheNextStartUntilCleared()
        {
            using (var app = new AppHarness())
            {
                // Raising the event directly runs the app's crash handling without ending the test
                // process.
                ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(new InvalidOperationException("Сбой на главном потоке"));
                // ApplicationData follows XDG_CONFIG_HOME on this platform, and the harness set
                // that to a fresh temporary folder, so the log is this test's own.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "fatal.log");
                Assert.Contains("Error: Unhandled Exception", File.ReadAllText(path));
                // Nothing is shown at crash time; the report only appears at the next launch.
                Assert.DoesNotContain("Crash Report", app.Output);

                app.Launch();
                Assert.Contains("Dialog: Crash Report: Time: ", app.Output);
                Assert.Contains("Сбой на главном потоке", app.Output.Substring(app.Output.IndexOf("Crash Report")));
                // Закрыть dismisses the report and keeps the log, so the next launch shows it
                // again; Очистить deletes it.
                AndroidDevice.Tap("Закрыть");
                Assert.True(File.Exists(path));
                app.Launch();
                AndroidDevice.Tap("Очистить");
                Assert.False(File.Exists(path));
                // Output still holds the earlier reports, so only what is written after the next
                // launch is searched.
                var shown = app.Output.Length;
                app.Launch();
                Assert.DoesNotContain("Crash Report", app.Output.Substring(shown));
            }
        }
    }
}
