using Efir.DataHub.Models.Models;

namespace RennoTra.Models.SheetFunctions
{
    /// <summary>
    /// Базовая модель возвращаемых данных, организованных по столбцам, с русскими и английскими метаданными.
    /// </summary>
    public class BaseColumnsModel : BaseGroupedColumns, IRusBaseFieldsModel, IFields, IEngBaseFieldsModel
    {
        /// <summary>
        /// Explicit implementations let one object answer with Russian or English names, depending
        /// on the interface it is used through.
        /// </summary>
        string IRusBaseFieldsModel.FullName => FullNameRus;
        string IEngBaseFieldsModel.FullName => FullNameEng;
        string IRusBaseFieldsModel.Name => NameRus;
        string IEngBaseFieldsModel.Name => NameEng;
    }
}
