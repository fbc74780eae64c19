using Common;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using Serilog;
using System;
using System.ComponentModel;
using System.Linq;

namespace RennoTra.ElrolorApiSupport
{
    /// <summary>
    /// Различные формы, используемые ElrolorApi.
    /// </summary>
    internal static class ApiForms
    {
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();

        /// <summary>
        /// Показывает окно с информацией о ходе выполнения операции.
        /// </summary>
        /// <param name="message">Сообщение в окне, например, в какой операции находимся.</param>
        /// <param name="title">Заголовок окна</param>
        /// <param name="dontAskAnymore">Разрешает перезаписывать предыдущий ответ пользователя, если пользователь установил галочку в окне "Больше не спрашивать". Например, "yes" разрешает перезаписывать ответ.</param>
        /// <param name="dontAskAnymoreCaption">Заголовок для флага "Больше не спрашивать"</param>
        /// <param name="continueCaption">Заголовок кнопки "Продолжить"</param>
        /// <param name="stopCaption">Заголовок кнопки "Остановить"</param>
        /// <returns>Результат запуска формы</returns>
        public static IProgressInterruptResult ShowProgressInterruptMsgBox(string message, string title = null, object dontAskAnymore = null, string dontAskAnymoreCaption = null, string continueCaption = null, string stopCaption = null)
        {
            var form = Container.Resolve<IProgressInterruptMsgBox>();
            form.TextMessage = message;
            form.Title = title;
            // dontAskAnymore may be any value passed from Excel, and whatever cannot be parsed
            // becomes false.
            form.DontAskAnymore = dontAskAnymore.Parse(false);
            form.DontAskAnymoreCaption = dontAskAnymoreCaption;
            form.BtnContinueCaption = continueCaption;
            form.BtnStopCaption = stopCaption;
            var dialogRes = form.ShowDialog();
            // The dialog result is returned as its integer value, and the checkbox state is read
            // back after the dialog closes.
            return new ProgressInterruptResult { DialogResult = (int)dialogRes, DontAskAnymore = form.DontAskAnymore };
        }

        /// <summary>
        /// Показывает окно вопроса со вводом значения.
        /// </summary>
        /// <param name="message">Вопрос в окне</param>
        /// <param name="title">Заголовок окна</param>
        /// <param name="initialValue">Начальное значение</param>
        /// <param name="valueType">Тип искомого значения: string, int, double, DateTime</param>
        /// <returns>Результат запуска формы</returns>
        public static IQueryValueResult ShowQueryValueMsgBox(string message, string title = null, object initialValue = null, string valueType = null)
        {
            var form = Container.Resolve<IQueryValueMsgBox>();
            form.TextMessage = message;
            form.Title = title;
            form.Value = initialValue;
            form.ValueTypeName = valueType;
            var dialogRes = form.ShowDialog();

            // Abort signals a failure inside the form. It is logged, shown, and reported to the
            // caller as Cancel, so callers never receive Abort.
            if (dialogRes == DialogResult.Abort)    // что-то пошло не так
            {
                string msg = $"Ошибка при вызове ExcelApi.ShowQueryValueMsgBox:\n{form.ErrorMessage}";
                Logger.Error(msg);
                MessageBox.ShowError(msg, "Excel Add-In");
                return new QueryValueResult { DialogResult = (int)DialogResult.Cancel };
            }

            // The value is read back from the form after it closes, not taken from initialValue.
            return new QueryValueResult { DialogResult = (int)dialogRes, Value = form.Value };
        }

        /// <summary>
        /// Показывает календарь для заданного диапазона дат
        /// </summary>
        /// <param name="minDate">Минимальная дата в календаре</param>
        /// <param name="maxDate">Максимальная дата в календаре</param>
        /// <returns>Календарь [minDate; maxDate]</returns>
        public static object ShowCalendar(object minDate, object maxDate)
        {
            // Missing or unparseable bounds leave that side of the calendar open, at
            // DateTime.MinValue or DateTime.MaxValue.
            DateTime min = minDate.Parse(DateTime.MinValue);
            DateTime max = maxDate.Parse(DateTime.MaxValue);

            var form = Container.Resolve<ICalendarForm>();
            return form.CreateForm(min, max);
        }

        /// <summary>
        /// Задает поля, которые попадают в таблицу "календарь" для ценной бумаги
        /// </summary>
        /// <param name="fintoolType">"bond" - для облигаций или какое-то другое значение для других ценных бумаг</param>
        /// <param name="fields">Выбранные поля. Если NA или пустые - то все поля. Поля разделяются запятой</param>
        /// <returns>Результат запуска формы - изменения приняты или нет</returns>
        public static bool ShowCalendarFields(string fintoolType, ref string fields)
        {
            // Only "bond" selects bonds. Every other value means stocks.
            var ftType = fintoolType.EqualsInvariant("bond") ? Models.FintoolType.Bond : Models.FintoolType.Stock;
            var selfields = fields.Parse<string[]>();

            var form = Container.Resolve<IGenericFieldsForm>();
            var uprovider = Container.Resolve<IUniversalFieldsProvider>();
            // Only fields valid for the chosen instrument type are offered.
            form.Columns = uprovider.GetCastedFields<TimeTableFieldsColumns>()
                .Where(v => v.IsCorrectField(ftType));
            form.Text = "Поля календаря " + (ftType == Models.FintoolType.Bond ? "облигаций" : "акций");

            // A null result means the changes were not accepted. In that case fields stays
            // unchanged and false is returned.
            var newsettings = form.SetAndGetSettings(new GenericColumnSettings { SelectedFields = selfields });
            if (newsettings != null)
            {
                // Selected fields are written back comma-separated, the same form that was parsed
                // on entry.
                fields = newsettings.SelectedFields.Join(",");
            }

            return newsettings != null;
        }
    }
}
