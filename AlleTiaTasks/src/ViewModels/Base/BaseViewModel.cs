/*
 * Base for view models that notify bindings of property changes. Properties store values through
 * SetProperty, which ignores equal values. Otherwise it raises PropertyChanging, writes the
 * backing field and raises PropertyChanged, with optional callbacks before and after the write.
 * Derived classes set IsInitialized once their list data has loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace AlleTia.Tasks.ViewModels.Base
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        // Заголовок
        string m_Title = string.Empty;

        // Иконка
        string m_Icon;

        public BaseViewModel() 
        {
        }

        ///<summary>
        /// Инициализирован ли список
        ///</summary>
        public bool IsInitialized { get; protected set; }

        // Индикатор процесса
        bool m_IsBusy;
        /// <summary>
        /// IsBusy passes its name explicitly; if omitted, CallerMemberName would supply the same
        /// name.
        /// </summary>
        public bool IsBusy
        {
            get { return m_IsBusy; }
            set { SetProperty(ref m_IsBusy, value, "IsBusy"); }
        }

        // Заголовок вкладки
        public string Title
        {
            get { return m_Title; }
            set { SetProperty(ref m_Title, value, "Title"); }
        }

        // Иконка вкладки
        public string Icon 
        {
            get { return m_Icon; }
            set { SetProperty(ref m_Icon, value, "Icon"); }
        }

        protected void SetProperty<T>(ref T backingStore, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null, Action onChanged = null, Action<T> onChanging = null)
        {
            // Equal values return early, so no event or callback fires, e.g. setting Title to the
            // text it already holds.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return;

            // onChanging receives the new value while backingStore still holds the old one.
            if (onChanging != null)
                onChanging(value);

            OnPropertyChanging(propertyName);

            // ref writes straight into the caller's field, between the two events.
            backingStore = value;

            if (onChanged != null)
                onChanged();

            OnPropertyChanged(propertyName);
        }

        #region INotifyPropertyChanged implementation

        public event Xamarin.Forms.PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside the class can raise a notification without going through
        /// SetProperty.
        /// </summary>
        public void OnPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new Xamarin.Forms.PropertyChangingEventArgs(propertyName));
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
