using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// Changing this GUID or the member order breaks early-bound COM callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("71F38D83-4E99-4611-A0CB-3615C51D10E4")]
    public interface ITemplatesTelemetry
    {
        /// <summary>
        /// Каноническое имя типа, в котором был объявлен метод.
        /// </summary>
        string ObjectTypeName { get; set; }

        /// <summary>
        ///  Версия типа, в котором был объявлен метод.
        /// </summary>
        string ObjectTypeVersion { get; set; }
    }
}
