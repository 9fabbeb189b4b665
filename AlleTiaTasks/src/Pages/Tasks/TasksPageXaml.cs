/*
 * Defines the task-list pages and a modal page for entering a comment. TasksPageXaml forwards
 * root-navigation load requests to its view model. Four TasksPage subclasses each set their own
 * view model as binding context, and the control one overrides task creation to push TaskCreate
 * modally. TaskAddComment builds its layout in code, sends non-empty editor text through the
 * detail view model and then pops itself; cancel only pops, so the page must have been pushed
 * modally.
 */
using System;
using System.Threading.Tasks;
using AlleTia.Tasks.Views;
using AlleTia.Tasks.Pages.Base;
using AlleTia.Tasks.ViewModels;
using Xamarin.Forms;

namespace AlleTia.Tasks.Pages.Tasks
{
    public abstract class TasksPageXaml : ModelBoundContentPage<TasksViewModel>, IRootNavigationPage
    {
        /// <summary>
        /// Being async void, callers cannot await the load, and an exception from OnLoadData is not
        /// returned to them.
        /// </summary>
        async void IRootNavigationPage.LoadData()
        {
            await ViewModel.OnLoadData();
        }
    }

    public class TaskAddComment : ContentPage
    {
        /// <summary>
        /// Kept only so the send handler can pass the comment to SendComment.
        /// </summary>
        TaskDetailViewModel cardModel;
        Editor editorComment;

        public TaskAddComment(TaskDetailViewModel cardModel)
        {
            this.cardModel = cardModel;

            var stackLayout = new StackLayout();
            if (Device.RuntimePlatform.Equals(Device.iOS, StringComparison.CurrentCultureIgnoreCase))
            {
                stackLayout.Padding = new Thickness(0, 20, 0, 0);
            }

            var relativeLayout = new RelativeLayout();
            Label title = new Label()
            {
                Text = "Введите комментарий:",
                TextColor = Statics.Palette._006,
                FontSize = Statics.FontSizes._120PercentOfSmall
            };
            // The title is pinned 10 units from the parent's left and top edges.
            relativeLayout.Children.Add(title,
                                            Constraint.RelativeToParent((parent) => { return 10; }),
                                            Constraint.RelativeToParent((parent) => { return 10; })
                                       );

            editorComment = new Editor()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                BackgroundColor = Device.RuntimePlatform.Equals(Device.iOS, StringComparison.CurrentCultureIgnoreCase) ?
                                  Statics.Palette._019 : Color.White
            };
            // The editor starts at the title's left edge and 10 units below its bottom. It spans
            // the parent width minus 20 (10 units of margin on each side) and a third of the
            // parent height; a 360×600 parent gives an editor 340 wide and 200 high at x 10.
            relativeLayout.Children.Add(editorComment,
                Constraint.RelativeToView(title, (parent, view) => { return view.X; }),
                Constraint.RelativeToView(title, (parent, view) => { return view.Y + view.Height + 10; }),
                Constraint.RelativeToParent((parent) => { return parent.Width - 20; }),
                Constraint.RelativeToParent((parent) => { return parent.Height / 3; })
            );

            Button sendButton = new Button()
            {
                Text = "Отправить",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button)),
                BackgroundColor = Statics.Palette._001,
                TextColor = Color.White,
            };
            sendButton.Clicked += SendButton_Clicked;
            // The send button sits under the editor's left edge, 15 units lower, and is a third of
            // the parent wide. Its height comes from the button's own size request.
            relativeLayout.Children.Add(sendButton,
                Constraint.RelativeToView(editorComment, (parent, view) => { return view.X; }),
                Constraint.RelativeToView(editorComment, (parent, view) => { return view.Y + view.Height + 15; }),
                Constraint.RelativeToParent((parent) => { return parent.Width / 3; })
            );

            Button cancelButton = new Button()
            {
                Text = "Отменить",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button)),
                BackgroundColor = Statics.Palette._001,
                TextColor = Color.White,
            };
            cancelButton.Clicked += CancelButton_Clicked;
            // X is editor.X + editor.Width - parent.Width/3, which right-aligns this button with
            // the editor: for a parent 360 wide, 10 + 340 - 120 = 230, ending at 350. Y copies the
            // send button's, so the two share a row.
            relativeLayout.Children.Add(cancelButton,
                Constraint.RelativeToView(editorComment, (parent, view) => { return view.X + view.Width - parent.Width / 3; }),
                Constraint.RelativeToView(sendButton, (parent, view) => { return view.Y; }),
                Constraint.RelativeToParent((parent) => { return parent.Width / 3; })
            );

            stackLayout.Children.Add(relativeLayout);

            this.Content = stackLayout;
        }

        /// <summary>
        /// Text judged empty by IsEmpty does nothing and leaves the page open. The page pops only
        /// after SendComment completes, so if it throws, PopModalAsync is not reached.
        /// </summary>
        async void SendButton_Clicked(object sender, EventArgs e)
        {
            string comment = editorComment.Text;
            if (!comment.IsEmpty())
            {
                await cardModel.SendComment(comment);
                await Navigation.PopModalAsync();
            }
        }

        async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }

    /// <summary>
    /// Each subclass differs only in the view model it assigns as binding context in its
    /// constructor.
    /// </summary>
    public class IdleTasksPage : TasksPage
    {
        public IdleTasksPage()
        {
            BindingContext = new IdleTasksViewModel();
        }
    }

    public class DoingTasksPage : TasksPage
    {
        public DoingTasksPage()
        {
            BindingContext = new DoingTasksViewModel();
        }
    }

    public class ControlTasksPage : TasksPage
    {
        public ControlTasksPage()
        {
            BindingContext = new ControlTasksViewModel();
        }
        /// <summary>
        /// Only the control list replaces task creation, pushing a new TaskCreate page modally.
        /// </summary>
        protected override async System.Threading.Tasks.Task CreateTask()
        {
            var taskCreate = new TaskCreate();
            await this.Navigation.PushModalAsync(taskCreate);
        }
    }

    public class ApprovingTasksPage : TasksPage
    {
        public ApprovingTasksPage()
        {
            BindingContext = new ApprovingTasksViewModel();
        }
    }
}
