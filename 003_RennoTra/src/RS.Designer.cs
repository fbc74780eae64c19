namespace RennoTra {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RS {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RS() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RennoTra.RS", typeof(RS).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключен модуль расширения..
        /// </summary>
        internal static string AddInStarted {
            get {
                return ResourceManager.GetString("AddInStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключается модуль расширения...
        /// </summary>
        internal static string AddInStarting {
            get {
                return ResourceManager.GetString("AddInStarting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключен модуль расширения..
        /// </summary>
        internal static string AddInStopped {
            get {
                return ResourceManager.GetString("AddInStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ссылка на базу (strBasePositionLinks) должна быть массивом..
        /// </summary>
        internal static string BasePositionLinksNotAnArray_Error {
            get {
                return ResourceManager.GetString("BasePositionLinksNotAnArray_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ссылка на базу (strBasePositionLinks) должна быть вектором (одномерный массив, одна строка или один столбик)..
        /// </summary>
        internal static string BasePositionLinksNotAVector_Error {
            get {
                return ResourceManager.GetString("BasePositionLinksNotAVector_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Microsoft Excel Files (*.xlsx), *.xlsx.
        /// </summary>
        internal static string CftReportFileTypes {
            get {
                return ResourceManager.GetString("CftReportFileTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный диапазон успешно определил некорректные диапазоны. Длина всех строк должна совпадать с длинной заголовка таблицы..
        /// </summary>
        internal static string ColumnsRange_Error {
            get {
                return ResourceManager.GetString("ColumnsRange_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компонент «{0}» не является корневым для функции «{1}»..
        /// </summary>
        internal static string CompRoot_Error {
            get {
                return ResourceManager.GetString("CompRoot_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проблема с подключением. Ответ сервера: {0}..
        /// </summary>
        internal static string ConnectionCheck_Error {
            get {
                return ResourceManager.GetString("ConnectionCheck_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры подключения к серверу обновлены. Подключение стало работать..
        /// </summary>
        internal static string ConnectionParametersUpdated {
            get {
                return ResourceManager.GetString("ConnectionParametersUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон должен содержать только ячейки с формулами..
        /// </summary>
        internal static string CopyAsString_Error {
            get {
                return ResourceManager.GetString("CopyAsString_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размерность (currencyDimension) указана неверно: она не может быть равна нулю..
        /// </summary>
        internal static string CurrencyDimensionInvalid_Error {
            get {
                return ResourceManager.GetString("CurrencyDimensionInvalid_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан правильный диапазон данных. Для поиска имени PFI-листа должен быть указан один столбец..
        /// </summary>
        internal static string DataRangeInvalid_Error {
            get {
                return ResourceManager.GetString("DataRangeInvalid_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан диапазон данных..
        /// </summary>
        internal static string DataRangeNotFound_Error {
            get {
                return ResourceManager.GetString("DataRangeNotFound_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предупреждение.
        /// </summary>
        internal static string DeletePFIWarning_Caption {
            get {
                return ResourceManager.GetString("DeletePFIWarning_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После полной замены модели расчета свопов в PFI, работа с существующими отчетами будет невозможна..
        /// </summary>
        internal static string DeletePFIWarning_Text {
            get {
                return ResourceManager.GetString("DeletePFIWarning_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес ячейки назначения (longDestination) не указан..
        /// </summary>
        internal static string DestinationDataAddressEmpty_Error {
            get {
                return ResourceManager.GetString("DestinationDataAddressEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] DhMethodsForCom {
            get {
                object obj = ResourceManager.GetObject("DhMethodsForCom", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] DhMethodsForCommands {
            get {
                object obj = ResourceManager.GetObject("DhMethodsForCommands", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] DhMethodsForSheetFunctions {
            get {
                object obj = ResourceManager.GetObject("DhMethodsForSheetFunctions", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация с кодом «{0}» устарела или не найдена..
        /// </summary>
        internal static string EmptyConfiguration_Error {
            get {
                return ResourceManager.GetString("EmptyConfiguration_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан параметр «{0}»..
        /// </summary>
        internal static string EmptyParameter_Error {
            get {
                return ResourceManager.GetString("EmptyParameter_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан диапазон выбора..
        /// </summary>
        internal static string EmptySelection_Error {
            get {
                return ResourceManager.GetString("EmptySelection_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес ячейки для вставки формул (longDestination) указан неверно..
        /// </summary>
        internal static string FormulasDestinationRange_Error {
            get {
                return ResourceManager.GetString("FormulasDestinationRange_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес ячейки с формулами (longSource) указан неверно..
        /// </summary>
        internal static string FormulasSourceRange_Error {
            get {
                return ResourceManager.GetString("FormulasSourceRange_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано значение параметра strFromColumnName..
        /// </summary>
        internal static string FromColumnNameEmpty_Error {
            get {
                return ResourceManager.GetString("FromColumnNameEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] FunctionsMenu {
            get {
                object obj = ResourceManager.GetObject("FunctionsMenu", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Портфель успешно загружен..
        /// </summary>
        internal static string ImportCft_Complete {
            get {
                return ResourceManager.GetString("ImportCft_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка успешно завершена, но с ошибками. См. лист «{0}»..
        /// </summary>
        internal static string ImportCft_CompleteWithError {
            get {
                return ResourceManager.GetString("ImportCft_CompleteWithError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Портфель не был загружен. В портфеле присутствуют даты, отличающиеся от даты ближайшего к текущему времени портфеля..
        /// </summary>
        internal static string ImportCft_DifferentDates {
            get {
                return ResourceManager.GetString("ImportCft_DifferentDates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка подасчётного портфеля в RennoTra.
        /// </summary>
        internal static string ImportCftPortfolio_Caption {
            get {
                return ResourceManager.GetString("ImportCftPortfolio_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение Value({0}) должно соответствовать типу {1}..
        /// </summary>
        internal static string IncorrectParameterFormat_Error {
            get {
                return ResourceManager.GetString("IncorrectParameterFormat_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Информация.
        /// </summary>
        internal static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ячейка с ID выбранных счетов должен быть указан – адрес один из предварительно обработанных диапазонов ('Local', 'Additional', 'Foreign' или 'AddForeign')..
        /// </summary>
        internal static string InvalidMarketRiskAddress_Error {
            get {
                return ResourceManager.GetString("InvalidMarketRiskAddress_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано значение параметра strKeyColumnName..
        /// </summary>
        internal static string KeyColumnNameEmpty_Error {
            get {
                return ResourceManager.GetString("KeyColumnNameEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Microsoft Excel Files (*.xlsx), *.xlsx.
        /// </summary>
        internal static string KlikoReportFileTypes {
            get {
                return ResourceManager.GetString("KlikoReportFileTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружаю данные выбранного портфеля....
        /// </summary>
        internal static string LoadCftData {
            get {
                return ResourceManager.GetString("LoadCftData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось загрузить конфигурационные файлы.
        /// </summary>
        internal static string LoadConfigFailed {
            get {
                return ResourceManager.GetString("LoadConfigFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружаю данные о характеристиках выбранных счетов....
        /// </summary>
        internal static string LoadMarketRiskData_Error {
            get {
                return ResourceManager.GetString("LoadMarketRiskData_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбор информации для разворота параметров завершен, начинается создание загрузки..
        /// </summary>
        internal static string LoadOnCapitalCalculationComplete {
            get {
                return ResourceManager.GetString("LoadOnCapitalCalculationComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружаю данные для рачёта. Успешно загружено счётов: {0}.
        /// </summary>
        internal static string LoadOnCapitalProgess {
            get {
                return ResourceManager.GetString("LoadOnCapitalProgess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ячейка, содержащая информацию о выбранных для расчета счетах, не может быть пустой..
        /// </summary>
        internal static string MarketRiskCellEmpty_Error {
            get {
                return ResourceManager.GetString("MarketRiskCellEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано значение параметра strMarkComputedPfiColumnName..
        /// </summary>
        internal static string MarkPfiColumnNameEmpty_Error {
            get {
                return ResourceManager.GetString("MarkPfiColumnNameEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружена новая версия RennoTra. Кликните на этот текст, чтобы загрузить обновление..
        /// </summary>
        internal static string NewVersionFound {
            get {
                return ResourceManager.GetString("NewVersionFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataHub-параметры не настроены. Пожалуйста, откройте лист «Config», убедитесь, что все необходимые параметры заполнены правильно и перезапустите RennoTra через вкладку DataHub..
        /// </summary>
        internal static string NoDataHubParameters {
            get {
                return ResourceManager.GetString("NoDataHubParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный диапазон «{0}» не содержит формлуы..
        /// </summary>
        internal static string NoFormulasInRange_Error {
            get {
                return ResourceManager.GetString("NoFormulasInRange_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран диапазон данных..
        /// </summary>
        internal static string NonRangeSelected_Error {
            get {
                return ResourceManager.GetString("NonRangeSelected_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение перезаписи.
        /// </summary>
        internal static string OverwriteConfirmation_Caption {
            get {
                return ResourceManager.GetString("OverwriteConfirmation_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на К сожалению, расчет модели не будет работать без формул в этой колонке. Это действие нельзя отменить. Заполнить?.
        /// </summary>
        internal static string OverwriteConfirmation_Text {
            get {
                return ResourceManager.GetString("OverwriteConfirmation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Частичная рыночная стоимость не определена для одного или более портфелей. Пожалуйста, определите цены всех этих инструментов и запустите расчет снова..
        /// </summary>
        internal static string PartialMarketRiskUndefined_Error {
            get {
                return ResourceManager.GetString("PartialMarketRiskUndefined_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано значение параметра strPositionColumnName..
        /// </summary>
        internal static string PositionColumnNameEmpty_Error {
            get {
                return ResourceManager.GetString("PositionColumnNameEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешение рыночной стоимости в базе выбранного подасчётного портфеля завершено, установлено непустых значений: {0}, установлено значений OnDemand: {1}..
        /// </summary>
        internal static string ResolvePfiPositionsComplete {
            get {
                return ResourceManager.GetString("ResolvePfiPositionsComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано значение параметра strResultsColumnName..
        /// </summary>
        internal static string ResultsColumnNameEmpty_Error {
            get {
                return ResourceManager.GetString("ResultsColumnNameEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] RibbonMenu {
            get {
                object obj = ResourceManager.GetObject("RibbonMenu", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить отчёт для Кликов.
        /// </summary>
        internal static string SaveKlikoReport_Caption {
            get {
                return ResourceManager.GetString("SaveKlikoReport_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер DataHub доступен..
        /// </summary>
        internal static string ServerIsOnline {
            get {
                return ResourceManager.GetString("ServerIsOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Лист «{0}» не найден..
        /// </summary>
        internal static string SheetNotFound_Error {
            get {
                return ResourceManager.GetString("SheetNotFound_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес ячейки с исходными данными (longSource) не указан..
        /// </summary>
        internal static string SourceDataAddressEmpty_Error {
            get {
                return ResourceManager.GetString("SourceDataAddressEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано значение параметра strToColumnName..
        /// </summary>
        internal static string ToColumnNameEmpty_Error {
            get {
                return ResourceManager.GetString("ToColumnNameEmpty_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рыночная стоимость отсутствует для одного или более инструментов. Пожалуйста, определите значения рыночной стоимости всех инструментов и запустите расчет снова..
        /// </summary>
        internal static string TotalMarketRiskUndefined_Error {
            get {
                return ResourceManager.GetString("TotalMarketRiskUndefined_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] UCS_DownloadingAddin {
            get {
                object obj = ResourceManager.GetObject("UCS_DownloadingAddin", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] UCS_DownloadingTemplates {
            get {
                object obj = ResourceManager.GetObject("UCS_DownloadingTemplates", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] UCS_Idle {
            get {
                object obj = ResourceManager.GetObject("UCS_Idle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Byte[].
        /// </summary>
        internal static byte[] UCS_Updated {
            get {
                object obj = ResourceManager.GetObject("UCS_Updated", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Листов с именем «{0}» нет в книге. Возможно, вы выбрали не тот счет..
        /// </summary>
        internal static string UnknownExcelPage_Error {
            get {
                return ResourceManager.GetString("UnknownExcelPage_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В портфеле присутствуют форварды с валютами, для которых не рассчитаны характеристики.
        ///Расчет будет выполнен без учета этих инструментов..
        /// </summary>
        internal static string UnsupportedCurrencies_Warning {
            get {
                return ResourceManager.GetString("UnsupportedCurrencies_Warning", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан логин..
        /// </summary>
        internal static string EmptyLogin {
            get {
                return ResourceManager.GetString("EmptyLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан пароль..
        /// </summary>
        internal static string EmptyPassword {
            get {
                return ResourceManager.GetString("EmptyPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не заданы настройки подключения..
        /// </summary>
        internal static string NoSettings {
            get {
                return ResourceManager.GetString("NoSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap download_update {
            get {
                object obj = ResourceManager.GetObject("download_update", resourceCulture);
                return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream((byte[])(obj)));
            }
        }
    }
}
