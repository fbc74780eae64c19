using System;
using System.Linq;
using Common;
using RennoTra.ElrolorApiSupport;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands
{
    /// <summary>
    /// Copy commands of the ribbon: the selection as a string, and the codes of the instruments or
    /// companies in the selected rows of a table written by the instruments or companies search.
    /// </summary>
    internal static class EfirCommands
    {
        // The tables' bindings are saved under their commands' full names.
        private static readonly string INSTRUMENTS_DATA_SOURCE = typeof(SearchHandler.ReferenceParams).FullName;
        private static readonly string COMPANIES_DATA_SOURCE = typeof(SearchHandler.Companies).FullName;

        public static void CopyAsString()
        {
            SupportExcel.CopyAsString();
        }

        /// <summary>
        /// Instrument ids (fintoolid) of the selected rows of the instruments table on the active
        /// sheet; null when the sheet has no such table.
        /// </summary>
        public static string[] GetSelectedInstruments(Application app)
        {
            return GetSelectedCodes<FintoolFieldsReduced>(app, INSTRUMENTS_DATA_SOURCE, nameof(FintoolFieldsReduced.fintoolid));
        }

        /// <summary>
        /// Company ids (fininstid) of the selected rows of the companies table on the active sheet;
        /// null when the sheet has no such table.
        /// </summary>
        public static string[] GetSelectedCompanies(Application app)
        {
            return GetSelectedCodes<EmitentsFieldsReduced>(app, COMPANIES_DATA_SOURCE, nameof(EmitentsFieldsReduced.fininstid));
        }

        /// <summary>
        /// The key column is found by the header the command gave it, which depends on the header
        /// type saved with the table; the rows are those the selection crosses, visible or not,
        /// each distinct code once.
        /// </summary>
        private static string[] GetSelectedCodes<TFields>(Application app, string dataSource, string keyField)
        {
            if (!(app.ActiveSheet is Worksheet sheet) || !(sheet.GetListObjectBinding(dataSource) is ListObjectBinding binding))
                return null;

            var listObject = sheet.ListObjects.Cast<ListObject>().FirstOrDefault(v => v.Name.EqualsInvariant(binding.ListObjectName))
                ?? throw new ApplicationException("На листе не найдена таблица, выведенная командой \"" + binding.CommandName + "\"");

            var headerType = binding.GetGenericSettings<GenericColumnSettings>().HeaderType;
            var caption = Container.Resolve<IUniversalFieldsProvider>().GetFields<TFields>()
                .FirstOrDefault(f => f.Code.EqualsInvariant(keyField))?.GetHeader(headerType) ?? keyField;
            var column = listObject.ListColumns.Cast<ListColumn>().FirstOrDefault(c => c.Name.EqualsInvariant(caption))
                ?? throw new ApplicationException($"В таблице нет столбца \"{caption}\" с кодами, добавьте его в выводимые поля");

            var selection = app.Selection as Range;
            var cells = selection == null || column.DataBodyRange == null ? null : app.Intersect(selection.EntireRow, column.DataBodyRange);
            if (cells == null)
                throw new ApplicationException("Выделите строки таблицы \"" + binding.CommandName + "\"");

            return cells.Cells.Cast<Range>()
                .Select(c => c.Value?.ToString())
                .Where(v => v.Is())
                .Distinct()
                .ToArray();
        }
    }
}
