/*
 * Holds menu, messaging and view types used across the app. These are the kinds of menu entry and
 * their enabled state, the message key strings, a floating button size choice, and a page contract
 * for loading data.
 */
using AlleTia.Tasks.ViewModels.Base;

namespace AlleTia.Tasks.Models
{
    public enum MenuType { Idle, Processing, Controlling, Approving, Documents, Exit }

    /// <summary>
    /// Пункт меню
    /// </summary>
    public class HomeMenuItem : BaseViewModel
    {
        public MenuType MenuType { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Computed from IsEnabled on every read, so bindings can use the negated flag directly.
        /// </summary>
        public bool IsDisabled => !IsEnabled;
    }
}

namespace AlleTia.Tasks.Statics
{
    public static class MessagingServiceConstants
    {
        public const string TASK_ACCEPTED = "TASK_ACCEPTED";
        public const string TASK_DONE = "TASK_DONE";
        public const string TASK_PROCESSING = "TASK_PROCESSING";
        public const string TASK_CLOSED = "TASK_CLOSED";
        public const string TASK_CANCEL = "TASK_CANCEL";
        public const string TASK_NEW = "TASK_NEW";
    }
}

namespace AlleTia.Tasks.Views
{
    public enum FloatingActionButtonSize { Normal, Mini };
}

namespace AlleTia.Tasks.Pages
{
    interface IRootNavigationPage
    {
        void LoadData();
    }
}
