namespace AlleTia.Tasks.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Models;
    using Services;
    using Xamarin.Forms;
    using ViewModels.Base;

    /// <summary>
    /// Документы мои
    /// </summary>
    public abstract class DocsViewModel : BaseViewModel, IDisposable
    {
        #region private interfaces
        private IAuthenticationService m_AuthenticationService;
        #endregion

        #region private properties
        private ObservableCollection<DocItem> m_Docs;
        #endregion

        #region protected interfaces
        /// <summary>
        /// сервис работы с данными
        /// </summary>
        protected IDataService m_DataClient;
        #endregion
        /// <summary>
        /// конструктор
        /// </summary>
        public DocsViewModel()
        {
            // Both services are fetched as global instances, so every view model shares the same
            // authentication and data clients.
            m_AuthenticationService = DependencyService.Get<IAuthenticationService>(DependencyFetchTarget.GlobalInstance);
            m_DataClient = DependencyService.Get<IDataService>(DependencyFetchTarget.GlobalInstance);
            LoadDataCommand = new Command(async () => await InitDataCommand());
            // The can-execute check reads IsBusy, but it is only re-evaluated when
            // ChangeCanExecute is raised in LoadRefreshCommand.
            RefreshCommand = new Command(LoadRefreshCommand, () => { return !IsBusy; });
            this.Docs = new ObservableCollection<DocItem>();
            // This virtual call runs from the base constructor, so overrides execute before any
            // derived constructor body and must not rely on fields set there.
            SubscribeEvents();
            this.IsInitialized = false;
        }
        /// <summary>
        /// Флаг доступности кнопки "Добавить"
        /// </summary>
        public abstract bool AddVisible { get; }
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
        protected virtual async Task InitData(string filter = null)
        { }
        /// <summary>
        /// перезагрузка данных
        /// </summary>
        /// <returns></returns>
        protected virtual async Task RefreshData()
        { }
        #endregion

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
        /// перечень документов
        /// </summary>
        public ObservableCollection<DocItem> Docs
        {
            get
            {
                return m_Docs;
            }
            set
            {
                SetProperty<ObservableCollection<DocItem>>(ref m_Docs, value);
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
        public async Task InitDataCommand()
        {
            // IsBusy keeps loads from overlapping; a call made while another runs returns at once
            // without loading.
            if (IsBusy)
                return;
            IsBusy = true;
            // Called without a filter, so the full document list is loaded.
            await InitData();
            IsBusy = false;
        }
        /// <summary>
        /// комманда обновления данных
        /// </summary>
        public async void LoadRefreshCommand()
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
        /// Поиск документов
        /// </summary>
        /// <param name="find">подстрока для поиска</param>
        public async Task Find(string find)
        {
            if (IsBusy)
                return;
            // An empty search string does nothing and the current list stays as it is.
            if (find.IsEmpty())
                return;
            IsBusy = true;
            // The search text goes to InitData as its filter, and the result replaces the whole
            // list.
            await InitData(find);
            IsBusy = false;
        }
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            // Handlers are removed first so that no handler touches Docs after it is cleared and
            // set to null.
            this.UnSubscribeEvents();
            // Items are cleared before the property is nulled so bound views are first told the
            // list is empty.
            this.m_Docs.Clear();
            this.Docs = null;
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
    /// Мои документы
    /// </summary>
    public class MyDocsViewModel : DocsViewModel
    {
        #region constructors
        /// <summary>
        /// конструктор
        /// </summary>
        public MyDocsViewModel()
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
        /// инициализация событий
        /// </summary>
        protected override void SubscribeEvents()
        {
            Title = "Документы";
            Icon = new FileImageSource { File = "documents.png" };
        }
        /// <summary>
        /// Отмена регистрации обработчиков событий
        /// </summary>
        protected override void UnSubscribeEvents()
        { }
        /// <summary>
        /// загрузка данных с сервиса
        /// </summary>
        /// <returns></returns>
        protected override async Task InitData(string filter = null)
        {
            // Assigning a new collection raises a property change, so bound views switch to the
            // new list; search results arrive the same way.
            this.Docs = (await m_DataClient.GetDocsAsync(filter)).ToObservableCollection();
            this.IsInitialized = true;
        }
        /// <summary>
        /// перезагрузка данных
        /// </summary>
        /// <returns></returns>
        protected override async Task RefreshData()
        {
            // Refresh keeps the same collection and refills it, always with a null filter, so the
            // results of an earlier search are replaced by the full list.
            this.Docs.Clear();
            this.Docs.AddRange(await m_DataClient.GetDocsAsync(null));
        }
    }
}
