/*
 * Document list view types: DocsView binds to DocsViewModel, and DocListView is a non-selecting
 * list with fixed large rows, no separators and pull-to-refresh.
 */
namespace AlleTia.Tasks.Views
{
    using AlleTia.Tasks.Statics;
    using AlleTia.Tasks.ViewModels;
    using AlleTia.Tasks.Views.Base;
    using Xamarin.Forms;

    public class DocsView : ModelBoundContentView<DocsViewModel>
    {
        public DocsView()
        {
        }
    }

    public class DocListView : NonSelectedItemListView
    {
        public DocListView()
        {
            HasUnevenRows = false;
            RowHeight = RowSizes.LargeRowHeightInt;
            SeparatorVisibility = SeparatorVisibility.None;

            IsPullToRefreshEnabled = true;
        }
    }
}
