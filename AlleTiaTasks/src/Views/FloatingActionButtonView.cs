using System;
using Xamarin.Forms;

namespace AlleTia.Tasks.Views
{
    /// <summary>
    /// Плавающая кнопка "Добавить" (Android); её рисует и нажимает платформа.
    /// </summary>
    public class FloatingActionButtonView : View
    {
        public string ImageName { get; set; }
        public Color ColorNormal { get; set; }
        public Color ColorPressed { get; set; }
        public Color ColorRipple { get; set; }
        public Action<object, EventArgs> Clicked { get; set; }
    }
}
