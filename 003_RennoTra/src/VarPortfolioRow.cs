/*
 * One portfolio position for VaR requests, implementing both the local and the Models
 * IVarPortfolioRow interfaces.
 */
using RennoTra.Models;
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace RennoTra
{
    [Description("Запись портфеля инструментов")]
    [Guid("8F90DFB3-BCA7-43D9-865B-B34AC697CCC0")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class VarPortfolioRow : IVarPortfolioRow, Models.IVarPortfolioRow
    {
        public string Isin { get; set; }

        public string Type { get; set; }

        public int ExchId { get; set; }

        public int Qty { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// Not read from the sheet; GetVarPortfolio sets it from Isin and Type after mapping.
        /// </summary>
        public TypedId TypedId { get; set; }
    }
}
