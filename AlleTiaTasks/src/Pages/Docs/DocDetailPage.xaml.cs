/*
 * Binds a view model for one document as the page context, adds a toolbar item that pops the page,
 * and hands tapped list items to the view model to open.
 */
namespace AlleTia.Tasks.Pages.Docs
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Models;
    using ViewModels;

    public partial class DocDetailPage : DocDetailPageXaml
    {
        public DocDetailPage(DocItem doc)
        {
            InitializeComponent();
            var viewModel = new DocDetailViewModel(doc);
            BindingContext = viewModel;
            ToolbarItems.Add(new ToolbarItem("Закрыть", "exit.png", async () =>
            {
                await Navigation.PopAsync();
            }));
        }

        async void filesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await ViewModel.OpenFile(e.Item);
        }

        void filesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection removes the highlight, so the same row can be picked again.
            filesList.SelectedItem = null;
        }
    }
}
