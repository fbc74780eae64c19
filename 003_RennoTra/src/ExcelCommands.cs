using ExcelDna.Integration;
using RennoTra.Commands;
using RennoTra.Commands.EventsHandler;
using RennoTra.ElrolorApiSupport;
using Common;

namespace RennoTra
{
    /// <summary>
    /// Macros behind the buttons that GlobalEventHandlers adds to the cell context menu; Excel runs
    /// them by the names set as the buttons' OnAction, so the method names must not change.
    /// </summary>
    public static class ExcelCommands
    {
        [ExcelCommand]
        public static void CopyAsString()
        {
            SupportExcel.CopyAsString();
        }

        [ExcelCommand]
        public static void ShowBondCalendar()
        {
            ShowCalendar(typeof(ShowBondCalendarSettings));
        }

        [ExcelCommand]
        public static void ShowShareCalendar()
        {
            ShowCalendar(typeof(ShowShareCalendarSettings));
        }

        /// <summary>
        /// Refreshes the table of the active sheet, as the ribbon's refresh button does.
        /// </summary>
        [ExcelCommand]
        public static void RefreshCurrentList()
        {
            EfirCommandMenu.RefreshTable(ExcelAppExtensions.GetExcel());
        }

        /// <summary>
        /// Opens the calendar form for a new table on a new worksheet, as the ribbon menu does.
        /// </summary>
        private static void ShowCalendar(System.Type commandType)
        {
            var worksheet = ExcelAppExtensions.GetExcel().GetActiveSheet();
            var binding = commandType.GetBinding();
            binding.TableAction = Forms.TableAction.MakeNewWorksheet;
            binding.Worksheet = worksheet;
            EfirCommandMenu.RunCommand(commandType, worksheet, binding);
        }
    }
}
