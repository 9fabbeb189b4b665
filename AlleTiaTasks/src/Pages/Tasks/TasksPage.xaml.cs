/*
 * Abstract base for task-list pages. Each time the page appears it shows its content only for an
 * authenticated user, adds an Add control for the platform (an iOS toolbar item or an Android
 * floating button), and loads data once. Tapping a row opens a detail page. Both Add controls call
 * CreateTask, which subclasses override. Dispose releases the view model and detaches the binding
 * context.
 */
#pragma warning disable CS0108
namespace AlleTia.Tasks.Pages.Tasks
{
    using AlleTia.Tasks.Models;
    using AlleTia.Tasks.Statics;
    using AlleTia.Tasks.Views;
    using System;
    using System.Linq;
    using Xamarin.Forms;

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public abstract partial class TasksPage : TasksPageXaml, IDisposable
    {
        public TasksPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OnAppearing runs each time the page is shown, so every step here must tolerate repeats;
        /// on Android the floating button is added to mainLayout only while it has none.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // A comparison with true also treats a null value as not authenticated; the content is
            // then left as it is and nothing loads.
            if (ViewModel.IsAuthenticated == true)
            {
                Content.IsVisible = true;
                if (ViewModel.AddVisible == true)
                {
                    if (Device.RuntimePlatform.Equals("iOS", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Clearing first keeps one Add item on iOS however often the page appears.
                        ToolbarItems.Clear();
                        ToolbarItems.Add(new ToolbarItem("Add", "add_ios_gray", async () => { await CreateTask(); }));
                    }
                    else if (Device.RuntimePlatform.Equals("Android", StringComparison.CurrentCultureIgnoreCase) && !mainLayout.Children.OfType<FloatingActionButtonView>().Any())
                    {
                        var add = new FloatingActionButtonView
                        {
                            ImageName = "fab_add.png",
                            ColorNormal = Palette._001,
                            ColorPressed = Palette._002,
                            ColorRipple = Palette._001,
                            Clicked = AddButton_Clicked
                        };

                        AbsoluteLayout.SetLayoutFlags(add, AbsoluteLayoutFlags.PositionProportional);
                        // With PositionProportional, the point (1, 1) places the button in the
                        // bottom-right corner, sized to its own content.
                        AbsoluteLayout.SetLayoutBounds(add, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                        mainLayout.Children.Add(add);
                    }
                }

                // Data loads only until the view model reports itself initialized, so later
                // appearances reuse it.
                if (ViewModel.IsInitialized == false)
                    await ViewModel.OnLoadData();
            }
        }

        /// <summary>
        /// The base version does nothing; subclasses supply the actual creation.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task CreateTask() { }

        private async void TaskListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Every list item must be a TaskItem, or this cast throws.
            var task = (TaskItem)e.Item;
            await Navigation.PushAsync(new TaskDetailPage(task, BindingContext.Status));
        }

        private async void AddButton_Clicked(object sender, EventArgs e)
        {
            await CreateTask();
        }

        public virtual void Dispose()
        {
            // The view model is disposed first, and then the page drops its binding context.
            ViewModel.Dispose();
            this.BindingContext = null;
        }
    }
}
