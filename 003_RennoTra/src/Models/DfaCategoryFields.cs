/*
 * Describes one type within a type group, with the ids and names of both plus a full type name,
 * each with a Russian caption.
 */
using System.ComponentModel;

namespace RennoTra.Models;

public class DfaCategoryFields
{
    [Description("Идентификатор группы")]
    public long IdTypeGroup { get; set; }

    [Description("Наименование группы")]
    public string GroupName { get; set; }

    [Description("Идентификатор типа")]
    public long IdType { get; set; }

    [Description("Наименование типа")]
    public string TypeName { get; set; }

    [Description("Полное наименование типа")]
    public string TypeFullName { get; set; }
}
