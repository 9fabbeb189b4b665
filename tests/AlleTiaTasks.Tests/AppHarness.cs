using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using AlleTia.Tasks.Droid;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Pages;
using Android.StandIn;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlleTia.Tasks.Tests
{
    /// <summary>
    /// The task server stand-in on a free loopback port, and the app launched as the head does, on the
    /// stand-in device with its own storage. Disposing sends the app to the background.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        private static readonly StringBuilder s_Output = new StringBuilder();
        private readonly int m_OutputStart;
        public WebApplication Server { get; private set; }
        public string Address { get; private set; }

        static AppHarness() => Console.SetOut(new OutputWriter(Console.Out));

        public AppHarness()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
            StartServer("http://127.0.0.1:0");
            lock (s_Output)
                m_OutputStart = s_Output.Length;
            Launch();
        }

        /// <summary>What the device wrote since the harness began.</summary>
        public string Output { get { lock (s_Output) return s_Output.ToString(m_OutputStart, s_Output.Length - m_OutputStart); } }

        public void StartServer(string url)
        {
            Server = TaskServer.Build(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" });
            Server.StartAsync().Wait();
            Address = Server.Urls.First();
        }

        /// <summary>Ends every session on the server: a new server on the same address, with the seed data.</summary>
        public void RestartServer()
        {
            Server.StopAsync().Wait();
            StartServer(Address);
        }

        public void Launch() => AndroidDevice.Launch(typeof(MainActivity).Assembly);

        public void SignIn(string user = "ivanov", string password = "iv-pass")
        {
            WaitFor<Pages.Login.LoginPage>();
            AndroidDevice.Type("UriValueLabel", Address);
            AndroidDevice.Type("UsernameValueLabel", user);
            AndroidDevice.Type("PasswordValueLabel", password);
            AndroidDevice.Tap("Войти");
        }

        public void SignInToRoot()
        {
            SignIn();
            WaitRoot();
        }

        public void WaitRoot() => Assert.True(AndroidDevice.WaitFor(() => Application.Current.MainPage is RootPage));

        /// <summary>Shows a section as the menu would if it were licensed.</summary>
        public void ShowSection(MenuType section, string waitFor)
        {
            AndroidDevice.Run(() => ((RootPage)Application.Current.MainPage).ShowPageAsync(section));
            WaitShown(waitFor);
        }

        public void WaitShown(string text) => Assert.True(AndroidDevice.WaitFor(() => AndroidDevice.Show().Contains(text)), "Not shown: " + text + "\n" + AndroidDevice.Show());

        public void WaitGone(string text) => Assert.True(AndroidDevice.WaitFor(() => !AndroidDevice.Show().Contains(text)), "Still shown: " + text);

        public void WaitFor<TPage>() where TPage : Page => Assert.True(AndroidDevice.WaitFor(() => AndroidDevice.Visible is TPage), "Shown: " + AndroidDevice.Visible);

        /// <summary>The server's answer to another client signed in as the user, or with the given session cookie.</summary>
        public string Ask(string path, string body = "{}", string user = "ivanov", string password = "iv-pass", string cookie = null)
        {
            var cookies = new CookieContainer();
            using (var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = new Uri(Address) })
            {
                if (cookie != null)
                    cookies.Add(new Uri(Address), new Cookie(".AspNetCore.Session", cookie));
                else
                    client.PostAsync("api/auth/login", Json($"{{\"Username\":\"{user}\",\"Password\":\"{password}\"}}")).Result.EnsureSuccessStatusCode();
                return client.PostAsync(path, Json(body)).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>The state the server holds for the task of that number in the user's list, or null.</summary>
        public int? ServerState(string path, string number, string user = "ivanov") =>
            (int?)Newtonsoft.Json.Linq.JArray.Parse(Ask(path, user: user, password: user.Substring(0, 2) + "-pass")).FirstOrDefault(t => (string)t["number"] == number)?["state"];

        private static StringContent Json(string body) => new StringContent(body, Encoding.UTF8, "application/json");

        public void Dispose()
        {
            AndroidDevice.Pause();
            Thread.Sleep(200);
            Server.StopAsync().Wait();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private sealed class OutputWriter : TextWriter
        {
            private readonly TextWriter m_Inner;
            public OutputWriter(TextWriter inner) => m_Inner = inner;
            public override Encoding Encoding => m_Inner.Encoding;
            public override void Write(char value)
            {
                lock (s_Output)
                    s_Output.Append(value);
                m_Inner.Write(value);
            }
        }
    }
}
