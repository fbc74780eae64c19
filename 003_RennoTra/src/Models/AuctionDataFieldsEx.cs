/*
 * Extends auction data with descriptive fields of the issue being placed: security type, country,
 * short name, ISIN and registration code, each with a Russian caption, and implements
 * IInstrumentFields.
 */
using System.ComponentModel;

namespace RennoTra.Models;

public class AuctionDataFieldsEx : Efir.DataHub.Models.Models.Bond.AuctionDataFields, IInstrumentFields
{
    [Description("Тип размещаемой облигации")]
    public string SecurityType { get; set; }

    [Description("Страна размещаемого выпуска")]
    public string Country { get; set; }

    [Description("Наименование размещаемого выпуска")]
    public string NickName { get; set; }

    [Description("Код ISIN размещаемого выпуска")]
    public string ISINCode { get; set; }

    [Description("Регистрационный код выпуска")]
    public string RegCode { get; set; }
}
