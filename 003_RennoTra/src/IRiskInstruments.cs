using System.Runtime.InteropServices;
using RennoTra.UI;

namespace RennoTra
{
    /// <summary>Определяет методы предоставления данных об инструментах портфеля при расчете кредитного риска</summary>
    [Guid("B306F02D-97FE-4BF2-9752-0FB46CCF41EE")]
    [ComVisible(true)]
    public interface IRiskInstruments
    {
        /// <summary>Добавляет информацию об инструменте </summary>
        bool AddOrUpdate(string isin, object positionDate = null);

        /// <summary>Содержит ли список указанный код инструмента</summary>
        bool Contains(string isin);
    }
}
