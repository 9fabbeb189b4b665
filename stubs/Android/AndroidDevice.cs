// Stand-in for the Android device itself: it launches the app's MainLauncher activity on the main
// thread, pauses and resumes it, and takes the user's touches. Started from the head, it reads them
// from standard input, one a line:
//   show                 what the screen shows
//   type <name> <text>   into the entry, editor or picker of that x:Name (or the first of that type)
//   tap <text>           a button of the open dialog, or a button, toolbar item, list row or menu
//                        entry showing that text
//   refresh              pulls the list down to refresh it
//   pause | resume       sends the activity to the background and back
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    public static class AndroidDevice
    {
        private static Activity s_Activity;

        /// <summary>The page on the screen.</summary>
        public static Page Visible => Screen.Visible;

        public static Activity Launch(Assembly app)
        {
            // Takes the first type, found by reflection, whose ActivityAttribute sets
            // MainLauncher, and First throws if none does; a device starts the activity that the
            // app's manifest marks as the launcher.
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() =>
            {
                s_Activity = (Activity)Activator.CreateInstance(type);
                s_Activity.Create();
            });
            return s_Activity;
        }

        public static void Main(Assembly app)
        {
            Launch(app);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2);
                var argument = words.Length > 1 ? words[1] : string.Empty;
                try
                {
                    switch (words[0])
                    {
                        case "show": Console.Write(Show()); break;
                        case "type": var parts = argument.Split(' ', 2); Type(parts[0], parts.Length > 1 ? parts[1] : string.Empty); break;
                        case "tap": Tap(argument); break;
                        case "refresh": Refresh(); break;
                        case "pause": Pause(); break;
                        case "resume": Resume(); break;
                        case "": break;
                        default: Console.WriteLine("Commands: show, type <name> <text>, tap <text>, refresh, pause, resume"); break;
                    }
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Runs on the main thread and waits for it.</summary>
        public static void Run(Action action) => PlatformServices.Looper.Send(_ => action(), null);

        public static T Run<T>(Func<T> function)
        {
            var result = default(T);
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>Waits until the condition, checked on the main thread, holds.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public static void Pause() => Run(() => s_Activity.Pause());

        public static void Resume() => Run(() => s_Activity.Resume());

        /// <summary>
        /// The whole text is set in one assignment, so TextChanged is raised once; typing on a
        /// device changes the text one character at a time.
        /// </summary>
        public static void Type(string name, string text) => Run(() =>
        {
            var element = Visible.FindByName<Element>(name) ?? Shown(Visible).FirstOrDefault(e => e.GetType().Name == name)
                ?? throw new InvalidOperationException("No field " + name);
            switch (element)
            {
                case InputView input: input.Text = text; break;
                // Text that is not among the items gives an index of -1, which clears the
                // selection; a picker on a device can only choose one of its items.
                case Picker picker: picker.SelectedIndex = picker.Items.IndexOf(text); break;
                case DatePicker date: date.Date = DateTime.Parse(text); break;
                case TimePicker time: time.Time = TimeSpan.Parse(text); break;
            }
        });

        public static void Tap(string text) => Run(() =>
        {
            // A button of an open dialog is tried first, but if none matches, the tap goes on to
            // the page under the dialog; on a device a modal dialog keeps touches from reaching
            // that page.
            if (AlertDialog.Open?.Press(text) == true)
                return;
            var shown = Shown(Visible).ToList();
            var button = shown.OfType<Button>().FirstOrDefault(b => b.Text == text);
            var tool = Toolbar().FirstOrDefault(t => t.Text == text);
            var clickable = shown.FirstOrDefault(e => e.GetType().GetProperty("Clicked")?.GetValue(e) is Delegate && Texts(e).Contains(text));
            if (button != null)
                button.SendClicked();
            else if (tool != null)
                ((IMenuItemController)tool).Activate();
            else if (clickable != null)
                ((Delegate)clickable.GetType().GetProperty("Clicked").GetValue(clickable)).DynamicInvoke(clickable, EventArgs.Empty);
            else
            {
                var lists = shown.OfType<ListView>().Concat(Shown(Menu()).OfType<ListView>());
                var row = lists.Select(l => (List: l, Index: Rows(l).FindIndex(item => Texts(item).Contains(text)))).FirstOrDefault(r => r.Index >= 0);
                if (row.List == null)
                    throw new InvalidOperationException("Nothing shows " + text);
                row.List.NotifyRowTapped(row.Index, null);
            }
        });

        public static void Refresh() => Run(() => Shown(Visible).OfType<ListView>().First(l => l.IsPullToRefreshEnabled).BeginRefresh());

        /// <summary>What the screen shows, a line an element.</summary>
        public static string Show() => Run(() =>
        {
            var text = new StringBuilder($"[{Visible.GetType().Name}] {Visible.Title}\n");
            foreach (var element in Shown(Visible).Concat(Shown(Menu())))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text): text.AppendLine(label.Text); break;
                    case InputView input: text.AppendLine($"{input.StyleId ?? input.GetType().Name}: {input.Text}"); break;
                    case Picker picker: text.AppendLine($"{picker.StyleId}: {string.Join(" | ", picker.Items)}"); break;
                    case Button button: text.AppendLine($"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)")); break;
                    case ListView list: Rows(list).ForEach(item => text.AppendLine("  " + string.Join("  ", Texts(item)))); break;
                }
            }
            foreach (var tool in Toolbar())
                text.AppendLine($"{{{tool.Text}}}");
            return text.ToString();
        });

        private static Page Menu() => (Application.Current.MainPage as FlyoutPage)?.Flyout;

        private static IEnumerable<ToolbarItem> Toolbar() =>
            Visible.ToolbarItems.Concat((Visible.Parent as Page)?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>());

        private static IEnumerable<Element> Shown(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.SelectMany(Shown))
                yield return child;
        }

        private static List<object> Rows(ListView list) => (list.ItemsSource ?? new object[0]).Cast<object>().ToList();

        private static List<string> Texts(object item) => item.GetType().GetProperties()
            .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime?)))
            .Select(p => p.GetValue(item) is DateTime date ? date.ToString("dd.MM.yyyy") : p.GetValue(item) as string)
            .Where(value => !string.IsNullOrEmpty(value)).ToList();
    }
}
