/*
 * Tab view models for tasks under control and for documents awaiting approval, plus the login
 * screen model. The two tab models react to MessagingCenter messages that carry a TaskItem. The
 * handlers shown here call the data service through m_DataClient and change Tasks only when the
 * call returns true; CreateTask is the exception and adds its item directly. InitData replaces
 * Tasks with a fresh collection and marks the model initialized, while RefreshData empties and
 * refills the existing one. LoginViewModel preloads saved connection settings and resets the
 * authentication cookie when it is created.
 */
using AlleTia.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AlleTia.Tasks.Helpers;
using AlleTia.Tasks.Statics;
using AlleTia.Tasks.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using AlleTia.Tasks.ViewModels.Base;
using System.Xml.Linq;
using AlleTia.Tasks.Services;

namespace AlleTia.Tasks.ViewModels
{
    public class ControlTasksViewModel : TasksViewModel
    {
        public ControlTasksViewModel() : base() { }
        public override bool AddVisible { get { return true; } }
        public override Status Status { get { return Status.Control; } }

        //// Подписки
        protected override void SubscribeEvents()
        {
            // Subscriptions use this as the subscriber, so UnSubscribeEvents must remove the same
            // four message keys.
            Title = "На контроле";
            Icon = new FileImageSource { File = "products.png" };

            // Выполнение
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_PROCESSING,
                task => ProcessingTask(task));

            // Решение
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_CLOSED,
                task => RemoveTask(task, TaskState.Closed));

            // Отклонение
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_CANCEL,
                task => RemoveTask(task, TaskState.Canceled));

            // Новые задачи
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_NEW,
                task => CreateTask(task));
        }

        // Отписки
        protected override void UnSubscribeEvents()
        {
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_PROCESSING);
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_CLOSED);
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_CANCEL);
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_NEW);
        }

        // Инициализация списка
        protected override async Task InitData()
        {
            // Replaces the whole collection, then marks the list loaded; a failed request yields
            // an empty list from the service, so the model still ends initialized.
            Tasks = (await m_DataClient.GetTasksAsync(Status.Control)).ToObservableCollection();
            IsInitialized = true;
        }

        // Обновление данных
        protected override async Task RefreshData()
        {
            // Clears first, so the list stays empty while the request is awaited, and it stays
            // empty if the request fails.
            Tasks.Clear();
            Tasks.AddRange(await m_DataClient.GetTasksAsync(Status.Control));
        }

        // Выполнение
        async void ProcessingTask(TaskItem item)
        {
            // Local state changes only when the server returns true; on failure the data service
            // has already shown an alert.
            if (await m_DataClient.ChangeStateAsync(item, TaskState.Processing))
            {
                item.State = (int)TaskState.Processing;
                // IndexOf relies on TaskItem equality; an item not found in this list is appended.
                var index = Tasks.IndexOf(item);
                if (index >= 0)
                    Tasks[index] = item;
                else Tasks.Add(item);
                // ObservableCollection has no sort, so a new collection ordered by Deadline
                // replaces Tasks.
                Tasks = new ObservableCollection<TaskItem>(Tasks.OrderBy(t => t.Deadline));
            }
        }

        // Новая задача
        void CreateTask(TaskItem item)
        {
            // No server call here, because the message already carries the created task.
            var index = Tasks.IndexOf(item);
            if (index >= 0)
                Tasks[index] = item;
            else Tasks.Add(item);
            Tasks = new ObservableCollection<TaskItem>(Tasks.OrderBy(t => t.Deadline));
        }

    }

    public class ApprovingTasksViewModel : TasksViewModel
    {
        public ApprovingTasksViewModel() : base() { }
        public override bool AddVisible { get { return false; } }
        public override Status Status { get { return Status.Approving; } }

        //// Подписки
        protected override void SubscribeEvents()
        {
            // This model also subscribes to TASK_CANCEL and TASK_CLOSED, as ControlTasksViewModel
            // does, so one message can reach both lists.
            Title = "Согласование";
            Icon = new FileImageSource { File = "about.png" };

            // Отменить (отклонить документ)
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_CANCEL,
                task => RejectTask(task));

            // Исполнить (подтвердить документ)
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_CLOSED,
                task => DoneTask(task));
        }

        // Отписки
        protected override void UnSubscribeEvents()
        {
            // Removes exactly the two keys subscribed above.
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_CANCEL);
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_CLOSED);
        }

        // Инициализация списка
        protected override async Task InitData()
        {
            // Loads the approval list and marks it initialized, even when the service returned an
            // empty list after a failure.
            Tasks = (await m_DataClient.GetTasksAsync(Status.Approving)).ToObservableCollection();
            IsInitialized = true;
        }

        // Обновление данных
        protected override async Task RefreshData()
        {
            Tasks.Clear();
            Tasks.AddRange(await m_DataClient.GetTasksAsync(Status.Approving));
        }

        // Не согласовать документ
        async void RejectTask(TaskItem item)
        {
            // The Contains check skips items from other lists, so a message meant for another tab
            // sends no document request from here.
            if (Tasks.Contains(item))
                if (await m_DataClient.ProcessDocumentAsync(item, false))
                    Tasks.Remove(item); 
        }

        // Исполнить
        async void DoneTask(TaskItem item)
        {
            // Approves instead of rejecting; the item is removed only if the server returns true.
            if (Tasks.Contains(item))
                if (await m_DataClient.ProcessDocumentAsync(item, true))
                    Tasks.Remove(item); 
        }

    }

    public class LoginViewModel : BaseViewModel
    {
        #region Properties

        // Номер версии
        public string Version
        {
            get { return ProductInfo.SatelliteContractVersion.TrimEnd(".0".ToCharArray()); }
        }

        // Адрес сервера
        public string Uri { get; set; }

        // Логин
        public string Username { get; set; }

        // Пароль
        public string Password { get; set; }

        // Флаг
        bool m_IsPresentingLoginUI;
        public bool IsPresentingLoginUI
        {
            get { return m_IsPresentingLoginUI; }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged, unlike
                // SetProperty.
                m_IsPresentingLoginUI = value;
                OnPropertyChanged("IsPresentingLoginUI");
            }
        }

        #endregion

        /// <summary>
        /// Values are copied from Settings once, here; Uri, Username and Password raise no change
        /// notifications, so later code changes to them do not reach bindings.
        /// </summary>
        public LoginViewModel() : base()
        {
            // With the trimmed version this reads "AlleTia: Задачи v6.8".
            Title = "AlleTia: Задачи v" + Version;
            Uri = Settings.Uri;
            Username = Settings.User;
            Password = Settings.Password;

            // Обнулить состояние аутентификации
            NetExtention.ResetCookie(Settings.Cookie);
        }
    }
}
