/*
 * Shows one task through a view model built from the task and status, and routes its comment, left
 * and right commands to page methods that navigate. Left and right run a view model step, then pop
 * the page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlleTia.Tasks.Pages.Tasks
{
    public partial class TaskDetailPage : TaskDetailPageXaml
    {
        public TaskDetailPage (AlleTia.Tasks.Models.TaskItem task, AlleTia.Tasks.Services.Status status)
        {
            InitializeComponent ();
            var context = new AlleTia.Tasks.ViewModels.TaskDetailViewModel (task,status);
            // The commands are assigned before BindingContext is set, so the bindings find them
            // when they attach.
            context.AddCommentCommand = new Command (async ()=> await AddComment ());
            context.LeftActionCommand = new Command (async ()=> await LeftAction ());
            context.RightActionCommand = new Command (async ()=> await RightAction ());
            BindingContext = context;
            this.ToolbarItems.Add (new ToolbarItem ("Закрыть", "exit.png", async () => await Navigation.PopAsync (), ToolbarItemOrder.Default, 0));
        }

        private async Task AddComment(){
 
            // The modal page gets this same context object, so a comment added there acts on this
            // page's view model.
            var addPage = new TaskAddComment (BindingContext);

            await Navigation.PushModalAsync (addPage, true);
        }

        private async Task LeftAction(){
            ViewModel.LeftProcess ();
            await this.Navigation.PopAsync ();
        }
        private async Task RightAction(){
            ViewModel.RightProcess ();
            await this.Navigation.PopAsync ();
        }

        async void filesList_ItemTapped (object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            await ViewModel.OpenFile (e.Item);
        }

        void filesList_ItemSelected (object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing the selection removes the row highlight, so the same file can be tapped
            // again.
            filesList.SelectedItem = null;
        }
    }
}
