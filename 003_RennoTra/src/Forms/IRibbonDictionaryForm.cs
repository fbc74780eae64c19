using RennoTra.Models;
using RennoTra.Models.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма верхних вкладок Главного меню RennoTra
    /// </summary>
    public interface IRibbonDictionaryForm : INonModalForm<RibbonMenu>
    {
        /// <summary>
        /// Асинхронный метод загрузки древовидного набора записей требуемого словаря
        /// </summary>
        Func<bool, Task<IEnumerable<RibbonMenu>>> GetMenus { get; set; }

        /// <summary>
        /// Действие, которое нужно выполнить с результатом асинхронного запроса в GetMenus (обычно это
        /// вставка листа с записями словаря)
        /// </summary>
        Action<IEnumerable<SearchResult>, bool, dynamic> DisplayResults { get; set; }

        /// <summary>
        /// Справочник "Код - Подпись" для вкладок Ribbon
        /// </summary>
        Dictionary<string, string> RibbonLabels { get; set; }
    }
}
