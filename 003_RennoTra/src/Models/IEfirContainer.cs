using RennoTra.Models.Connection;
using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// /// <example>
    /// Конструктор  
    /// var container = EfirContainer.BuildContainer();
    /// var exRange = app.Worksheets[1].Range["C6"];
    /// var form = container.Resolve<INonModalForm<BondCalendarSettings>>();
    /// exRange.SetCommandSettings(form, exRange.Worksheet);
    /// </example>
    public interface IEfirContainer
    {
        /// <summary>
        /// Settings
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        object Resolve(Type type);

        /// <summary>
        /// Resolve
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Resolve<T>();

        /// <summary>
        /// AppSettings
        /// </summary>
        IAppSettings AppSettings { get; }

        /// <summary>
        /// AppFolders
        /// </summary>
        AppFolders AppFolders { get; }

    }
}
