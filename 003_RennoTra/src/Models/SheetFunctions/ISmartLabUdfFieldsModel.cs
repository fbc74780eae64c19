using Efir.DataHub.Models.Models;
using System;
using System.ComponentModel;

namespace RennoTra.Models.SheetFunctions
{
    /// <summary>
    /// Интерфейс модели полей [GetEngBaseFields, GetFieldsRatingsEN] (явные)
    /// </summary>
    public interface IEngBaseFieldsModel : IFields
    {
        /// <summary>
        /// [GetEngBaseFields.UID] / [GetFieldsRatingsEN.FROM_RA_FILE]
        /// </summary>
        [Description("Group code")]
        string GroupCode { get; }

        /// <summary>
        /// [GetEngBaseFields.CODE]
        /// </summary>
        [Description("Field code")]
        string Code { get; }

        /// <summary>
        /// [GetEngBaseFields.NAME]
        /// </summary>
        [Description("Short name")]
        string Name { get; }

        /// <summary>
        /// [GetEngBaseFields.FULLNAME]
        /// </summary>
        [Description("Full name")]
        string FullName { get; }
    }

    /// <summary>
    /// Интерфейс модели полей [GetRusBaseFields, GetFieldsRatingsRus] (явные)
    /// </summary>
    public interface IRusBaseFieldsModel : IFields
    {
        /// <summary>
        /// [GetRusBaseFields.UID] / [GetFieldsRatingsRus.FROM_RA_FILE]
        /// </summary>
        [Description("Код группы")]
        string GroupCode { get; }

        /// <summary>
        /// [GetRusBaseFields.CODE]
        /// </summary>
        [Description("Код поля")]
        string Code { get; }

        /// <summary>
        /// [GetRusBaseFields.NAME]
        /// </summary>
        [Description("Краткое наименование")]
        string Name { get; }

        /// <summary>
        /// [GetRusBaseFields.FULLNAME]
        /// </summary>
        [Description("Полное наименование")]
        string FullName { get; }
    }

    /// <summary>
    /// Common row shape for rating tables; Role holds one of the RoleGroups codes.
    /// </summary>
    public interface IRatingRow : IFields
    {
        string Agency { get; }
        string Name { get; }
        string Last { get; }
        string Outlook { get; }
        string Change { get; }
        DateTime? Date { get; }
        string Role { get; }
    }
}
