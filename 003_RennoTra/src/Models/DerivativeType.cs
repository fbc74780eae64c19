using RennoTra.SystemEx;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип производного финансового инструмента.
    /// </summary>
    public enum DerivativeType
    {
        /// <summary>
        /// Некорректный код ПФИ
        /// </summary>
        [Hidden]
        [Description("Некорректный код ПФИ")]
        IncorrectCode = -1,

        /// <summary>
        /// Все.
        /// </summary>
        [Description("Все")]
        All = 0,

        /// <summary>
        /// Фьючерс.
        /// </summary>
        [Description("Фьючерс")]
        Future = 1,

        /// <summary>
        /// Фьючерсный спред.
        /// </summary>
        [Description("Фьючерсный спред")]
        Spread = 2,

        /// <summary>
        /// С SecurityType OPT.
        /// </summary>
         [Obsolete]
        [Description("Опционы")]
        Option = 3,

        /// <summary>
        /// Опцион на фьючерс.
        /// </summary>
        [Obsolete]
        [Description("Опционы на фьючерс")]
        OptionFut = 4,

        /// <summary>
        /// CALL-опцион 
        /// </summary>
        [Obsolete]
        [Description("CALL-Опционы")]
        OptionCall = 5,

        /// <summary>
        /// CALL-опцион на фьючерс.
        /// </summary>
        [Description("CALL-опцион на фьючерс")]
        OptionCallFuture = 6,

        /// <summary>
        /// PUT-опцион на фьючерс.
        /// </summary>
        [Description("PUT-опцион на фьючерс")]
        OptionPutFuture = 7,

        /// <summary>
        /// CALL-опцион на акцию.
        /// </summary>
        [Description("CALL-опцион на акцию")]
        OptionCallShare = 8,

        /// <summary>
        /// PUT-опцион на акцию.
        /// </summary>
        [Description("PUT-опцион на акцию")]
        OptionPutShare = 9,

        [Hidden]
        [Description("Некорректный код ПФИ")]
        None = IncorrectCode,
        [Hidden]
        [Description("Некорректный код ПФИ")]
        Unknow = IncorrectCode,
        [Hidden]
        [Description("Некорректный код ПФИ")]
        UnsupportedContractType = IncorrectCode,
        [Description("Фьючерс")]
        FutureAsset = Future,
        [Description("Фьючерсный спред")]
        SpreadAsset = Spread,
        [Description("Опционы")]
        OptionAsset = Option,
        [Description("Опционы на фьючерс")]
        OptionFutureAsset = OptionFut,
        [Description("Опционы на акцию")]
        OptionShareAsset = 10,
        [Description("CALL-опцион на фьючерс")]
        OptionCallFutureAsset = OptionCallFuture,
        [Description("PUT-опцион на фьючерс")]
        OptionPutFutureAsset = OptionPutFuture,
        [Description("CALL-опцион на акцию")]
        OptionCallAsset = OptionCallShare,
        [Description("PUT-опцион на акцию")]
        OptionPutAsset = OptionPutShare,
    }




}
