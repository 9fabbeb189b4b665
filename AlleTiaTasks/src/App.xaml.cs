/*
 * Xamarin.Forms application that keeps its pages behind authentication and offers app-wide helpers
 * for connectivity checks, error alerts and navigation. The splash LogoPage is shown first.
 * OnStart and OnResume call CheckIfAuth, which either leaves the app on LoginPage or lets it
 * continue to RootPage or to the page that was showing before. OnSleep logs out through the same
 * authentication service, and every resume runs CheckIfAuth again. Static helpers reach the
 * running instance through Application.Current.
 */
using AlleTia.Tasks.Pages;
using AlleTia.Tasks.Pages.Login;
using AlleTia.Tasks.Pages.Splash;
using AlleTia.Tasks.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlleTia.Tasks
{
    public partial class App : Application
    {
        public static int AnimationSpeed = 250;

        private readonly IAuthenticationService m_AuthenticationService;

        public App()
        {
            InitializeComponent();

            MainPage = new LogoPage(false);

            m_AuthenticationService = DependencyService.Get<IAuthenticationService>();
        }

        /// <summary>
        /// Signs out and replaces the whole page tree with LoginPage, which drops any navigation
        /// history.
        /// </summary>
        public async Task Logout() {
            await m_AuthenticationService.LogoutAsync();
            MainPage = new LoginPage();
        }

        /// <summary>
        /// Tries a login only when the service reports no session. If that login fails, it switches
        /// to LoginPage and returns false; otherwise it returns true.
        /// </summary>
        public async Task<bool> CheckIfAuth()
        {
            if (!m_AuthenticationService.IsAuthenticated)
            {
                var isAuthenticated = await m_AuthenticationService.LoginAsync(false);
                if (!isAuthenticated)
                {
                    MainPage = new LoginPage();
                    return await Task.FromResult(false);
                }
            }

            return await Task.FromResult(true);
        }

        protected override async void OnSleep()
        {
            await m_AuthenticationService.LogoutAsync();

            base.OnSleep();
        }

        protected override async void OnResume()
        {
            // The current page is kept so that a successful re-check puts the user back where they
            // were. On failure, CheckIfAuth has already put LoginPage in place.
            var currentContent = MainPage;
            MainPage = new LogoPage(false);
            if (await CheckIfAuth())
                MainPage = currentContent;

            base.OnResume();
        }

        protected override async void OnStart()
        {
            if (await CheckIfAuth())
                GoToRoot();

            base.OnStart();
        }

        public static bool IsConnected
        {
            get
            {
                // Any exception from the connectivity plugin counts as offline.
                try
                {
                    return Plugin.Connectivity.CrossConnectivity.Current != null &&
                        Plugin.Connectivity.CrossConnectivity.Current.ConnectionTypes != null &&
                        Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static void GoToRoot()
        {
            var rootPage = new RootPage();
            Application.Current.MainPage = rootPage;
        }

        public static async Task LogoutAsync()
        {
            await (Application.Current as App).Logout();
        }

        /// <summary>
        /// Выполняет действие только в случае, если смартфон подключен к сети.
        /// В противном случае, показывает диалоговое окно с просьбой подключиться к сети.
        /// </summary>
        /// <param name="actionToExecuteIfConnected"></param>
        /// <returns></returns>
        public static async Task ExecuteIfConnected(Func<Task> actionToExecuteIfConnected) 
        {
            if (IsConnected)
            {
                await actionToExecuteIfConnected();
            }
            else
                await ShowNetworkConnectionAlert();
        }

        public static async Task ShowErrorAlert(string text, string title)
        {
            // Shows the alert on the top page of MainPage's navigation stack, so it appears above
            // pushed pages. Falls back to MainPage when there is no stack or the stack is empty.
            var rootPage = Application.Current.MainPage?.Navigation?.NavigationStack?.LastOrDefault();
            if (rootPage == null)
                rootPage = Application.Current.MainPage;
            await rootPage.DisplayAlert("Ошибка", text, "OK");
        }

        private static async Task ShowNetworkConnectionAlert()
        {
            await ShowErrorAlert("Отсутствует подключение к интернету.", nameof(ShowNetworkConnectionAlert));
        }
    }
}
