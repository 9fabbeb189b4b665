/*
 * String formatting and hex conversion helpers, plus a small JSON-over-HTTP layer. Callers pass a
 * relative path: GetUri joins it to the configured base address, PostJson sends a POST through a
 * new HttpClient, and ReceiveJson turns the response into a typed object or shows an error alert
 * and returns the default. Every client shares one static CookieContainer. That container carries
 * the session cookie between requests, and ResetCookie and GetCookie replace or read it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace System
{
    public static class StringExtensions
    {
        public static string Join(this IEnumerable<string> values, string separator = ",") => values == null ? string.Empty : string.Join(separator ?? string.Empty, values);

        public static string Capitalize(this string value)
        {
            // Null, empty and whitespace-only strings are returned unchanged.
            if (IsEmpty(value))
                return value;
            return char.ToUpper(value[0]) + value.Substring(1, value.Length - 1);
        }

        public static bool IsEmpty(this string value) => string.IsNullOrWhiteSpace(value);

        public static string AsNotNull(this string value) => value ?? string.Empty;

        /// <summary>
        /// Doubles any inner quote, so a"b becomes "a""b". Null gives a pair of quotes.
        /// </summary>
        public static string ToQuotedString(this string value) => value == null ? "\"\"" : "\"" + value.Replace("\"", "\"\"") + "\"";

        public static string ToBrackettedString(this string value) => value == null ? "" : "(" + value + ")";

        public static string ToHexString(this byte[] source) => string.Concat(source.Select(i => i.ToString("X2")).ToArray());

        public static string ToDashedString(this string hex)
        {
            if (hex == null) return string.Empty;

            // Dashes are stripped first, so input that already has dashes is regrouped. The insert
            // index adds i to step past the dashes already inserted. Example: abcdef123 becomes
            // ABCDEF123, and its two groups give ABCD-EF12-3. For ABCDEF12 the trailing dash is
            // trimmed, giving ABCD-EF12.
            var builder = new StringBuilder(hex.ToUpperInvariant().Replace("-", ""));
            var quatrains = builder.Length / 4;
            for (var i = 0; i < quatrains; i++)
                builder.Insert((i + 1) * 4 + i, "-");

            return builder.ToString().TrimEnd('-');
        }

        public static byte[] ToByteArray(this string hex)
        {
            var res = hex.Replace("-", "");
            // Parses two hex digits at each even index, so 0A-FF gives the bytes 0x0A and 0xFF.
            return Enumerable.Range(0, res.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(res.Substring(x, 2), 16)).ToArray();
        }
    }
}

namespace System.Net.Http
{
    public static class NetExtention
    {
        /// <summary>
        /// Replaces the shared container only when the base address forms a valid URI. A non-blank
        /// value is stored as the session cookie for the base address.
        /// </summary>
        public static void ResetCookie(string value = null)
        {
            var uri = GetUri(string.Empty);
            if (uri != null)
            {
                s_Cookies = new CookieContainer();
                if (!string.IsNullOrWhiteSpace(value))
                    s_Cookies.Add(uri, new Cookie(c_CookieName, value));
            }
        }

        public static string GetCookie(this string path)
        {
            var uri = GetUri(path);
            // Returns null when the path cannot form a URI or when no request or reset has created
            // the container yet.
            if (uri != null && s_Cookies != null)
                return s_Cookies.GetCookies(uri).OfType<Cookie>().FirstOrDefault(x => x.Name == c_CookieName)?.Value;
            return null;
        }

        public static Task<HttpResponseMessage> PostJson(this string path)
        {
            var uri = GetUri(path);
            if (uri != null)
                return PostJson<object>(uri, null);
            // A URI that cannot be built yields a synthetic 502 response without any network call.
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.BadGateway)); // 502
        }

        public static Task<HttpResponseMessage> PostJson<T>(this string path, T @object)
        {
            var uri = GetUri(path);
            if (uri != null)
                return PostJson<T>(uri, @object);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.BadGateway)); // 502
        }

        public static async Task<T> ReceiveJson<T>(this Task<HttpResponseMessage> task)
        {
            var response = await task;
            if (response == null)
                return await Task.FromResult<T>(default(T));

            // Only 200 OK is parsed. Any other status shows the response body or reason phrase,
            // titled with the request path, and then returns the default.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var json = await response.Content.ReadAsStringAsync();
                try
                {
                    return await Task.FromResult(JsonConvert.DeserializeObject<T>(json));
                }
                catch (Exception e)
                {
                    // When deserialization fails, the raw body is shown as the alert text.
                    await AlleTia.Tasks.App.ShowErrorAlert(json ?? "Внутренняя ошибка сервера задач.", "ReceiveJson.Deserialize");
                    return await Task.FromResult<T>(default(T));
                }
            }
            else
                await response.ShowResponseAlert(response.RequestMessage?.RequestUri?.AbsolutePath);

            return await Task.FromResult<T>(default(T));
        }

        public static async Task ShowResponseAlert(this HttpResponseMessage response, string title)
        {
            if (response.Content == null)
                await AlleTia.Tasks.App.ShowErrorAlert(response.ReasonPhrase, title);
            else
                await AlleTia.Tasks.App.ShowErrorAlert(await response.Content.ReadAsStringAsync(), title);
        }

        private const string c_CookieName = ".AspNetCore.Session";

        private static CookieContainer s_Cookies;

        private static HttpClient CreateClient()
        {
            // The container is created lazily and reused across clients, so the server's session
            // cookie outlives each disposed client.
            if (s_Cookies == null)
                s_Cookies = new CookieContainer();

            var handler = new HttpClientHandler
            {
                Proxy = WebRequest.DefaultWebProxy,
                PreAuthenticate = true,
                Credentials = CredentialCache.DefaultCredentials,
                UseDefaultCredentials = true,
                ClientCertificateOptions = ClientCertificateOption.Automatic,
                CookieContainer = s_Cookies,
            };
            // Default proxy credentials are filled in only when the proxy has none.
            if (handler.Proxy.Credentials == null)
                handler.Proxy.Credentials = CredentialCache.DefaultCredentials;
            return new HttpClient(handler)
            {
                Timeout = TimeSpan.FromSeconds(10),
            };
        }

        private static Uri GetUri(this string path)
        {
            try
            {
                // Base and path are joined with one slash, so an empty path gives the base address
                // plus a trailing slash. Any parse failure yields null.
                return new Uri(AlleTia.Tasks.Helpers.Settings.Uri + "/" + path);
            }
            catch
            {
                return null;
            }
        }

        private static async Task<HttpResponseMessage> PostJson<T>(this Uri uri, T @object)
        {
            using (var client = CreateClient())
            {
                var request = new HttpRequestMessage();
                request.Headers.Add("Accept", "application/json");
                request.RequestUri = uri;
                request.Method = HttpMethod.Post;

                // Without an object, the POST is sent with no body.
                if (@object != null)
                {
                    var json = JsonConvert.SerializeObject(@object);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    request.Content = content;
                }

                try
                {
                    return await client.SendAsync(request);
                }
                catch (Exception)
                {
                    // Send failures, including the 10-second timeout set in CreateClient, become a
                    // synthetic 503 response, so callers get a response instead of an exception.
                    return await Task.FromResult(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)); // 503
                }
            }
        }
    }
}
