using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace RennoTra.Models
{
    /// <summary>
    /// Колонка выводимых данных: код, наименования, поле данных, формат и порядок. Наборы колонок
    /// читаются из ресурсов (JSON) или строятся по моделям.
    /// </summary>
    public class BaseColumns : Efir.DataHub.Models.Models.IFields
    {
        private string _dbColumn;

        /// <summary>
        /// Код колонки; по нему колонку выбирают в настройках.
        /// </summary>
        [Description("Код")]
        public string Code { get; set; }

        public string Name { get; set; }

        [Description("Наименование")]
        public string NameRus { get; set; }

        [Description("Наименование (англ.)")]
        public string NameEng { get; set; }

        [Description("Полное наименование")]
        public string FullNameRus { get; set; }

        [Description("Полное наименование (англ.)")]
        public string FullNameEng { get; set; }

        /// <summary>
        /// Комментарий к полю (для примечаний к заголовкам).
        /// </summary>
        public string CommentRus { get; set; }

        public string CommentEng { get; set; }

        /// <summary>
        /// Поле данных, из которого берется значение; по умолчанию совпадает с кодом.
        /// </summary>
        [Description("Поле данных")]
        public string DbColumn
        {
            get => _dbColumn ?? Code;
            set => _dbColumn = value;
        }

        /// <summary>
        /// Порядок колонки; null, если не задан в ресурсе.
        /// </summary>
        [Description("Порядок")]
        public int? Order { get; set; }

        [Description("Выводится по умолчанию")]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Формат ячеек Excel.
        /// </summary>
        [Description("Формат")]
        public string NumberFormat { get; set; }

        public double? Width { get; set; }

        /// <summary>
        /// Тип значения, если колонка построена по модели.
        /// </summary>
        [JsonIgnore]
        public Type ColumnType { get; set; }

        /// <summary>
        /// Значения поля со списком значений (для фильтров).
        /// </summary>
        [JsonIgnore]
        public IEnumerable<IEnumItem> EnumItems { get; set; }

        /// <summary>
        /// Колонка выводится всегда.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Заголовок колонки: русское или английское наименование, код или полное наименование;
        /// None дает пустой заголовок. Без наименования выводится код.
        /// </summary>
        public string GetHeader(HeaderTypes? headerType)
        {
            switch (headerType)
            {
                case HeaderTypes.None:
                    return null;
                case HeaderTypes.Code:
                    return Code;
                case HeaderTypes.EngName:
                    return NameEng ?? NameRus ?? Name ?? Code;
                case HeaderTypes.Description:
                    return FullNameRus ?? NameRus ?? Name ?? Code;
                default:
                    return NameRus ?? Name ?? Code;
            }
        }

        /// <summary>
        /// Наименование колонки на языке; без наименования выводится код.
        /// </summary>
        public string GetCaption(Language? language) =>
            (language == Language.English ? NameEng ?? NameRus : NameRus) ?? Name ?? Code;

        /// <summary>
        /// Заголовок по режиму показа: код, краткое или полное наименование на языке; Hidden дает
        /// пустую строку.
        /// </summary>
        public string GetTitle(CaptionShowMode showMode = CaptionShowMode.Short, Language language = Language.Russian)
        {
            switch (showMode)
            {
                case CaptionShowMode.Code:
                    return Code;
                case CaptionShowMode.Short:
                    return GetCaption(language);
                case CaptionShowMode.Full:
                    return (language == Language.English ? FullNameEng : FullNameRus) ?? GetCaption(language);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Описание колонки (для комментария к заголовку): полное наименование на языке.
        /// </summary>
        public string GetDescription(Language language) =>
            (language == Language.English ? FullNameEng : FullNameRus) ?? GetCaption(language);

        /// <summary>
        /// Колонка называется так по коду, полю данных или наименованию (без учета регистра).
        /// </summary>
        public bool HasName(string name) =>
            name.EqualsInvariant(Code) || name.EqualsInvariant(DbColumn) || name.EqualsInvariant(NameRus) || name.EqualsInvariant(NameEng);

        /// <summary>
        /// Выбрана ли колонка настройкой: настройка хранит код колонки или полный код узла дерева.
        /// </summary>
        public bool IsEqualSetting(string setting) =>
            setting.EqualsInvariant(Code) || setting.EqualsInvariant(this.GetFullCode());

        /// <summary>
        /// Описание свойств самой колонки (для справочника полей): по колонке на простое свойство
        /// с наименованием из Description.
        /// </summary>
        public IEnumerable<GenericColumnDefinition> GetSelfModel() =>
            GetType().GetProperties()
                .Where(p => !p.IsDefined(typeof(JsonIgnoreAttribute), true)
                            && (p.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(p.PropertyType)))
                .Select((p, i) => new GenericColumnDefinition
                {
                    Code = p.Name,
                    NameRus = p.GetCustomAttribute<DescriptionAttribute>()?.Description ?? p.Name,
                    ColumnType = p.PropertyType,
                    Order = i
                })
                .ToList();

        public override string ToString() => Code;
    }
}
