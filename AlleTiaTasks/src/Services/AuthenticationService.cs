/*
 * Signs in by posting the credentials stored in Settings to the login endpoint, keeping the
 * response body as server info and the cookie in Settings. Each successful sign-in signals the
 * previous event and starts a background loop. Every 29 seconds that loop asks the server whether
 * the session is still valid, and logs in again when it is not. Sign-out signals the event, clears
 * the cookie and the task-creation state, then posts logout.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AlleTia.Tasks.Helpers;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.ViewModels;

[assembly: Xamarin.Forms.Dependency(typeof(AlleTia.Tasks.Services.AuthenticationService))]

namespace AlleTia.Tasks.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        public bool IsAuthenticated { get; private set; }
        /// <summary>
        /// Set on sign-out, or on the next successful sign-in, to stop the loop it was made for;
        /// each sign-in makes a new one for its own loop.
        /// </summary>
        private ManualResetEvent m_CancelToken;
        /// <summary>
        /// Body text of the last successful login response; while it is null, every menu except
        /// Exit is disabled.
        /// </summary>
        private string m_ServerInfo;

        public AuthenticationService()
        {
            m_CancelToken = new ManualResetEvent(false);
        }

        /// <summary>
        /// Documents and every type other than Exit are enabled only when the server info contains
        /// the given substring.
        /// </summary>
        public bool IsMenuEnabled(MenuType type)
        {
            switch (type)
            {
                case MenuType.Documents:
                    return m_ServerInfo?.Contains("260") ?? false;
                case MenuType.Exit:
                    return true;
            }

            return m_ServerInfo?.Contains("280") ?? false;
        }

        public Task<bool> LoginAsync(LoginViewModel viewModel)
        {
            // Stores the form values in Settings so the parameterless overload and the re-login
            // loop reuse them; a user-initiated login reports bad gateway.
            Settings.Uri = viewModel.Uri;
            Settings.User = viewModel.Username;
            Settings.Password = viewModel.Password;
            return LoginAsync(true);
        }

        public async Task<bool> LoginAsync(bool reportBadGateway = false)
        {
            // A missing user name or password fails without any network call.
            if (Settings.User.IsEmpty() || Settings.Password.IsEmpty())
            {
                return await Task.FromResult(false);
            }

            var user = new
            {
                Username = Settings.User,
                Password = Settings.Password,
            };

            const string uri = "api/auth/login";
            var response = await uri.PostJson(user);

            if (response.IsSuccessStatusCode)
            {
                var cookie = uri.GetCookie();
                m_ServerInfo = await response.Content?.ReadAsStringAsync();
                Settings.Cookie = cookie;
                // Setting the old event stops the previous sign-in's loop; a fresh unsignaled
                // event must exist before CheckAuthAsync captures it.
                m_CancelToken.Set();
                m_CancelToken = new ManualResetEvent(false);
                IsAuthenticated = true;
                // Not awaited: the async void loop keeps running after this method returns.
                CheckAuthAsync();
                return await Task.FromResult(true);
            }

            // A bad gateway alerts only when reportBadGateway is true; every other failure always
            // alerts.
            if (response.StatusCode == System.Net.HttpStatusCode.BadGateway)
            {
                if (reportBadGateway)
                {
                    await response.ShowResponseAlert("LoginAsync");
                }
            }
            else
            {
                await response.ShowResponseAlert("LoginAsync (" + response.RequestMessage?.RequestUri?.AbsolutePath + ")");
            }

            return await Task.FromResult(false);
        }

        public async Task LogoutAsync()
        {
            if (IsAuthenticated)
            {
                m_CancelToken.Set();
                IsAuthenticated = false;
                Settings.Cookie = string.Empty;
                Pages.Tasks.TaskCreate.Clear();
                await NetExtention.PostJson("api/auth/logout");
                NetExtention.ResetCookie(null);
            }
        }

        private async void CheckAuthAsync()
        {
            // Keeps its own event, so only a Set on this instance stops this loop, even after the
            // field is replaced.
            var cancelToken = m_CancelToken;
            while (!Settings.Cookie.IsEmpty())
            {
                // WaitOne(10) polls for up to 10 ms; it is repeated after each await so a sign-out
                // during a wait ends the loop before it changes any state.
                if (cancelToken.WaitOne(10))
                {
                    break;
                }

                await Task.Delay(TimeSpan.FromSeconds(29));

                if (cancelToken.WaitOne(10))
                {
                    break;
                }

                var uri = "api/auth/isauth";
                var result = await uri.PostJson().ReceiveJson<CheckAuthModel>();

                if (result?.Result == true)
                {
                    if (cancelToken.WaitOne(10))
                    {
                        break;
                    }

                    IsAuthenticated = true;
                    continue;
                }

                // The session is lost, so the cookie is cleared and the stored credentials are
                // posted again; a failed login ends the loop.
                IsAuthenticated = false;
                NetExtention.ResetCookie(null);
                Settings.Cookie = string.Empty;

                var user = new
                {
                    Username = Settings.User,
                    Password = Settings.Password,
                };

                uri = "api/auth/login";
                var response = await uri.PostJson(user);

                if (!response.IsSuccessStatusCode || cancelToken.WaitOne(10))
                {
                    break;
                }

                Settings.Cookie = uri.GetCookie();
                IsAuthenticated = true;
            }
        }
    }
}
