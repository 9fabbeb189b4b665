/*
 * View model for one document's detail screen. The constructor takes a list DocItem, whose number,
 * subject and date are available at once. LoadData then fetches the DocDetail from IDataService
 * and copies state, side, amount and files into bindable properties. OpenFileCommand fetches a
 * file's bytes and hands them to the platform's IFileRoutines.
 */
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Services;
using AlleTia.Tasks.ViewModels.Base;
using AlleTia.Tasks.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlleTia.Tasks.ViewModels
{
    public class DocDetailViewModel : BaseViewModel
    {
        private IDataService m_DataClient;
        private DocItem m_Doc;
        private DocDetail m_Detail;

        private string m_StateName;
        private string m_Side;
        private double? m_Summa;
        private System.Collections.ObjectModel.ObservableCollection<FileItem> m_Files;

        public DocDetailViewModel(DocItem doc)
        {
            m_DataClient = DependencyService.Get<IDataService>();

            m_Doc = doc;

            Title = m_Doc.Number;

            // The command passes the bound item to OpenFile untyped.
            OpenFileCommand = new Command(async item => await OpenFile(item));
        }

        public DocItem Doc => m_Doc;
        public string Subject => m_Doc.Subject;
        public DateTime? Date => m_Doc.Date;

        public string StateName
        {
            get => m_StateName;
            set => SetProperty(ref m_StateName, value);
        }

        public string Side
        {
            get => m_Side;
            set => SetProperty(ref m_Side, value);
        }

        public double? Summa
        {
            get => m_Summa;
            set => SetProperty(ref m_Summa, value);
        }

        public System.Collections.ObjectModel.ObservableCollection<FileItem> Files
        {
            get => m_Files;
            set
            {
                SetProperty(ref m_Files, value);
                // HasFiles is computed, so its change must be raised whenever the collection is
                // replaced.
                OnPropertyChanged(nameof(HasFiles));
            }
        }

        /// <summary>
        /// A null collection compares as false.
        /// </summary>
        public bool HasFiles => Files?.Count > 0;

        public ICommand AddCommentCommand { get; set; }
        public ICommand OpenFileCommand { get; set; }

        public async Task LoadData()
        {
            // IsBusy guards against overlapping loads: a second call made while the first is
            // awaiting the service returns at once.
            if (IsBusy)
                return;

            IsBusy = true;

            m_Detail = await m_DataClient.GetDocDetailAsync(m_Doc.ID);
            // When no detail comes back, the values shown before stay in place.
            if (m_Detail != null)
            {
                StateName = m_Detail.StateName;
                Side = m_Detail.Side;
                Summa = m_Detail.Summa;
                Files = new System.Collections.ObjectModel.ObservableCollection<FileItem>(m_Detail.Files);
            }

            IsBusy = false;
        }

        public async Task OpenFile(object item)
        {
            // A non-FileItem argument, missing or empty content, or an unregistered IFileRoutines
            // each ends the command silently.
            if (item is FileItem file)
            {
                var content = await m_DataClient.GetFileContentAsync(file.ID);
                if (content == null)
                    return;
                if (content.Length == 0)
                    return;

                var fileRoutines = DependencyService.Get<IFileRoutines>();
                if (fileRoutines != null)
                    fileRoutines.OpenFile(file.FileName, content);
            }
        }
    }
}
