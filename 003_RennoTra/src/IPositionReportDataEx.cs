using System;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// Extended position-report DTO with no JSON methods; adds option expiry, OTC/exchange flags
    /// and per-future base quantity.
    /// </summary>
    [ComVisible(true)]
    [Guid("C44E1A33-DFFC-45B0-BC71-0656401D3417")]
    public interface IPositionReportDataEx
    {
        /// <summary>
        /// ISIN код инструмента
        /// </summary>
        string Isin { get; set; }

        /// <summary>
        /// Категория инструмента. "1" = Опцион, "2" = Форвард, "3" = Поставка с отложенным исполнением
        /// </summary>
        int InstrumentType { get; set; }

        /// <summary>
        /// Изменение показателя Дельта (DELTA) при изменении цены базового актива данного дериватива или базового дериватива
        /// </summary>
        double Gamma { get; set; }

        /// <summary>
        /// Изменение показателя Дельта (DELTA) при изменении волатильности базового актива
        /// </summary>
        double Vega { get; set; }

        /// <summary>
        /// Волатильность цены базового актива производного финансового инструмента
        /// </summary>
        double Sigma { get; set; }

        /// <summary>
        /// Spot price of the underlying asset.
        /// </summary>
        double SpotPrice { get; set; }

        /// <summary>
        /// Количество ПФИ, на которые рассчитано значение DELTA (по умолчанию - 1, т.е. 1 ПФИ)
        /// </summary>
        int Contracts { get; set; }

        /// <summary>
        /// Котируемая валюта цены ПФИ
        /// </summary>
        string CurrencyCode { get; set; }

        /// <summary>
        /// Period is filled from dates through SetPeriod rather than set directly.
        /// </summary>
        double Period { get; set; }

        void SetPeriod(DateTime dateFrom, DateTime dateTo);

        /// <summary>
        /// Кол-во базовых активов одного опциона
        /// </summary>
        string GetOptionBA();

        /// <summary>
        /// Котируемая валюта цены базового актива
        /// </summary>
        string BACurrencyCode { get; set; }

        /// <summary>
        /// Количество базовых активов на которые рассчитано значение DELTA
        /// </summary>
        int Underlyings { get; set; }

        /// <summary>
        /// Код инструмента в ИС Мосбиржи
        /// </summary>
        string InstrumentCode { get; set; }

        /// <summary>
        /// Первая производная цены дериватива, рассчитанная при изменении цен базового(-ых) актива(-ов) на мэтчинговый шаг
        /// </summary>
        double Delta { get; set; }

        /// <summary>
        /// D1 is stored as given alongside the other Greeks.
        /// </summary>
        double D1 { get; set; }

        /// <summary>
        /// Цена исполнения
        /// </summary>
        double Strike { get; set; }

        /// <summary>
        /// Тип не поставочного опциона
        /// </summary>
        string TypeOpt { get; set; }

        /// <summary>
        /// Дата исполнения опциона
        /// </summary>
        DateTime ExpDate { get; set; }

        /// <summary>
        /// Позиция в опционе является внебиржевой
        /// </summary>
        bool IsOtc { get; set; }

        /// <summary>
        /// Позиция является биржевой
        /// </summary>
        bool IsMoex { get; set; }

         /// <summary>
        /// Кол-во базового актива на один фьючерс
        /// </summary>
        double BaseAssetsPerFuture { get; set; }

    }
}
