using Newtonsoft.Json;
using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Колонка выводимых данных: код, наименования, поле данных, формат и порядок. Наборы колонок
    /// читаются из ресурсов (JSON) или строятся по моделям.
    /// </summary>
    public class BaseColumns
    {
        private string _dbColumn;

        /// <summary>
        /// Код колонки; по нему колонку выбирают в настройках.
        /// </summary>
        public string Code { get; set; }

        public string Name { get; set; }

        public string NameRus { get; set; }

        public string NameEng { get; set; }

        public string FullNameRus { get; set; }

        public string FullNameEng { get; set; }

        /// <summary>
        /// Поле данных, из которого берется значение; по умолчанию совпадает с кодом.
        /// </summary>
        public string DbColumn
        {
            get => _dbColumn ?? Code;
            set => _dbColumn = value;
        }

        public int Order { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// Формат ячеек Excel.
        /// </summary>
        public string NumberFormat { get; set; }

        public double? Width { get; set; }

        /// <summary>
        /// Тип значения, если колонка построена по модели.
        /// </summary>
        [JsonIgnore]
        public Type ColumnType { get; set; }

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
        /// Колонка называется так по коду, полю данных или наименованию (без учета регистра).
        /// </summary>
        public bool HasName(string name) =>
            name.EqualsInvariant(Code) || name.EqualsInvariant(DbColumn) || name.EqualsInvariant(NameRus) || name.EqualsInvariant(NameEng);

        /// <summary>
        /// Выбрана ли колонка настройкой: настройка хранит код колонки или полный код узла дерева.
        /// </summary>
        public bool IsEqualSetting(string setting) =>
            setting.EqualsInvariant(Code) || setting.EqualsInvariant(this.GetFullCode());

        public override string ToString() => Code;
    }
}
