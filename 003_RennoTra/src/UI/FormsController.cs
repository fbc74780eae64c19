using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.UI
{
    /// <summary>
    /// Общие действия с формами надстройки в потоке Excel: таймер обработки результатов команд,
    /// поиск уже открытой формы, обработка очереди сообщений, картинки для ленты.
    /// </summary>
    public static class FormsController
    {
        private const int TIMER_INTERVAL = 100;

        /// <summary>
        /// Таймер Windows Forms: Tick приходит в поток, создавший таймер (поток Excel).
        /// </summary>
        private static Timer _timer;

        /// <summary>
        /// Регистрирует действие, выполняемое по таймеру каждые 100 мс, и запускает таймер.
        /// </summary>
        public static void RegisterTimerCallback(Action callback)
        {
            _timer = _timer ?? new Timer { Interval = TIMER_INTERVAL };
            _timer.Tick += (s, e) => callback();
            _timer.Start();
        }

        public static void StartTimer() => _timer?.Start();

        public static void StopTimer() => _timer?.Stop();

        public static void DoEvents() => Application.DoEvents();

        /// <summary>
        /// Если форма данного типа с данным заголовком уже открыта, она активируется и возвращается true.
        /// </summary>
        public static bool IsFormLoaded(Type formType, string text)
        {
            var form = Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => formType.IsInstanceOfType(f) && !f.IsDisposed && f.Text == text);
            if (form == null)
                return false;

            if (!form.Visible)
                form.Show();
            form.Activate();
            return true;
        }

        /// <summary>
        /// Картинка в виде IPictureDisp, который ожидает лента Office.
        /// </summary>
        public static object ImageToPictureDisp(Image image) => PictureConverter.ToPictureDisp(image);

        private class PictureConverter : AxHost
        {
            private PictureConverter() : base(string.Empty)
            {
            }

            public static object ToPictureDisp(Image image) => GetIPictureDispFromPicture(image);
        }
    }
}
