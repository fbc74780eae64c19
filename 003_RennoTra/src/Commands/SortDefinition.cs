/*
 * Holds the options for an Excel sort over its sort fields; the constructor presets defaults, so
 * callers set only what differs.
 */
using NetOffice.ExcelApi.Enums;

namespace RennoTra.Commands
{
    class SortDefinition
    {
        public SortDefinition()
        {
            Header = XlYesNoGuess.xlYes;
            MatchCase = false;
            Orientation = XlSortOrientation.xlSortColumns;
            SortMethod = XlSortMethod.xlPinYin;
        }

        public XlYesNoGuess Header { get; set; }
        public bool MatchCase { get; set; }
        public XlSortOrientation Orientation { get; set; }
        /// <summary>
        /// The constructor leaves this unset, so it stays null until assigned.
        /// </summary>
        public SortFieldDefinition[] SortFields { get; set; }
        public XlSortMethod SortMethod { get; set; }
    }
}
