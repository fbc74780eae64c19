namespace RennoTra.Models
{
    /// <summary>
    /// Название листов инструкции ЦБ по требованиям к ведению бухгалтерского учета ( ПБУ)
    /// </summary>
    public static class CBEditions
    {
        /// <summary>
        ///  Рыночные 387-П 
        /// </summary>
        public const string Market387P = "387-П";

        /// <summary>
        ///  Рыночные 511-П 
        /// </summary>
        public const string Market511P = "511-П";

        /// <summary>
        ///  Рыночные 4969-У 
        /// </summary>
        public const string Market4969U = "4969-У";

        /// <summary>
        /// Инструкции для банков 180-И
        /// </summary>
        public const string Bank180I = "180-И";

        /// <summary>
        /// Инструкции для банков 139-И
        /// </summary>
        public const string Bank139I = "139-И";

        /// <summary>
        /// Инструкции для банков 180-И/2018
        /// </summary>
        public const string Bank180I2018 = "180-И/2018";

        /// <summary>
        /// Инструкции для банков 180-И/2019
        /// </summary>
        public const string Bank180I2019 = "180-И/2019";

        /// <summary>
        /// Инструкции для банков 199-И
        /// </summary>
        public const string Bank199I = "199-И";

        /// <summary>
        /// Инструкции для банков 199-И/2020
        /// </summary>
        public const string Bank199I2020 = "199-И/2020";

        /// <summary>
        /// Инструкции для банков 199-И/2021
        /// </summary>
        public const string Bank199I2021 = "199-И/2021";

        /// <summary>
        /// Валютный контроль 421-П
        /// </summary>
        public const string Vla421P = "421-П";

        /// <summary>
        /// Валютный контроль 421-П New
        /// </summary>
        public const string Vla421PNew = "421-П (New)";

        /// <summary>
        /// Описание аргумента положения САБ ЦБ
        /// </summary>
        public const string MarketArgumentDescr = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'";

        /// <summary>
        /// Описание аргумента редакции 199-И САБ ЦБ
        /// </summary>
        public const string BankArgumentDescr = "(необязательный) Редакция инструкции 199-И ЦБ РФ: 139-И, 180-И, 180-И/2018, 180-И/2019";
    }

    
}
