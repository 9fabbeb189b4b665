/*
 * List view that recycles its cells and clears the selection after each selection event, so the
 * tapped row does not stay selected.
 */
using AlleTia.Tasks.Statics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlleTia.Tasks.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NonSelectedItemListView : ListView
    {
        public NonSelectedItemListView(): base(ListViewCachingStrategy.RecycleElement)
        {
            InitializeComponent();

            ItemSelected += (sender, e) =>
            {
                SelectedItem = null;
            };
        }
    }
}
