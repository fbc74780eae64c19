namespace RennoTra.Models
{
    /// <summary>
    /// Вспомогательные нефинансовые факторы
    /// </summary>
    public class NonFinancialFactors : IRequestedCode
    {
        /// <summary>
        /// Есть ли запись в БД
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Идентификатор финансового инструмента в БД
        /// </summary>
        public long FininstId { get; set; }

        /// <summary>
        /// Имя фактора
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Value and Description are free text stored as strings.
        /// </summary>
        public string Value { get; set; }
        public string Description { get; set; }

        #region IRequestedCode impl
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        #endregion
        /// <summary>
        /// The secondary id is the issuer's FininstId, the same in all classes of this file.
        /// </summary>
        public long GetSecondaryId()
        {
            return this.FininstId;
        }
    }


    /// <summary>
    /// Нефинансовые показатели заседаний суда 
    /// </summary>
    public class NonFinancialIndicatorsCourtCases : IRequestedCode
    {
        /// <summary>
        /// Есть ли запись в БД
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Идентификатор финансового инструмента в БД
        /// </summary>
        public long FininstId { get; set; }

        /// <summary>
        /// Дата заседания
        /// </summary>
        public string Year { get; set; }
        /// <summary>
        /// Наименование ответчика
        /// </summary>
        public string Defendant { get; set; }
        /// <summary>
        /// Исковые требования
        /// </summary>
        public string Plaintiff { get; set; }

        #region IRequestedCode impl
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        #endregion
        public long GetSecondaryId()
        {
            return this.FininstId;
        }
    }


    /// <summary>
    /// Нефинансовые показатели списков
    /// </summary>
    public class NonFinancialIndicatorsList : IRequestedCode
    {
        /// <summary>
        /// Есть ли запись в БД
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Идентификатор финансового инструмента в БД
        /// </summary>
        public long FininstId { get; set; }

        /// <summary>
        /// Наименование списка
        /// </summary>
        public string ListName { get; set; }


        #region IRequestedCode impl
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        #endregion
        public long GetSecondaryId()
        {
            return this.FininstId;
        }
    }


    /// <summary>
    /// Нефинансовые показатели факторов риска
    /// </summary>
    public class NonFinancialIndicatorsRiskFactor : IRequestedCode
    {
        /// <summary>
        /// Есть ли запись в БД
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Идентификатор финансового инструмента в БД
        /// </summary>
        public long FininstId { get; set; }

        /// <summary>
        /// Наименование наличия факторов риска
        /// </summary>
        public string RiskFactor { get; set; }

        #region IRequestedCode impl
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        #endregion
        public long GetSecondaryId()
        {
            return this.FininstId;
        }
    }
}
