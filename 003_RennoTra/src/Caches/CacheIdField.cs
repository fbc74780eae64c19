namespace RennoTra.Caches
{
    /// <summary>
    /// Поле БД, являющееся ключом кеша
    /// </summary>
    public class CacheIdField
    {
        /// <summary>
        /// Name of the field as stored in the database; also the fallback query name.
        /// </summary>
        private readonly string _fieldName;
        /// <summary>
        /// Non-null switches on normalization and then overrides both the database name and
        /// QueryName in FieldName.
        /// </summary>
        private readonly string _normalizedFieldName;
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя поля</param>
        /// <param name="isNumeric">Является ли поле числовым</param>
        /// <param name="uppercase">Преобразовывать ли буквы в верхний регистр</param>
        /// <param name="validator">Валидатор кода</param>
        /// <param name="normalizedFieldName">Имя поля для нормализации (добивание символов к минимальной длине циклом) или null, если нормализация не требуется</param>
        /// <param name="noIssues">Некоторые объекты в песочнице имеют в модели поле SECID с одинаковым значением. Этот флаг поднимается для таких объектов</param>
        /// <param name="mayHaveInvalidValues">Может ли таблица из БД содержать некорректные значения. Если да, следует выполнить дополнительную проверку</param>
        /// <param name="queryName">SQL-имя поля или null, если оно совпадает с именем поля</param>
        /// <param name="isMain">Основной числовой ключ (поле считается числовым)</param>
        /// <param name="genericToDbJsonName">Имя поля в запросе, если оно отличается от имени в модели (то же, что queryName)</param>
        public CacheIdField(string name, bool isNumeric = false, bool uppercase = false, ICodeValidator validator = null, 
            string normalizedFieldName = null, bool mayHaveInvalidValues = false, bool noIssues = false, string queryName = null,
            bool isMain = false, string genericToDbJsonName = null)
        {
            // All options are taken as given; nothing here checks or combines them.
            _fieldName = name;
            IsNumeric = isNumeric || isMain;
            Uppercase = uppercase;
            Validator = validator;
            _normalizedFieldName = normalizedFieldName;
            MayHaveInvalidValues = mayHaveInvalidValues;
            NoIssues = noIssues;
            QueryName = queryName ?? genericToDbJsonName;
        }

        /// <summary>
        /// Имя поля для запроса
        /// </summary>
        public string FieldName => !NormalizeCode ? QueryName ?? _fieldName : _normalizedFieldName;

        /// <summary>
        /// Имя поля в БД
        /// </summary>
        public string Name => _fieldName;

        /// <summary>
        /// Является ли поле числовым
        /// </summary>
        public bool IsNumeric { get; set; }

        /// <summary>
        /// Преобразовывать ли буквы в верхний регистр
        /// </summary>
        public bool Uppercase { get; set; }

        /// <summary>
        /// Требуется ли нормализация кода (задано имя поля для нормализации)
        /// </summary>
        public bool NormalizeCode => _normalizedFieldName != null;

        /// <summary>
        /// Может ли таблица из БД содержать некорректные значения. Если да, следует выполнить дополнительную проверку
        /// </summary>
        public bool MayHaveInvalidValues { get; set; }

        /// <summary>
        /// Optional; null means no validator was supplied for this field.
        /// </summary>
        public ICodeValidator Validator { get; set; }

        /// <summary>
        /// Некоторые объекты в песочнице имеют в модели поле SECID с одинаковым значением. Этот флаг поднимается для таких объектов
        /// </summary>
        public bool NoIssues { get; set; }

        /// <summary>
        /// SQL-имя поля - используется для случаев, когда имя в индексе не совпадает с именем поля в БД
        /// </summary>
        public string QueryName { get; set; }
    }
}
