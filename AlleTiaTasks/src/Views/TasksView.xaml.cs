/*
 * Task list view types: TasksView binds to TasksViewModel, and TaskListView is a non-selecting
 * list with fixed large rows, no separators and pull-to-refresh.
 */
namespace AlleTia.Tasks.Views
{
    using AlleTia.Tasks.Statics;
    using AlleTia.Tasks.ViewModels;
    using AlleTia.Tasks.Views.Base;
    using Xamarin.Forms;

    public class TasksView : ModelBoundContentView<TasksViewModel>
    {
        public TasksView()
        {
        }
    }

    public class TaskListView : NonSelectedItemListView
    {
        public TaskListView()
        {
            HasUnevenRows = false;
            RowHeight = RowSizes.LargeRowHeightInt;
            SeparatorVisibility = SeparatorVisibility.None;

            IsPullToRefreshEnabled = true;
        }
    }
}
