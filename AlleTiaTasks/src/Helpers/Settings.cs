/*
 * Reads and writes the app's connection and login values through the Plugin.Settings store, each
 * under its own fixed key.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace AlleTia.Tasks.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        private static readonly string c_StringsDefault = string.Empty;
        /// <summary>
        /// These strings name the stored entries, so changing one leaves values saved earlier
        /// unreachable under the new key.
        /// </summary>
        private const string c_UriKey = "uri";
        private const string c_UsernameKey = "user";
        private const string c_PasswordKey = "pwd";
        private const string c_CookieKey = "cookie";

        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string Uri
        {
            get
            {
                string uri = AppSettings.GetValueOrDefault(c_UriKey, c_StringsDefault);
                if (!uri.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                    uri = "http://" + uri;
                return uri;
            }
            set
            {
                // A null value is saved as an empty string, and the same holds for User and
                // Password.
                AppSettings.AddOrUpdateValue(c_UriKey, value ?? string.Empty);
            }
        }

        public static string User
        {
            get
            {
                return AppSettings.GetValueOrDefault(c_UsernameKey, c_StringsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(c_UsernameKey, value ?? string.Empty);
            }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault(c_PasswordKey, c_StringsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(c_PasswordKey, value ?? string.Empty);
            }
        }

        public static string Cookie
        {
            get
            {
                return AppSettings.GetValueOrDefault(c_CookieKey, c_StringsDefault);
            }
            set
            {
                // Unlike the other setters, this one passes the value on without turning null into
                // an empty string.
                AppSettings.AddOrUpdateValue(c_CookieKey, value);
            }
        }

    }
}
