/*
 * Holds the detail screen for one task opened from a list with a given status. The constructor
 * derives the person caption and the captions and visibility of two action buttons from that
 * status and the task's state. LoadData then fetches the detail from the data service, fills
 * description, person and files, and for approval lists re-derives the buttons from the detail's
 * Action. LeftProcess and RightProcess change nothing themselves; they broadcast the task through
 * MessagingCenter under a key chosen from the same status and state. SendComment needs a loaded
 * detail and reloads after success, and OpenFile passes a file's bytes to a platform handler.
 */
namespace AlleTia.Tasks.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Models;
    using Services;
    using Statics;
    using Xamarin.Forms;
    using ViewModels.Base;

    /// <summary>
    /// ViewModel для TaskDetailViewModel
    /// </summary>
    public class TaskDetailViewModel : BaseViewModel
    {
        #region private interfaces
        private IAuthenticationService m_AuthenticationService;
        private IDataService m_DataClient;
        #endregion

        #region private interfaces
        /// <summary>
        /// The task and the status of the list it came from are fixed for the life of this view
        /// model, and every caption rule and message choice below is derived from this pair.
        /// </summary>
        private TaskItem m_Task;
        private Status m_Status;
        #endregion

        #region private properties
        /// <summary>
        /// Latest detail from the service. It is null until LoadData succeeds, and SendComment does
        /// nothing while it is null.
        /// </summary>
        private TaskDetail m_Detail;

        private string m_Supervisor;
        private string m_Description;
        private ObservableCollection<FileItem> m_Files;

        private string m_LeftActionText;
        private bool m_LeftActionVisible;
        private string m_RightActionText;
        #endregion

        /// <summary>
        /// конструктор
        /// </summary>
        public TaskDetailViewModel(TaskItem task, Status status)
        {
            m_AuthenticationService = DependencyService.Get<IAuthenticationService>(DependencyFetchTarget.GlobalInstance);
            m_DataClient = DependencyService.Get<IDataService>(DependencyFetchTarget.GlobalInstance);
            m_Task = task;
            m_Status = status;
            // Backing fields are set directly because no view is bound yet. LoadData later goes
            // through the properties so that bound buttons update.
            m_LeftActionText = "Принять";
            m_LeftActionVisible = false;
            // This default depends only on Done; the second switch below overwrites it for
            // every status except Control.
            m_RightActionText = m_Task.State == (int)TaskState.Done ? "Завершить" : "Отменить";
            PersonTitle = "Инициатор:";
            Title = m_Task.Number;
            // The command parameter is the tapped item, and OpenFile ignores anything that is not
            // a FileItem.
            OpenFileCommand = new Command(async (item) => await OpenFile(item));
            // Idle always shows the left button with the accept caption; Approving and Control
            // relabel it to reject and show it only for Done; Doing leaves it hidden.
            switch (m_Status)
            {
                case Status.Idle:
                    m_LeftActionVisible = true;
                    break;
                case Status.Approving:
                case Status.Control:
                    m_LeftActionText = "Отклонить";
                    m_LeftActionVisible = m_Task.State == (int)TaskState.Done;
                    break;
            }
            // Worked cases: Idle gives a visible left "Принять" and a right "Выполнено". Approving
            // with a Done task gives a visible left "Отклонить" and a right "Выполнено". Control
            // with a Done task gives a visible left "Отклонить", a right "Завершить" and the
            // person caption "Исполнитель:".
            switch (m_Status)
            {
                case Status.Idle:
                case Status.Doing:
                case Status.Approving:
                    m_RightActionText = "Выполнено";
                    break;
                case Status.Control:
                    PersonTitle = "Исполнитель:";
                    break;
            }
        }
        #region public properties
        /// <summary>
        /// текущая задача
        /// </summary>
        public TaskItem Task
        {
            get
            {
                return m_Task;
            }
        }
        /// <summary>
        /// Тема задача
        /// </summary>
        public string Subject
        {
            get
            {
                return m_Task.Subject;
            }
        }
        /// <summary>
        /// Срок выполнения
        /// </summary>
        public System.DateTime? Deadline
        {
            get
            {
                return m_Task.Deadline;
            }
        }
        /// <summary>
        /// Состояние задачи
        /// </summary>
        public string StateName
        {
            get
            {
                // State is stored as an int and cast to TaskState here. Any state other than the
                // three listed, such as Idle, yields an empty string.
                switch ((TaskState)m_Task.State)
                {
                    case TaskState.Accepted: return "принята";
                    case TaskState.Processing: return "выполняется";
                    case TaskState.Done: return "выполнена";
                    default: return string.Empty;
                }
            }
        }
        /// <summary>
        /// Загологовок фамилии лица
        /// </summary>
        public string PersonTitle { get; private set; }
        /// <summary>
        /// Фамилия лица
        /// </summary>
        public string Person
        {
            get
            {
                return m_Supervisor;
            }
            set
            {
                SetProperty<string>(ref m_Supervisor, value);
            }
        }
        /// <summary>
        /// Описание
        /// </summary>
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                SetProperty<string>(ref m_Description, value);
            }
        }
        /// <summary>
        /// файлы
        /// </summary>
        public ObservableCollection<FileItem> Files
        {
            get
            {
                return m_Files;
            }
            set
            {
                SetProperty<ObservableCollection<FileItem>>(ref m_Files, value);
                // HasFiles is computed from Files and has no backing field, so its change must be
                // raised by hand whenever Files is replaced.
                OnPropertyChanged("HasFiles");
            }
        }
        /// <summary>
        /// Наличие файлов
        /// </summary>
        public bool HasFiles
        {
            get
            {
                // This is false before the first load, when Files is null, and also when the
                // detail lists no files.
                return (Files != null) && (Files.Count > 0);
            }
        }
        /// <summary>
        /// Caption левой кнопки
        /// </summary>
        public string LeftActionText
        {
            get
            {
                return m_LeftActionText;
            }
            set
            {
                SetProperty<string>(ref m_LeftActionText, value);
            }
        }
        /// <summary>
        /// Видимость левой кнопки
        /// </summary>
        public bool LeftActionVisible
        {
            get
            {
                return m_LeftActionVisible;
            }
            set
            {
                SetProperty<bool>(ref m_LeftActionVisible, value);
            }
        }
        /// <summary>
        /// Caption правой кнопки
        /// </summary>
        public string RightActionText
        {
            get
            {
                return m_RightActionText;
            }
            set
            {
                SetProperty<string>(ref m_RightActionText, value);
            }
        }
        #endregion

        #region commands
        /// <summary>
        /// Добавление комментария
        /// </summary>
        public ICommand AddCommentCommand { get; set; }
        /// <summary>
        /// Открытие файла
        /// </summary>
        public ICommand OpenFileCommand { get; set; }
        /// <summary>
        /// Комманда нажатия левой кнопки
        /// </summary>
        public ICommand LeftActionCommand { get; set; }
        /// <summary>
        /// Комманда нажатия правой кнопки
        /// </summary>
        public ICommand RightActionCommand { get; set; }
        #endregion

        #region private methods
        /// <summary>
        /// Maps the detail's Action keyword to the right-button caption for approval lists.
        /// Matching ignores case, and null or any unknown keyword falls back to "Выполнено".
        /// </summary>
        private string GetActionCaption(string value)
        {
            switch (value?.ToLower())
            {
                case "prepare": return "Подготовлено";
                case "review": return "Рассмотрено";
                case "statement": return "Утвердить";
                case "approval": return "Согласовать";
                case "signing": return "Подписать";
                case "process": return "Исполнено";
                case "acquaintance": return "Ознакомлен";
                default: return "Выполнено";
            }
        }
        /// <summary>
        /// Only statement, approval and signing show the left button; null and every other keyword
        /// hide it. For example, "Signing" shows it, with "Подписать" on the right.
        /// </summary>
        private bool GetActionVisible(string value)
        {
            switch (value?.ToLower())
            {
                case "statement":
                case "approval":
                case "signing":
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Загрузка данных
        /// </summary>
        /// <returns></returns>
        public async Task LoadData()
        {
            // When the user is not authenticated, nothing is requested and the view keeps the
            // values set by the constructor.
            if (m_AuthenticationService.IsAuthenticated)
            {
                // A second call while a load is still awaiting returns at once instead of starting
                // a parallel request.
                if (IsBusy)
                    return;
                IsBusy = true;
                // m_Detail is replaced on every load. If the service returns null, the visible
                // fields keep their previous values, but SendComment stops working until a later
                // load succeeds.
                m_Detail = await m_DataClient.GetDetailAsync(m_Task, m_Status);
                if (m_Detail != null)
                {
                    Description = m_Detail.Description;
                    Person = m_Detail.Supervisor;
                    Files = new ObservableCollection<FileItem>(m_Detail.Files);
                    // Only approval lists take their buttons from Action, and this overwrites the
                    // constructor's visibility. An approval task that is not Done can therefore
                    // still show the left button for statement, approval or signing.
                    if (m_Status == Status.Approving)
                    {
                        LeftActionVisible = GetActionVisible(m_Detail.Action);
                        RightActionText = GetActionCaption(m_Detail.Action);
                    }
                }
                IsBusy = false;
            }
        }
        /// <summary>
        /// Отправка комментария
        /// </summary>
        /// <returns></returns>
        public async Task SendComment(string comment)
        {
            if (m_Detail == null)
                return;
            // The approve flag sent to the service is true exactly when the detail's Action is
            // empty by IsEmpty.
            var approve = m_Detail.Action.IsEmpty();
            var result = await m_DataClient.SendCommentAsync(m_Task, comment, approve);
            // On success the detail is fetched again, so description, person and files refresh. A
            // false result leaves the screen as it was.
            if (result)
                await LoadData();
        }
        /// <summary>
        /// Отправка на левую кнопку
        /// </summary>
        public void LeftProcess()
        {
            // For approval lists the left button broadcasts cancel regardless of the task state or
            // the Action.
            if (m_Status == Status.Approving)
            {
                // лист согласования => отменяем
                MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_CANCEL);
                return;
            }
            // Idle sends accept; Control sends processing only for Done; Doing sends nothing.
            switch (m_Status)
            {
                // No state is changed here directly: subscribers such as the new-tasks list
                // receive the TaskItem and call the data service themselves.
                case Status.Idle: MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_ACCEPTED); break;
                case Status.Control:
                    if (m_Task.State == (int)TaskState.Done)
                        MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_PROCESSING);
                    break;
            }
        }
        /// <summary>
        /// Отправка на правую кнопку
        /// </summary>
        public void RightProcess()
        {
            // Approval lists always broadcast close from the right button, whichever caption
            // GetActionCaption chose.
            if (m_Status == Status.Approving)
            {
                MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_CLOSED);
                return;
            }
            switch (m_Status)
            {
                case Status.Idle:
                case Status.Doing:
                    // Idle and Doing both report done, and each subscribing list's DoneTask then
                    // checks the task's state to decide whether the task leaves that list.
                    MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_DONE);
                    break;
                // This branch covers Control: Done sends close, any other state sends cancel.
                default:
                    if (m_Task.State == (int)TaskState.Done)
                        MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_CLOSED);
                    else
                        MessagingCenter.Send<TaskItem>(m_Task, MessagingServiceConstants.TASK_CANCEL);
                    break;
            }
        }
        /// <summary>
        /// Открытие файла
        /// </summary>
        /// <returns></returns>
        public async Task OpenFile(object item)
        {
            // The command parameter is untyped, so a null or non-FileItem argument does nothing.
            if (item is FileItem file)
            {
                var content = await m_DataClient.GetFileContentAsync(file.ID);
                if (content == null)
                    return; // выход из за отсутствия данных
                if (content.Length == 0)
                    return; // выход из за отсутствия данных
                // The platform file handler is looked up on each call. When none is registered,
                // the fetched content is dropped without opening anything.
                var routines = DependencyService.Get<IFileRoutines>(DependencyFetchTarget.GlobalInstance);
                if (routines != null)
                    routines.OpenFile(file.FileName, content);
            }
        }
        #endregion
    }
}
