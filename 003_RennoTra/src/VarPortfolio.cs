/*
 * Wraps the list of VarPortfolioRow built by GetVarPortfolio for COM clients. It offers zero-based
 * access through Item, a Count that reports 0 when the list is null, and enumeration over the same
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RennoTra.Models;

using System.Runtime.InteropServices;
using System.ComponentModel;

namespace RennoTra
{

    [Description("Портфель инструментов для расчета Var & ES")]
    [Guid("126E48B4-A7D7-41C9-ABA6-F506A53FE300")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class VarPortfolio : IVarPortfolio, IVarPortfolio<IVarPortfolioRow>, IEnumerable
    {

        /// <summary>
        /// Реализация интерфейса IVarPortfolio
        /// </summary>
        internal VarPortfolio(List<VarPortfolioRow> portfolio)
        {
            // Keeps the caller's list reference rather than a copy, so later changes to that list
            // show through Item, Count and enumeration.
            _portfolio = portfolio;
        }

        /// <summary>
        /// Возвращает элемент портфеля по номеру
        /// </summary>
        [Description("Возвращает элемент портфеля по номеру")]
        public IVarPortfolioRow Item(int index) => _portfolio[index];

        /// <summary>
        /// Количество элементов
        /// </summary>
        [Description("Количество элементов")]
        public int Count => _portfolio?.Count ?? 0;

        /// <summary>
        /// Возвращает объект Enumerator
        /// </summary>
        [Description("Возвращает объект Enumerator")]
        public IEnumerator GetEnumerator() => _portfolio.GetEnumerator();

        private readonly List<VarPortfolioRow> _portfolio;


    }
}
