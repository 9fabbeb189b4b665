// Stand-in for the Android device's API (Mono.Android), which can't be had here: only what the
// Android head calls. Storage is a folder on this machine (<ApplicationData>/sdcard); toasts, dialogs
// and started intents are written to standard output, since the viewer of a file is another app.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        protected virtual void OnPause() { }
        protected virtual void OnResume() { }

        // The device drives the lifecycle.
        internal void Create() => OnCreate(new OS.Bundle());
        internal void Pause() => OnPause();
        internal void Resume() => OnResume();
    }

    public class DialogClickEventArgs : EventArgs { }

    public class AlertDialog
    {
        private readonly Dictionary<string, EventHandler<DialogClickEventArgs>> m_Buttons;

        private AlertDialog(Dictionary<string, EventHandler<DialogClickEventArgs>> buttons) => m_Buttons = buttons;

        /// <summary>The dialog on the screen, if one is open.</summary>
        public static AlertDialog Open { get; private set; }

        /// <summary>Presses the button showing that text, which closes the dialog; false if it has none.</summary>
        public bool Press(string text)
        {
            if (!m_Buttons.TryGetValue(text, out var handler))
                return false;
            Open = null;
            handler?.Invoke(this, new DialogClickEventArgs());
            return true;
        }

        public class Builder
        {
            private string m_Title, m_Message;
            private readonly Dictionary<string, EventHandler<DialogClickEventArgs>> m_Buttons = new Dictionary<string, EventHandler<DialogClickEventArgs>>();
            public Builder(Content.Context context) { }
            /// <summary>
            /// Buttons are keyed by their text here, so a positive and a negative button with the
            /// same text replace each other; on Android they stay two separate buttons.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { m_Buttons[text] = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { m_Buttons[text] = handler; return this; }
            public Builder SetMessage(string message) { m_Message = message; return this; }
            public Builder SetTitle(string title) { m_Title = title; return this; }
            public AlertDialog Show()
            {
                Console.WriteLine($"Dialog: {m_Title}: {m_Message}");
                return Open = new AlertDialog(m_Buttons);
            }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public void StartActivity(Intent intent) =>
            Console.WriteLine($"Intent: {intent.Action} {intent.Data} {intent.Type} ({intent.Flags})");
    }

    [Flags]
    public enum ActivityFlags { ClearWhenTaskReset = 0x80000, NewTask = 0x10000000 }

    public class ActivityNotFoundException : Exception { }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public Intent(string action) => Action = action;
        public string Action { get; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Intent SetDataAndType(Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>The device's shared storage: a folder of this machine.</summary>
        public static string StorageRoot => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.DoNotVerify), "sdcard");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(StorageRoot, type));
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string m_Value;
        private Uri(string value) => m_Value = value;
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.ToString()).AbsoluteUri);
        public override string ToString() => m_Value;
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public static string GetFileExtensionFromUrl(string url)
        {
            var name = url.Split('?', '#')[0];
            name = name.Substring(name.LastIndexOf('/') + 1);
            var dot = name.LastIndexOf('.');
            return dot < 0 ? string.Empty : name.Substring(dot + 1);
        }

        public string GetMimeTypeFromExtension(string extension) =>
            MimeTypes.TryGetMimeType("file." + extension, out var type) ? type : null;
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        private readonly string m_Text;
        private Toast(string text) => m_Text = text;
        /// <summary>
        /// The context and the duration are ignored here; on Android the duration sets how long the
        /// toast stays on screen.
        /// </summary>
        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Console.WriteLine("Toast: " + m_Text);
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Always returns 0 here, while Android's Log.e returns the number of bytes written.
        /// </summary>
        public static int Error(string tag, string message)
        {
            Console.Error.WriteLine($"E/{tag}: {message}");
            return 0;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat { }
}

namespace Java.IO
{
    public class File
    {
        private readonly string m_Path;
        public File(string path) => m_Path = path;

        public bool SetReadable(bool readable) => SetMode(UnixFileMode.UserRead, readable);
        public bool SetWritable(bool writable) => SetMode(UnixFileMode.UserWrite, writable);

        /// <summary>
        /// Returns true or throws here, while Java's setReadable and setWritable return false when
        /// the change fails.
        /// </summary>
        private bool SetMode(UnixFileMode bit, bool on)
        {
            var mode = System.IO.File.GetUnixFileMode(m_Path);
            System.IO.File.SetUnixFileMode(m_Path, on ? mode | bit : mode & ~bit);
            return true;
        }

        public override string ToString() => m_Path;
    }
}
