/*
 * Provides two flat rows that describe classification metadata. ClassificationCodes pairs a group
 * with one classificator, and CategoryCodes pairs a group with one category. Both repeat the group
 * id and names on every row, give short and full names, and record in ForUseIn which kind of
 * object the entry applies to. The Description attributes supply Russian column captions.
 */
using System.ComponentModel;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models;

public class ClassificationCodes : IFields
{
    [Description("Идентификатор группы")]
    public long GroupId { get; set; }

    [Description("Краткое наименование группы")]
    public string GroupName { get; set; }

    [Description("Полное наименование группы")]
    public string GroupFullName { get; set; }

    [Description("Идентификатор классификатора")]
    public long ClassificatorId { get; set; }

    [Description("Краткое наименование классификатора")]
    public string ClassificatorName { get; set; }

    [Description("Полное наименование классификатора")]
    public string ClassificatorFullName { get; set; }

    [Description("Классифицируемый объект")]
    public string ForUseIn { get; set; }
}

/// <summary>
/// Mirrors ClassificationCodes field for field, with the category id and names in place of the
/// classificator ones, so both can be shown with the same layout.
/// </summary>
public class CategoryCodes : IFields
{
    [Description("Идентификатор группы")]
    public long GroupId { get; set; }

    [Description("Краткое наименование группы")]
    public string GroupName { get; set; }

    [Description("Полное наименование группы")]
    public string GroupFullName { get; set; }

    [Description("Идентификатор категории")]
    public long CategoryId { get; set; }

    [Description("Краткое наименование категории")]
    public string CategoryName { get; set; }

    [Description("Полное наименование категории")]
    public string CategoryFullName { get; set; }

    [Description("Категоризируемый объект")]
    public string ForUseIn { get; set; }
}
