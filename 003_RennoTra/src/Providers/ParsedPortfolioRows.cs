/*
 * Holds portfolio positions parsed from a list of typed ids or a worksheet-style table, or an
 * error text instead. A successful result has an empty Error. A failed one has null Rows and a
 * message, so callers should check Error before reading Rows.
 */
using Common;
using BridaZo.Common;
using BridaZo.Common.Models;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Caches;
using System;

namespace RennoTra.Providers
{
    /// <summary>
    /// Распарсенные строки портфеля
    /// </summary>
    public class ParsedPortfolioRows
    {
        /// <summary>
        /// Строки
        /// </summary>
        public IReadOnlyCollection<PortfolioPosition> Rows { get; }

        /// <summary>
        /// Ошибка при парсинге
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Получить из строк таблицы
        /// </summary>
        public static ParsedPortfolioRows FromResult(IReadOnlyCollection<PortfolioPosition> rows) => new ParsedPortfolioRows(rows, string.Empty);

        /// <summary>
        /// Получить из Error
        /// </summary>
        public static ParsedPortfolioRows FromError(string error) => new ParsedPortfolioRows(null, error);

        /// <summary>
        /// Спарсить TypedId
        /// </summary>
        public static ParsedPortfolioRows ParsePortfolio(IEnumerable<TypedId> typedIds)
        {
            // Each id becomes one position. The code goes into Code, and the Type text is handed
            // to BaseParamsParser.Parse together with 0.0 to fill SumRub.
            return FromResult(typedIds
                .Select((TypedId typedId) => new PortfolioPosition
                {
                    Code = typedId.Id,
                    SumRub = BaseParamsParser.Parse(typedId.Type, 0.0)
                })
                .ToList());
        }

        /// <summary>
        /// Парсит строки портфеля/обязательств
        /// </summary>
        public static ParsedPortfolioRows ParsePortfolio(object[,] table)
        {
            // The table must span at least two columns. With column bounds 1..1 the difference is
            // 0, which is under 1, so an error is returned. Bounds 1..2 give 1 and pass.
            if (table.GetUpperBound(1) - table.GetLowerBound(1) < 1)
            {
                return FromError($"{nameof(ParsePortfolio)}: Ожидается два столбца");
            }

            // Column mapping into PortfolioPosition is left to ToModel, called with false.
            return FromResult(table.ToModel<PortfolioPosition>(false));
        }

        private ParsedPortfolioRows(IReadOnlyCollection<PortfolioPosition> rows, string error)
        {
            Rows = rows;
            Error = error;
        }
    }
}
