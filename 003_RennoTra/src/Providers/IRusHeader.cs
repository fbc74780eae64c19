/*
 * Internal field contract whose four read-only strings carry Russian Excel column captions through
 * ExcelColumn attributes.
 */
using Common;
namespace RennoTra.Providers
{
    using System;

    using Efir.DataHub.Models.Models;

    interface IRusHeader: IFields
    {
        [ExcelColumn("Группа")]
        String Group { get; }

        [ExcelColumn("Кодовое имя")]
        String Code { get; }

        [ExcelColumn("Короткое название")]
        String NameRus { get; }

        [ExcelColumn("Полное название")]
        String FullNameRus { get; }
    }
}
