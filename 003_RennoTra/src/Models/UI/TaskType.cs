/*
 * Two task kinds. ExcelCommand and Com are aliases of Command and ComMethod.
 */
namespace RennoTra.Models.UI
{
    public enum TaskType { Command, ComMethod, ExcelCommand = Command, Com = ComMethod, }
}
