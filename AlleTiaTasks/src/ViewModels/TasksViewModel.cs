namespace AlleTia.Tasks.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Models;
    using Services;
    using Statics;
    using Xamarin.Forms;
    using ViewModels.Base;

    /// <summary>
    /// Мои задачи
    /// </summary>
    public abstract class TasksViewModel : BaseViewModel, IDisposable
    {
        #region private interfaces
        private IAuthenticationService m_AuthenticationService;
        #endregion

        #region private properties
        private ObservableCollection<TaskItem> m_Tasks;
        #endregion

        #region protected interfaces
        /// <summary>
        /// сервис работы с задачами
        /// </summary>
        protected IDataService m_DataClient;
        #endregion
        /// <summary>
        /// конструктор
        /// </summary>
        public TasksViewModel()
        {
            this.m_AuthenticationService = DependencyService.Get<IAuthenticationService>(DependencyFetchTarget.GlobalInstance);
            this.m_DataClient = DependencyService.Get<IDataService>(DependencyFetchTarget.GlobalInstance);
            LoadDataCommand = new Command(async () => await OnLoadData());
            RefreshCommand = new Command(OnRefreshData, () => { return !IsBusy; });
            this.Tasks = new ObservableCollection<TaskItem>();
            // Subclasses register MessagingCenter handlers with this instance as subscriber; they
            // stay active until Dispose calls UnSubscribeEvents.
            SubscribeEvents();
            this.IsInitialized = false;
        }
        /// <summary>
        /// Флаг доступности кнопки "Добавить"
        /// </summary>
        public abstract bool AddVisible { get; }
        /// <summary>
        /// статус задачи
        /// </summary>
        public abstract Status Status { get; }
        #region virtual methods
        /// <summary>
        /// инициализация событий
        /// </summary>
        protected virtual void SubscribeEvents()
        { }
        /// <summary>
        /// загрузка данных с сервиса
        /// </summary>
        /// <returns></returns>
        protected virtual async Task InitData()
        { }
        /// <summary>
        /// перезагрузка данных
        /// </summary>
        /// <returns></returns>
        protected virtual async Task RefreshData()
        { }
        #endregion
        /// <summary>
        /// Удаление задачи из списка при смене состояния
        /// </summary>
        /// <param name="item">объект задачи</param>
        /// <param name="newState">новый статус задачи</param>
        protected async void RemoveTask(TaskItem item, TaskState newState)
        {
            // Only tasks still in this list are removed and sent to the service, so a message
            // about a task held by another list is ignored here.
            if (m_Tasks.Contains(item))
            {
                // The task leaves the list only after the service confirms the new state, so a
                // failed change keeps it where the server still has it.
                if (await m_DataClient.ChangeStateAsync(item, newState))
                    m_Tasks.Remove(item);
            }
        }
        #region public properties
        /// <summary>
        /// Авторизован
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return m_AuthenticationService.IsAuthenticated;
            }
        }
        /// <summary>
        /// перечень задач
        /// </summary>
        public ObservableCollection<TaskItem> Tasks
        {
            get
            {
                return m_Tasks;
            }
            set
            {
                SetProperty<ObservableCollection<TaskItem>>(ref m_Tasks, value);
            }
        }
        #endregion

        #region public interfaces
        /// <summary>
        /// комманда загрузки данных
        /// </summary>
        public Command LoadDataCommand { get; private set; }
        /// <summary>
        /// комманда обновления данных
        /// </summary>
        public Command RefreshCommand { get; private set; }
        #endregion

        #region public methods
        /// <summary>
        /// комманда загрузки данных
        /// </summary>
        public async Task OnLoadData()
        {
            // IsBusy keeps loads from overlapping; a call made while another runs returns at once.
            if (IsBusy)
                return;
            IsBusy = true;
            await InitData();
            IsBusy = false;
        }
        /// <summary>
        /// комманда обновления данных
        /// </summary>
        public async void OnRefreshData()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            // Raised before and after the refresh so bound controls see the command turn disabled
            // and then enabled again.
            RefreshCommand.ChangeCanExecute();
            await RefreshData();
            IsBusy = false;
            RefreshCommand.ChangeCanExecute();
        }
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            // Handlers are removed first so that no message reaches this instance after Tasks is
            // cleared and set to null.
            UnSubscribeEvents();
            this.m_Tasks.Clear();
            this.Tasks = null;
            this.IsInitialized = false;
            this.LoadDataCommand = null;
            this.RefreshCommand = null;
        }
        /// <summary>
        /// Отмена регистрации обработчиков событий
        /// </summary>
        protected abstract void UnSubscribeEvents();
        #endregion
    }

    /// <summary>
    /// Мои задачи: новые
    /// </summary>
    public class IdleTasksViewModel : TasksViewModel
    {
        #region constructors
        /// <summary>
        /// конструктор
        /// </summary>
        public IdleTasksViewModel()
            : base()
        { }
        #endregion
        /// <summary>
        /// Флаг доступности кнопки "Добавить"
        /// </summary>
        public override bool AddVisible
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// статус задачи
        /// </summary>
        public override Status Status
        {
            get
            {
                return Status.Idle;
            }
        }
        /// <summary>
        /// инициализация событий
        /// </summary>
        protected override void SubscribeEvents()
        {
            Title = "Новые";
            Icon = new FileImageSource { File = "sales.png" };
            // Both this list and the Doing list handle TASK_ACCEPTED: this one removes the task
            // and the other adds it, so one message moves the task between them.
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_ACCEPTED, (task) => RemoveTask(task, TaskState.Accepted));
            // TASK_DONE reaches both lists, and each removes only tasks in the states it checks
            // for.
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_DONE, (task) => DoneTask(task));
        }
        protected override void UnSubscribeEvents()
        {
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_ACCEPTED);
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_DONE);
        }
        /// <summary>
        /// загрузка данных с сервиса
        /// </summary>
        /// <returns></returns>
        protected override async Task InitData()
        {
            // Assigning a new collection raises a property change, so bound views switch to the
            // loaded list.
            this.Tasks = (await m_DataClient.GetTasksAsync(Status.Idle)).ToObservableCollection();
            this.IsInitialized = true;
        }
        /// <summary>
        /// перезагрузка данных
        /// </summary>
        /// <returns></returns>
        protected override async Task RefreshData()
        {
            // Refresh keeps the same collection instance and refills it.
            this.Tasks.Clear();
            this.Tasks.AddRange(await m_DataClient.GetTasksAsync(Status.Idle));
        }
        private void DoneTask(TaskItem item)
        {
            // Only Idle tasks are removed here; RemoveTask also skips tasks not in this
            // list.
            if (item.State == (int)TaskState.Idle)
                RemoveTask(item, TaskState.Done);
        }
    }

    /// <summary>
    /// Мои задачи: в работе
    /// </summary>
    public class DoingTasksViewModel : TasksViewModel
    {
        #region constructors
        /// <summary>
        /// конструктор
        /// </summary>
        public DoingTasksViewModel()
            : base()
        { }
        #endregion
        /// <summary>
        /// Флаг доступности кнопки "Добавить"
        /// </summary>
        public override bool AddVisible
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// статус задачи
        /// </summary>
        public override Status Status
        {
            get
            {
                return Status.Doing;
            }
        }
        /// <summary>
        /// инициализация событий
        /// </summary>
        protected override void SubscribeEvents()
        {
            Title = "В работе";
            Icon = new FileImageSource { File = "customers.png" };
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_ACCEPTED, (task) => AcceptTask(task));
            MessagingCenter.Subscribe<TaskItem>(this, MessagingServiceConstants.TASK_DONE, (task) => DoneTask(task));
        }
        protected override void UnSubscribeEvents()
        {
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_ACCEPTED);
            MessagingCenter.Unsubscribe<TaskItem>(this, MessagingServiceConstants.TASK_DONE);
        }
        /// <summary>
        /// загрузка данных с сервиса
        /// </summary>
        /// <returns></returns>
        protected override async Task InitData()
        {
            this.Tasks = (await m_DataClient.GetTasksAsync(Status.Doing)).ToObservableCollection();
            this.IsInitialized = true;
        }
        /// <summary>
        /// перезагрузка данных
        /// </summary>
        /// <returns></returns>
        protected override async Task RefreshData()
        {
            this.Tasks.Clear();
            this.Tasks.AddRange(await m_DataClient.GetTasksAsync(Status.Doing));
        }
        private void AcceptTask(TaskItem item)
        {
            if (!this.Tasks.Contains(item))
            {
                // The task is set to Accepted before it is added, so DoneTask in this list will
                // match it later.
                item.State = (int)TaskState.Accepted;
                this.Tasks.Add(item);
                // The list is rebuilt sorted by Deadline, which replaces the collection instance;
                // loads and refreshes keep the order returned by the data service.
                this.Tasks = new ObservableCollection<TaskItem>(this.Tasks.OrderBy(t => t.Deadline));
            }
        }
        private void DoneTask(TaskItem item)
        {
            // Accepted and Processing tasks are removed; any other state leaves the list unchanged.
            if ((item.State == (int)TaskState.Accepted) || (item.State == (int)TaskState.Processing))
                RemoveTask(item, TaskState.Done);
        }
    }
}
