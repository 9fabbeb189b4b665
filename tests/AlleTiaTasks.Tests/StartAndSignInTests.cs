/*
 * End-to-end checks of start-up and sign-in: the logo page before login, a sign-in saved in
 * settings that skips the login form on relaunch, the handling of bad credentials, the licence
 * screen reached after sign-in, and signing out on the server.
 */
using AlleTia.Tasks.Helpers;
using AlleTia.Tasks.Pages;
using AlleTia.Tasks.Pages.Login;
using AlleTia.Tasks.Pages.Splash;
using Android.StandIn;
using Xamarin.Forms;
using Xunit;

namespace AlleTia.Tasks.Tests
{
    public class StartAndSignInTests
    {
        [Fact]
        public void StartShowsLogoThenLoginAndSignsInSilentlyWithSavedSettings()
        {
            using (var app = new AppHarness())
            {
                app.WaitFor<LoginPage>();
                // Output logs each page shown, and the logo page must come right before the login
                // page.
                Assert.Matches("Page: LogoPage[^\n]*\nPage: LoginPage", app.Output);
                app.SignInToRoot();
                // Pausing and launching again keeps the saved settings, and the app must reach the
                // root page without going through the login form.
                AndroidDevice.Pause();
                app.Launch();
                app.WaitRoot();
                // With the seed data the root page shows the licence message instead of a task
                // list.
                app.WaitShown("Недостаточно лицензий!");
            }
        }

        [Fact]
        public void SignInShowsServerMessageStaysWithoutPasswordAndReachesLicenceScreen()
        {
            using (var app = new AppHarness())
            {
                app.SignIn(password: "wrong");
                // A wrong password must bring up the server's error message in an alert.
                Assert.True(AndroidDevice.WaitFor(() => app.Output.Contains("Alert: Ошибка: Неверное имя пользователя или пароль.")));
                // An empty password must not leave the login page; the sleep gives any navigation
                // time to happen before the check.
                app.SignIn(password: "");
                System.Threading.Thread.Sleep(500);
                Assert.IsType<LoginPage>(AndroidDevice.Visible);

                app.SignInToRoot();
                app.WaitShown("Недостаточно лицензий!");
                // On the licence screen the menu lacks Новые but still offers Выход.
                Assert.DoesNotContain("Новые", AndroidDevice.Show());
                Assert.Contains("Выход", AndroidDevice.Show());
            }
        }

        [Fact]
        public void LicenceScreenBuyOpensTheShop()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.WaitShown("Купить");
                // Tapping Купить must ask the platform to open the shop address, which shows as an
                // OpenUri line in the output.
                AndroidDevice.Tap("Купить");
                Assert.Contains("OpenUri: https://shop.example/buy", app.Output);
            }
        }

        [Fact]
        public void ExitSignsOutOnTheServerToTheLoginPage()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                // The cookie is kept from before the exit so it can be checked afterwards.
                var cookie = AndroidDevice.Run(() => Settings.Cookie);
                Assert.Contains("true", app.Ask("api/auth/isauth", cookie: cookie));
                AndroidDevice.Tap("Выход");
                app.WaitFor<LoginPage>();
                // Exit must end the session on the server as well: the same cookie now gets false.
                Assert.Contains("false", app.Ask("api/auth/isauth", cookie: cookie));
            }
        }
    }
}
