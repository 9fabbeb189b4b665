/*
 * End-to-end checks of the task lists and the actions on a task's detail page. Each test signs in,
 * opens sections through ShowSection and acts by tapping list entries and buttons. Results are
 * checked on screen and on the server, where ServerState fetches a list as a separate client and
 * returns the state of the task with the given number. Other accounts, reached through
 * AppHarness.Ask, create tasks and read lists that the app's own user cannot see.
 */
using System;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Pages;
using AlleTia.Tasks.Pages.Tasks;
using Android.StandIn;
using Xamarin.Forms;
using Xunit;

namespace AlleTia.Tasks.Tests
{
    public class TaskTests
    {
        /// <summary>
        /// Body for api/mobile/task/create with a subject, a fixed deadline and a respondent id;
        /// the tests post it from another account, and the task must then reach the app user's idle
        /// list.
        /// </summary>
        private const string NewFromPetrov = "{\"Subject\":\"Сверить остатки\",\"Deadline\":\"2027-03-01T10:00:00\",\"Respondent\":\"10000000-0000-4000-8000-000000000001\"}";

        [Fact]
        public void TaskListLoadsOnFirstAppearanceAndPullToRefreshReloads()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Idle, "З-001");
                // The idle list holds З-001 and З-007 but not З-002, which appears under
                // Processing.
                Assert.Contains("З-007", AndroidDevice.Show());
                Assert.DoesNotContain("З-002", AndroidDevice.Show());
                app.Ask("api/mobile/task/create", NewFromPetrov, "petrov", "pe-pass");
                // Only a reload can bring in the task created on the server after the list was
                // first loaded.
                AndroidDevice.Refresh();
                app.WaitShown("Сверить остатки");
            }
        }

        [Fact]
        public void SectionShownAgainIsKeptAndReloadsItsList()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Idle, "З-001");
                // The page shown for Idle is kept, to compare with the one shown when the section
                // is opened again.
                var idle = AndroidDevice.Visible;
                app.ShowSection(MenuType.Processing, "З-002");
                app.Ask("api/mobile/task/create", NewFromPetrov, "petrov", "pe-pass");
                // Opening Idle again must reuse that same page yet reload its list, so the task
                // created in the meantime appears.
                app.ShowSection(MenuType.Idle, "Сверить остатки");
                Assert.Same(idle, AndroidDevice.Visible);
            }
        }

        [Fact]
        public void AcceptAndDoneMoveTasksBetweenListsAndChangeTheirStateOnTheServer()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Processing, "З-002");
                app.ShowSection(MenuType.Idle, "З-001");
                AndroidDevice.Tap("З-001");
                app.WaitFor<TaskDetailPage>();
                app.WaitShown("Петров Пётр Петрович");
                Assert.Contains("Собрать данные отделов", AndroidDevice.Show());
                Assert.Contains("Форма отчёта", AndroidDevice.Show());
                // Принять returns to the idle list, which must drop З-001, and the server must
                // then list the task under doing with state 4.
                AndroidDevice.Tap("Принять");
                app.WaitFor<IdleTasksPage>();
                app.WaitGone("З-001");
                Assert.Equal(4, app.ServerState("api/mobile/task/doing", "З-001"));
                app.ShowSection(MenuType.Processing, "З-001");

                AndroidDevice.Tap("З-002");
                // Show renders buttons in brackets; a task in processing offers Выполнено but not
                // Принять.
                app.WaitShown("[Выполнено]");
                Assert.DoesNotContain("[Принять]", AndroidDevice.Show());
                AndroidDevice.Tap("Выполнено");
                app.WaitGone("З-002");
                // After Выполнено, З-002 leaves the list, and the other account sees it under
                // control with state 4 replaced by 16.
                Assert.Equal(16, app.ServerState("api/mobile/task/control", "З-002", "petrov"));

                // With the server stopped, Выполнено still goes back to the list but must raise an
                // error alert and leave З-001 listed; output is read from the saved length so that
                // earlier alerts do not count.
                app.Server.StopAsync().Wait();
                AndroidDevice.Tap("З-001");
                app.WaitShown("[Выполнено]");
                var shown = app.Output.Length;
                AndroidDevice.Tap("Выполнено");
                app.WaitFor<DoingTasksPage>();
                Assert.True(AndroidDevice.WaitFor(() => app.Output.Substring(shown).Contains("Alert: Ошибка")));
                Assert.Contains("З-001", AndroidDevice.Show());
            }
        }

        [Fact]
        public void ControlAndApprovalButtonsFollowStatusAndAction()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Controlling, "З-005");
                AndroidDevice.Tap("З-005");
                app.WaitShown("Исполнитель:");
                // A task under control offers Завершить; Отклонить must change its server state to
                // 8, which is polled until it does.
                Assert.Contains("[Завершить]", AndroidDevice.Show());
                AndroidDevice.Tap("Отклонить");
                Assert.True(AndroidDevice.WaitFor(() => app.ServerState("api/mobile/task/control", "З-005") == 8));

                app.WaitFor<ControlTasksPage>();
                AndroidDevice.Tap("З-009");
                app.WaitShown("Счета за декабрь.");
                AndroidDevice.Tap("Завершить");
                app.WaitGone("З-009");
                // Завершить removes З-009 from the server's control list entirely, so ServerState
                // returns null.
                Assert.Null(app.ServerState("api/mobile/task/control", "З-009"));

                AndroidDevice.Tap("З-008");
                // З-008 offers Отменить instead of Отклонить, and cancelling removes it from the
                // doing list of the account it was given to.
                app.WaitShown("[Отменить]");
                Assert.DoesNotContain("[Отклонить]", AndroidDevice.Show());
                AndroidDevice.Tap("Отменить");
                app.WaitGone("З-008");
                Assert.Null(app.ServerState("api/mobile/task/doing", "З-008", "sidorova"));

                // In Approving, Д-101 offers Согласовать and Отклонить, while Д-102 only offers
                // Ознакомлен; after both are acted on, the server's approval list must be empty.
                app.ShowSection(MenuType.Approving, "Д-101");
                AndroidDevice.Tap("Д-101");
                app.WaitShown("[Согласовать]");
                AndroidDevice.Tap("Отклонить");
                app.WaitGone("Д-101");
                AndroidDevice.Tap("Д-102");
                app.WaitShown("[Ознакомлен]");
                Assert.DoesNotContain("[Отклонить]", AndroidDevice.Show());
                AndroidDevice.Tap("Ознакомлен");
                app.WaitGone("Д-102");
                Assert.True(AndroidDevice.WaitFor(() => app.Ask("api/mobile/task/approve") == "[]"));
            }
        }

        [Fact]
        public void CommentIsSentAndShownInTheReloadedDetailButNotWhenEmpty()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Idle, "З-001");
                AndroidDevice.Tap("З-001");
                app.WaitShown("[Добавить]");
                AndroidDevice.Tap("Добавить");
                app.WaitFor<TaskAddComment>();
                // An empty comment must keep the comment page open; the sleep leaves time for any
                // navigation before the check.
                AndroidDevice.Tap("Отправить");
                System.Threading.Thread.Sleep(300);
                Assert.IsType<TaskAddComment>(AndroidDevice.Visible);
                AndroidDevice.Type("Editor", "Срок понятен");
                AndroidDevice.Tap("Отправить");
                app.WaitFor<TaskDetailPage>();
                // The detail page reloads and shows the new comment prefixed with its author's
                // full name.
                app.WaitShown("Иванов Иван Иванович: Срок понятен");
            }
        }

        [Fact]
        public void NewTaskFromTheAddButtonAppearsInTheControlListAndMissingFieldsAlert()
        {
            using (var app = new AppHarness())
            {
                app.SignInToRoot();
                app.ShowSection(MenuType.Controlling, "З-004");
                // The add button is found by its image name.
                AndroidDevice.Tap("fab_add.png");
                app.WaitFor<TaskCreate>();
                app.WaitShown("Петров Пётр Петрович");
                // A deadline and a time alone are not enough: without a subject and a respondent
                // the form alerts about missing required fields.
                AndroidDevice.Type("editorDeadline", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                AndroidDevice.Type("editorTimeline", "12:00");
                AndroidDevice.Tap("Создать");
                Assert.True(AndroidDevice.WaitFor(() => app.Output.Contains("Alert: Ошибка: Не заполнены обязательные поля.")));

                AndroidDevice.Type("editorSubject", "Купить картридж");
                AndroidDevice.Type("editorRespondent", "Петров Пётр Петрович");
                // Midnight today is already past while the test runs, so the deadline check
                // rejects it.
                AndroidDevice.Type("editorDeadline", DateTime.Today.ToString("yyyy-MM-dd"));
                AndroidDevice.Type("editorTimeline", "00:00");
                AndroidDevice.Tap("Создать");
                Assert.True(AndroidDevice.WaitFor(() => app.Output.Contains("Alert: Ошибка: Крайний срок не может быть раньше текущего времени.")));

                // With tomorrow's date the task is created and shown in the control list, and the
                // respondent's new list on the server holds it as З-010 with state 2.
                AndroidDevice.Type("editorDeadline", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                AndroidDevice.Tap("Создать");
                app.WaitFor<ControlTasksPage>();
                app.WaitShown("Купить картридж");
                Assert.Equal(2, app.ServerState("api/mobile/task/new", "З-010", "petrov"));
            }
        }
    }
}
